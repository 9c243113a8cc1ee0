/*
 * Holds one hero's serializable state: camp, type, player and reinforcement flags, level, stats,
 * ID lists for sites, magics and treasures, and soldier and talent lists. Most stats are
 * ObscuredInt values from the anti-cheat toolkit, kept encoded in memory. The name is private and
 * reached only through SetName and GetName.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class HeroTable : BaseTable
{
    public Camp                       camp;
    /** 英雄类型 */
    public HeroType                   type;
    /// <summary>
    /// 是否是玩家
    /// </summary>
    public bool player;
    /// <summary>
    /// 是否是援军
    /// </summary>
    public bool isReinforce;
    /// <summary>
    /// 援军id
    /// </summary>
    public int sysId;
    /** 英雄名字 */
    string                         name;
    /// <summary>
    /// A newly created hero starts at level 1.
    /// </summary>
    public ObscuredInt                level         = 1; 
    /** 入侵地点Ids */
    public List<int>                  sites         = new List<int>();
    /** 法术Ids */
    public List<int>                  magics        = new List<int>();
    /** 英雄神器Ids */
    public List<int>                  treasures     = new List<int>();
    /** 英雄精兵集 */
    public List<SoliderInfo>          soliders      = new List<SoliderInfo>();
    /** 英雄天赋集 */
    public List<TalentInfo>           talents       = new List<TalentInfo>();
    /** 英雄天赋集 */
    public List<TalentInfo>           newTalents       = new List<TalentInfo>(); 
    // 天赋点数
    public ObscuredInt talentPoint;
    /** 经验 */
    public ObscuredInt                    exp;
    /** 攻击 */
    public ObscuredInt                    attack;
    /** 防御 */
    public ObscuredInt                    def;
    /** 魔力 */
    public ObscuredInt                    magic;
    /** 知识 */
    public ObscuredInt                    knowledge;
    // 魔法值
    public ObscuredInt                    magicValue;
    /** 行动力 */
    public ObscuredInt                    mobility;
    /** 援兵时间 */
    public ObscuredInt                    reinforceTime;
    /** 运气 */
    public ObscuredInt                    lucky;
    /** 设置英雄名字 */
    public void SetName(string n)
    {
      // Stores the value unchanged, so null or empty is accepted here and replaced only when
      // GetName is called.
      name = n;
    }
    public string GetName()
    {
        // A null or empty name is replaced by the default and written back, so after the first
        // call the field stays filled.
        if (string.IsNullOrEmpty(name))
        {
            name = "无名";
        }
        return name;
    }
}
