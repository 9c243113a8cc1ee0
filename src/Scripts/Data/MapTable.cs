using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// State of one level. Every list starts empty rather than null, size starts at 5, and hero starts
/// as a fresh HeroTable, so its level is 1 and GetName returns the default until a name is set.
/// Fields with no initializer start at the type default: 0, false, or null for strings.
/// </summary>
[System.Serializable]
public class MapTable : BaseTable
{
    /// <summary>
    /// 关卡名
    /// </summary>
    public string                 name;
    /// <summary>
    /// 自定义的英雄名称
    /// </summary>
    public string                 customHeroName;
    // 是否是自定义的关卡
    public bool custom;
    /// <summary>
    /// 进行中的关卡
    /// </summary>
    public bool                   playing;
    /// <summary>
    /// 开局：false，复活：true
    /// </summary>
    public bool                   resurgence;
    /// <summary>
    /// 是否查看过兑换点
    /// </summary>
    public bool                   lookExchange;
    /// <summary>
    /// 是否查看过宝箱
    /// </summary>
    public bool                   				lookBoxs;
    public string tags;
    public int          bigPointSysId;
    public int                    bigPointGate;
    /// <summary>
    /// totalPower, like the other plain int counters here, holds its value as is; only gate,
    /// goldNum, goldOre and days use ObscuredInt.
    /// </summary>
    public int                    totalPower;
    public int tileId;
    /// <summary>
    /// 完美通关次数
    /// </summary>
    public int                    perfectNum;
    /// <summary>
    /// 关卡数
    /// </summary>
    public ObscuredInt                gate;
    /// <summary>
    /// 历史数值偏移量
    /// </summary>
    public int                    hardOffsetNum;
    /// <summary>
    /// 本次游戏金额数
    /// </summary>
    public ObscuredInt                    goldNum;
    /// <summary>
    /// 历史金币总数
    /// </summary>
    public int                    totalGoldNum;
    /// <summary>
    /// 历史攻击增加总数
    /// </summary>
    public int                    attack;
    /// <summary>
    /// 历史防御增加总数
    /// </summary>
    public int                     def;
    /// <summary>
    /// 金币矿数量
    /// </summary>
    public ObscuredInt                    goldOre;

    /// <summary>
    /// 游戏天数
    /// </summary>
    public ObscuredInt                    days;

    /// <summary>
    /// 魔法书数量（魔法书只包括技能和协议书）
    /// </summary>
    public int                    magicBookNum;
  // 总的抽奖次数
  public int totlaLuckyDrawNum;
  /// <summary>
    /// 宝箱抽奖的次数
    /// </summary>
    public int luckyDrawNum;
    /// <summary>
    /// 未开启宝箱
    /// </summary>
    public int                    unOpenBoxNum;
    /// <summary>
    /// 未开启兑换点数
    /// </summary>
    public int                    unOpenExchangeNum;
    /// <summary>
    /// 未开启白胡子点数量
    /// </summary>
    public int                    unOpenBeardNum;
    /// <summary>
    /// 白胡子等级
    /// </summary>
    public int                    beardLevel;
    /// <summary>
    /// 必要大事件
    /// </summary>
    public DayEventId             dayEventId;
    /// <summary>
    /// 进入地图方向
    /// </summary>
    public Direction				direction;
    /// <summary>
    /// 地图大小
    /// </summary>
    public int size = 5;
    /// <summary>
    /// 地图瓷砖列表
    /// </summary>
    public List<TileInfo>         tiles  = new List<TileInfo>();
    /// <summary>
    /// 地图中的英雄集合
    /// </summary>
    public List<HeroTable>          heroes = new List<HeroTable>();
    /// <summary>
    /// 宝箱列表
    /// </summary>
    public List<int>              boxs = new List<int>();
    /// <summary>
    /// 兑换点列表
    /// </summary>
    public List<int>              exchange = new List<int>();
    /// <summary>
    /// 11到25关的数据
    /// </summary>
    public List<int> map11_25 = new List<int>();
    /// <summary>
    /// 26到29关的数据
    /// </summary>
    public List<int> map26_29 = new List<int>();
    /// <summary>
    /// 起始角色
    /// </summary>
    public HeroTable hero = new HeroTable();
}
