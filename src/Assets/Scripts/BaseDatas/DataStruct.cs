/*
 * Serializable data holders for player state, combat units and saved tables; most types are plain
 * fields, and the only behavior is the (num, hp) snapshot queue on SoliderInfo_Fight. ObscuredInt
 * fields come from the Anti-Cheat Toolkit, which keeps the values obscured in memory while code
 * reads and writes them like int.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

#region User
[System.Serializable]
public class ScienceInfo
{
    public ScienceType sysId;
    public int level;
}

[System.Serializable]
public class MagicInfo
{
    public int sysId;
    public int round;           // 已施法轮数
}

[System.Serializable]
public class TileInfo
{
    public int id;
    public bool probed; // 是否已探查
    public Terrain t;
    public EvdeRoEvent g;
}

[System.Serializable]
public class SoliderInfo
{
    public int id;
    public int sysId;   // 生物配置表Id
    public int level;   // 魔法等级 当前英雄自带
    public int tag;     // 生物标识 	1:0   2:1   3：2   4：3    5：4    6：5    7：6 (暂时用1-7  看设计)
    public int num;
    public bool hire;
    public bool rest;
}


[System.Serializable]
public class SoliderInfo_Fight
{
    public bool isCaclMagicBuff;
    public Camp camp;
    public int id;
    public int sysId;
    public int siteId;
    public int tileId;
    public bool die;

    /// <summary>
    /// 1：行动,2:随机攻击
    /// </summary>
    public bool handle;

    public bool attackBefore;
    /// <summary>
    /// 是否已经移动过一次了
    /// </summary>
    public bool moved;
    public bool attacked;
    public bool backed;
    public bool twoMoved;

    public int standId; //原占位石Id (标记一下 用于点击显示移动范围 用于计算防御地形减免)
    public int preRoundStandId; //上回合占位石Id (如果回退了  就退到默认站位Id 此时不算为防御位)

    public int tag;
    public int totalNum;
    public int num;
    public int hp;
    /// <summary>
    /// A FIFO queue of (num, hp) snapshots. AddNumHp appends the current pair and GetNumHp takes
    /// from the front, so snapshots are read back in the order they were taken.
    /// </summary>
    private List<Vector2Int> damages = new List<Vector2Int>();
    /// <summary>
    /// Returns the oldest queued snapshot and removes it. With the queue empty it returns the live
    /// num and hp instead. For example, after two AddNumHp calls the first two reads give those
    /// snapshots and the third gives the current values.
    /// </summary>
    public Vector2Int GetNumHp()
    {
        if (damages.Count > 0)
        {
            var val = damages[0];
            damages.RemoveAt(0);
            return val;
        }
        else
        {
            return new Vector2Int(this.num , this.hp);
        } 
    }
    /// <summary>
    /// Records the current num as x and hp as y. Each call adds a separate entry, so calls without
    /// matching GetNumHp reads make the queue grow.
    /// </summary>
    public void AddNumHp()
    {
        damages.Add(new Vector2Int(this.num , this.hp));
    }
    /// <summary>
    /// 生命上限
    /// </summary>
    public int HP;
    public int attack;
    public int def;
    public int speed;
    public int damageMin;
    public int damageMax;

    /// <summary>
    /// 士气(-3 - 3)
    /// </summary>
    public int morale;
    public int lucky;
    public List<MagicInfo> magics = new List<MagicInfo>();
}

[System.Serializable]
public class TalentInfo
{
    public TalentType sysId;
    public int level;
}

#endregion

#region Table
[System.Serializable]
public class DataTable : BaseTable
{
    //数据行id 按InitTables保存顺序
    public const int user = 1, game = 2, total = 3;
    //最大战力
    public ObscuredInt maxPower;
    //主力最大战力
    public ObscuredInt maxPower_new;
    public ObscuredInt maxLevel;
    public ObscuredInt soliderLevel;
    public ObscuredInt explore;
    public ObscuredInt gameDays;
    public ObscuredInt gameTime;
    public ObscuredInt getGold;
    public ObscuredInt getDiamond;
    public ObscuredInt getExp;
    public ObscuredInt getTreasure;
    public ObscuredInt getMagic;
    public ObscuredInt enemyMaxPower;
    public ObscuredInt enemyNum;
    public ObscuredInt enemyTeam;
    public ObscuredInt enemySoliderNum;
    public ObscuredInt useMagicNum;
    public ObscuredInt probeNum;
    public ObscuredInt gameNum;
    public ObscuredInt fightNum;
    public ObscuredInt fightWinNum;
    public ObscuredInt fightFailNum;
    public ObscuredInt fightSurrenderNum;
    public ObscuredInt highGate;
    public ObscuredInt getEnergy;
    public ObscuredInt perfect;
}

[System.Serializable]
public class DivTable : BaseTable
{
    /// <summary>
    /// Defaults a DivTable keeps when it is created without loaded data.
    /// </summary>
    public int sysId = 10001;
    public string name = "地图10001";
    public string tag = "a";
    public List<TileSysConfig> tiles = new List<TileSysConfig>();
}

/// <summary>
/// Unlike DataTable and DivTable it has no Serializable attribute. soliders1 and soliders2 have no
/// initializer, so they stay null until assigned.
/// </summary>
public class FightTable : BaseTable
{
    public ObscuredInt round;
    public bool fighting;
    public bool useMagic1;
    public bool useMagic2;
    public bool win;
    public bool surrender;
    //上回合的移动方队伍
    public Camp preMove;
    public List<SoliderInfo_Fight> soliders1;
    public List<SoliderInfo_Fight> soliders2;
    public int getExp;
    public int getGold;
    public int getDiamond;
    public int getTreasureId;
}
#endregion
