/*
 * Holds the game's static configuration tables, loaded from the GameConfig text resource, and
 * indexes them into lookup dictionaries. Init fills the public lists from JSON and then rebuilds
 * the private maps from them, so it must run before any getter. The maps are cleared first, so
 * calling Init again rebuilds them rather than adding to them. Getters come in two kinds: indexer
 * lookups that throw KeyNotFoundException on a missing key, and GetValue lookups. The description
 * helpers turn numeric levels, speeds and morale into entries of the baseSysConfig text and color
 * lists, mostly clamping the index into range.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 游戏配置(服务器提供)
/// </summary>
[Serializable]
public class GameConfig
{
    #region start
    #region database
    public BaseSysConfig baseSysConfig = new BaseSysConfig();

    public List<HeroSysConfig> heroSysList = new List<HeroSysConfig>();
    public List<SoliderSysConfig> soliderSysList = new List<SoliderSysConfig>();
    public List<MagicSysConfig> magicSysList = new List<MagicSysConfig>();
    public List<TalentSysConfig> talentSysList = new List<TalentSysConfig>();
    public List<TerrainSysConfig> terrainSysList = new List<TerrainSysConfig>();
    public List<GameEventSysConfig> gameEventSysList = new List<GameEventSysConfig>();
    public List<SkillSysConfig> skillSysList = new List<SkillSysConfig>();
    public List<TreasureSysConfig> treasureSysList = new List<TreasureSysConfig>();

    public List<DayEventSysConfig> dayEventSysList = new List<DayEventSysConfig>();
    #endregion


    #region map
    /// <summary>
    /// JsonUtility does not write the private maps; they are built only in Init from the public
    /// lists above.
    /// </summary>
    private Dictionary<int, HeroSysConfig> heroMap = new Dictionary<int, HeroSysConfig>();
    /// <summary>
    /// Keyed by race. Init fills it with TryAdd, so it keeps only the first hero of each race.
    /// </summary>
    private Dictionary<string, HeroSysConfig> heroMapByRace = new Dictionary<string, HeroSysConfig>();
    private Dictionary<int, SoliderSysConfig> soliderMap = new Dictionary<int, SoliderSysConfig>();
    /// <summary>
    /// Groups configs by level and by race. Each list keeps the order of soliderSysList.
    /// </summary>
    private Dictionary<int, List<SoliderSysConfig>> soliderLevelMap = new Dictionary<int, List<SoliderSysConfig>>();
    private Dictionary<string, List<SoliderSysConfig>> soliderRaceMap = new Dictionary<string, List<SoliderSysConfig>>();

    private Dictionary<int, MagicSysConfig> magicMap = new Dictionary<int, MagicSysConfig>();
    private Dictionary<int, List<MagicSysConfig>> magicLevelMap = new Dictionary<int, List<MagicSysConfig>>();

    private Dictionary<TalentType, TalentSysConfig> talentMap = new Dictionary<TalentType, TalentSysConfig>();
    private Dictionary<Terrain, TerrainSysConfig> terrainMap = new Dictionary<Terrain, TerrainSysConfig>();
    private Dictionary<EvdeRoEvent, GameEventSysConfig> gameEventMap = new Dictionary<EvdeRoEvent, GameEventSysConfig>();
    private Dictionary<int, SkillSysConfig> skillMap = new Dictionary<int, SkillSysConfig>();
    private Dictionary<string, SkillSysConfig> skillMapByProperty = new Dictionary<string, SkillSysConfig>();
    private Dictionary<int, TreasureSysConfig> treasureMap = new Dictionary<int, TreasureSysConfig>();
    private Dictionary<int, List<TreasureSysConfig>> treasureLevelMap = new Dictionary<int, List<TreasureSysConfig>>();

    private Dictionary<DayEventId, DayEventSysConfig> dayEventMap = new Dictionary<DayEventId, DayEventSysConfig>();
    /// <summary>
    /// A subset of dayEventMap holding only the entries whose sysId is numerically below 101.
    /// </summary>
    private Dictionary<DayEventId, DayEventSysConfig> dayNoneEventMap = new Dictionary<DayEventId, DayEventSysConfig>();
    #endregion
    #region buff
    public List<BuffSysConfig> buffSysList = new List<BuffSysConfig>();
    private Dictionary<BuffType, BuffSysConfig> buffMap = new();
    public List<ScienceSysConfig> scienceSysList = new List<ScienceSysConfig>();
    private Dictionary<ScienceType, ScienceSysConfig> scienceMap = new();
    #endregion

    #region cipher
    public List<CipherSysConfig> cipherSysList = new List<CipherSysConfig>();
    /// <summary>
    /// Keyed by each individual cipher key string rather than by config, so one CipherSysConfig
    /// with three keys yields three entries.
    /// </summary>
    private Dictionary<string, CipherInfo> cipherMap = new();
    #endregion
    #region bigpoint
    public List<BigPointConfig> bigPointSysList = new List<BigPointConfig>();
    private Dictionary<int, BigPointConfig> bigPointMap = new();
    #endregion
    #endregion


    public void Init()
    {
        // Overwrites the public fields of this instance from the JSON text; fields absent from the
        // JSON keep their current values.
        JsonUtility.FromJsonOverwrite(Pooler.GetResource<TextAsset>("GameConfig").text,this);      

        // Outside the editor the last hero in the list is dropped before the maps are built, so
        // builds cannot find it by sysId or by race.
        if(Utility.IsEditor() == false)
        {
            heroSysList.RemoveAt(heroSysList.Count - 1);
        }

        heroMap.Clear();
        heroMapByRace.Clear();
        // Add throws ArgumentException on a duplicate sysId, so hero sysIds must be unique; races
        // may repeat.
        heroSysList.ForEach(config =>{
            heroMap.Add(config.sysId,config);
            heroMapByRace.TryAdd(config.race,config);
        });

        soliderMap.Clear();
        soliderLevelMap.Clear();
        soliderRaceMap.Clear();
        soliderSysList.ForEach(config =>
        {
            // Dictionary.Add throws on a duplicate sysId, so solider sysIds must be unique.
            soliderMap.Add(config.sysId, config);

            int level = config.level;
            if (soliderLevelMap.ContainsKey(level) == false)
            {
                soliderLevelMap.Add(level, new List<SoliderSysConfig>());
            }
            soliderLevelMap[level].Add(config);

            string race = config.race;
            if (soliderRaceMap.ContainsKey(race) == false)
            {
                soliderRaceMap.Add(race, new List<SoliderSysConfig>());
            }
            soliderRaceMap[race].Add(config);
        });

        magicMap.Clear();
        magicLevelMap.Clear();
        magicSysList.ForEach(config =>
        {
            magicMap.Add(config.sysId , config);

            int level = config.level;
            if(magicLevelMap.ContainsKey(level) == false)
            {
                magicLevelMap.Add(level , new List<MagicSysConfig>());
            }
            magicLevelMap[level].Add(config);
        });

        talentMap.Clear();
        talentSysList.ForEach(config =>
        {
            talentMap.Add(config.sysId, config);
        });

        terrainMap.Clear();
        terrainSysList.ForEach(config =>
        {
            terrainMap.Add(config.sysId, config);
        });
        
        gameEventMap.Clear();
        gameEventSysList.ForEach(config =>
        {
            gameEventMap.Add(config.sysId, config);
        });

        skillMap.Clear();
        skillMapByProperty.Clear();
        skillSysList.ForEach(config =>
        {
            skillMap.Add(config.sysId, config);
            // Both sysId and property must be unique across skills, because each goes through Add.
            skillMapByProperty.Add(config.property, config);
        });

        treasureMap.Clear();
        treasureLevelMap.Clear();
        treasureSysList.ForEach(config =>
        {
            treasureMap.Add(config.sysId, config);
            int level = config.level;
            if(treasureLevelMap.ContainsKey(level) == false)
            {
                treasureLevelMap.Add(level, new List<TreasureSysConfig>());
            }
            treasureLevelMap[level].Add(config);
        });

        dayEventMap.Clear();
        dayNoneEventMap.Clear();
        dayEventSysList.ForEach(config =>
        {
            dayEventMap.Add(config.sysId, config);
            // The threshold compares the enum's numeric value. For example, id 100 goes into both
            // maps and id 101 only into dayEventMap.
            if((int)config.sysId < 101)
            {
                dayNoneEventMap.Add(config.sysId, config);
            }
        });
        buffMap.Clear();
        buffSysList.ForEach(config =>
        {
            buffMap.Add(config.sysId, config);
        });
        scienceMap.Clear();
        scienceSysList.ForEach(config =>
        {
            scienceMap.Add(config.sysId, config);
        });

        cipherMap.Clear();
        cipherSysList.ForEach(config =>
        {
            // Each key gets its own CipherInfo, which copies the config's type and award. A key
            // repeated anywhere in the cipher list throws on Add.
            config.keys.ForEach(k =>
            {
                CipherInfo info = new CipherInfo();
                info.type = config.type;
                info.award = config.award;
                cipherMap.Add(k, info);
            });
        });

        bigPointMap.Clear();
        bigPointSysList.ForEach(config =>
        {
            bigPointMap.Add(config.sysId, config);
        });

    }

    #region
    /// <summary>
    /// Filters the flat list rather than the level map, so the result keeps soliderSysList order
    /// and includes every level except 7.
    /// </summary>
    public List<SoliderSysConfig> GetSoliderByLevel1_6()
    {
        List<SoliderSysConfig> list = new List<SoliderSysConfig>();
        soliderSysList.ForEach(c =>
        {
            if(c.level != 7)
            {
                list.Add(c);
            }
        });
        return list;
    }
    #endregion

    #region bigpoint
    public BigPointConfig GetBigPointBySysId(int sysId)
    {
        return bigPointMap.GetValue(sysId);
    }
    #endregion
    #region cipher
    /// <summary>
    /// Returns the CipherInfo stored for this exact key string in cipherMap. Its type and award
    /// were copied from the matching CipherSysConfig.
    /// </summary>
    public CipherInfo HasCipher(string  key)
    {
        return cipherMap.GetValue(key);
    }
    #endregion
    #region buff
    /// <summary>
    /// An indexer lookup: it throws KeyNotFoundException if the type has no entry, unlike the
    /// GetValue-based getters.
    /// </summary>
    public ScienceSysConfig GetScienceSysConfig(ScienceType type)
    {
        return scienceMap[type];
    }
    public BuffSysConfig GetBuffSysConfig(BuffType type)
    {
        return buffMap[type];
    }

    #endregion

    #region hero
    /// <summary>
    /// 根据英雄表ID获取表数据
    /// </summary>
    public HeroSysConfig GetHeroSysConfigBySysId(int sysId)
    {
        return heroMap.GetValue(sysId);
    }
    public HeroSysConfig GetHeroSysConfigByRace(string race)
    {
        return heroMapByRace.GetValue(race);
    }
    #endregion

    #region solider
    /// <summary>
    /// 根据生物表ID获取表数据
    /// </summary>
    public SoliderSysConfig GetSoliderConfigBySysId(int sysId)
    {
        return soliderMap.GetValue(sysId);
    }
    public List<SoliderSysConfig> GetSoliderListByRace(string race)
    {
        return soliderRaceMap.GetValue(race);
    }
    /// <summary>
    /// Maps each SoliderInfo to its config and skips entries whose sysId is 0. The result can
    /// therefore be shorter than the input, and its indexes need not match.
    /// </summary>
    public List<SoliderSysConfig> GetSoliderListSites(List<SoliderInfo> soliders)
    {
        List<SoliderSysConfig> list = new List<SoliderSysConfig>();
        for(int i = 0;i < soliders.Count; i++)
        {
            int sysId = soliders[i].sysId;
            if(sysId != 0)
                list.Add(GetSoliderConfigBySysId(sysId));
        }       
        return list;
    }

    /// <summary>
    /// Collects every race key in soliderRaceMap except "无" and picks one uniformly. At least one
    /// other race must exist, because Random.Range(0, 0) returns 0 and races[0] then throws.
    /// </summary>
    public string GetRandomRace()
    {
        List<string> races = new List<string>();
        foreach (var race in soliderRaceMap)
        {
            if (race.Key == "无") continue;
            races.Add(race.Key);
        }
        int n = UnityEngine.Random.Range(0 , races.Count);
        return races[n];
    }
    /// <summary>
    /// Copies the list for a random race, so removals do not touch the list held in soliderRaceMap.
    /// It then removes random entries until 10 remain; for example, a race with 13 configs loses 3,
    /// and the survivors keep their original order.
    /// </summary>
    public List<SoliderSysConfig> GetRandomSoliderListByRace()
    {
        List<SoliderSysConfig> list = new List<SoliderSysConfig>();
        var raceSoliders = GetSoliderListByRace(GetRandomRace());
        for(int i = 0;i < raceSoliders.Count; i++)
        {
            list.Add(raceSoliders[i]);
        }
        if(list.Count > 10)
        {
            int n = list.Count - 10;
            for (int i = 0; i < n; i++)
            {
                list.RemoveAt(UnityEngine.Random.Range(0 , list.Count));
            }
        }
        return list;
    }
    /// <summary>
    /// Unlike GetSoliderListByRace this uses the indexer, so an unknown race throws. Random.Range
    /// with int arguments excludes the max, so every element can be picked.
    /// </summary>
    public SoliderSysConfig GetRandomSoliderByRace(string race)
    {
        var list = soliderRaceMap[race];
        return list[UnityEngine.Random.Range(0 , list.Count)];
    }

    public List<SoliderSysConfig> GetSoliderListByLevel(int level)
    {
        return soliderLevelMap.GetValue(level);
    }
    

    /// <summary>
    /// An indexer lookup on soliderLevelMap, so a level with no configs throws rather than
    /// returning null.
    /// </summary>
    public SoliderSysConfig GetRandomSoliderConfigByLevel(int level)
    {
        var list = soliderLevelMap[level];
        return list[UnityEngine.Random.Range(0 , list.Count)];
    }
    /// <summary>
    /// Picks uniformly among all configs whose level is not 7, rebuilding the filtered list on each
    /// call.
    /// </summary>
    public SoliderSysConfig GetRandomSoliderConfig()
    {
        var list = GetSoliderByLevel1_6();
        return list[UnityEngine.Random.Range(0 , list.Count)];
    }
    #endregion

    #region magic
    /// <summary>
    /// 根据法术表ID获取表数据
    /// </summary>
    public MagicSysConfig GetMagicSysConfigBySysId(int sysId)
    {
        return magicMap[sysId];
    }
    
    public List<MagicSysConfig> GetMagicByLevel(int level)
    {
        return magicLevelMap[level];
    }
    /// <summary>
    /// Concatenates levels 3, 4 and 5 in that order. Each level must exist in magicLevelMap, or the
    /// indexer in GetMagicByLevel throws.
    /// </summary>
    public List<MagicSysConfig> GetHighMagic()
    {
        List<MagicSysConfig> level3Magics = GetMagicByLevel(3); 
        List<MagicSysConfig> level4Magics = GetMagicByLevel(4);
        List<MagicSysConfig> level5Magics = GetMagicByLevel(5);
        List<MagicSysConfig> highMagic = new List<MagicSysConfig>();
        level3Magics.ForEach(c =>
        {
            highMagic.Add(c);
        });
        level4Magics.ForEach(c =>
        {
            highMagic.Add(c);
        });
        level5Magics.ForEach(c =>
        {
            highMagic.Add(c);
        });
        return highMagic;
    }
    /// <summary>
    /// Works the same way as GetHighMagic, for levels 1 and 2.
    /// </summary>
    public List<MagicSysConfig> GetLowMagic()
    {
        List<MagicSysConfig> level1Magics = GetMagicByLevel(1);
        List<MagicSysConfig> level2Magics = GetMagicByLevel(2);
        List<MagicSysConfig> lowMagic = new List<MagicSysConfig>();
        level1Magics.ForEach(c =>
        {
            lowMagic.Add(c);
        });
        level2Magics.ForEach(c =>
        {
            lowMagic.Add(c);
        });
        return lowMagic;
    }
    #endregion


    #region talent
    /// <summary>
    /// 根据才能表ID获取表数据
    /// </summary>
    public TalentSysConfig GetTalentSysConfigBySysId(TalentType sysId)
    {
        return talentMap[sysId];
    }
    #endregion

    #region terrain
    public TerrainSysConfig GetTerrainSysConfigBySysId(Terrain sysId)
    {
        return terrainMap.GetValue(sysId);
    }
    #endregion

    #region gameEvent
    public GameEventSysConfig GetGameEventSysConfigBySysId(EvdeRoEvent sysId)
    {
        return gameEventMap.GetValue(sysId);
    }
    #endregion

    #region skill
    public SkillSysConfig GetSkillConfigBySysId(int sysId)
    {
        return skillMap[sysId];
    }
    public SkillSysConfig GetSkillConfigByProperty(string property)
    {
        return skillMapByProperty[property];
    }
    #endregion
    #region treasure
    public TreasureSysConfig GetTreasureConfigBySysId(int sysId) 
    {
        return treasureMap[sysId];
    }
    public List<TreasureSysConfig> GetTreasureListByLevel(int level)
    {
        return treasureLevelMap[level];
    }
    #endregion
    #region description

    #region 品质颜色
    /// <summary>
    /// Quality is 1-based: quality 1 reads entry 0. Values below 1 clamp to the first color and
    /// values past the end clamp to the last; for example, 9 with 7 colors gives entry 6. The list
    /// must not be empty.
    /// </summary>
    public string GetQualityColor(int quality)
    {
        var index = quality - 1;
        var count = this.baseSysConfig.qualityColorList.Count;
        if(index < 0)
        {
            index = 0;
        }
        if (index >= count)
        {
            index = count - 1;
        }
        return this.baseSysConfig.qualityColorList[index];
    }
    #endregion


    #region 行动力
    /// <summary>
    /// Caps speed at 6, shifts it to a 0-based index and clamps it into the list. For example,
    /// speed 9 becomes 6 and reads entry 5, and speed 0 reads entry 0.
    /// </summary>
    public string GetSpeedDesc(int speed)
    {
        if(speed > 6)
        {
            speed = 6;
        }
        speed--;
        int count = this.baseSysConfig.speedDescList.Count;
        if (speed < 0)
        {
            speed = 0;
        }
        if (speed >= count)
        {
            speed = count - 1;
        }
        return this.baseSysConfig.speedDescList[speed];
    }
    public string GetSpeedQualityColor(int speed)
    {
        return GetQualityColor(speed);
    }
    #endregion
    #region 士气幸运
    /// <summary>
    /// Shifts the -3..3 range to 0..6, so -3 reads entry 0 and 3 reads entry 6. Values outside that
    /// range are clamped into the list.
    /// </summary>
    public string GetMoralAndLuckyDesc(int value)
    {
        int index = value + 3;
        int count = this.baseSysConfig.moraleAndLuckyDesckList.Count;
        if (index < 0)
        {
            index = 0;
        }
        if (index >= count)
        {
            index = count - 1;
        }
        return this.baseSysConfig.moraleAndLuckyDesckList[index];
    }
    /// <summary>
    /// Zero uses quality 5, negatives quality 6 and positives quality 2, so the color shows only
    /// the sign, not the size.
    /// </summary>
    public string GetMoralAndLuckyQualityColor(int value)
    {
        if (value == 0)
        {
            return GetQualityColor(5);
        }
        else if (value < 0)
        {
            return GetQualityColor(6);
        }
        return GetQualityColor(2);
    }

    /// <summary>
    /// Uses the same +3 shift as GetMoralAndLuckyDesc but does not clamp, so value must lie between
    /// -3 and luckyDescList.Count - 4.
    /// </summary>
    public string GetLuckDescByValue(int value)
    {
        value += 3;
        return baseSysConfig.luckyDescList[value];
    }
    #endregion

    #region 属性
    /// <summary>
    /// Offsets by one, so value 0 maps to quality 1, the first color.
    /// </summary>
    public string GetPropertyGrowColor(int value)
    {
        int index = value + 1;
        return GetQualityColor(index);
    }
    #endregion
    #region 等级
    public string GetTalentLevelColor(int value)
    {
        int index = value + 1;
        return GetQualityColor(index);
    }
    public string GetMagicLevelColor(int value)
    {
        int index = value + 1;
        return GetQualityColor(index);
    }
    /// <summary>
    /// Looks the magic up through DataManager.gameConfig rather than this instance and checks only
    /// its first kind. An unknown magicId throws in GetMagicSysConfigBySysId.
    /// </summary>
    public bool ISAllMagic(int magicId)
    {
        return DataManager.gameConfig.GetMagicSysConfigBySysId(magicId).kinds[0] == MagicType.全体;
    }
    /// <summary>
    /// Offsets by two, so treasure level 0 uses quality 2, the second color.
    /// </summary>
    public string GetTreasureLevelColor(int value)
    {
        int index = value + 2;
        return GetQualityColor(index);
    }
    #endregion

    #region 谋略
    /// <summary>
    /// Uses value directly as a 0-based index and clamps it into talentDescList.
    /// </summary>
    public string GetTalentDesc(int value)
    {
        int index = value;
        int count = this.baseSysConfig.talentDescList.Count;
        if (index < 0)
        {
            index = 0;
        }
        if (index >= count)
        {
            index = count - 1;
        }
        return this.baseSysConfig.talentDescList[index];
    }
    #endregion

    #region 地形
    public bool BanTerrain(TerrainSysConfig config)
    {
        return BanTerrain(config.sysId);
    }
    /// <summary>
    /// Only the 悬崖 and 山脉 terrains are banned; every other terrain returns false.
    /// </summary>
    public bool BanTerrain(Terrain terrain)
    {
        if (terrain == Terrain.悬崖 ||
            terrain == Terrain.山脉
            )
        {
            return true;
        }
        return false;
    }
    #endregion

    #region gameEvent
    public bool IsEnter(EvdeRoEvent gameEvent)
    {
        return gameEvent == EvdeRoEvent.入口;
    }
    public bool IsHideGameEvent(GameEventSysConfig config)
    {
        return IsHideGameEvent(config.sysId);
    }
    public bool IsHideGameEvent(EvdeRoEvent gameEvent)
    {
        if (gameEvent == EvdeRoEvent.空地 ||
            gameEvent == EvdeRoEvent.出生)
        {
            return true;
        }
        return false;
    }

    public bool IsTreasureBox(EvdeRoEvent gameEvent)
    {
        return gameEvent == EvdeRoEvent.藏宝阁;
    }
    public bool IsExchange(EvdeRoEvent gameEvent) 
    {
        return gameEvent == EvdeRoEvent.酒馆;
    }

    /// <summary>
    /// True only for an 空地 event on a terrain that BanTerrain does not ban.
    /// </summary>
    public bool IsCreateEvent(EvdeRoEvent gameEvent, Terrain terrain)
    {
        if (gameEvent == EvdeRoEvent.空地)
        {
            if (BanTerrain(terrain))
            {
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the position of the terrain's config in terrainSysList, or -1 if IndexOf finds no
    /// matching entry.
    /// </summary>
    public int GetTerrainIndex(Terrain terrain)
    {
        TerrainSysConfig config = GetTerrainSysConfigBySysId(terrain);
        return terrainSysList.IndexOf(config);
    }
    public int GetGameEventIndex(EvdeRoEvent gameEvent)
    {
        GameEventSysConfig config = GetGameEventSysConfigBySysId(gameEvent);
        return gameEventSysList.IndexOf(config);
    }

    /// <summary>
    /// Pages are 1-based with 13 entries each; with 30 events, page 3 starts at 26 and returns 4
    /// entries. Page 0, or a page starting beyond Count, gives GetRange a negative index or count
    /// and throws.
    /// </summary>
    public List<GameEventSysConfig> GetGameEventSysList(int page)
    {
        page--;
        var list = new List<GameEventSysConfig>();
        int pageSize = 13;
        int count;
        for (int i = 0; i < gameEventSysList.Count; i++)
        {
            list.Add(gameEventSysList[i]);
        }
        count = list.Count - page * pageSize;
        if(count > pageSize)
        {
            count = pageSize;
        }
        list = list.GetRange(page * pageSize, count);
        return list;
    }
    #endregion

    /// <summary>
    /// 根据才能表sysId和等级获取描述
    /// </summary>
    public string GetTalentDesc(TalentType talentSysId , int talentLevel)
    {
        TalentSysConfig talentSysConfig = GetTalentSysConfigBySysId(talentSysId);
        string desc = talentSysConfig.desc;
        // Level 0 is treated as level 1 and so uses levelEffects[0]. Any other level n reads
        // levelEffects[n - 1], which must exist.
        int index = talentLevel;
        if (index == 0)
        {
            index = 1;
        }
        // With no level effects the raw desc is returned unformatted. Otherwise the effect number
        // replaces the {0} placeholder; for example, effect 15 turns a desc containing {0}% into
        // 15%.
        if (talentSysConfig.levelEffects.Count != 0)
        {
            int effect = talentSysConfig.levelEffects[index - 1];
            string effectStr = string.Format("{0}", effect);
            if (talentSysConfig.levelEffects.Count > 0)
            {
                desc = string.Format(desc, effectStr);
            }
        }
        return desc;
    }

    #region 常规
    /// <summary>
    /// Maps a count to one of 11 band descriptions: 1-4 reads entry 0, 5-9 entry 1, and so on up to
    /// 10000-99999 at entry 9. Everything else, including 0, negatives and 100000 or more, falls
    /// through to entry 10.
    /// </summary>
    public string GetNumberDesc(int num)
    {
        if (num >= 1 && num <= 4)
            return baseSysConfig.numberDescList[0];
        if (num >= 5 && num <= 9)
            return baseSysConfig.numberDescList[1];
        if (num >= 10 && num <= 24)
            return baseSysConfig.numberDescList[2];
        if (num >= 25 && num <= 49)
            return baseSysConfig.numberDescList[3];
        if (num >= 50 && num <= 99)
            return baseSysConfig.numberDescList[4];
        if (num >= 100 && num <= 249)
            return baseSysConfig.numberDescList[5];
        if (num >= 250 && num <= 499)
            return baseSysConfig.numberDescList[6];
        if (num >= 500 && num <= 999)
            return baseSysConfig.numberDescList[7];
        if (num >= 1000 && num <= 9999)
            return baseSysConfig.numberDescList[8];
        if (num >=10000 && num <= 99999)
            return baseSysConfig.numberDescList[9];
        return baseSysConfig.numberDescList[10];
    }
    #endregion
    #endregion
    #region day event

    /// <summary>
    /// Uses the random number directly as a DayEventId key, so it relies on dayNoneEventMap holding
    /// ids 0 through Count - 1. Any gap makes the indexer throw.
    /// </summary>
    public DayEventSysConfig GetRandomDayNoneEvent()
    {
        int n = UnityEngine.Random.Range(0, dayNoneEventMap.Count);
        return dayNoneEventMap[(DayEventId)n];
    }
    /// <summary>
    /// Draws from the full list, which includes the entries also kept in dayNoneEventMap.
    /// </summary>
    public DayEventSysConfig GetRandomDayEvent()
    {
        int n = UnityEngine.Random.Range(0,dayEventSysList.Count);
        return dayEventSysList[n];
    }
    public DayEventSysConfig GetDayEventBySysId(DayEventId sysId)
    {
        return dayEventMap[sysId];
    }
    #endregion
    #region 娱乐台词
    /// <summary>
    /// Returns a random entry from the sentence list; an empty list makes index 0 throw.
    /// </summary>
    public string GetSentence()
    {
        return this.baseSysConfig.sentence[UnityEngine.Random.Range(0, this.baseSysConfig.sentence.Count)];
    }
    #endregion
    #region 难度
    /// <summary>
    /// 1-based with no clamping: diff 1 reads entry 0, and diff must stay between 1 and the list
    /// length.
    /// </summary>
    public string GetDiffDesc(int diff)
    {
        diff--;
        return this.baseSysConfig.bigPointDiffDesc[diff];
    }
    /// <summary>
    /// Shifts by two and clamps the low end to 0, so diff 1 and diff 2 both read the first color.
    /// Past the end it returns the fixed hex string 666666 instead of clamping.
    /// </summary>
    public string GetDiffDescColor(int diff)
    {
        diff -= 2;
        if(diff < 0) {
            diff = 0;
        }
        if(diff >= this.baseSysConfig.qualityColorList.Count)
        {
            return "666666";
        }
        return this.baseSysConfig.qualityColorList[diff];
    }
    #endregion

    #region 豆子等级
    /// <summary>
    /// 1-based like GetDiffDesc: level 1 reads entry 0, with no clamping.
    /// </summary>
    public string GetBeansDesc(int level)
    {
        level--;
        return this.baseSysConfig.beansDesc[level];
    }
    #endregion
}

/// <summary>
/// Init builds one of these for each cipher key, copying type and award from its CipherSysConfig.
/// </summary>
public class CipherInfo
{
    public CipherType type;
    public int award;
}
