/*
 * Serializable game settings: toggles for auto fight, music, data reporting and the guide, plus
 * fight speed, guide step and current user state and name.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class SettingTable : BaseTable
{
    /// <summary>
    /// Only firstGame starts true; these flags start false.
    /// </summary>
    public bool                   autoFight;
    public bool                   musicMute;
    public bool                   noReportData;
    public bool                   openGuide;
    /// <summary>
    /// 首次打开游戏
    /// </summary>
    public bool                   firstGame = true;
    public int                    fightSpeed;
    public int                    guideStep;
    /// <summary>
    /// 当前登录的用户
    /// </summary>
    public string                       userState;
    public string                       userName;
}
