using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// hero has no initializer, so it is null until assigned, unlike MapTable.hero.
/// </summary>
[System.Serializable]
public class RoleTable : BaseTable
{
    /// <summary>
    /// 角色用户的名字
    /// </summary>
    public string name;
    /// <summary>
    /// 角色的属性
    /// </summary>
    public HeroTable hero;
}
