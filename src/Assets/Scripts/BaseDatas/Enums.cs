/// <summary>
/// 事件
/// </summary>
public enum GameEvent
{
    /// <summary>
    /// No explicit numbers, so each member's integer is its position from SoliderChange = 0.
    /// Inserting or reordering members shifts every later value. EventCenter keys its listeners by
    /// these members.
    /// </summary>
    SoliderChange, DissolveChange, GoldChange, GetTalentChange, TreasurePageChange, onEnterGame, FightStand, AIUseMagicChange,
    FightMove, FightBeAttack, MoveToolChange, UserTableChange, MapTableChange, ViewChange, FightChange, MapTouchedChange,
    HerosChange, MapGoOnChange, RebelChange, DataUserChange, DataGameChange, DataTotalChange, SettingTableChange, tokenChange,
    accountChange, roleChange, rankChange, rankHeroDataChange, MapReouchChange, FightAttackBeforeInfo, FightAttackInfo, DivTableChange,
    DivTileChange, DivDeleteTileChange, AutoFightChange, DiamondChange, EnergyChang, HeroAdd, PlayGame, SoliderNumChange,
    GameDaysChange, SoliderSiteChange, ScienceChange, ExitGame, RecordTimeChang, MapGoOnAdd, LuckyDrawNumChange, HeroMobilityChange,
    HeroReinforceChange, MapEnemyNumChange, LookExchangeChange, SoliderReinforce, ExchangeChange, CollectGoldChange, HeroLevelChange, SurrenderChange,
    FightMagicBuffChange, FightRoundChange, FightMagicValueChang, HeroExpChange, DivMapNameChange, DivMapTagChange, DivMapSysIdChange, AsideMsg,
    CollectDiamondChange, ScienceViewChange, DivMenuPageChange, FightLook, FightLookChange, MagicUseClose, FIghtAIChange, SourceCodeChange,
    MagicSelectPageChange, MagicSelectChange, MainTitleChange, ReportDataChange,
}

/// <summary>
/// 数据表名 (名字即表的类名)
/// </summary>
public enum TableName
{
    UserTable, MapTable, FightTable, DivTable, RebelTable, DataTable, SettingTable, HeroTable, MapGoOnTable, RoleTable,
}

/// <summary>
/// 音效 (名字即音频文件名)
/// </summary>
public enum AudioName
{
    点击, 点击2, 点击3, 点击宝箱, 错误, 翻页, 刷新, 解锁, 开始游戏, 升级队伍, 获得货币, 获得英雄宝物, 兴奋, 恐惧, 复活, 死亡, 人物升级, 开始战斗, 待命,
}

/// <summary>
/// 地块事件 21-26:敌军(等级=值-20) 1001-1006:契约(等级=值-1000) 2000-3000:特殊兵团(值=兵种配置id)
/// </summary>
public enum EvdeRoEvent
{
    /// <summary>
    /// Values 0–19 have no gaps. 20 and 22–25 have no member, though per the summary any value from
    /// 21 to 26 is an enemy tile.
    /// </summary>
    空地 = 0, 出生 = 1, 入口 = 2, 出口 = 3, 石碑 = 4, 陶片 = 5, 岩壁 = 6, 藏宝阁 = 7, 酒馆 = 8, 烽火楼 = 9,
    轮回门 = 10, 流放者 = 11, 铜山 = 12, 飞毛腿 = 13, 铜钱 = 14, 金豆 = 15, 龙珠 = 16, 漫画 = 17, 停下来 = 18, 龙墓 = 19,
    /// <summary>
    /// Per the summary, level = value − 20, so 河流城镇 = 21 is level 1 and Lv6怪 = 26 is level 6. 大都市 =
    /// 27 lies outside that band.
    /// </summary>
    河流城镇 = 21, Lv6怪 = 26, 大都市 = 27,
    飞碟 = 30, 宝箱 = 31, 金矿 = 32, 驿站 = 33, 寺庙 = 34, 戏班 = 35, 法术 = 36, 天赋 = 37, 云游子 = 38, 大真人 = 39, 书院 = 40,
    /// <summary>
    /// Per the summary, from 2000 on the value itself is a troop config id, so these numbers must
    /// agree with that config rather than with position.
    /// </summary>
    枭城 = 2000, 江洋 = 2001, 神龙 = 2002, 一拳 = 2003, 木偶人 = 2004, 机器人 = 2005, 一拳魔 = 2006, 白泽 = 2007, 魔一 = 2008, 魔二 = 2009,
    魔三 = 2010, 蛟龙 = 2011, 邪魔 = 2012, 铜人 = 2013, 五指 = 2014, 血液 = 2019, 大脑 = 2020, 心脏 = 2021, 大魔王 = 2022, 邪恶帝国 = 3000,
}

/// <summary>
/// 天赋
/// </summary>
public enum TalentType
{
    /// <summary>
    /// Counted from 1, so 攻击 = 2 and 锦衣卫 = 22. No talent has 0.
    /// </summary>
    武力 = 1, 攻击, 铁壁, 防御, 深思, 智力, 万卷, 知识, 冥想, 骑术, 侦察, 道士, 勇气, 运气, 箭术, 征兵, 探路, 水上漂, 精练, 钱庄, 乡绅, 锦衣卫,
}

