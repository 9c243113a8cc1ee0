/*
 * Serializable per-user data: unlocked hero IDs, science entries, a running soldier ID counter,
 * energy and diamonds, cipher strings and a diamond-viewing time as a long.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class UserTable : BaseTable
{
    /// <summary>
    /// 已经解锁的英雄
    /// </summary>
    public List<int> unlockHeros = new List<int>();
    /// <summary>
    /// 开拓者科技
    /// </summary>
    public List<ScienceInfo>  sciences = new List<ScienceInfo>();
    /// <summary>
    /// 精兵ID的流水，这样就不会出现重复的id了
    /// </summary>
    public int                soliderTotalId;
    /// <summary>
    /// Energy and diamond counts use ObscuredInt, so they stay encoded in memory.
    /// </summary>
    public ObscuredInt energy;
    public ObscuredInt diamondNum;
    public List<string> ciphers = new List<string>();
    public long lookDiamondTime;
}