/// <summary>
/// 法术类型 形状:十字..单体 连续
/// </summary>
public enum MagicType
{
    /// <summary>
    /// Counted from 1 through 合成1 = 21. The explicit 22 on 合成3 equals the next counted value, so no
    /// number is skipped.
    /// </summary>
    全体 = 1, 十字, 环八, 圈九, 连五, 单体, 伤害, 佛系, 控制, 恢复, 减益, 增益, 雷系, 冰系, 火系, 速度, 攻击, 防御, 鬼系, 辅助, 合成1, 合成3 = 22,
}

/// <summary>
/// 科技 白豆..红豆 = 106..111
/// </summary>
public enum ScienceType
{
    /// <summary>
    /// Explicit 101–116 with no gaps. The six 豆 members occupy 106–111, so value − 106 runs from 0
    /// for 白豆 to 5 for 红豆.
    /// </summary>
    缩减 = 101, 利器 = 102, 坚甲 = 103, 增持 = 104, 攻击 = 105, 白豆 = 106, 绿豆 = 107, 蓝豆 = 108, 紫豆 = 109, 橙豆 = 110, 红豆 = 111,
    防御 = 112, 法术 = 113, 知识 = 114, 宝物 = 115, 天赋 = 116,
}

/// <summary>
/// 每日事件 普通日:0..k-1 特殊日:>=101
/// </summary>
public enum DayEventId
{
    山 = 0,
    /// <summary>
    /// Counted up from 101, so 火焰 = 123, and the next line carries on from 冰雪 = 124 to 低价 = 145.
    /// </summary>
    假期 = 101, 零暴, 狙击, 一次, 两次, 最小, 最大, 蜗牛, 飞翔, 禁空, 肉搏, 疲劳, 强劲, 偷袭, 多反, 獠牙, 驱鬼, 黑夜, 连击, 连射, 零耗, 多耗, 火焰,
    冰雪, 雷电, 佛法, 鬼咒, 扶伤, 禁火, 禁冰, 禁雷, 禁增, 禁减, 流血, 禁控, 无法, 多攻, 多防, 速能, 全增, 全减, 经验, 铜钱, 高价, 低价,
}

/// <summary>
/// 宝箱奖励
/// </summary>
public enum BoxType
{
    None = 0, 玉石2 = 1, 玉石5 = 2, 天赋点1 = 3, 随机四项1 = 4, 随机四项2 = 5, 随机三级宝物 = 6, 随机四级宝物 = 7, 法力值200 = 8, 法力值500 = 9,
    士兵 = 10, 士兵1 = 11, 士兵2 = 12, 士兵3 = 13, 士兵4 = 14, 士兵5 = 15, 士兵6 = 16, 铜钱1 = 17, 铜钱2 = 18, 铜钱3 = 19,
    经验1 = 20, 经验2 = 21, 经验3 = 22, 咣1 = 23, 咣2 = 24, 咣3 = 25,
}

/// <summary>
/// 战斗状态 大于99的为等待时间(毫秒)
/// </summary>
public enum MyStatus
{
    /// <summary>
    /// Statuses run from 自愈 = 1 to 数值 = 23. The waits start at 300, so any value over 99 reads as
    /// milliseconds, e.g. 连击等待 = 500 is half a second.
    /// </summary>
    自愈 = 1, 攻击, 不灭, 刷新魔法, 盗取, 同化, 吸血, 审判, 一拳, 运气, 闪避, 伤害, 风暴, 法术, 刷新, 同心, 链接, 兴奋, 恐惧, 吸收, 法术伤害, 抵抗, 数值,
    小等待 = 300, 连击等待 = 500, 技能等待 = 800, 大等待 = 1000,
}

/// <summary>
/// 地形 11-13:坏地形
/// </summary>
public enum Terrain
{
    /// <summary>
    /// 5–10 are unused. A check for the 11–13 band depends on 雪地, 沙漠 and 沼泽 keeping these values.
    /// </summary>
    草地 = 1, 湖泊 = 2, 悬崖 = 3, 山脉 = 4, 雪地 = 11, 沙漠 = 12, 沼泽 = 13,
}

public enum HeroType
{
    Player, Rank, Data, Failer, Gate, Plot, Enemy,
}

public enum SoliderKind
{
    地面, 远程, 飞行,
}

public enum BuffType
{
    易 = 1, 难, 强敌, 损耗,
}

public enum Camp
{
    /// <summary>
    /// Explicit 1 and 2, so 0 matches no camp. TargetType below uses the same pair of values.
    /// </summary>
    棋手1 = 1, 棋手2 = 2,
}

public enum TargetType
{
    我方 = 1, 敌方 = 2,
}

public enum CipherType
{
    s1 = 1, s2 = 2,
}

/// <summary>
/// 地图旋转 0/90/180/270
/// </summary>
public enum Direction
{
    /// <summary>
    /// D0 = 0 to D270 = 3, so value × 90 gives degrees, e.g. D180 = 2 → 180.
    /// </summary>
    D0, D90, D180, D270,
}
