/*
 * Stores and changes the game's saved state through static methods over tables that are read and
 * written with DBManager. It covers setting up a new run, building the map for each gate,
 * exploring tiles and paying their rewards, battles and their settlement, currencies, soldiers,
 * talents and per-run statistics, plus a small tile editor. Most methods fetch the tables they
 * need by TableName, change fields in place, save with DBManager.Sava and announce the change
 * through EventCenter.Broadcast. Public actions such as PlayGame, NewDay, ProbeTile, DrawBox and
 * Settlement call private helpers that often change a table without saving it, and leave the save
 * to the action that called them. Random choices come from UnityEngine.Random, whose integer Range
 * excludes its upper bound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;

public class DataManager
{
    /// <summary>
    /// Helper objects shared by nearly every method below for config lookups and derived values;
    /// Init prepares all four before the saved tables are loaded.
    /// </summary>
    public static UserData userData = new UserData();
    public static DivData divData = new DivData();
    public static AIData aiData = new AIData();
    public static GameConfig gameConfig = new GameConfig();

    /// <summary>
    /// Order matters: gameConfig and DBManager are set up before the data helpers, and InitTables
    /// runs last so it reads tables only after DBManager.Init.
    /// </summary>
    public static void Init()
    {
        gameConfig.Init();
        DBManager.Init();
        userData.Init();
        divData.Init();
        aiData.Init();
        InitTables();
    }

    /// <summary>
    /// Copies values by reflection: each public field of the source is written into a public
    /// instance field of the same name on the target, and the null-conditional call skips names the
    /// target lacks; FieldInfo.SetValue throws when a same-named field has an incompatible type.
    /// </summary>
    public static void Overwrite(object form, object objectToOverwrite)
    {
        Type type = form.GetType();
        Type target = objectToOverwrite.GetType();
        FieldInfo[] fields = type.GetFields();
        foreach (FieldInfo field in fields)
        {
            target.GetField(field.Name, BindingFlags.Public | BindingFlags.Instance)?.SetValue(objectToOverwrite, field.GetValue(form));
        }
    }


    //初始化数据库
    public static void InitTables()
    {
        //-------------从数据库中取出各种数据-----------
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        // On first launch no UserTable exists, and that one check decides whether all nine tables
        // are created together with defaults; on later starts the same tables are read back and
        // broadcast so listeners begin from stored state.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        FightTable fightTable = DBManager.GetTable<FightTable>(TableName.FightTable);
        DivTable divTable = DBManager.GetTable<DivTable>(TableName.DivTable);
        RebelTable rebelTable = DBManager.GetTable<RebelTable>(TableName.RebelTable);
        // DataTable rows are keyed: user holds best values, game holds the current run and total
        // holds sums over runs, which is how UpdateDataGame uses them.
        DataTable dataUserTable = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.user);
        DataTable dataGameTable = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        DataTable dataTotalTable = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.total);
        SettingTable settingTable = DBManager.GetTable<SettingTable>(TableName.SettingTable);
        //-------------如果有空的就新建一张-----------
        if (userTable == null)
        {
            userTable = new UserTable();
            // In the editor a new profile starts with 1000 diamonds; builds start with the
            // UserTable default.
            if(Utility.IsEditor())
            {
                userTable.diamondNum = 1000;
            }
            mapTable = new MapTable();
            divTable = new DivTable();
            fightTable = new FightTable();
            dataUserTable = new DataTable();
            dataGameTable = new DataTable();
            dataTotalTable = new DataTable();
            rebelTable = new RebelTable();
            settingTable = new SettingTable();
            // openGuide starts true, so a new profile begins with the guide enabled.
            settingTable.openGuide = true;
        
            //保存到数据库
            DBManager.Sava(userTable);
            DBManager.Sava(mapTable);
            DBManager.Sava(fightTable);
            DBManager.Sava(divTable);
            DBManager.Sava(dataUserTable);
            DBManager.Sava(dataGameTable);
            DBManager.Sava(dataTotalTable);
            DBManager.Sava(rebelTable);
            DBManager.Sava(settingTable);
        }

        //------------刷新数据-----------
        List<HeroTable> heroTables = DBManager.GetTableList<HeroTable>(TableName.HeroTable);
        EventCenter.Broadcast(GameEvent.HerosChange, heroTables);
     
        List<MapGoOnTable> mapGoOnTables = DBManager.GetTableList<MapGoOnTable>(TableName.MapGoOnTable);
        // SolveTeamBug runs on the current map hero before MapTableChange is broadcast, so
        // listeners receive at most one non-hired soldier per config level from 1 to 6.
        SolveTeamBug(mapTable.hero);
        EventCenter.Broadcast(GameEvent.MapGoOnChange, mapGoOnTables);
 
        EventCenter.Broadcast(GameEvent.UserTableChange, userTable);
        EventCenter.Broadcast(GameEvent.DivTableChange, divTable);
        EventCenter.Broadcast(GameEvent.MapTableChange, mapTable);
        EventCenter.Broadcast(GameEvent.FightChange, fightTable);
        EventCenter.Broadcast(GameEvent.DataUserChange, dataUserTable);
        EventCenter.Broadcast(GameEvent.DataGameChange, dataGameTable);
        EventCenter.Broadcast(GameEvent.DataTotalChange, dataTotalTable);
        EventCenter.Broadcast(GameEvent.RebelChange, rebelTable);
        EventCenter.Broadcast(GameEvent.SettingTableChange, settingTable);
    }

    public static void NextStep()
    {
        // Advances the guide by one step; this method sets no upper bound on the counter.
        SettingTable table = DBManager.GetTable<SettingTable>(TableName.SettingTable);
        table.guideStep++;
        DBManager.Sava(table);
    }

    public static bool GetCipher(string key)
    {
        // Returns true only when a reward was granted, and every path ends with exactly one popup
        // showing msg. The key is added to userTable.ciphers before the reward is paid, so a
        // second attempt with the same key gets the already-claimed message.
        bool sccuess = false;
        string msg = null;
        
        if (string.IsNullOrEmpty(key))
        {
            msg = "请输入礼包码";
        }
        else
        {
            // HasCipher returns the reward definition for a known key, or null, which leads to the
            // not-found message.
            CipherInfo cipherInfo = gameConfig.HasCipher(key);
            if (cipherInfo != null)
            {
                UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
                if (userTable.ciphers.Contains(key))
                {
                    msg = "已经领取过了";
                }
                else
                {
                    userTable.ciphers.Add(key);
                    int award = cipherInfo.award;
                    // s1 grants diamonds and s2 grants energy; for energy the popup also reports
                    // the balance read back after GetEnergy has added the award.
                    if(cipherInfo.type == CipherType.s1)
                    {
                        GetDiamond(cipherInfo.award);
                        msg = string.Format("领取成功获得[color=#{0}]{1}玉石[/color]", "2FFAE5", award);
                        sccuess = true;
                    }
                    else if (cipherInfo.type == CipherType.s2)
                    {
                        GetEnergy(award);
                        int nowEnergy = userData.GetEnergy();
                        msg = string.Format("领取成功获得[color=#{0}]{1}能源[/color]\n(当前拥有[color=#{2}]{3}点[/color][color=#{4}]能源[/color])", "02E702", award, "02E702", nowEnergy,"D9C921");
                        sccuess = true;
                    }
                    else
                    {
                        msg = "发生未知的错误!";
                    }
                }
            }
            else
            {
                msg = "奖品码不存在!";
            }
        }

        // Shown for every outcome, including an empty key; the popup size argument is fixed at
        // 150.
        UIManager.Instance.ShowPopup_Probe(msg, true, 150);

        return sccuess;
    }

    public static void SetAutoFight(bool auto)
    {
        SettingTable table = DBManager.GetTable<SettingTable>(TableName.SettingTable);
        table.autoFight = auto;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.AutoFightChange);
    }

    public static void SetMusicMute(bool mute)
    {
        SettingTable table = DBManager.GetTable<SettingTable>(TableName.SettingTable);
        table.musicMute = mute;
        DBManager.Sava(table);
    }

    public static void SetNoReportData()
    {
      
    }

    public static void LookADGetDiamond()
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        // Only the timestamp changes; it is stored when the user table is next saved.
        userTable.lookDiamondTime = Utility.GetNowTime();
    }


    /// <summary>
    /// Clamps both the single grant and the resulting balance at 999999: a balance of 999990 plus
    /// 20 becomes 999999, while DiamondChange and the run statistic receive the grant after the
    /// first clamp, here 20.
    /// </summary>
    public static void GetDiamond(int num)
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        if (num > 999999)
        {
            num = 999999;
        }
        userTable.diamondNum = userTable.diamondNum + num;
        if (userTable.diamondNum >= 999999)
        {
            userTable.diamondNum = 999999;
        }
        DBManager.Sava(userTable);
        EventCenter.Broadcast(GameEvent.DiamondChange,num);
        UpdataGetDiamond(num);
    }

    /// <summary>
    /// Deducts and broadcasts the negative change but does not save, so callers such as DrawBox,
    /// ResetTalent and RecoverMagicValue save the user table right after calling it.
    /// </summary>
    private static void UseDiamond(int num)
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        userTable.diamondNum = userTable.diamondNum - num;
        EventCenter.Broadcast(GameEvent.DiamondChange, -num);
    }

    /// <summary>
    /// Caps a single grant at 999999, but unlike GetDiamond it leaves the stored energy total
    /// uncapped; the run's getEnergy statistic grows by the same amount.
    /// </summary>
    private static void GetEnergy(int num)
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        if (num > 999999)
        {
            num = 999999;
        }
        userTable.energy = userTable.energy + num;
        DBManager.Sava(userTable);
        EventCenter.Broadcast(GameEvent.EnergyChang, num);
        UpdataGetEnergy(num);
    }

    //获得10的倍数能源
    private static void GetEnergyByGate10()
    {
        // Pays an energy supply on every tenth round gate from 40 on. The amount is the userData
        // base plus perfectNum, the perfect explorations since the last payout, doubled in custom
        // mode: base 5 with 3 perfects in custom mode gives (5 + 3) * 2 = 16. perfectNum is reset
        // before the grant, and the map table is saved by the callers of CreateMapData.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int gate = GetRoundGate();
        if (gate < 40)
        {
            return;
        }
        if (gate % 10 == 0)
        {
            int energy = userData.GetEnergyByGate10() + mapTable.perfectNum;
            if (mapTable.custom)
            {
                energy *= 2;
            }
            mapTable.perfectNum = 0;
            GetEnergy(energy);
            int nowEnergy = (int)DBManager.GetTable<UserTable>(TableName.UserTable).energy;
            UIManager.Instance.ShowPopup_Probe(string.Format("[size=60][color=#{0}]能源补给[/color][/size]\n获得[color=#{1}]{2}点[/color][color=#{3}]能源[/color]\n(当前拥有[color=#{4}]{5}点[/color][color=#{6}]能源[/color])", "FD3FEA", "02E702", energy, "D9C921", "02E702", nowEnergy,"D9C921"));
        }
    }

    /// <summary>
    /// From round gate 31 on, each perfect exploration pays 1 energy (2 in custom mode) at once and
    /// also raises perfectNum, which increases the next gate-10 payout. Returns the amount paid, or
    /// 0 below gate 31 so ProbeTile can leave out the energy line.
    /// </summary>
    private static int GetEnergyByPerfect()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int gate = GetRoundGate();
        if (gate < 31)
        {
            return 0;
        }
        int energy = 1;
        if (mapTable.custom)
        {
            energy *= 2;
        }
        mapTable.perfectNum++;
        GetEnergy(energy);
        return energy;
    }

  

    //初始化军团
    public static void InitHero(int heroSysId)
    {
        // Creates the stored hero for heroSysId. The config is serialized with JsonUtility and
        // read back into a new HeroTable to copy matching fields, the four stats are then set from
        // the config, and OverwriteHero fills magic value, mobility and reinforce time. Each
        // starting soldier gets a new id, in list order, and its id fills sites in that order
        // before the list is padded to ten slots.
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        HeroSysConfig sysConfig = gameConfig.GetHeroSysConfigBySysId(heroSysId);
        HeroTable newHero = new HeroTable();
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(sysConfig), newHero);

        //如果是测试数据，就增加所有法术
        if (heroSysId == 999)
        {
            
            gameConfig.magicSysList.ForEach(c =>
            {
                if (!newHero.magics.Contains(c.sysId))
                {
                    newHero.magics.Add(c.sysId);
                }
            });
            //全部基础天赋
            gameConfig.talentSysList.ForEach(c =>
            {
                TalentInfo info = new TalentInfo();
                info.sysId = c.sysId;
                info.level = 3;
                newHero.talents.Add(info);
            });
            //全部法宝
            gameConfig.treasureSysList.ForEach(c =>
            {
                if (!newHero.treasures.Contains(c.sysId))
                {
                    newHero.treasures.Add(c.sysId);
                }
            });
        }
        newHero.attack = sysConfig.attack;
        newHero.def = sysConfig.def;
        newHero.magic = sysConfig.magic;
        newHero.knowledge = sysConfig.knowledge;

        OverwriteHero(newHero);

        newHero.player = true;
        newHero.type = HeroType.Player;
        //初始化玩家士兵
        List<SoliderInfo> soliders = newHero.soliders;
        List<int> sites = newHero.sites;
        for (int i = 0; i < soliders.Count; i++)
        {
            // Soldier ids come from one counter on the user table, which GetSolider and BuySolider
            // also advance, so ids stay unique across heroes and recruits.
            userTable.soliderTotalId++;
            SoliderInfo soliderInfo = soliders[i];
            soliderInfo.id = userTable.soliderTotalId;
            sites.Add(soliderInfo.id);
        }
        // SetSoliderTag sorts the soldier list, but sites were filled before the sort, so the slot
        // order keeps the config order.
        SetSoliderTag(soliders);
        AddEmptySite(sites);
        DBManager.Sava(userTable);
        DBManager.Sava(newHero);

        List<HeroTable> heroTables = new List<HeroTable>();
        heroTables.Add(newHero);
        EventCenter.Broadcast(GameEvent.HerosChange, heroTables);
        EventCenter.Broadcast(GameEvent.UserTableChange, userTable);
    }

    /// <summary>
    /// Returns true only when the hero is newly unlocked. A cost of 0 unlocks for free; otherwise
    /// the diamond balance must cover the cost, or false is returned with nothing changed. A hero
    /// that UnlockHero already reports as unlocked gets a popup and false.
    /// </summary>
    public static bool GetHero(int heroSysId)
    {
        if (!userData.UnlockHero(heroSysId))
        {
            UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
            int cost = gameConfig.GetHeroSysConfigBySysId(heroSysId).cost;
            if (cost > 0)
            {
                if (userData.GetDiamondNum() >= cost)
                {
                    UseDiamond(cost);
                }
                else
                {
                    return false;
                }
            }
            userTable.unlockHeros.Add(heroSysId);
            DBManager.Sava(userTable);
            EventCenter.Broadcast(GameEvent.UserTableChange, userTable);
            if (cost > 0)
            {
                EventCenter.Broadcast(GameEvent.DiamondChange,-cost);
            }
            return true;
        }

        UIManager.Instance.ShowPopup("已解锁");
        return false;
    }

    /// <summary>
    /// Fixed diamond price of one ten-soldier draw, read by Dia10Take.
    /// </summary>
    public static int GetDrawCostDia()
    {
        return 10;
    }

    /// <summary>
    /// Fixed gold price of the same draw, read by Gold10Take.
    /// </summary>
    public static int GetDrawCostGold()
    {
        return 100000;
    }

    /// <summary>
    /// 数据库提取重生
    /// </summary>
    public static void Rebirth()
    {

        // Restarts the run's hero in place rather than creating a new one: treasures, talents and
        // pending talent offers are cleared, spells are cut back to 101, level, luck and
        // experience return to start values, and each of the four stats keeps a tenth by integer
        // division, so 57 attack becomes 5. Map economy and boxes are reset and a new map is
        // built. mapTable.gate is not reset, so CreateMapData moves on to the next gate.
        BroadcastAsideMsg("[color=#666666]--------------- 华丽的分割线 ---------------[/color]");
        BroadcastAsideMsg("你坠入了轮回门,一阵天旋地转,");
        BroadcastAsideMsg("当你醒来后你发现自己忘记了之前的所有一切！");
        BroadcastAsideMsg("[color=#F22425]轮回重生[/color]");
        BroadcastAsideMsg("[color=#F22425]等级丢失[/color]");
        BroadcastAsideMsg("[color=#F22425]天赋丢失[/color]");
        BroadcastAsideMsg("[color=#F22425]法术丢失[/color]");
        BroadcastAsideMsg("[color=#F22425]法宝丢失[/color]");
        BroadcastAsideMsg("[color=#F22425]队伍等级丢失[/color]");

        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        HeroTable hero = mapTable.hero;
        int sysId = hero.sysId;
        //清空法宝
        hero.treasures.Clear();
        //调用清空数据
        hero.magics.Clear();
        hero.magics.Add(101);
        //清空技能
        hero.talents.Clear();
        hero.newTalents.Clear();
        //降级士兵
        List<SoliderInfo> soliders = mapTable.hero.soliders;
        // Only non-hired soldiers are downgraded: a soldier whose config level is above 2 drops to
        // level 0, any other returns to its config level. Hired soldiers keep their level.
        for (int i = 0; i < soliders.Count; i++)
        {
            SoliderInfo info = soliders[i];
            if (!info.hire)
            {
                SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(info.sysId);
                if (soliderSysConfig.level > 2)
                {
                    info.level = 0;
                }
                else
                {
                    info.level = soliderSysConfig.level;
                }
            }
        }
        hero.level = 1;
        hero.lucky = 0;
        hero.exp = 0;
        hero.talentPoint = 1;
        hero.attack = (int)hero.attack / 10;
        hero.def = (int)hero.def / 10;
        hero.magic = (int)hero.magic / 10;
        hero.knowledge = (int)hero.knowledge / 10;
        BroadcastAsideMsg(string.Format("[color=#{0}]继承{1}点攻击[/color]", "02E702", hero.attack));
        BroadcastAsideMsg(string.Format("[color=#{0}]继承{1}点防御[/color]", "02E702", hero.def));
        BroadcastAsideMsg(string.Format("[color=#{0}]继承{1}点智力[/color]", "02E702", hero.magic));
        BroadcastAsideMsg(string.Format("[color=#{0}]继承{1}点知识[/color]", "02E702", hero.knowledge));
        // Magic value is computed after knowledge has been cut, so the refill matches the new,
        // lower maximum.
        hero.magicValue = userData.GetMaxMagicValue(hero);
        hero.mobility = 3;
        hero.reinforceTime = 7;
        hero.sysId = sysId;
        mapTable.goldOre = 0;
        mapTable.perfectNum = 0;
        mapTable.goldNum = 5000;
        mapTable.magicBookNum = 0;
        mapTable.beardLevel = 1;
        mapTable.dayEventId = DayEventId.山;
        mapTable.attack = 0;
        mapTable.def = 0;
        // CreateSolider_New sizes enemies from totalPower, so halving it shrinks the next enemies;
        // the FreshDayEvent call below adds one day's growth back.
        mapTable.totalPower = mapTable.totalPower/2;
        ResetMap11_29();
        ResetBoxs();
        FreshExchangeData();
        FreshDayEvent();
        CreateMapData();
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.MapTableChange, mapTable);
        EventCenter.Broadcast(GameEvent.PlayGame);
       
    }

    /// <summary>
    /// Returns false with nothing changed when gold is short; otherwise it pays 100000 gold, runs
    /// the ten draws, saves the map and refreshes the best-power record.
    /// </summary>
    public static bool Gold10Take()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int cost = GetDrawCostGold();
        if (userData.GetGoldNum() >= cost)
        {
            mapTable.goldNum = mapTable.goldNum - cost;
            Draw10Take();
            EventCenter.Broadcast(GameEvent.SoliderNumChange);
            EventCenter.Broadcast(GameEvent.GoldChange, -cost);
            DBManager.Sava(mapTable);
            UpdateMaxPower_Game();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same flow paid with 10 diamonds; the user table is saved after the draw so the deduction is
    /// stored.
    /// </summary>
    public static bool Dia10Take()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        int cost = GetDrawCostDia();
        if (userData.GetDiamondNum() >= cost)
        {
            userTable.diamondNum = userTable.diamondNum - cost;
            Draw10Take();
            EventCenter.Broadcast(GameEvent.DiamondChange, -cost);
            DBManager.Sava(mapTable);
            DBManager.Sava(userTable);
            UpdateMaxPower_Game(); return true;
        }
        return false; 
    }

    /// <summary>
    /// Rerolls the tavern offers for gold; the diamond variant below differs only in currency and
    /// in which table it saves.
    /// </summary>
    public static bool GoldFreshExchange()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int cost = GetFreshCostGold();
        if (userData.GetGoldNum() >= cost)
        {
            mapTable.goldNum = mapTable.goldNum - cost;
            FreshExchangeData();
            EventCenter.Broadcast(GameEvent.GoldChange,-cost);
            DBManager.Sava(mapTable);
            return true;
        }
        return false;
    }

    public static bool DiaFreshExchange()
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        int cost = GetFreshCostDia();
        if (userData.GetDiamondNum() >= cost)
        {
            userTable.diamondNum = userTable.diamondNum - cost;
            FreshExchangeData();
            EventCenter.Broadcast(GameEvent.DiamondChange, -cost);
            DBManager.Sava(userTable);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rerolls the current day event for gold; GameDaysChange is broadcast too so day listeners
    /// receive the new event.
    /// </summary>
    public static bool GoldFreshDayEvent()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int cost = GetFreshCostGold();
        if (userData.GetGoldNum() >= cost)
        {
            mapTable.goldNum = mapTable.goldNum - cost;
            FreshDayEvent();
            EventCenter.Broadcast(GameEvent.GoldChange, -cost);
            EventCenter.Broadcast(GameEvent.GameDaysChange);
            DBManager.Sava(mapTable);
            return true;
        }
        return false;
    }

    public static bool DiaFreshDayEvent()
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        int cost = GetFreshCostDia();
        if (userData.GetDiamondNum() >= cost)
        {
            userTable.diamondNum = userTable.diamondNum - cost;
            FreshDayEvent();
            EventCenter.Broadcast(GameEvent.DiamondChange, -cost);
            EventCenter.Broadcast(GameEvent.GameDaysChange);
            DBManager.Sava(userTable);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Diamond price of rerolling the tavern or the day event.
    /// </summary>
    public static int GetFreshCostDia()
    {
        return 1;
    }

    /// <summary>
    /// Gold price of the same rerolls.
    /// </summary>
    public static int GetFreshCostGold()
    {
        return 10000;
    }


    /// <summary>
    /// Builds a six-slot pool from the hero's non-hired soldiers in list order, with weights 20,
    /// 20, 20, 20, 13 and 7; slots left over keep sysId 0. Each of the ten draws adds soldiers to
    /// the drawn type and one line to the popup, and draws whose config lookup returns null add
    /// nothing.
    /// </summary>
    private static void Draw10Take()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int[] soliderSysIds = new int[6];
        List<int> exiSysIds = new List<int>();
        mapTable.hero.soliders.ForEach(s =>
        {
            if (!s.hire)
            {
                exiSysIds.Add(s.sysId);
            }
        });
        for (int i = 0; i < exiSysIds.Count; i++)
        {
            soliderSysIds[i] = exiSysIds[i];
        }
        int[] percent = new int[] { 20, 20, 20, 20, 13, 7 };
        LuckyDraw.Start(soliderSysIds, percent);
        int max = 10;
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(string.Format("[size=60][color=#{0}]玉石10连抽[/color][/size]\n", "D9C921"));
        for (int i = 0; i < max; i++)
        {
            int soliderSysId = LuckyDraw.DrawOne();
            SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(soliderSysId);
            if (soliderSysConfig != null)
            {
                // The count per draw is the hero's minimum daily production for that soldier, so
                // types with higher production give larger draws.
                SoliderInfo soliderInfo = userData.GetSoliderInfoBySysId(soliderSysId);
                string qualityColor = gameConfig.GetQualityColor(soliderSysConfig.level);
                int addNum = userData.GetSoliderDayProductionLimitMin(mapTable.hero, soliderInfo);
                // The last line has no trailing newline so the popup text does not end with an
                // empty line.
                if (i == max-1)
                {
                    stringBuilder.Append(string.Format("[color=#{0}]{1}[/color][color=#{2}]+{3}[/color]", qualityColor, soliderSysConfig.name, "02E702", addNum));
                }
                else
                {
                    stringBuilder.Append(string.Format("[color=#{0}]{1}[/color][color=#{2}]+{3}[/color]\n", qualityColor, soliderSysConfig.name, "02E702", addNum));
                }
                AddSoliderNum(soliderInfo, addNum, true);
            }
        }
        UIManager.Instance.ShowPopup_Probe(stringBuilder.ToString());
        EventCenter.Broadcast(GameEvent.SoliderNumChange);

    }



    /// <summary>
    /// Swaps two slots of the stored hero only outside custom mode, and swaps the same two slots on
    /// the map hero whenever a run is in progress. Both indexes must be valid for sites, which
    /// holds ten slots after AddEmptySite. Each index is broadcast so both slot views refresh.
    /// </summary>
    public static void ChangeSoliderSite(int heroSysId, int index1, int index2)
    {
        HeroTable heroTable = userData.GetHeroBySysId(heroSysId);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (!mapTable.custom)
        {
            if (heroTable != null)
            {
                List<int> sites = heroTable.sites;
                int tmpId1 = sites[index1];
                int tmpId2 = sites[index2];

                sites[index1] = tmpId2;
                sites[index2] = tmpId1;
                DBManager.Sava(heroTable);
            }
        }
        if (mapTable != null && mapTable.hero != null && mapTable.playing)
        {
            int tmpId1 = mapTable.hero.sites[index1];
            int tmpId2 = mapTable.hero.sites[index2];
            mapTable.hero.sites[index1] = tmpId2;
            mapTable.hero.sites[index2] = tmpId1;
            DBManager.Sava(mapTable);
        }
        EventCenter.Broadcast(GameEvent.SoliderSiteChange, index1);
        EventCenter.Broadcast(GameEvent.SoliderSiteChange, index2);
    }

    /// <summary>
    /// Does nothing when gold is already 0 and floors the result at 0, so 300 gold with lossNum 500
    /// leaves 0.
    /// </summary>
    public static void StealGold(int lossNum)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.goldNum == 0)
        {
            return;
        }
        mapTable.goldNum = mapTable.goldNum - lossNum;
        if (mapTable.goldNum < 0)
        {
            mapTable.goldNum = 0;
        }
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.GoldChange, -lossNum);
    }

    /// <summary>
    /// 士兵升级
    /// </summary>
    /// <param name="heroTable"></param>
    /// <param name="soliderInfo"></param>
    /// <returns></returns>
    public static bool UpSolider(HeroTable heroTable,SoliderInfo soliderInfo)
    {
        // Returns false at max level or when gold is short. A soldier raised from level 0 to 1
        // gets one day of production at once and the power record is refreshed, since
        // AddAllSoliderNum skips level-0 soldiers. Every successful upgrade also adds one to the
        // run's soliderLevel statistic.
        if (userData.IsSoliderMaxLevel(soliderInfo))
        {
            return false;
        }
        SoliderSysConfig config = gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        int nowGold = userData.GetGoldNum();
        int cost = userData.GetSoliderUpLevelCostGold(heroTable, soliderInfo);
        if (nowGold < cost)
        {
            return false;
        }
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.goldNum = mapTable.goldNum - cost;
        soliderInfo.level++;
        if (soliderInfo.level == 1)
        {
            AddSoliderNum(mapTable.hero, soliderInfo, true);
            UpdateMaxPower_Game();
        }
      
        //保存到数据库
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.GoldChange,-cost);
        EventCenter.Broadcast(GameEvent.SoliderChange, soliderInfo);
        UpdateSoliderLevel();
        return true;
    }

    //研究升级
    public static bool UpScience(ScienceSysConfig config,ScienceInfo info)
    {
        // Pays the energy price of the next level. A science with no ScienceInfo yet is created at
        // level 0, added to userTable.sciences and then raised to 1 like any other; the level
        // check and the price are both computed with the current info, null included.
        if(userData.IsMaxLevelScience(config,info))
        {
            return false;
        }
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        int energy = userData.CostEnergy(config, info);
        int nowEnergy = (int)userTable.energy;
        if (energy > nowEnergy)
        {
            return false;
        }
        if(info == null)
        {
            info = new ScienceInfo();
            info.sysId = config.sysId;
            userTable.sciences.Add(info);
        }
        info.level++;
        userTable.energy = userTable.energy - energy;
        DBManager.Sava(userTable);

        EventCenter.Broadcast(GameEvent.UserTableChange, userTable);
        EventCenter.Broadcast(GameEvent.ScienceChange);
        EventCenter.Broadcast(GameEvent.EnergyChang,-energy);
        return true;

    }

    /// <summary>
    /// Numbers duplicates so soldiers of the same type can be told apart. After SortSoliders orders
    /// by config level and then count, each sysId with two or more entries gets tags 1, 2 and so on
    /// in that order, while a type with a single entry keeps whatever tag it had. The list passed
    /// in is sorted in place.
    /// </summary>
    private static void SetSoliderTag(List<SoliderInfo> soliders)
    {
        SortSoliders(soliders);
        Dictionary<int, List<SoliderInfo>> sameMap = new Dictionary<int, List<SoliderInfo>>();
        soliders.ForEach(soliderInfo =>
        {
            if (!sameMap.ContainsKey(soliderInfo.sysId))
            {
                sameMap.Add(soliderInfo.sysId, new List<SoliderInfo>());
            }
            sameMap[soliderInfo.sysId].Add(soliderInfo);
        });
        foreach (var item in sameMap)
        {
            List<SoliderInfo> infos = item.Value;
            if (infos.Count > 1)
            {
                for (int i = 0; i < infos.Count; i++)
                {
                    infos[i].tag = i + 1;
                }
            }
        }
    }

    /// <summary>
    /// Pads sites with 0, the empty-slot value, up to ten entries; a list already at ten or more is
    /// left alone because num is then zero or negative.
    /// </summary>
    private static void AddEmptySite(List<int> sites)
    {
        int num = 10 - sites.Count;
        for (int i = 0; i < num; i++)
        {
            sites.Add(0);
        }
    }

    /// <summary>
    /// Shuffles occupied slots: each slot holding a soldier id swaps with a random slot, occupied
    /// or empty, so soldiers end up spread across all ten positions. Empty slots move only when
    /// picked as a partner.
    /// </summary>
    private static void RandomChangeSite(List<int> sites)
    {
        for (int i = 0; i < sites.Count; i++)
        {
            if (sites[i] != 0)
            {
                int index1 = i;
                int index2 = UnityEngine.Random.Range(0, sites.Count);
                if (index1 != index2)
                {
                    int index1_oldSoliderId = sites[index1];
                    int index2_oldSoliderId = sites[index2];
                    sites[index1] = index2_oldSoliderId;
                    sites[index2] = index1_oldSoliderId;
                }
            }
        }
    }

    //退出游戏
    public static void ExitGame()
    {
        // Ends a run in progress: playing is cleared and resurgence set, the run's statistics are
        // folded into the user and total records, and the map is stored as the hero's continue
        // snapshot. Calling it with no run in progress does nothing.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (!mapTable.playing)
        {
            return;
        }
        mapTable.playing = false;
        mapTable.resurgence = true;
        DBManager.Sava(mapTable);
        //广播退出游戏事件
        EventCenter.Broadcast(GameEvent.ExitGame);
        EventCenter.Broadcast(GameEvent.RecordTimeChang,false);
        //更新数据
        UpdateDataGame();
        //存储继续旅程数据
        SaveMapGonOnTable(mapTable);
    }

    /// <summary>
    /// Keeps one continue snapshot per hero sysId. The map and the game statistics are serialized
    /// with JsonUtility and read into the snapshot's own objects, so later changes to the live
    /// tables do not alter the stored snapshot. A hero without a snapshot gets a new one.
    /// </summary>
    private static void SaveMapGonOnTable(MapTable mapTable)
    {
        MapGoOnTable mapGoOnTable = userData.GetMapGoOnTableBySysId(mapTable.hero.sysId);
        if (mapGoOnTable == null)
        {
            mapGoOnTable = new MapGoOnTable();
            mapGoOnTable.mapTable = new MapTable();
            mapGoOnTable.dataTableGame = new DataTable();
        }
        DataTable dataTable = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        string mapTableJsonStr = JsonUtility.ToJson(mapTable);
        string dataTableGameJsonStr = JsonUtility.ToJson(dataTable);
        JsonUtility.FromJsonOverwrite(mapTableJsonStr, mapGoOnTable.mapTable);
        JsonUtility.FromJsonOverwrite(dataTableGameJsonStr, mapGoOnTable.dataTableGame);
        DBManager.Sava(mapGoOnTable);
        List<MapGoOnTable> MapGoOnTables = new List<MapGoOnTable>();
        MapGoOnTables.Add(mapGoOnTable);
        EventCenter.Broadcast(GameEvent.MapGoOnChange, MapGoOnTables);
    }

    //继续开始旅程
    public static void PlayGameByGoOn(int heroSysId)
    {
        // Restores the hero's snapshot into the live map and game statistics by the reverse JSON
        // copy, marks the run as playing and applies SolveTeamBug before saving. A snapshot must
        // exist for heroSysId.
        BroadcastAsideMsg("[color=#666666]--------------- 华丽的分割线 ---------------[/color]");
        BroadcastAsideMsg("继续旅程，究竟有怎样的冒险在等着呢?");
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        DataTable dataTable = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        MapGoOnTable mapGoOnTable = userData.GetMapGoOnTableBySysId(heroSysId);
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(mapGoOnTable.mapTable), mapTable);
        mapTable.playing = true;
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(mapGoOnTable.dataTableGame), dataTable);
        SolveTeamBug(mapTable.hero);
        DBManager.Sava(mapTable);
        DBManager.Sava(dataTable);
        EventCenter.Broadcast(GameEvent.MapTableChange, mapTable);
        EventCenter.Broadcast(GameEvent.PlayGame);
        EventCenter.Broadcast(GameEvent.RecordTimeChang, true);
    }

    /// <summary>
    /// Keeps one non-hired soldier per config level from 1 to 6 and marks any further non-hired
    /// soldiers of that level as hired. Hired soldiers get no daily production in AddSoliderNum and
    /// are removed after a battle once their count reaches 0. A null hero is ignored.
    /// </summary>
    public static void SolveTeamBug(HeroTable table)
    {
        if (table == null)
        {
            return;
        }
        List<SoliderInfo> soliders = table.soliders;
        SolveTeamBug(soliders, 1);
        SolveTeamBug(soliders, 2);
        SolveTeamBug(soliders, 3);
        SolveTeamBug(soliders, 4);
        SolveTeamBug(soliders, 5);
        SolveTeamBug(soliders, 6);
    }

    /// <summary>
    /// The first non-hired soldier of the level in list order stays; with two level-3 soldiers at
    /// positions 1 and 4, the one at 4 becomes hired.
    /// </summary>
    static void SolveTeamBug(List<SoliderInfo> soliders, int level)
    {
        List<SoliderInfo> solierList = new List<SoliderInfo>();
        for (int i = 0; i < soliders.Count; i++)
        {
            SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(soliders[i].sysId);
            if (soliderSysConfig.level == level && !soliders[i].hire)
            {
                solierList.Add(soliders[i]);
            }
        }
        if (solierList.Count > 1)
        {
            for (int i = 1; i < solierList.Count; i++)
            {
                solierList[i].hire = true;
            }
        }
    }

    //开始游戏
    public static void PlayGame(int heroId, bool isCustom = false, string heroName = "悟空", bool isUsePre = false)
    {
        // Starts a new run on the map table: counters and economy are reset, then the hero is
        // either copied from the stored HeroTable for heroId or, in custom mode, built from
        // scratch with all four stats at 1. Boxes, map pools, tavern and day event are refreshed
        // before CreateMapData builds the first map, and the game statistics are cleared before
        // the first continue snapshot is saved.
        BroadcastAsideMsg("[color=#666666]--------------- 华丽的分割线 ---------------[/color]");
        BroadcastAsideMsg("新的旅程，能否带来新的收获?");
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        //设置是自定义模式还是玩家模式
        mapTable.custom = isCustom;
        mapTable.playing = true;
        mapTable.resurgence = false;
        mapTable.lookExchange = false;
        mapTable.lookBoxs = false;
        mapTable.magicBookNum = 0;
        mapTable.goldNum = 5000;
        mapTable.totalPower = 0;
        mapTable.perfectNum = 0;
        mapTable.totalGoldNum = 0;
        mapTable.goldOre = 0;
        mapTable.days = 0;
        mapTable.gate = 0;
        mapTable.beardLevel = 1;
        mapTable.attack = 0;
        mapTable.def = 0;
        mapTable.hardOffsetNum = 0;
        var hero = new HeroTable();
        mapTable.hero = hero;
        bool create = true;
        if (!isCustom)
        {
            // The stored hero is copied through JSON into a fresh object, so changes during the
            // run do not reach the stored hero.
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(userData.GetHeroTable(heroId)), hero);
        }
        else
        {
            mapTable.customHeroName = heroName;
            hero.player = true;
            hero.type = HeroType.Player;
            hero.talentPoint = 1;
            hero.attack = 1;
            hero.def = 1;
            hero.magic = 1;
            hero.knowledge = 1;
            hero.magicValue = 10;
            int value = 6;
            // A custom hero starts with mobility 9 and reinforce time 13, which is 3 and 7 each
            // plus 6; reusing a previous line-up lowers them back to 3 and 7 below.
            hero.mobility = 3 + value;
            hero.reinforceTime = 7 + value;
            hero.sysId = heroId;
            hero.magics.Add(101);
            //生成十个空位
            for (int i = 0; i < 10; i++)
            {
                hero.sites.Add(0);
            }
            // With isUsePre, each non-hired soldier of the hero's last snapshot is recruited again
            // through GetSolider, walking the list backwards; isSkip stops GetSolider from probing
            // a tile or saving, so the user table is saved once afterwards.
            if (isUsePre)
            {
                MapGoOnTable mapGoOnTable = userData.GetMapGoOnTableBySysId(heroId);
                if(mapGoOnTable!=null)
                {
                    List<SoliderInfo> solders = mapGoOnTable.mapTable.hero.soliders;
                    int index = solders.Count - 1;
                    while (index >=0)
                    {
                        SoliderInfo soldier = solders[index];
                        if(!soldier.hire)
                        {
                            GetSolider(soldier.sysId, 0,true);
                        }
                        index--;
                    }
                    UserTable userTable =DBManager.GetTable<UserTable>(TableName.UserTable);
                    DBManager.Sava(userTable);
                    // create = false makes CreateMapData leave the gate at 1 instead of resetting
                    // it to 0 for custom mode, and gate 1 also applies ScienceBuffs.
                    create = false;
                    hero.mobility = 3;
                    hero.reinforceTime = 7;
                }
            }
        }
        //设置玩家角色参战阵地
        hero.camp = Camp.棋手2;
        mapTable.hero.lucky = 0;

        ResetMap11_29();
        ResetBoxs();
        FreshExchangeData();
        FreshDayEvent();
        // CreateMapData(true) sets gate to 0 in custom mode, so the first map is Map_0; in normal
        // mode the first map is gate 1 and ScienceBuffs runs.
        CreateMapData(create);
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.MapTableChange, mapTable);
        EventCenter.Broadcast(GameEvent.PlayGame);
        EventCenter.Broadcast(GameEvent.RecordTimeChang, true);
        // ClearDataGame ends by recording the new hero's power as the run's first maximum.
        ClearDataGame();
        SaveMapGonOnTable(mapTable);
    }

    /// <summary>
    /// Applies researched sciences when CreateMapData reaches round gate 1: gold capped at 999999,
    /// flat stat bonuses, random spells, low-level treasures, basic talents and soldier counts,
    /// then magic is refilled to the new maximum. Each granted item adds one aside message, and
    /// messages are printed under a heading only when there is at least one. Only gold is
    /// broadcast, and the map table is saved by the caller of CreateMapData.
    /// </summary>
    private static void ScienceBuffs()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int addGold = userData.GetScienceValue(ScienceType.增持);
        if (addGold > 999999)
        {
            addGold = 999999;
        }
        mapTable.goldNum = mapTable.goldNum + addGold;
        int addAttack = userData.GetScienceValue(ScienceType.攻击);
        int addDef = userData.GetScienceValue(ScienceType.防御);
        int addMagic = userData.GetScienceValue(ScienceType.法术);
        int addKnowledge = userData.GetScienceValue(ScienceType.知识);
        mapTable.hero.attack = mapTable.hero.attack + addAttack;
        mapTable.hero.def = mapTable.hero.def + addDef;
        mapTable.hero.magic = mapTable.hero.magic + addMagic;
        mapTable.hero.knowledge = mapTable.hero.knowledge + addKnowledge;
        List<string> addContents = new List<string>();

        int magicNum = userData.GetScienceValue(ScienceType.法术);
        if (magicNum > 0)
        {
            List<MagicSysConfig> studyMagic = userData.GetStudyMagic(mapTable.hero, false);
            if (studyMagic.Count > 0)
            {
                // Spells are drawn without replacement from the learnable list, so fewer are
                // granted when the science value exceeds the list size.
                for (int i = 0; i < magicNum; i++)
                {
                    if (studyMagic.Count == 0)
                    {
                        break;
                    }
                    int index = UnityEngine.Random.Range(0, studyMagic.Count);
                    MagicSysConfig magicSysConfig = studyMagic[index];
                    studyMagic.RemoveAt(index);
                    if (GetMagic(magicSysConfig.sysId))
                    {
                        string color = gameConfig.GetMagicLevelColor(magicSysConfig.level);
                        addContents.Add(string.Format("习得[color=#{0}]{1}[/color][color=#{2}]法术[/color]", color, magicSysConfig.name, "D9C921"));
                    }
                }
            }
        }
        int treasure = userData.GetScienceValue(ScienceType.宝物);
        if (treasure > 0)
        {
            // A treasure draw may repeat one already owned; GetTreasure then returns false and no
            // message is added.
            for (int i = 0; i < treasure; i++)
            {
                TreasureSysConfig config = userData.GetRandomLowTreasure();
                if (config != null && GetTreasure(mapTable.hero, config.sysId, false))
                {
                    string qualityColor = gameConfig.GetTreasureLevelColor(config.level);
                    addContents.Add(string.Format("获得[color=#{0}]{1}[/color]", qualityColor, config.name));
                }
            }
        }


        int talentNum = userData.GetScienceValue(ScienceType.天赋);
        if (talentNum > 0)
        {
            List<TalentSysConfig> studyTalent = userData.GetUnStudyTalent(mapTable.hero);
            if (studyTalent.Count > 0)
            {
                for (int i = 0; i < talentNum; i++)
                {
                    if (studyTalent.Count == 0)
                    {
                        break;
                    }
                    int index = UnityEngine.Random.Range(0, studyTalent.Count);
                    TalentSysConfig talentSysConfig = studyTalent[index];
                    studyTalent.RemoveAt(index);
                    OnUpTalent(talentSysConfig.sysId);
                    addContents.Add(string.Format("习得[color=#{0}]基础天赋[/color][color=#{1}]{2}[/color]", "D9C921", "02E702", talentSysConfig.name));
                }
            }
        }

        ScienceType[] types = new ScienceType[] { ScienceType.白豆, ScienceType.绿豆, ScienceType.蓝豆, ScienceType.紫豆, ScienceType.橙豆, ScienceType.红豆 };
        for (int i = 0; i < types.Length; i++)
        {
            int soldierNum = userData.GetScienceValue(types[i]);
            
            if (soldierNum > 0)
            {
                // The soldier level is the ScienceType integer value minus 105; a hero with no
                // soldier at that level gets nothing, otherwise the gain is config production
                // times the science value.
                int level = (int)types[i] - 105;
                SoliderInfo soliderInfo = userData.GetSoliderInfoByLevel(mapTable.hero, level);
                if(soliderInfo !=null)
                {
                    SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
                    int addnum = soliderSysConfig.production * soldierNum;
                    string qualityColor = gameConfig.GetQualityColor(soliderSysConfig.level);
                    AddSoliderNum(soliderInfo, addnum);
                    addContents.Add(string.Format("[color=#{0}]{1}[/color][color=#{2}]+{3}[/color]", qualityColor, soliderSysConfig.name, "02E702", addnum));

                }
            }
        }


        int maxMagicValue = userData.GetMaxMagicValue(mapTable.hero);
        mapTable.hero.magicValue = maxMagicValue;

        if(addContents.Count>0)
        {
            BroadcastAsideMsg("[color=#FEFE00]超前的科技使你变得更加强大[/color]");
            for (int i = 0; i < addContents.Count; i++)
            {
                BroadcastAsideMsg(addContents[i]);
            }
        }
        if(addGold>0)
        {
            EventCenter.Broadcast(GameEvent.GoldChange,addGold);
        }
    }

    /// <summary>
    /// Days 0 to 14 use the quiet event pool in FreshDayEvent; from day 15 the full random pool is
    /// used.
    /// </summary>
    public static bool IsBaseDayEventId()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        return mapTable.days <= 14;
       
    }

    /// <summary>
    /// Chooses the day event and, through GetNewDayPower, adds one day's growth to totalPower,
    /// which sizes enemies created later. The day message is printed only after day 0.
    /// </summary>
    private static void FreshDayEvent()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.dayEventId = DayEventId.山;
        DayEventSysConfig config = null;
        if (IsBaseDayEventId())
        {
            config = gameConfig.GetRandomDayNoneEvent();
        }
        else
        {
            config = gameConfig.GetRandomDayEvent();
        }
        
        mapTable.dayEventId = config.sysId;
        if (mapTable.days > 0)
        {
            BroadcastAsideMsg(string.Format("第{0}天 [color=#{1}]{2}[/color]:{3}", mapTable.days, "D9C921", config.name, config.desc));
        }
        mapTable.totalPower += GetNewDayPower();
    }

    /// <summary>
    /// Opens box boxId from the run's shuffled set of 25, with at most 25 opens per set, and
    /// empties the slot. The reward follows the stored BoxType, and custom mode doubles diamond
    /// rewards through baseAdd 2. A hero without a level-5 treasure may then find one: the chance
    /// in percent equals the opens so far, so the 5th open has 5% and the 25th always succeeds.
    /// cost diamonds are charged at the end, and the sound depends on the reward.
    /// </summary>
    public static void DrawBox(int boxId, int cost)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if(mapTable.totlaLuckyDrawNum>=25)
        {
            return;
        }
        mapTable.totlaLuckyDrawNum++;
        mapTable.luckyDrawNum++;
        // The stored value is cast to BoxType; ResetBoxs fills the set with the values 1 to 25.
        BoxType boxType = (BoxType)mapTable.boxs[boxId];
        mapTable.boxs[boxId] = 0;
        string title = string.Format("打开[color=#{0}]宝箱[/color]({1})", "D9C921", (boxId + 1));
        string content = null;
        int audioType = 1;
        int baseAdd = mapTable.custom ? 2 : 1;
        switch (boxType)
        {
            case BoxType.玉石2:
                GetDiamond(baseAdd);
                content = string.Format("\n哇!运气相当好\n在箱子里找到[color=#{0}]{1}个[/color][color=#{2}]玉石[/color]", "2FFAE5", baseAdd, "2FFAE5");
                break;
            case BoxType.玉石5:
                GetDiamond(baseAdd);
                content = string.Format("\n哇!运气格外好\n在箱子里找到[color=#{0}]{1}个[/color][color=#{2}]玉石[/color]", "2FFAE5", baseAdd, "2FFAE5");
                break;
            case BoxType.天赋点1:
                AddTalenPoint(mapTable.hero, 1);
                content = string.Format("\n在箱子里找到一枚[color={0}]金色[/color]药丸\n吃下后[color=#{1}]天赋点[/color][color=#{2}]+1[/color]", "#FEFE00", "D9C921", "02E702");
                break;
            case BoxType.随机四项1:
            case BoxType.随机四项2:
                int value = boxType == BoxType.随机四项1 ? 1 : 2;
                int index = UnityEngine.Random.Range(0, 4);
                if (index == 0)
                {
                    AddAttack(mapTable.hero, value);
                    content = string.Format("\n在箱子里找到一枚[color=#{0}]红色[/color]药丸\n吃下后[color=#{1}]攻击[/color][color=#{2}]+{3}[/color]", "F22425", "D9C921", "02E702", value);
                    UpdateMaxPower_Game();
                }
                else if (index == 1)
                {
                    AddDef(mapTable.hero, value);
                    content = string.Format("\n在箱子里找到一枚[color=#{0}]绿色[/color]药丸\n吃下后[color=#{1}]防御[/color][color=#{2}]+{3}[/color]", "02E702", "D9C921", "02E702", value);
                    UpdateMaxPower_Game();
                }
                else if (index == 2)
                {
                    AddMagic(mapTable.hero, value);
                    content = string.Format("\n在箱子里找到一枚[color=#{0}]紫色[/color]药丸\n吃下后[color=#{1}]智力[/color][color=#{2}]+{3}[/color]", "FD3FEA", "D9C921", "02E702", value);
                }
                else if (index == 3)
                {
                    AddKnowledge(mapTable.hero, value);
                    content = string.Format("\n在箱子里找到一枚[color=#{0}]橙色[/color]药丸\n吃下后[color=#{1}]知识[/color][color=#{2}]+{3}[/color]", "FE7E4F", "D9C921", "02E702", value);
                }
                break;
            case BoxType.随机三级宝物:
            case BoxType.随机四级宝物:
                int level = boxType == BoxType.随机三级宝物 ? 3 : 4;
                TreasureSysConfig treasureSysConfig = userData.GetRandomTreasureByLevel(level);
                if (treasureSysConfig != null)
                {
                    GetTreasure(mapTable.hero, treasureSysConfig.sysId);
                    string qualityColor = gameConfig.GetTreasureLevelColor(treasureSysConfig.level);
                    content = string.Format("\n在箱子里找到[color=#{0}]{1}[/color]\n({2})", qualityColor, treasureSysConfig.name, treasureSysConfig.desc);
                }
                else
                {
                    level = 1;
                    GetDiamond(baseAdd);
                    content = string.Format("\n哇!运气相当好\n在箱子里找到[color=#{0}]{1}个[/color][color=#{2}]玉石[/color]", "2FFAE5", baseAdd, "2FFAE5");
                }
                break;
            case BoxType.法力值200:
                RecoverMagicValue(mapTable.hero, 200, false, false);
                content = string.Format("\n在箱子里找到一枚[color=#{0}]蓝色[/color]药丸\n吃下后[color=#{1}]法力值[/color][color=#{2}]+200[/color]", "2FFAE5", "2FFAE5", "02E702");
                break;
            case BoxType.法力值500:
                RecoverMagicValue(mapTable.hero, 500, false, false);
                content = string.Format("\n在箱子里找到一枚[color=#{0}]蓝色[/color]药丸\n吃下后[color=#{1}]法力值[/color][color=#{2}]+500[/color]", "2FFAE5", "2FFAE5", "02E702");
                break;
            case BoxType.士兵:
            case BoxType.士兵1:
            case BoxType.士兵2:
            case BoxType.士兵3:
            case BoxType.士兵4:
            case BoxType.士兵5:
            case BoxType.士兵6:
                audioType = 2;
                // Soldier boxes give a level as the offset from BoxType.士兵; offset 0 gives a day's
                // production to every soldier above level 0.
                int soliderLv = (int)boxType - (int)BoxType.士兵;
                if(soliderLv == 0)
                {
                    AddAllSoliderNum(mapTable.hero);
                    List<SoliderInfo> soliders = mapTable.hero.soliders;
                    content = "\n在箱子里找到一瓶[color=#FEFE00]五彩的豆子[/color]\n撒在地上后变成了士兵";
                    for ( int i = 0; i < soliders.Count; i++)
                    {
                        if (!soliders[i].hire)
                        {
                            int day_production = userData.GetSoliderDayProduction(mapTable.hero, soliders[i]);
                            if (day_production > 0)
                            {
                                SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(soliders[i].sysId);
                                string qualityColor = gameConfig.GetQualityColor(soliderSysConfig.level);
                                content += string.Format("\n[color=#{0}]{1}[/color][color=#{2}]+{3}[/color]", qualityColor, soliderSysConfig.name, "02E702", day_production);
                            }
                        }
                    }
                }
                else
                {
                    SoliderInfo soliderInfo = userData.GetSoliderInfoByLevel(mapTable.hero, soliderLv);
                    if (soliderInfo == null)
                    {
                        content = string.Format("\n没有{0}级的士兵", soliderLv);
                    }
                    else
                    {
                        SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
                        int day_production = userData.GetSoliderDayProduction(mapTable.hero, soliderInfo);
                        if (day_production == 0)
                        {
                            day_production = soliderSysConfig.production;
                        }
                        // A single-level box gives production times (level + 1) plus a random 1 to
                        // production: production 10 at level 3 gives 40 plus 1 to 10, so 41 to 50.
                        // Zero daily production falls back to the config production first.
                        day_production = day_production * (soliderLv + 1) + UnityEngine.Random.Range(1, day_production + 1);
                        AddSoliderNum(soliderInfo, day_production);
                        UpdateMaxPower_Game();
                        string qualityColor = gameConfig.GetQualityColor(soliderSysConfig.level);
                        content = string.Format("\n在箱子里找到一瓶[color=#{0}]豆子[/color]\n撒在地上后变成了士兵\n[color=#{1}]{2}[/color][color=#{3}]+{4}[/color]", qualityColor, qualityColor, soliderSysConfig.name, "02E702", day_production);
                    }
                }
                break;
            case BoxType.铜钱1:
            case BoxType.铜钱2:
            case BoxType.铜钱3:
                // With goldLv 2 the grant is 5000 plus 2000 to 3999 plus the day count, before
                // GetGold adjusts it.
                int goldLv = (int)boxType - 16;
                int gold = 5000 + UnityEngine.Random.Range(goldLv * 1000, goldLv * 2000) + mapTable.days;
                gold = userData.GetGold(gold);
                AddGold(gold);
                content = string.Format("\n在箱子里找到[color=#{0}]{1}[/color][color=#{2}]铜钱[/color]", "FEFE00", gold, "D9C921");
                break;
            case BoxType.经验1:
            case BoxType.经验2:
            case BoxType.经验3:
                int exLv = (int)boxType - 19;
                // Experience boxes follow the same pattern: 500 plus exLv * 100 up to below exLv *
                // 200, plus the day count, adjusted by GetExp.
                int exp = 500 + UnityEngine.Random.Range(exLv * 100, exLv * 200) + mapTable.days;
                exp = userData.GetExp(exp);
                AddHeroExp(mapTable.hero, exp);
                content = string.Format("\n在箱子里找到一本书籍\n仔细阅读后[color=#{0}]经验[/color][color=#{1}]+{2}[/color]", "D9C921", "02E702", exp);
                break;
            case BoxType.咣1:
            case BoxType.咣2:
            case BoxType.咣3:
                audioType = 0;
                content = "\n咣!箱子里什么也没有";
                break;
        }

        bool draw = false;
        //如果没有五级宝物就判断抽到额外奖励
        if (!userData.HasTreasureByLevel(mapTable.hero, 5))
        {
            // The chance grows with each open: on the 10th open a roll of 1 to 100 must be at most
            // 10.
            draw = UnityEngine.Random.Range(1, 101) <= mapTable.totlaLuckyDrawNum;
            if (mapTable.totlaLuckyDrawNum == 25)
            {
                draw = true;
            }
        }
        string bonus = null;
        if (draw)
        {
            TreasureSysConfig treasureSysConfig = userData.GetRandomTreasureByLevel(5);
            if (treasureSysConfig != null)
            {
                GetTreasure(mapTable.hero, treasureSysConfig.sysId);
                string qualityColor = gameConfig.GetTreasureLevelColor(treasureSysConfig.level);
                bonus = string.Format("\n[color=#{0}]噢!箱子底部暗藏机关[/color]\n打开暗格后发现[color=#{1}]{2}[/color]\n({3})", "D9C921", qualityColor, treasureSysConfig.name, treasureSysConfig.desc);
                audioType = 3;
            }
        }

        //弹出广播
        if (bonus != null)
        {
            UIManager.Instance.ShowPopup_Probe(title + content + bonus, false);
        }
        else
        {
            UIManager.Instance.ShowPopup_Probe(title + content, false);
        }

        // The diamond price is charged after the reward; UseDiamond does not save, so the user
        // table is saved here.
        if (cost > 0)
        {
            UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
            UseDiamond(cost);
            DBManager.Sava(userTable);
        }

        DBManager.Sava(mapTable);

        EventCenter.Broadcast(GameEvent.LuckyDrawNumChange, boxId);
        MonoSingleton<AudioManager>.Instance.PlayByType(audioType);
    }

    private static void AddTalenPoint(HeroTable heroTable, int num)
    {
        heroTable.talentPoint = heroTable.talentPoint + num;
    }

    /// <summary>
    /// Fills boxs with a random order of the box types 1 to 25 by drawing without replacement, so
    /// each type appears exactly once per set, and clears both open counters.
    /// </summary>
    private static void ResetBoxs()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.totlaLuckyDrawNum = 0;
        mapTable.luckyDrawNum = 0;
        mapTable.boxs.Clear();
        List<int> boxTypes = new List<int>();
        for (int i = 0; i < 25; i++)
        {
            boxTypes.Add(i + 1);
        }
        for (int i = 0; i < 25; i++)
        {
            int point = UnityEngine.Random.Range(0, boxTypes.Count);
            mapTable.boxs.Add(boxTypes[point]);
            boxTypes.RemoveAt(point);
        }

    }

    /// <summary>
    /// Pays out the gold pool computed by CalcGetTotalGoldNum, empties totalGoldNum and adds the
    /// payout with isAddTotal false so it does not refill the pool. Returns the amount paid.
    /// </summary>
    public static int GetPoolGold()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int num = userData.CalcGetTotalGoldNum();
        mapTable.totalGoldNum = 0;
        AddGold(num, false);
        DBManager.Sava(mapTable);
        return num;
    }

    //进入下一张地图
    public static void NextMap()
    {
        // Builds the next gate's map, counts one exploration in the total statistics and saves the
        // map.
        MapTable mapTable = CreateMapData();
        AddExplore();
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.MapTableChange, mapTable);
    }

    /// <summary>
    /// Recruits a new soldier onto the map hero with a new id. Config level 1 gives a level-2
    /// soldier of 20 and config level 2 a level-1 soldier of 15; other config levels keep the
    /// SoliderInfo defaults. The id goes into the first empty slot, and with no empty slot the
    /// soldier joins the list without one. Unless isSkip is set, the tile is probed without its
    /// event and the user table is saved.
    /// </summary>
    public static void GetSolider(int sysId, int tileId, bool isSkip = false)
    {
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        SoliderSysConfig config = gameConfig.GetSoliderConfigBySysId(sysId);
        SoliderInfo soliderInfo = new SoliderInfo();
        soliderInfo.sysId = sysId;
        userTable.soliderTotalId++;
        soliderInfo.id = userTable.soliderTotalId;

        if (config.level == 1)
        {
            soliderInfo.level = 2;
            soliderInfo.num = 20;
        }
        else if (config.level == 2)
        {
            soliderInfo.level = 1;
            soliderInfo.num = 15;
        }

        mapTable.hero.soliders.Add(soliderInfo);
        List<int> sites = mapTable.hero.sites;
        for (int i = 0; i < sites.Count; i++)
        {
            if (sites[i] == 0)
            {
                sites[i] = soliderInfo.id;
                break;
            }
        }
        SetSoliderTag(mapTable.hero.soliders);
        if (!isSkip)
        {
            ProbeTile(tileId, false, true, false);
            DBManager.Sava(userTable);
            EventCenter.Broadcast(GameEvent.UserTableChange, userTable);
        }
        
    }

    /// <summary>
    /// Spends one talent point and clears pending offers before raising the talent; with no points
    /// left nothing changes.
    /// </summary>
    public static void UpTalent(TalentType talentType)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.hero.talentPoint <= 0)
        {
            return;
        }
        mapTable.hero.talentPoint--;
        mapTable.hero.newTalents.Clear();
        OnUpTalent(talentType);
    }

    /// <summary>
    /// Offers up to five talents, drawn without replacement from those below level 3, each at its
    /// current level plus one, so an unlearned talent is offered at 1. Runs only while no offer is
    /// pending, so existing offers stay until UpTalent or ResetTalent clears them.
    /// </summary>
    public static void NewTalent()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.hero.newTalents.Count > 0)
        {
            return;
        }
        List<TalentSysConfig> sysConfigs = gameConfig.talentSysList;
        List<TalentInfo> infos = mapTable.hero.talents;
        Dictionary<TalentType, TalentInfo> talentMap = new Dictionary<TalentType, TalentInfo>();
        infos.ForEach(t =>
        {
            // TryAdd keeps the first entry when a talent appears twice.
            talentMap.TryAdd(t.sysId, t);
        });
        List<TalentType> typeList = new List<TalentType>();
        sysConfigs.ForEach(c =>
        {
            TalentInfo t;
            talentMap.TryGetValue(c.sysId, out t);
            if (t == null || t.level < 3)
            {
                typeList.Add(c.sysId);
            }
        });
        List<TalentInfo> newInfos = new List<TalentInfo>();
        for (int i = 0; i < 5; i++)
        {
            if (typeList.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, typeList.Count);
            TalentInfo info;
            talentMap.TryGetValue(typeList[index], out info);
            TalentInfo newInfo = new TalentInfo();
            newInfo.sysId = typeList[index];
            if (info != null)
            {
                newInfo.level = info.level;
            }
            newInfo.level++;
            newInfos.Add(newInfo);
            typeList.RemoveAt(index);
        }
        mapTable.hero.newTalents = newInfos;
        DBManager.Sava(mapTable);
    }

    //重置技能
    public static void ResetTalent(int cost)
    {
        // Rerolls the offers: newTalents is cleared first because NewTalent only builds offers
        // when none are pending, and cost diamonds are charged when positive.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.hero.newTalents.Clear();
        if (cost > 0)
        {
            UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
            UseDiamond(cost);
            DBManager.Sava(userTable);
        }
        NewTalent();
        EventCenter.Broadcast(GameEvent.GetTalentChange);
    }

    /// <summary>
    /// Raises one talent by a level up to 3, creating it at level 0 first if the hero lacks it; at
    /// level 3 it returns early without saving. Talents that have their own listeners get their
    /// event before the power record is refreshed.
    /// </summary>
    private static void OnUpTalent(TalentType talentType)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        TalentInfo info = userData.GetTalentInfo(mapTable.hero, talentType);
        if (info == null)
        {
            info = new TalentInfo();
            info.sysId = talentType;
            mapTable.hero.talents.Add(info);
        }
        if (info.level >= 3)
        {
            return;
        }
        info.level++;
        DBManager.Sava(mapTable);
        //判断要刷新的数据
        if (talentType == TalentType.侦察)
        {
            EventCenter.Broadcast(GameEvent.ViewChange);
        }
        else if (talentType == TalentType.水上漂 || talentType == TalentType.探路)
        {
            EventCenter.Broadcast(GameEvent.MoveToolChange, talentType);
        }
        //更新玩家战力值
        UpdateMaxPower_Game();
    }

    /// <summary>
    /// Adds a spell once and keeps magics sorted by ascending sysId. Returns false when the spell
    /// is already known, and callers use that result to choose their message.
    /// </summary>
    public static bool GetMagic(int sysId)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.hero.magics.Contains(sysId))
        {
            return false;
        }
        mapTable.hero.magics.Add(sysId);
        mapTable.hero.magics.Sort(delegate (int a, int b) {
            return a - b;
        });
        DBManager.Sava(mapTable);
        return true;
    }

    //探索完美
    private static bool PerfectProbeTile()
    {
        // A map counts as fully explored when every tile is probed, enterable per IsEnter, or
        // banned per BanTerrain on its t value; gate 0 never counts.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.gate == 0)
        {
            return false;
        }
        for (int i = 0; i < mapTable.tiles.Count; i++)
        {
            TileInfo tileInfo = mapTable.tiles[i];
            bool enter = gameConfig.IsEnter(tileInfo.g);
            bool ban = gameConfig.BanTerrain(tileInfo.t);
            if (!enter && !ban && !tileInfo.probed)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Public probe entry: refuses tiles already probed, tiles RetouchTileById rejects, and fight
    /// or enterable tiles, then probes with the tile event triggered.
    /// </summary>
    public static bool ProbeTile(int tileId)
    {
        if (userData.IsProbedTileById(tileId))
        {
            return false;
        }
        if (!userData.RetouchTileById(tileId))
        {
            return false;
        }

        if (userData.IsFight(tileId))
        {
            return false;
        }

        if (userData.IsEnter(tileId))
        {
            return false;
        }

        return ProbeTile(tileId, true, true, false);
    }

    /// <summary>
    /// Marks the tile probed, costs one mobility and one reinforce step, runs the tile's event when
    /// trigger is set, then checks for full exploration. A sea tile needs ProbeSea, otherwise false
    /// is returned with nothing changed. Event text and reward text share one popup, and isSave
    /// decides whether the map table is saved here.
    /// </summary>
    private static bool ProbeTile(int tileId, bool trigger = false, bool isSave = true, bool isCenter = false)
    {
        if (userData.IsSeaTerrain(tileId))
        {
            if (!userData.ProbeSea())
            {
                return false;
            }
        }
        TileInfo tileInfo = userData.GetTileById(tileId);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        //地点探索完毕
        tileInfo.probed = true;
        //探索后行动力-1
        HeroMobility(-1);
        // The reinforce countdown moves by one here; TriggerGameEvent can add a terrain cost back.
        HeroReinforce(-1);
        //广播探索成果
        string title = null;
        if (trigger)
        {
            // Event text is built before the perfect check so both can be shown in one popup.
            title = TriggerGameEvent(tileInfo);
        }
        //全部探索完毕则进行完美判断
        if (PerfectProbeTile())
        {
            UpdatePerfect();
            int gate = GetRoundGate();
            // Perfect reward gold is 1000 plus 200 for each round gate after the first: round gate
            // 12 gives 1000 + 11 * 200 = 3200 before GetGold adjusts it.
            int gold = 1000 + (gate - 1) * 200;
            gold = userData.GetGold(gold);
            if (gold > 0)
            {
                AddGold(gold, false);
            }
            int energy = GetEnergyByPerfect();
            int nowEnergy = 0;
            if (energy > 0)
            {
                nowEnergy = userData.GetEnergy();
            }
            if (gold > 0 || energy > 0)
            {
                string tmp = string.Format("[size=60][color=#{0}]完美探索[/color][/size]", "FD3FEA");
                if (gold > 0)
                {
                    tmp += string.Format("\n奖励[color=#{0}]{1}[/color][color=#{2}]铜钱[/color]", "FEFE00", gold, "D9C921");
                }
                if (energy > 0)
                {
                    tmp += string.Format("\n奖励[color=#{0}]{1}点[/color][color=#{2}]能源[/color]\n(当前拥有[color=#{3}]{4}点[color=#{5}]能源[/color])", "02E702", energy, "D9C921", "02E702", nowEnergy, "D9C921");
                }
                if (title == null)
                {
                    title = tmp;
                }
                else
                {
                    title += ("\n" + tmp);
                }
            }
        
        }
        if (title != null)
        {
            UIManager.Instance.ShowPopup_Probe(title, isCenter);
        }

         //保存到数据库
        if (isSave)
        {
            DBManager.Sava(mapTable);
        }

        //广播探索事件
        EventCenter.Broadcast(GameEvent.MapTouchedChange, tileId);
        EventCenter.Broadcast(GameEvent.HeroMobilityChange, -1);
        EventCenter.Broadcast(GameEvent.HeroReinforceChange);
        // Probe counting applies to custom runs only.
        UpdataProbeNum();

        return true;
    }

    //触发地点游戏事件
    private static string TriggerGameEvent(TileInfo tileInfo)
    {
        // Applies the effect of the tile's g value and returns the popup text, or null when the
        // value has no message. Gold, experience and treasure go through the same helpers used
        // elsewhere, so their caps and statistics apply. Bad or sea terrain then adds its cost to
        // the reinforce countdown and appends the terrain's description, and one sound is played
        // for the kind of event.
        string title = null;
        //捡到金钱
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int audioType = 1;
        if (tileInfo.g == EvdeRoEvent.铜钱)
        {
            // Random.Range(500, 1001) gives 500 to 1000, so on day 12 the bag holds 512 to 1012
            // before GetGold.
            int gold = UnityEngine.Random.Range(500, 1001) + mapTable.days;
            gold = userData.GetGold(gold);
            AddGold(gold);
            title = string.Format("探索了附近,发现一袋铜钱;\n获得[color=#{0}]{1}[/color][color=#{2}]铜钱[/color]", "FEFE00", gold, "D9C921");
        }
        //金豆
        else if (tileInfo.g == EvdeRoEvent.金豆)
        {
            int gold = UnityEngine.Random.Range(1000, 2001) + mapTable.days;
            gold = userData.GetGold(gold);
            AddGold(gold);
            title = string.Format("探索了附近,发现一个金豆;\n获得[color=#{0}]{1}[/color][color=#{2}]铜钱[/color]",  "FEFE00", gold, "D9C921");
        }
        //龙珠漫画金钱
        else if (tileInfo.g == EvdeRoEvent.龙珠 || tileInfo.g == EvdeRoEvent.漫画)
        {
            int gold = 50000;
            gold = userData.GetGold(gold);
            AddGold(gold);
            if (tileInfo.g == EvdeRoEvent.龙珠)
            {
                title = string.Format("探索了附近,发现一枚{0};\n获得[color=#{1}]{2}[/color][color=#{3}]铜钱[/color]", tileInfo.g, "FEFE00", gold, "D9C921");
            }
            else
            {
                title = string.Format("探索了附近,发现一本{0};\n获得[color=#{1}]{2}[/color][color=#{3}]铜钱[/color]", tileInfo.g, "FEFE00", gold, "D9C921");
            }
           
        }
        //铜山事件
        else if (tileInfo.g == EvdeRoEvent.铜山)
        {
            int gold = 100000;
            gold = userData.GetGold(gold);
            AddGold(gold);
            title = string.Format("经过不懈努力成功开采了{0};\n获得[color=#{1}]{2}[/color][color=#{3}]铜钱[/color]", EvdeRoEvent.铜山, "FEFE00", gold, "D9C921");
        }
        else if (tileInfo.g == EvdeRoEvent.停下来)
        {
            audioType = 0;
            title = "[color=#F22425]停下来!!![/color]";
        }
        //领取法宝
        else if (tileInfo.g == EvdeRoEvent.龙墓 || tileInfo.g == EvdeRoEvent.飞碟)
        {
            TreasureSysConfig treasureSysConfig = userData.GetRandomTreasureByLevel(5);
            if (treasureSysConfig != null)
            {
                GetTreasure(mapTable.hero, treasureSysConfig.sysId);
                string qualityColor = gameConfig.GetTreasureLevelColor(treasureSysConfig.level);
                if (tileInfo.g == EvdeRoEvent.龙墓)
                {
                    title = string.Format("探索了附近,发现一座{0};\n获得[color=#{1}]{2}[/color]\n({3})", tileInfo.g, qualityColor, treasureSysConfig.name, treasureSysConfig.desc);
                }
                else
                {
                    title = string.Format("探索了附近,发现一艘{0};\n获得[color=#{1}]{2}[/color]\n({3})", tileInfo.g, qualityColor, treasureSysConfig.name, treasureSysConfig.desc);
                }
                audioType = 3;
            }
            else
            {
                title = "什么都没有找到";
            }
        }
        else if (tileInfo.g == EvdeRoEvent.宝箱)
        {
            int giveGold = 500;
            int giveExp = 50;
            int lv = UnityEngine.Random.Range(1, 4);
            int gold = giveGold * lv + mapTable.days;
            int exp = giveExp * lv + mapTable.days;
            exp = userData.GetExp(exp);
            AddHeroExp(mapTable.hero, exp);
            gold = userData.GetGold(gold);
            AddGold(gold);
            // A chest holds a low-level treasure 10% of the time, when a roll of 1 to 100 is at
            // most 10.
            bool draw = UnityEngine.Random.Range(1, 101) <= 10;
            TreasureSysConfig treasureSysConfig = null;
            if(draw)
            {
                treasureSysConfig = userData.GetRandomLowTreasure();
                
            }
            title = string.Format("探索了附近地区,发现了宝箱;\n获得[color=#{0}]{1}[/color][color=#{2}]铜钱[/color]\n获得[color=#{3}]{4}[/color][color=#{5}]经验[/color]", "FEFE00", gold, "D9C921", "02E702", exp, "D9C921");
            if (treasureSysConfig != null)
            {
                string qualityColor = gameConfig.GetTreasureLevelColor(treasureSysConfig.level);
                GetTreasure(mapTable.hero, treasureSysConfig.sysId);
                title += string.Format("\n在宝箱里意外地发现了宝物;\n获得[color=#{0}]{1}[/color]\n({2})", qualityColor, treasureSysConfig.name, treasureSysConfig.desc);
            }
        }
        //占领金矿
        else if (tileInfo.g == EvdeRoEvent.金矿)
        {
            // goldOre is reset to 0 by PlayGame and Rebirth, and this event is the only place in
            // this class that raises it.
            mapTable.goldOre++;
            title = string.Format("探索了附近,占领了一个金矿;\n每日可获得[color=#{0}]1000[/color][color=#{1}]铜钱[/color]", "FEFE00", "D9C921");
        }
        //士兵招募
        else if (tileInfo.g >= EvdeRoEvent.河流城镇 && tileInfo.g <= EvdeRoEvent.Lv6怪)
        {
            audioType = 2;
            HeroTable enemy = userData.GetEnemyHeroTable(tileInfo.id);
            if (enemy != null)
            {
                // Recruiting removes the tile's enemy and adds its total soldier count to the
                // hero's first soldier with the same sysId as the enemy's first soldier; when the
                // hero has no such soldier, only the enemy is removed.
                mapTable.heroes.Remove(enemy);
                int num = userData.GetTotalSoliderNum(enemy);
                SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(enemy.soliders[0].sysId);
                string qualityColor = gameConfig.GetQualityColor(soliderSysConfig.level);
                //增强
                AddSoliderNum(mapTable.hero, num, soliderSysConfig.sysId);
                UpdateMaxPower_Game();
                title = string.Format("在[color=#{0}]{1}[/color]附近发现了友军;\n[color=#{2}]{3}[/color][color=#{4}]+{5}[/color]", "D9C921", soliderSysConfig.build, qualityColor, soliderSysConfig.name, "02E702", num);
            }
            else
            {
                title = "什么都没找到...";
            }

        }
        //驿站
        else if (tileInfo.g == EvdeRoEvent.驿站)
        {
            int mobility = UnityEngine.Random.Range(1, 4);
            HeroMobility(mobility);
            title = string.Format("在驿站稍作休整,恢复了些体力;\n[color=#{0}]行动力[/color][color=#{1}]+{2}[/color]",  "D9C921", "02E702", mobility);
        }
        else if (tileInfo.g == EvdeRoEvent.寺庙)
        {
            int maxMagicValue = userData.GetMaxMagicValue(mapTable.hero);
            RecoverMagicValue(mapTable.hero, maxMagicValue,true,true);
            title = string.Format("在寺庙里静心打坐;\n[color=#{0}]法力值恢复至最佳状态[/color]", "D9C921");
        }
        else if (tileInfo.g == EvdeRoEvent.戏班)
        {
            int exp = 100 + mapTable.days;
            exp = userData.GetExp(exp);
            AddHeroExp(mapTable.hero, exp);
            title = string.Format("一出好戏,感悟人生;\n获得[color=#{0}]{1}[/color][color=#{2}]经验[/color]", "02E702", exp, "D9C921");
        }
        else if (tileInfo.g == EvdeRoEvent.法术)
        {
            // magicBookNum counts books this run: books 1, 4, 7 use the filter 0 list, books 2, 5,
            // 8 the filter 1 list, and books 3, 6, 9 the full learnable list. A spell above the
            // hero's study level is refused with a hint to raise the 道士 talent.
            mapTable.magicBookNum++;
            int magicBookLevel = mapTable.magicBookNum;
            if (mapTable.hero.magics.Count == gameConfig.magicSysList.Count)
            {
                title = "拾取到一本法术秘籍;\n[color=#F22425]已习得全部法术[/color]";
            }
            else
            {
                //初级
                List<MagicSysConfig> magicSysConfigs = null;
                string magicBookName = null;
                if (magicBookLevel % 3 == 1)
                {
                    magicSysConfigs = userData.GetStudyMagic(mapTable.hero,true,0);
                    magicBookName = "[color=#FD3FEA]初级法术秘籍[/color]";
                }
                else if (magicBookLevel % 3 == 2)
                {
                    magicSysConfigs = userData.GetStudyMagic(mapTable.hero, true, 1);
                    magicBookName = "[color=#FE7E4F]中级法术秘籍[/color]";
                }
                else
                {
                    magicSysConfigs = userData.GetStudyMagic(mapTable.hero,false);
                    magicBookName = "[color=#F22425]高级法术秘籍[/color]";
                }
                if (magicSysConfigs.Count == 0)
                {
                    title = "拾取到一本" + magicBookName + ";\n[color=#F22425]书中的法术早已掌握[/color]";
                }
                else
                {
                    MagicSysConfig magicSysConfig = magicSysConfigs[UnityEngine.Random.Range(0, magicSysConfigs.Count)];
                    int studyLevel = userData.GetStudyMagicLevel(mapTable.hero);
                    string color = gameConfig.GetMagicLevelColor(magicSysConfig.level);
                    if (studyLevel >= magicSysConfig.level)
                    {
                        if (GetMagic(magicSysConfig.sysId))
                        {
                            title = "拾取到一本" + magicBookName + ";\n习得[color=#" + color + "]" + magicSysConfig.name + "[/color][color=#D9C921]法术[/color]";
                        }
                        else
                        {
                            title = "拾取到一本" + magicBookName + ";\n[color=#F22425]书中的法术早已掌握[/color]";
                        }
                    }
                    else
                    {
                        title = string.Format("拾取到一本{0};\n[color=#{1}]然而没有足够的道行学习法术[/color]\n(请提升[color=#{2}]{3}[/color]天赋)", magicBookName,  "F22425", "D9C921", TalentType.道士);
                    }
                }
            }
        }
        else if (tileInfo.g == EvdeRoEvent.天赋)
        {
            audioType = 2;
            List<TalentSysConfig> talentSysConfigs = userData.GetUnStudyTalent(mapTable.hero);
            if (talentSysConfigs.Count > 0)
            {
                TalentSysConfig talentSysConfig = talentSysConfigs[UnityEngine.Random.Range(0, talentSysConfigs.Count)];
                OnUpTalent(talentSysConfig.sysId);
                title = "一段奇妙的记忆涌入脑海;\n习得[color=#02E702]基础天赋[/color][color=#D9C921]" + talentSysConfig.name + "[/color]";
            }
            else
            {
                title = "一段奇妙的记忆涌入脑海;\n[color=#F22425]早已习得全部[color=#02E702]基础天赋[/color][/color]";
            }
        }
        else if (tileInfo.g == EvdeRoEvent.云游子)
        {
            audioType = 2;
            // Below study level 5 this raises 道士; from level 5 on it teaches the spell
            // GetUnStudyMagic returns, where 0 means none is left.
            int studyLevel = userData.GetStudyMagicLevel(mapTable.hero);
            if (studyLevel < 5)
            {
                //把道士前面的那个等级减-1
                studyLevel -= 1;
                OnUpTalent(TalentType.道士);
                string talentDesc = gameConfig.GetTalentDesc(studyLevel);
                string color = gameConfig.GetTalentLevelColor(studyLevel);
                title = string.Format("偶遇{0}，一番交流后;\n习得[color=#{1}]{2}天赋[/color][color=#{3}]道士[/color]", EvdeRoEvent.云游子, color, talentDesc, "D9C921");
            }
            else
            {
                int unstudyMagic = userData.GetUnStudyMagic(mapTable.hero);
                if (unstudyMagic == 0)
                {
                    title = string.Format("偶遇{0}，一番交流后;\n了解到自己已经学会了全部的法术", EvdeRoEvent.云游子);
                }
                else
                {
                    MagicSysConfig config = gameConfig.GetMagicSysConfigBySysId(unstudyMagic);
                    string color = gameConfig.GetMagicLevelColor(config.level);
                    if (GetMagic(unstudyMagic))
                    {
                        title = string.Format("偶遇{0}，一番交流后;\n习得[color=#{1}]{2}[/color][color=#{3}]法术[/color]", EvdeRoEvent.云游子, color, config.name, "D9C921");
                    }
                    else
                    {
                        title = "没有可以学习的法术了";
                    }

                }
               
            }
        }
        else if (tileInfo.g == EvdeRoEvent.大真人)
        {
            audioType = 2;
            List<MagicSysConfig> magicSysConfigs = gameConfig.magicSysList;
            for (int i = 0; i < magicSysConfigs.Count; i++)
            {
              
                if (!mapTable.hero.magics.Contains(magicSysConfigs[i].sysId))
                {
                    mapTable.hero.magics.Add(magicSysConfigs[i].sysId);
                }
            }
            title = string.Format("偶遇{0}，一番交流后，\n{1}看出你是一个讲武\n德的年轻人，于是将毕生所\n学全部传授给你;\n[color=#{2}]你学会了全部的法术[/color]", EvdeRoEvent.大真人, EvdeRoEvent.大真人, "D9C921");
        }
        else if (tileInfo.g == EvdeRoEvent.书院)
        {
            // audioType -1 is passed to PlayByType; a level-up broadcasts its own messages from
            // UpHeroLevel.
            audioType = -1;
            bool upSccuess = UpHeroLevel(mapTable.hero);
            if (upSccuess)
            {
                title = "翻阅众多古书，从中获益匪浅;\n[color=#D9C921]等级[/color]提升[color=#02E702]1[/color]级";
            }
            else
            {
                title = "翻阅众多古书，从中获益匪浅;\n[color=#D9C921]等级[/color]已无法再提升";
            }
        }
        else if (tileInfo.g == EvdeRoEvent.烽火楼)
        {
            EventCenter.Broadcast(GameEvent.MapTableChange, mapTable);
            title = "登上了烽火楼,视野更辽阔了;\n[color=#D9C921]驱散所有视野迷雾[/color]";
        }
        else if(userData.IsStory(tileInfo.g))
        {
            title = tileInfo.g + "上刻着;\n" + gameConfig.GetSentence();
        }


        //如果是复杂地形增加额外文案
        int terrainCost = 0;
        // The terrain cost is added to the reinforce countdown, so with a cost of 2 the net change
        // after the -1 in ProbeTile is +1. sysConfig.desc is a format string that receives the
        // cost.
        if (userData.IsSeaTerrain(tileInfo.id))
        {
            terrainCost = userData.GetSeaTerrainCost();
        }
        else if (userData.IsBadTerrain(tileInfo.id))
        {
            terrainCost = userData.GetBadTerrainCost();
        }
        if (terrainCost > 0)
        {
            HeroReinforce(terrainCost);
            TerrainSysConfig sysConfig = gameConfig.GetTerrainSysConfigBySysId(tileInfo.t);
          
            title += ("\n[color=#F22425]" + string.Format(sysConfig.desc, terrainCost) + "[/color]");
        }

        MonoSingleton<AudioManager>.Instance.PlayByType(audioType);
       
        return title;
    }

    /// <summary>
    /// Adds the treasure if not already owned and returns false for a duplicate. isUpdate false
    /// skips the power update, as ScienceBuffs does while the map is still being built.
    /// </summary>
    private static bool GetTreasure(HeroTable table, int sysId, bool isUpdate = true)
    {
        if (!table.treasures.Contains(sysId))
        {
            table.treasures.Add(sysId);
            if (isUpdate)
            {
                UpdateMaxPower_Game();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rolls 1 to 100: 1-10 gives 3, 11-25 gives 2, 26-50 gives 1 and 51-100 gives 0, that is 10%,
    /// 15%, 25% and 50%.
    /// </summary>
    private static int GetDayLuckyValue()
    {
        int point = UnityEngine.Random.Range(1, 101);
        if (point >= 1 && point <= 10)
        {
            return 3;
        }
        else if (point >= 11 && point <= 25)
        {
            return 2;
        }
        else if (point >= 26 && point <= 50)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Luck is positive with a 60% chance (roll 41 to 100) and negative otherwise; a magnitude of 0
    /// stays 0 either way.
    /// </summary>
    private static int GetDayLucky()
    {
        int value = GetDayLuckyValue();
        if (UnityEngine.Random.Range(1, 101) > 40)
        {
            return value;
        }
        else
        {
            return -value;
        }
    }
    //新的一天
    public static void NewDay()
    {
        // Advances the day only after mobility is used up and otherwise does nothing. A new day
        // rolls luck, restores mobility to its maximum, pays the day's gold, recovers magic within
        // the cap, draws a new day event that also grows totalPower, refreshes the tavern and
        // reinforces enemies.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int mobility = userData.GetMobility();
        if (mobility <= 0)
        {
            mapTable.days++;
            // Player luck is rolled again every day, while enemies get theirs once when
            // CreateSolider_New creates them.
            mapTable.hero.lucky = GetDayLucky();
            mobility = userData.GetMaxMobility();
            mapTable.hero.mobility = mobility;
       
            int gold = userData.GetDayGold(mapTable.hero);
            gold = userData.GetGold(gold);
            if (gold > 0)
            {
                AddGold(gold);
            }
            int recover = userData.GetRecoverMagicValue(mapTable.hero);
            RecoverMagicValue(mapTable.hero, recover);
            FreshDayEvent();
            FreshExchangeData();
            EnemyGetReinforce();
            DBManager.Sava(mapTable);
            EventCenter.Broadcast(GameEvent.HeroMobilityChange, mobility);
            EventCenter.Broadcast(GameEvent.GameDaysChange);
        }
    }

    //自己获得增援
    public static void GetReinforce()
    {
        // When the reinforce countdown is at 0 or below, resets it and gives each soldier above
        // level 0 a day of production; hired soldiers are skipped inside AddSoliderNum.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int reinforceTime = userData.GetReinforceTime();
        if (reinforceTime <= 0)
        {
            mapTable.hero.reinforceTime = userData.GetSoliderReinforceTime(mapTable.hero);
            AddAllSoliderNum(mapTable.hero, true);
            DBManager.Sava(mapTable);
            EventCenter.Broadcast(GameEvent.HeroReinforceChange);
        }
    }

    /// <summary>
    /// Fills the three derived values from userData for the given hero; InitHero calls it after the
    /// four stats are copied from config.
    /// </summary>
    private static void OverwriteHero(HeroTable heroTable)
    {

        //加上最大法力值
        heroTable.magicValue = userData.GetMaxMagicValue(heroTable);
        //设置最大行动力
        heroTable.mobility = userData.GetMaxMobility(heroTable);
        //设置最大增援锁定时间
        heroTable.reinforceTime = userData.GetSoliderReinforceTime(heroTable);
    }

    /// <summary>
    /// Apply signed deltas to the map hero without saving; callers save the map table.
    /// </summary>
    private static void HeroMobility(int num)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.hero.mobility = mapTable.hero.mobility + num;
    }

    private static void HeroReinforce(int num)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.hero.reinforceTime = mapTable.hero.reinforceTime + num;
    }

    /// <summary>
    /// Moves the countdown only of enemies whose reinforce time is still positive.
    /// </summary>
    private static void EnemyHeroReinforce(int num)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        for (int i = 0; i < mapTable.heroes.Count; i++)
        {
            if (mapTable.heroes[i].reinforceTime > 0)
            {
                mapTable.heroes[i].reinforceTime = mapTable.heroes[i].reinforceTime + num;
            }
        }
    }

    /// <summary>
    /// Grows each ordinary enemy with the day's power budget from GetNewDayPower, skipping 飞毛腿
    /// tiles and tiles from 枭城 to 邪恶帝国. Slot 0 gets the full budget, slots 1-2 a third, slots 3-4 a
    /// sixth and later slots a tenth, each turned into soldiers by dividing by one soldier's power
    /// after a random 0.8 to 1.0 factor: budget 111 gives slot 1 a share of 37, and power 20 with
    /// factor 0.9 adds (int)(33.3 / 20) = 1.
    /// </summary>
    private static void EnemyGetReinforce()
    {
        List<HeroTable> heroTables = DBManager.GetTable<MapTable>(TableName.MapTable).heroes;
        bool miss = false;
        int leftPower = GetNewDayPower();
        for (int i = 0; i < heroTables.Count; i++)
        {
            TileInfo tileInfo = userData.GetTileById(heroTables[i].id);
            if (tileInfo.g == EvdeRoEvent.飞毛腿)
            {
                continue;
            }
            else if (tileInfo.g >= EvdeRoEvent.枭城 && tileInfo.g <= EvdeRoEvent.邪恶帝国)
            {
                continue;
            }
            List<SoliderInfo> soliderInfos = heroTables[i].soliders;
            for (int j = 0; j < soliderInfos.Count; j++)
            {
                int num = leftPower;
                if (j == 0)
                {
                    num = leftPower;
                }
                else if (j == 1 || j == 2)
                {
                    num /= 3;
                }
                else if (j == 3 || j == 4)
                {
                    num /= 6;
                }
                else
                {
                    num /= 10;
                }
                HeroTable heroTable = heroTables[i];
                SoliderInfo soliderInfo = soliderInfos[j];
                int maxHP = userData.GetSoliderMaxHP(heroTable, soliderInfo);
                int attack = userData.GetSoliderAttack(heroTable, soliderInfo);
                int def = userData.GetSoliderDef(heroTable, soliderInfo);
                int minDamage = userData.GetSoliderDamageMin(heroTable, soliderInfo);
                int maxDamage = userData.GetSoliderDamageMax(heroTable, soliderInfo);
                int power = userData.GetSoliderPower(maxHP, attack, def, minDamage, maxDamage);
                float radio = UnityEngine.Random.Range(0.8f, 1.0f);
                int increaseNum = (int)(radio * num / power);
                soliderInfo.num += increaseNum;
            }
            EventCenter.Broadcast(GameEvent.MapEnemyNumChange, heroTables[i].id);
        }
        if (miss)
        {
            BroadcastAsideMsg("[color=#F22425]敌人似乎变得更强了!![/color]");
        }
    }

    /// <summary>
    /// Refills the map pools: ids 101 to 120 for gates 11 to 25 and 501 to 510 for gates 26 to 29.
    /// CreateMapData removes each id it uses, so no map repeats until the next reset in PlayGame or
    /// Rebirth.
    /// </summary>
    private static void ResetMap11_29()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.map11_25.Clear();
        for (int i = 101; i <= 120; i++)
        {
            mapTable.map11_25.Add(i);
        }
        mapTable.map26_29.Clear();
        for (int i = 501; i <= 510; i++)
        {
            mapTable.map26_29.Add(i);
        }
    }


    /// <summary>
    /// Spreads num points between the run-wide enemy attack and defence with a coin flip, each
    /// stopping at 99; a point that lands on a capped stat is lost.
    /// </summary>
    private static void AddEnemyProperty( MapTable mapTable,int num)
    {
        for (int i = 0; i < num; i++)
        {
            if (UnityEngine.Random.Range(0,2) == 0) 
            {
                if (mapTable.attack < 99)
                {
                    mapTable.attack++;
                }
            }
            else
            {
                if (mapTable.def < 99)
                {
                    mapTable.def++;
                }
            }
        }
    }

    /// <summary>
    /// Builds maps from gate 30 on when no special mission applies. CreateTerrain yields the free
    /// tiles, and each step takes tiles out of that list, so no tile gets two events. The 出生 tile,
    /// the 入口 tile and six Lv6怪 enemy tiles are always placed; other events depend on
    /// IsCreateByRandom chances out of 1000 or on the hero's state, and every tile left over
    /// becomes a story tile.
    /// </summary>
    public static void CreateRoguelikeMapData()
    {
        // 1.随机生成大地图
        List<TileInfo> list1 = CreateTerrain();
        // 2.随机选择一个出生点 一定要有
        TileInfo tileInfo = CreateStyleTile(list1, EvdeRoEvent.出生);
        // 3.随机增加一个烽火楼
        AddWatchtower(list1, tileInfo.id);
        // 4.随机选择入口
        CreateStyleTile(list1, EvdeRoEvent.入口);
        // 5.随机选择六个
        for (int i = 0; i < 6; i++)
        {
            TileInfo soliderTile = CreateStyleTile(list1, EvdeRoEvent.Lv6怪);
            CreateSolider_New(soliderTile);
        }
        // 6.随机选择剧院
        CreateStyleTile(list1, EvdeRoEvent.戏班);
        // 7.随机选择铜钱
        CreateStyleTile(list1, EvdeRoEvent.铜钱);
        // 8.随机选择金豆
        CreateStyleTile(list1, EvdeRoEvent.金豆);
        // 9.随机选择宝箱
        CreateStyleTile(list1, EvdeRoEvent.宝箱);
        // 10.随机增加一个流放者
        CreateRebelHero(list1);
        // 11.随机藏宝阁
        AddBoxsEvent(list1);
        // 12.随机飞毛腿
        AddPlotEvent(list1);
        // 13.随机酒馆
        AddExchangeEvent(list1);
        // 15.随机寺庙
        AddWell(list1);
        // 16.随机增加一个金矿
        if (IsCreateByRandom(5))
        {
            // IsCreateByRandom(5) succeeds for rolls 0 to 5, that is 6 in 1000.
            CreateStyleTile(list1, EvdeRoEvent.金矿);
        }
        // 17.随机增加一个书院
        if (!userData.IsMaxHeroLevel())
        {
            if (IsCreateByRandom(10))
            {
                CreateStyleTile(list1, EvdeRoEvent.书院);
            }
        }
        // 18.随机增加一个驿站
        if (IsCreateByRandom(100))
        {
            CreateStyleTile(list1, EvdeRoEvent.驿站);
        }
        // 19.随机增加一个基础天赋
        if (!userData.BaseTalentMax())
        {
            if (IsCreateByRandom(50))
            {
                CreateStyleTile(list1, EvdeRoEvent.天赋);
            }
        }
        // 20.随机增加秘籍
        if (!userData.FullMagics())
        {
            if (IsCreateByRandom(100))
            {
                CreateStyleTile(list1, EvdeRoEvent.法术);
            }
        }
        // 21.随机空地铜钱
        {
            // Adds one to three extra 铜钱 tiles.
            int num = UnityEngine.Random.Range(1, 4);
            for (int i = 0; i < num; i++)
            {
                CreateStyleTile(list1, EvdeRoEvent.铜钱);
            }
        }
        AddStory(list1);
    }

    /// <summary>
    /// Special missions apply only for hero sysId 999 or custom mode, on round gates of 30 or more
    /// that are multiples of 5: 35 qualifies, 36 does not.
    /// </summary>
    public static bool IsSpecificMissions()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if(mapTable.hero.sysId != 999 && !mapTable.custom)
        {
            return false;
        }
        int gate = GetRoundGate();
        return gate >= 30 && gate % 5 == 0;
    }

    /// <summary>
    /// Creates the enemy hero for a tile with camp 棋手1 and the run-wide enemy attack and defence,
    /// and adds it to mapTable.heroes before filling its soldiers. Special missions use fixed
    /// soldier lists; otherwise stacks are sized from mapTable.totalPower. Soldier ids restart at 1
    /// for each enemy, and slots are padded to ten and shuffled.
    /// </summary>
    private static void CreateSolider_New(TileInfo tileInfo)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        HeroTable heroTable = new HeroTable();
        heroTable.camp = Camp.棋手1;
        heroTable.type = HeroType.Enemy;
        heroTable.id = tileInfo.id;
        heroTable.attack = mapTable.attack;
        heroTable.def = mapTable.def;
        heroTable.reinforceTime = 4;
        heroTable.lucky = GetDayLucky();
        mapTable.heroes.Add(heroTable);
        if (IsSpecificMissions())
        {
            //特殊兵团 选择士兵
            List<SoliderSysConfig> soliderSysConfigs = new List<SoliderSysConfig>();
            // For tiles without an explicit list below, the g value cast to int is used directly
            // as the soldier sysId, num times.
            int id = (int)tileInfo.g;
            int num = 1;
            if (tileInfo.g == EvdeRoEvent.江洋)
            {
                num = 5;
            }
            else if (tileInfo.g == EvdeRoEvent.神龙)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.一拳)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.木偶人)
            {
                num = 5;
            }
            else if (tileInfo.g == EvdeRoEvent.机器人)
            {
                num = 10;
            }
            else if (tileInfo.g == EvdeRoEvent.一拳魔)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.白泽)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.魔一)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.魔二)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.魔三)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.蛟龙)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.邪魔)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.铜人)
            {
                num = 2;
            }
            else if (tileInfo.g == EvdeRoEvent.五指)
            {
                num = 5;
            }
            else if (tileInfo.g == EvdeRoEvent.血液)
            {
                num = 1;
            }
            else if (tileInfo.g == EvdeRoEvent.大脑)
            {
                num = 2;
            }
            else if (tileInfo.g == EvdeRoEvent.心脏)
            {
                num = 2;
            }
            else if (tileInfo.g == EvdeRoEvent.大魔王)
            {
                num = 2;
            }
            if (tileInfo.g == EvdeRoEvent.五指)
            {
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2014));
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2015));
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2016));
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2017));
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2018));
            }
            else if (tileInfo.g == EvdeRoEvent.血液)
            {
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2019));
            }
            else if (tileInfo.g == EvdeRoEvent.大脑)
            {
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2020));
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2020));
            }
            else if (tileInfo.g == EvdeRoEvent.心脏)
            {
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2021));
                soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(2021));
            }
            else if (tileInfo.g == EvdeRoEvent.大魔王)
            {
                // The 大魔王 copies the soldier types of the player's own hero.
                List<SoliderInfo> solders = userData.GetMapHeroSoliders();
                for (int i = 0; i < solders.Count; i++)
                {
                    soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(solders[i].sysId));
                }
            }
            else
            {
                for (int i = 0; i < num; i++)
                {
                    soliderSysConfigs.Add(gameConfig.GetSoliderConfigBySysId(id));
                }
            }
            int soldId = 0;
            for (int i = 0; i < soliderSysConfigs.Count; i++)
            {
                SoliderInfo soliderInfo = new SoliderInfo();
                soldId++;
                soliderInfo.id = soldId;
                soliderInfo.sysId = soliderSysConfigs[i].sysId;
                int maxHP = userData.GetSoliderMaxHP(heroTable, soliderInfo);
                int attack = userData.GetSoliderAttack(heroTable, soliderInfo);
                int def = userData.GetSoliderDef(heroTable, soliderInfo);
                int minDamage = userData.GetSoliderDamageMin(heroTable, soliderInfo);
                int maxDamage = userData.GetSoliderDamageMax(heroTable, soliderInfo);
          
                // Special enemies have stacks of 1, or 100 each for 木偶人.
                soliderInfo.num = 1;
                if(tileInfo.g == EvdeRoEvent.木偶人)
                {
                    soliderInfo.num = 100;
                }
                heroTable.soliders.Add(soliderInfo);
                heroTable.sites.Add(soliderInfo.id);
            }
            SetSoliderTag(heroTable.soliders);
            AddEmptySite(heroTable.sites);
            RandomChangeSite(heroTable.sites);
            return;
        }
        // Above round gate 29 the composition is one of three random styles; at gate 29 or below
        // only style 0 is used.
        int gate = GetRoundGate();
        int spectialEvent = 0;
        if(gate > 29)
        {
            spectialEvent = UnityEngine.Random.Range(0, 3);
        }
      
        List<SoliderSysConfig> soliderSysConfigs_random = new List<SoliderSysConfig>();
        //五个等级一样
        if (spectialEvent == 0)
        {
            SoliderSysConfig soliderSysConfig = null;
            int num = 5;
            if (gate > 29)
            {
                soliderSysConfig = gameConfig.GetRandomSoliderConfig();
            }
            else
            {
                int level = (int)tileInfo.g - 20;
                soliderSysConfig = gameConfig.GetRandomSoliderConfigByLevel(level);
                // Before gate 30 the stack count is (gate + 1) / 2 capped at 5: gate 1 gives 1,
                // gate 4 gives 2 and gate 9 or later gives 5. The soldier level comes from the g
                // value minus 20.
                num = (gate + 1) / 2;
                if(num > 5)
                {
                    num = 5;
                }
            }

            for (int i = 0; i < num; i++)
            {
                soliderSysConfigs_random.Add(soliderSysConfig);
            }
        }
        else if(spectialEvent == 1)
        {
            //同一种族的五个士兵
            string race = gameConfig.GetRandomRace();
            for (int i = 0; i < 5; i++)
            {
                SoliderSysConfig soliderSysConfig = gameConfig.GetRandomSoliderByRace(race);
                soliderSysConfigs_random.Add(soliderSysConfig);
            }
        }
        else if (spectialEvent == 2)
        {
            string race = gameConfig.GetRandomRace();
            string race2 = gameConfig.GetRandomRace();
            for (int i = 0; i < 3; i++)
            {
                SoliderSysConfig soliderSysConfig = gameConfig.GetRandomSoliderByRace(race);
                soliderSysConfigs_random.Add(soliderSysConfig);
            }
            for (int i = 0; i < 3; i++)
            {
                SoliderSysConfig soliderSysConfig = gameConfig.GetRandomSoliderByRace(race2);
                soliderSysConfigs_random.Add(soliderSysConfig);
            }
        }
        // Each stack gets a share of totalPower: the first takes all of it, the second and third a
        // third, the fourth and fifth a sixth, and later ones a tenth.
        List<int> avgPower = new List<int>();
        int totalPower = mapTable.totalPower;
        for (int i = 0; i < soliderSysConfigs_random.Count; i++)
        {
            int tmp = totalPower;
            if (i == 0)
            {
                tmp = totalPower;
            }
            else if (i == 1 || i == 2)
            {
                tmp /= 3;
            }
            else if (i == 3 || i == 4)
            {
                tmp /= 6;
            }
            else
            {
                tmp /= 10;
            }
            avgPower.Add(tmp);
        }

        int soldId2 = 0;
        for (int i = 0; i < soliderSysConfigs_random.Count; i++)
        {
            SoliderInfo soliderInfo = new SoliderInfo();
            soldId2++;
            soliderInfo.id = soldId2;
            soliderInfo.sysId = soliderSysConfigs_random[i].sysId;
            int maxHP = userData.GetSoliderMaxHP(heroTable, soliderInfo);
            int attack = userData.GetSoliderAttack(heroTable, soliderInfo);
            int def = userData.GetSoliderDef(heroTable, soliderInfo);
            int minDamage = userData.GetSoliderDamageMin(heroTable, soliderInfo);
            int maxDamage = userData.GetSoliderDamageMax(heroTable, soliderInfo);
            int power = userData.GetSoliderPower(maxHP, attack, def, minDamage, maxDamage);
            float radio = UnityEngine.Random.Range(0.8f, 1.0f);
            // Levels count down from the stack count, so five stacks get levels 5, 4, 3, 2 and 1.
            int num = soliderSysConfigs_random.Count - i;
            soliderInfo.level = num;
      
            // Count is (share / power + 1) * factor, with integer division first: share 300, power
            // 40 and factor 0.9 give (7 + 1) * 0.9 = 7.2, stored as 7, and any result below 1
            // becomes 1.
            soliderInfo.num = (int)(((avgPower[i] / power) + 1) * radio);
            if (soliderInfo.num < 1)
            {
                soliderInfo.num = 1;
            }
            heroTable.soliders.Add(soliderInfo);
            heroTable.sites.Add(soliderInfo.id);
        }
        SetSoliderTag(heroTable.soliders);
        AddEmptySite(heroTable.sites);
        RandomChangeSite(heroTable.sites);
    }

    /// <summary>
    /// Returns true when a roll of 0 to 999 is at most radio, so the chance is (radio + 1) in 1000:
    /// radio 100 gives 10.1%.
    /// </summary>
    private static bool IsCreateByRandom(int radio)
    {
        int point = UnityEngine.Random.Range(0, 1000);
        return radio >= point;
    }

    /// <summary>
    /// With a 2 in 11 chance, turns a random free tile next to the start tile, as judged by IsNear,
    /// into a 烽火楼 and removes it from the free list.
    /// </summary>
    private static void AddWatchtower(List<TileInfo> list, int bornId)
    {
        if (UnityEngine.Random.Range(0, 11) < 2)
        {
            List<TileInfo> tiles = new List<TileInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                TileInfo tmp = list[i];
                if (userData.IsNear(tmp.id, bornId))
                {
                    tiles.Add(tmp);
                }
            }
            if (tiles.Count > 0)
            {
                //在出生点附近放置烽火楼
                int index = UnityEngine.Random.Range(0, tiles.Count);
                TileInfo tileInfo = tiles[index];
                tileInfo.g = EvdeRoEvent.烽火楼;
                list.Remove(tileInfo);
            }
        }
    }

    /// <summary>
    /// 法力值不足三成时增加寺庙
    /// </summary>
    /// <param name="list"></param>
    private static void AddWell(List < TileInfo > list)
    {
        // The ratio is computed in float, so a hero at 90 of 300 magic, exactly 0.3, still gets a
        // temple.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.hero.magicValue / (float)userData.GetMaxMagicValue(mapTable.hero) <= 0.3f)
        {
            CreateStyleTile(list, EvdeRoEvent.寺庙);
        }
    }

    /// <summary>
    /// Picks a random tile from the free list, gives it event g and removes it so it cannot be
    /// reused; an empty list returns null. A 出生 tile starts probed.
    /// </summary>
    private static TileInfo CreateStyleTile(List<TileInfo> list, EvdeRoEvent g)
    {
        if (list.Count == 0)
        {
            return null;
        }
        int index = UnityEngine.Random.Range(0, list.Count);
        TileInfo tileInfo = list[index];
        tileInfo.g = g;
        list.RemoveAt(index);
        if (g == EvdeRoEvent.出生)
        {
            tileInfo.probed = true;
        }
        return tileInfo;
    }

    /// <summary>
    /// Generates the 25-tile layout for roguelike maps. Four random ids become blocked tiles, 空地 on
    /// 雪地 or 沙漠 at even odds, and are kept out of every region. The other ids are grouped into
    /// regions through their four neighbours, the largest region absorbs regions that overlap it,
    /// and only that region becomes 草地 tiles, lv of which are repainted with one random terrain.
    /// Returns the region tiles as the free list for events; ids outside it never enter
    /// mapTable.tiles.
    /// </summary>
    private static List<TileInfo> CreateTerrain()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        List<TileInfo> outList = new List<TileInfo>();
        mapTable.tiles = outList;
        List<int> ids = new List<int>();
        for (int i = 0; i < 25; i++)
        {
            ids.Add(i);
        }
        Dictionary<int, bool> tDic = new Dictionary<int, bool>();
        for (int i = 0; i < 4; i++)
        {
            int index = UnityEngine.Random.Range(0, ids.Count);
            int target = ids[index];
            TileInfo tileInfo = new TileInfo();
            tileInfo.id = target;
            tileInfo.g = EvdeRoEvent.空地;
            tileInfo.t = UnityEngine.Random.Range(0, 2) == 1 ? Terrain.雪地 : Terrain.沙漠;
            outList.Add(tileInfo);
            ids.RemoveAt(index);
            tDic.Add(target, true);
        }
        List<Dictionary<int, bool>> list = new List<Dictionary<int, bool>>();
        // Each id joins the first region already holding it or starts a new one, and its four
        // neighbours are added to that region, so regions overlap where ids meet and CheckTileId
        // can merge them.
        for (int i = 0; i < ids.Count; i++)
        {
            int target = ids[i];
            Dictionary<int, bool> targetDic = null;
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j].ContainsKey(target))
                {
                    targetDic = list[j];
                    break;
                }
            }
            if (targetDic == null)
            {
                targetDic = new Dictionary<int, bool>();
                list.Add(targetDic);
                targetDic.Add(target, true);
            }
            AddTileId(target, 0, -1, tDic, targetDic);
            AddTileId(target, 0, 1, tDic, targetDic);
            AddTileId(target, -1, 0, tDic, targetDic);
            AddTileId(target, 1, 0, tDic, targetDic);
        }
        // Sorting largest first makes list[0] the main region.
        list.Sort((a, b) =>
        {
            return b.Count - a.Count;
        });
        CheckTileId(list, tDic);
        List<TileInfo> outList2 = new List<TileInfo>();
        List<TileInfo> outList3 = new List<TileInfo>();
        // lv starts at 2 and grows by one every 30 round gates: round gate 45 gives 45 / 30 + 2 =
        // 3 repainted tiles.
        int lv = GetRoundGate() / 30 + 2;
        Terrain otherTerrain = GetRandomTerrain();
        foreach (var kv in list[0])
        {
            TileInfo tileInfo = new TileInfo();
            tileInfo.id = kv.Key;
            tileInfo.t = Terrain.草地;
            tileInfo.g = EvdeRoEvent.空地;
            outList.Add(tileInfo);
            outList3.Add(tileInfo);
            outList2.Add(tileInfo);
        }
        // Repainted tiles are removed from outList3 as they are picked, so lv distinct tiles
        // change.
        for (int i = 0; i < lv; i++)
        {
            int index = UnityEngine.Random.Range(0, outList3.Count);
            outList3[index].t = otherTerrain;
            outList3.RemoveAt(index);
        }
        return outList2;
    }

    /// <summary>
    /// Picks 沼泽, 沙漠 or 雪地 evenly, and adds 湖泊 as a fourth option only when ProbeSea allows sea
    /// exploration.
    /// </summary>
    private static Terrain GetRandomTerrain()
    {
        //取出岩壁和森林
        int num = userData.ProbeSea() ? 4 : 3;
        num = UnityEngine.Random.Range(0, num);
        if(num == 0)
        {
            return Terrain.沼泽;
        }
        else if (num == 1)
        {
            return Terrain.沙漠;
        }
        else if (num == 2)
        {
            return Terrain.雪地;
        }
        else if (num == 3)
        {
            return Terrain.湖泊;
        }
        else
        {
            return Terrain.沼泽;
        }
        
    }

    /// <summary>
    /// Adds the neighbour of tileId at offset (x, y) to the region; -1 means off the map, and
    /// blocked ids are never added.
    /// </summary>
    private static void AddTileId(int tileId, int x, int y, Dictionary<int, bool> tDic, Dictionary<int, bool> dic)
    {
        int targetId = userData.GetRoundTile(tileId, x, y);
        if (targetId == -1)
        {
            return;
        }
        if (tDic.ContainsKey(targetId))
        {
            return;
        }
        if (!dic.ContainsKey(targetId))
        {
            dic.Add(targetId, true);
        }
    }

    //用于合并同类项
    private static void CheckTileId(List<Dictionary<int, bool>> list, Dictionary<int, bool> tDic)
    {
        // Runs after the sort, so list[0] is the largest region, and any later region sharing an
        // id with it is merged in one pass.
        Dictionary<int, bool> first = list[0];
        for (int i = 1; i < list.Count; i++)
        {
            bool has = false;
            foreach (var kv in list[i])
            {
                if (first.ContainsKey(kv.Key))
                {
                    has = true;
                    break;
                }
            }
            if (has)
            {
                foreach (var kv in list[i])
                {
                    if (!first.ContainsKey(kv.Key))
                    {
                        first.Add(kv.Key, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Daily growth budget: 30 plus (days + gate - 1) times (gate / 10 + 1), using the raw gate.
    /// Gate 25 on day 3 gives addNum 3 and 30 + 9 + 72 = 111.
    /// </summary>
    private static int GetNewDayPower()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int start = 30;
        int addNum = (int)mapTable.gate / 10 + 1;
        return start + (int)mapTable.days * addNum + ((int)mapTable.gate - 1) * addNum;
    }

    //一共有多少关识别
    public static int GetRoundGate(MapTable mapTable = null)
    {
        // Gate within the current 200-gate round, 1 to 200, or 0 before the first map: gate 200
        // gives 200, 201 gives 1 and 400 gives 200.
        if (mapTable == null)
        {
            mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        }
        int gate = mapTable.gate;
        if (gate == 0)
        {
            return 0;
        }
        gate = gate % 200;
        if (gate == 0)
        {
            return 200;
        }
        return gate;
    }

    //一共有多少轮识别
    public static int GetRound(MapTable mapTable = null)
    {
        // Number of finished 200-gate rounds: gates 1 to 200 give 0 and gates 201 to 400 give 1,
        // since gate 400 gives 400 / 200 = 2 and the exact multiple takes one off.
        if(mapTable == null)
        {
            mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        }
        int gate = mapTable.gate;
        if (gate == 0)
        {
            return 0;
        }
        int round = gate / 200;
        if(round == 0)
        {
            return 0;
        }
        if (gate%200 == 0)
        {
            round--;
        }
        return round;
    }

    /// <summary>
    /// Advances to the next gate and fills mapTable with its map. The gate is raised first because
    /// science buffs, the high-gate record, the gate-10 energy and enemy growth all read it. From
    /// gate 30 on, non-special gates use CreateRoguelikeMapData and return early; other gates load
    /// a gzip-compressed JSON resource named Map_ plus an index, rotate it, and place enemies, the
    /// start tile and extra events on its tiles.
    /// </summary>
    private static MapTable CreateMapData(bool isNew = false)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.luckyDrawNum = 0;
        mapTable.gate++;
        if (isNew && mapTable.custom)
        {
            // A new custom run starts at gate 0, so the first map loaded is Map_0.
            mapTable.gate = 0;
        }
        int gate = GetRoundGate();
        if (gate == 1)
        {
            ScienceBuffs();
        }
        // bigPointGate rises with every map and is not reset by PlayGame or Rebirth.
        mapTable.bigPointGate++;
        mapTable.lookExchange = false;
        mapTable.lookBoxs = false;
        //更新困难难度是否
        UpdataHighGate();
        // GetEnergyByGate10 reads the gate raised above, so the payout arrives on entering gates
        // 40, 50 and so on.
        GetEnergyByGate10();
        mapTable.tiles.Clear();
        mapTable.heroes.Clear();
        // hardOffsetNum counts gates past 30 in this run; PlayGame resets it to 0.
        if(gate > 30)
        {
            mapTable.hardOffsetNum ++;
        }
        // A special mission from gate 30 on loads its prebuilt map instead of a roguelike one,
        // after the same triple enemy growth.
        bool spectialMisson = IsSpecificMissions();

        if(gate >= 30)
        {
            AddEnemyProperty(mapTable, 3);
            if(!spectialMisson)
            {
                CreateRoguelikeMapData();
                return mapTable;
            }
        }

        // Map index: gates 1 to 10 use their own number, gates 11 to 25 and 26 to 29 take an
        // unused id from their pools, and special missions replace it with 2000 plus a mission id.
        int randomIndex = 1;
        if (gate < 11)
        {
            randomIndex = gate;
            AddEnemyProperty(mapTable, 1);
        }
        else if (gate >= 11 & gate <= 25)
        {
            int index = UnityEngine.Random.Range(0, mapTable.map11_25.Count);
            randomIndex = mapTable.map11_25[index];
            mapTable.map11_25.RemoveAt(index);
            AddEnemyProperty(mapTable, 1);
        }
        else if (gate >= 26 & gate < 30)
        {
            int index = UnityEngine.Random.Range(0, mapTable.map26_29.Count);
            randomIndex = mapTable.map26_29[index];
            mapTable.map26_29.RemoveAt(index);
            AddEnemyProperty(mapTable, 2);
        }
        if(spectialMisson)
        {
            //特殊玩法~~~
            int id = 1;
            // Each multiple of 5 from 30 to 200 has a mission id, loaded as Map_ plus (2000 + id):
            // gate 50 loads Map_2003.
            if(gate == 100)
            {
                id = 7;
            }
            else if(gate == 30)
            {
                id = 2;
            }
            else if (gate == 40)
            {
                id = 6;
            }
            else if(gate == 50)
            {
                id = 3;
            }
            else if(gate == 60 || gate == 80)
            {
                id = 4;
            }
            else if (gate == 35 || gate == 70 || gate == 105 || gate == 120 || gate == 130 || gate == 90)
            {
                id = 1;
            }
            else if (gate == 45 || gate == 55 || gate == 65 || gate == 75 || gate == 85 || gate == 115 || gate == 135 || gate == 145 || gate == 95)
            {
                id = 5;
            }
            else if (gate == 110)
            {
                id = 10;
            }
            else if (gate == 125)
            {
                id = 12;
            }
            else if(gate == 140)
            {
                id =11;
            }
            else if(gate == 150)
            {
                id = 8;
            }
            else if (gate == 155)
            {
                id = 13;
            }
            else if (gate == 160)
            {
                id = 14;
            }
            else if (gate == 165)
            {
                id = 15;
            }
            else if (gate == 170)
            {
                id = 16;
            }
            else if (gate == 175)
            {
                id = 9;
            }
            else if (gate == 180)
            {
                id =17;
            }
            else if (gate == 185)
            {
                id = 18;
            }
            else if (gate == 190)
            {
                id = 19;
            }
            else if(gate == 195)
            {
                id = 20;
            }
            else if (gate == 200)
            {
                id = 21;
            }


            randomIndex = 2000 + id;
        }
        // Tiles and heroes were cleared above, so no entries from the previous gate survive the
        // JSON overwrite.
        JsonUtility.FromJsonOverwrite(ZipHelper.GZipDecompressString(Pooler.GetResource<TextAsset>("Map_" + randomIndex.ToString()).text), mapTable);

        // The random rotation runs before enemies are created because enemy heroes take their tile
        // ids.
        MatrixTransform(mapTable);
        //生成英雄士兵 出生点和飞毛腿要特别处理
        HeroSysConfig heroSysConfig = gameConfig.GetHeroSysConfigBySysId(mapTable.hero.sysId);
        List<TileInfo> bornTileInfos = new List<TileInfo>();
        List<TileInfo> emptyTiles = new List<TileInfo>();
        for (int i = 0; i < mapTable.tiles.Count; i++)
        {
            TileInfo tileInfo = mapTable.tiles[i];
            // Enemy tiles are the two ranges 河流城镇 to Lv6怪 and 枭城 to 邪恶帝国, and each gets an enemy
            // from CreateSolider_New.
            if (tileInfo.g >= EvdeRoEvent.河流城镇 && tileInfo.g <= EvdeRoEvent.Lv6怪 || tileInfo.g >= EvdeRoEvent.枭城 && tileInfo.g <= EvdeRoEvent.邪恶帝国)
            {
                CreateSolider_New(tileInfo);
            }
            else if (tileInfo.g == EvdeRoEvent.出生)
            {
                bornTileInfos.Add(mapTable.tiles[i]);
            }
            else if (gameConfig.IsCreateEvent(tileInfo.g, tileInfo.t))
            {
                emptyTiles.Add(mapTable.tiles[i]);
            }
            else if (tileInfo.g == EvdeRoEvent.飞毛腿)
            {
                AddPlotHero(tileInfo.id);
            }
        }
        //选出一个出生点设为探索状态
        int bornIndex = UnityEngine.Random.Range(0, bornTileInfos.Count);
        bornTileInfos[bornIndex].probed = true;
        bornTileInfos.RemoveAt(bornIndex);
        bornTileInfos.ForEach(t =>
        {
            emptyTiles.Add(t);
        });
        CreateRebelHero(emptyTiles);
        AddBoxsEvent(emptyTiles);
        AddPlotEvent(emptyTiles);
        AddExchangeEvent(emptyTiles);
        AddStory(emptyTiles);
        return mapTable;
    }

    /// <summary>
    /// Every tile still free becomes 石碑, 陶片 or 岩壁 with equal chance, so no free tile stays plain.
    /// </summary>
    private static void AddStory(List<TileInfo> list)
    {
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int index = UnityEngine.Random.Range(0, 3);
                //石碑
                if(index == 0)
                {
                    list[i].g =EvdeRoEvent.石碑;
                }
                //陶片
                else if (index == 1)
                {
                    list[i].g = EvdeRoEvent.陶片;
                }
                else
                {
                    list[i].g = EvdeRoEvent.岩壁;
                }
            }
        }
    }

    //增加飞毛腿
    private static void AddPlotEvent(List<TileInfo> list)
    {
        // From round gate 11 and while beardLevel is below 20, places a 飞毛腿 with a 15% chance, or
        // always once unOpenBeardNum reaches five. A miss or an empty list raises the counter and
        // a placement resets it, so after five misses the sixth call always places one.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (GetRoundGate() < 11)
        {
            return;
        }
        if (mapTable.beardLevel >= 20)
        {
            return;
        }
        if (list.Count > 0)
        {
            bool create = UnityEngine.Random.Range(1, 101) <= 15;
            if (mapTable.unOpenBeardNum >= 5)
            {
                create = true;
            }

            if (create)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                TileInfo tmp = list[index];
                list.RemoveAt(index);
                tmp.g = EvdeRoEvent.飞毛腿;
                mapTable.unOpenBeardNum = 0;
                AddPlotHero(tmp.id);
                return;
            }
        }
        mapTable.unOpenBeardNum++;
    }


    //增加宝箱
    private static void AddBoxsEvent(List<TileInfo> list)
    {
        // From round gate 11, places a 藏宝阁 with a 10% chance or always after five misses, but only
        // while IsOpenLuckyDraw allows it; a box set with all 25 opened is shuffled again first.
        // Placing one resets luckyDrawNum and the miss counter.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int gate = GetRoundGate();
        if (gate == 9)
        {
            BroadcastAsideMsg(string.Format("民间流传此地惊现[color=#{0}]{1}[/color]({2})", "F22425", EvdeRoEvent.藏宝阁, gate));
        }
        if (gate < 11)
        {
            return;
        }
        if (mapTable.totlaLuckyDrawNum == 25)//重置宝箱运势
        {
            ResetBoxs();
        }

        //刷新藏宝阁
        if (userData.IsOpenLuckyDraw())
        {
            if (list.Count > 0)
            {
                bool create = UnityEngine.Random.Range(1, 101) <= 10;
                if (mapTable.unOpenBoxNum >= 5)
                {
                    create = true;
                }

                if (create)
                {
                    int index = UnityEngine.Random.Range(0, list.Count);
                    TileInfo tmp = list[index];
                    list.RemoveAt(index);
                    tmp.g = EvdeRoEvent.藏宝阁;
                    mapTable.luckyDrawNum = 0;
                    mapTable.unOpenBoxNum = 0;
                    BroadcastAsideMsg(string.Format("民间流传此地惊现[color=#{0}]{1}[/color]({2})", "F22425", EvdeRoEvent.藏宝阁, gate));
                    return;
                }

            }
        }
        mapTable.unOpenBoxNum++;
    }

    //增加兑换
    private static void AddExchangeEvent(List<TileInfo> list)
    {
        // Same pattern for the 酒馆: a 20% chance, always after three misses, and placing one
        // rerolls its offers.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int gate = GetRoundGate();
        if(gate == 8)
        {
            BroadcastAsideMsg(string.Format("有新开张的[color=#{0}]{1}[/color]({2}),要去瞧瞧吗?", "F22425", EvdeRoEvent.酒馆, gate));
        }
        if (gate < 11)
        {
            return;
        }
        if (list.Count > 0)
        {
            bool create = UnityEngine.Random.Range(1, 101) <= 20;
            if (mapTable.unOpenExchangeNum >= 3)
            {
                create = true;
            }

            if (create)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                TileInfo tmp = list[index];
                list.RemoveAt(index);
                tmp.g = EvdeRoEvent.酒馆;
                mapTable.unOpenExchangeNum = 0;
                BroadcastAsideMsg(string.Format("有新开张的[color=#{0}]{1}[/color]({2}),要去瞧瞧吗?", "F22425", EvdeRoEvent.酒馆, gate));
                FreshExchangeData();
                return;
            }

        }
        mapTable.unOpenExchangeNum++;
    }

    /// <summary>
    /// Fills exchange with ten numbers: five soldier sysIds, then the five matching counts at index
    /// + 5, the layout BuySolider reads. Two ids come from the hero's own types when at least two
    /// exist and the rest from levels 1 to 6. Counts range from production * gate / 9 to production
    /// * gate / 3 on the round gate, at least 1: production 30 at gate 12 gives 40 to 120.
    /// </summary>
    private static void FreshExchangeData()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.exchange.Clear();
        //刷新庇护士兵
        List<SoliderSysConfig> hadSoliders = gameConfig.GetSoliderListSites(mapTable.hero.soliders);
        List<SoliderSysConfig> list_1_6 = gameConfig.GetSoliderByLevel1_6();

        int num = 3;
        if (hadSoliders.Count >= 2)
        {
            for (int i = 0; i < 2; i++)
            {
                // Picks may repeat, so both own-type offers can be the same soldier.
                int index = UnityEngine.Random.Range(0, hadSoliders.Count);
                mapTable.exchange.Add(hadSoliders[index].sysId);
            }
        }
        else
        {
            num = 5;
        }
        for (int i = 0; i < num; i++)
        {
            int index = UnityEngine.Random.Range(0, list_1_6.Count);
            mapTable.exchange.Add(list_1_6[index].sysId);
        }


        int gate = GetRoundGate();
        for (int i = 0; i < 5; i++)
        {
            // Counts are appended after the five ids, so exchange[i + 5] pairs with exchange[i].
            int sysId = mapTable.exchange[i];
            SoliderSysConfig soliderSysConfig = gameConfig.GetSoliderConfigBySysId(sysId);
            int min = soliderSysConfig.production * gate / 9;
            int max = soliderSysConfig.production * gate / 3;
            if (min <= 0)
            {
                min = 1;
            }
            if (max <= 0)
            {
                max = 1;
            }
            int num2 = UnityEngine.Random.Range(min, max + 1);
            if (num2 <= 0)
            {
                num2 = 1;
            }
            mapTable.exchange.Add(num2);
        }
        // lookExchange is cleared so CheckEventTile does not probe the tavern until it is viewed
        // again; the refresh message appears only if it had been viewed.
        bool lookExchange = mapTable.lookExchange;
        mapTable.lookExchange = false;
        EventCenter.Broadcast(GameEvent.LookExchangeChange);
        if (lookExchange)
        {
            BroadcastAsideMsg(string.Format("[color=#{0}]{1}[/color]刷新啦，游侠们已整装待命", "D9C921", EvdeRoEvent.酒馆));
        }
    }

    /// <summary>
    /// Records the open tile and flags the tavern as viewed; CheckEventTile probes the tile once
    /// this flag is set.
    /// </summary>
    public static void LookExchange(int tileId)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.tileId = tileId;
        mapTable.lookExchange = true;
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.LookExchangeChange);
    }

    /// <summary>
    /// Same for the treasure house, which CheckEventTile probes once lookBoxs is set.
    /// </summary>
    public static void LookBoxs(int tileId)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.tileId = tileId;
        mapTable.lookBoxs = true;
        DBManager.Sava(mapTable);
    }

    /// <summary>
    /// Buys offer index 0 to 4: the sysId is at exchange[index] and the count at exchange[index +
    /// 5]. A type the hero lacks joins as a new hired soldier in the first empty slot, while an
    /// owned type only gains the count. The price comes from GetHireGold, and exchange[index] is
    /// set to 0 to mark the offer as bought.
    /// </summary>
    public static void BuySolider(int index)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
        int soldierSysId = mapTable.exchange[index];
        int num = mapTable.exchange[index + 5];

        SoliderInfo info = userData.GetSoliderInfoBySysId(soldierSysId);
        if (info == null)
        {
            info = new SoliderInfo();

            userTable.soliderTotalId++;
            info.id = userTable.soliderTotalId;
            info.sysId = soldierSysId;
            info.num += num;
            info.hire = true;
            mapTable.hero.soliders.Add(info);
            for (int i = 0; i < mapTable.hero.sites.Count; i++)
            {
                if (mapTable.hero.sites[i] == 0)
                {
                    mapTable.hero.sites[i] = info.id;
                    break;
                }
            }
            DBManager.Sava(userTable);

            EventCenter.Broadcast(GameEvent.SoliderReinforce, info.sysId, num);
        }
        else
        {
            AddSoliderNum(info, num, true);
        }
        int cost = userData.GetHireGold(mapTable.hero, index);
        mapTable.goldNum = mapTable.goldNum - cost;
        mapTable.exchange[index] = 0;
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.GoldChange, -cost);
        EventCenter.Broadcast(GameEvent.ExchangeChange, index);
        UpdateMaxPower_Game();
    }

    /// <summary>
    /// Adds at most 999999 per call, and 0 is ignored. With isAddTotal the gold also feeds
    /// totalGoldNum, and the collect hint appears only on the call where IsGetTotalGold turns from
    /// false to true.
    /// </summary>
    private static void AddGold(int gold, bool isAddTotal = true)
    {
        if (gold == 0)
        {
            return;
        }
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if(gold > 999999)
        {
            gold = 999999;
        }
        mapTable.goldNum = mapTable.goldNum + gold;

        if (isAddTotal)
        {
            bool sccuess = userData.IsGetTotalGold();
            mapTable.totalGoldNum += gold;
            if (!sccuess && userData.IsGetTotalGold())
            {
                BroadcastAsideMsg("点击左上角[color=#D9C921]铜钱[/color]，可获得大量[color=#D9C921]铜钱[/color][color=#F22425](需观看视频)[/color]");
                EventCenter.Broadcast(GameEvent.CollectGoldChange);
            }
        }
        EventCenter.Broadcast(GameEvent.GoldChange, gold);
        UpdataGetGold(gold);
    }

    /// <summary>
    /// Adds experience and levels up at most once per call, keeping the remainder: needing 1000
    /// with 900 stored and 300 gained leaves 200 and one level. At max level experience still
    /// accumulates.
    /// </summary>
    private static void AddHeroExp(HeroTable heroTable, int exp)
    {
        if (exp == 0)
        {
            return;
        }

        heroTable.exp = heroTable.exp + exp;
        if (!userData.IsMaxHeroLevel())
        {
            int heroExp = userData.GetHeroEXP(heroTable);
            if (heroTable.exp >= heroExp)
            {
                heroTable.exp = heroTable.exp - heroExp;
                UpHeroLevel(heroTable);
            }
        }
        UpdataGetExp(exp);
    }

    /// <summary>
    /// Growth values are read before the level rises, so they belong to the level being left. Each
    /// level also gives one talent point, and knowledge growth refills magic through AddKnowledge.
    /// </summary>
    private static bool UpHeroLevel(HeroTable heroTable)
    {
        if (userData.IsMaxHeroLevel())
        {
            return false;
        }
        int attackJ = userData.GetAttackGrow(heroTable);
        int defJ = userData.GetDefGrow(heroTable);
        int magicJ = userData.GetMagicGrow(heroTable);
        int knowledgeJ = userData.GetKnowledgeGrow(heroTable);
        BroadcastAsideMsg(string.Format("哇,升级啦([color=#{0}]{1}[/color] [color=#{2}]>>[/color] [color=#{3}]{4}[/color])", "D9C921", heroTable.level, "FEEC79", "02E702", (int)heroTable.level + 1));
        BroadcastAsideMsg(string.Format("天赋点[color=#{0}]+{1}[/color]", "02E702", 1));
        if (attackJ > 0)
        {
            BroadcastAsideMsg(string.Format("攻击[color=#{0}]+{1}[/color]", "02E702", attackJ));
        }
        if (defJ > 0)
        {
            BroadcastAsideMsg(string.Format("防御[color=#{0}]+{1}[/color]", "02E702", defJ));
        }
        if (magicJ > 0)
        {
            BroadcastAsideMsg(string.Format("智力[color=#{0}]+{1}[/color]", "02E702", magicJ));
        }
        if (knowledgeJ > 0)
        {
            BroadcastAsideMsg(string.Format("知识[color=#{0}]+{1}[/color]", "02E702", knowledgeJ));
        }
        heroTable.level++;
        AddTalenPoint(heroTable, 1);
        AddAttack(heroTable, attackJ);
        AddDef(heroTable, defJ);
        AddMagic(heroTable, magicJ);
        AddKnowledge(heroTable, knowledgeJ);
        UpdateMaxPower_Game();
        EventCenter.Broadcast(GameEvent.HeroLevelChange);
        return true;
    }

    private static void AddAttack(HeroTable heroTable, int value)
    {
        heroTable.attack = heroTable.attack + value;
    }

    private static void AddDef(HeroTable heroTable, int value)
    {
        heroTable.def = heroTable.def + value;
    }

    private static void AddMagic(HeroTable heroTable, int value)
    {
        heroTable.magic = heroTable.magic + value;
    }

    /// <summary>
    /// Extra knowledge also restores the magic GetMagicValueByKnowledge assigns to it, clipped to
    /// the new maximum.
    /// </summary>
    private static void AddKnowledge(HeroTable heroTable, int value)
    {
        heroTable.knowledge = heroTable.knowledge + value;
        int tmp = userData.GetMagicValueByKnowledge(value);
        RecoverMagicValue(heroTable, tmp, true, false);
    }

    /// <summary>
    /// Gives a day's production to each soldier above level 0; hired soldiers are skipped in the
    /// next overload. The power record is updated only for the player's hero.
    /// </summary>
    private static void AddAllSoliderNum(HeroTable heroTable, bool isBroadcast = false)
    {
        List<SoliderInfo> soliders = heroTable.soliders;
        for (int i = 0; i < soliders.Count; i++)
        {
            if (soliders[i].level > 0)
            {
                AddSoliderNum(heroTable, soliders[i], isBroadcast);
            }
        }
        if (heroTable.player)
        {
            UpdateMaxPower_Game();
        }
    }

    /// <summary>
    /// Hired soldiers never gain daily production through this overload.
    /// </summary>
    private static void AddSoliderNum(HeroTable heroTable, SoliderInfo soliderInfo, bool isBroadcast = false)
    {
        if (soliderInfo.hire)
        {
            return;
        }
        int production = userData.GetSoliderDayProduction(heroTable, soliderInfo);
        AddSoliderNum(soliderInfo, production, isBroadcast);
    }

    /// <summary>
    /// Only the first soldier with a matching sysId receives the count.
    /// </summary>
    private static void AddSoliderNum(HeroTable heroTable, int num, int sysId)
    {
        List<SoliderInfo> soliders = heroTable.soliders;
        for (int i = 0; i < soliders.Count; i++)
        {
            if (soliders[i].sysId == sysId)
            {
                AddSoliderNum(soliders[i], num, true);
                break;
            }
        }
    }

    /// <summary>
    /// Base adder used by the overloads above; isBroadcast sends SoliderReinforce with the sysId
    /// and the amount added.
    /// </summary>
    private static void AddSoliderNum(SoliderInfo soliderInfo, int num, bool isBroadcast = false)
    {
        soliderInfo.num += num;
        if (isBroadcast)
        {
            EventCenter.Broadcast(GameEvent.SoliderReinforce, soliderInfo.sysId, num);
        }
    }

    /// <summary>
    /// 恢复法力值
    /// </summary>
    /// <param name="cost"></param>
    public static void RecoverMagicValue(int cost)
    {
        // Refills magic to full and charges cost diamonds when positive; both tables are saved
        // here.
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int num = userData.GetMaxMagicValue(mapTable.hero);
        RecoverMagicValue(mapTable.hero, num);
        if (cost > 0)
        {
            UserTable userTable = DBManager.GetTable<UserTable>(TableName.UserTable);
            UseDiamond(cost);
            DBManager.Sava(userTable);
        }
        DBManager.Sava(mapTable);
    }

    /// <summary>
    /// 恢复英雄法力值
    /// </summary>
    /// <param name="value"></param>
    private static void RecoverMagicValue(HeroTable heroTable, int value, bool limit = true, bool isBroadcast = true)
    {
        // With limit false the value is added even past the maximum, as box potions do; with limit
        // true it is added only while below the maximum and clipped to it: max 300, current 250
        // and value 100 add 50.
        int add = 0;
        if (!limit)
        {
            heroTable.magicValue = heroTable.magicValue + value;
            add = value;
        }
        else
        {           
            int max = userData.GetMaxMagicValue(heroTable);
            if (heroTable.magicValue < max)
            {
                if(heroTable.magicValue + value> max)
                {
                    add = max - heroTable.magicValue;
                }
                else
                {
                    add = value;
                }
                heroTable.magicValue = heroTable.magicValue + add;
            }
        }
    }

    /// <summary>
    /// Rotates the loaded map by a random quarter turn and stores it in direction. Tile ids are x +
    /// y * size; for size 5 and id 7 (x 2, y 1), direction 1 gives 11, direction 2 gives 17 and
    /// direction 3 gives 13, while direction 0 leaves ids as they are.
    /// </summary>
    private static void MatrixTransform(MapTable table)
    {

        int num = table.size;
        int dir = UnityEngine.Random.Range(0, 4);
        table.direction = (Direction)dir;
        if (dir > 0)
        {
            for (int i = 0; i < table.tiles.Count; i++)
            {
                int id = table.tiles[i].id;
                int x = id % num;
                int y = id / num;
                int tmpx = 0;
                int tmpy = 0;
                if (dir == 1)//90
                {
                    tmpx = y;
                    tmpy = num - x - 1;
                }
                else if (dir == 2)
                {
                    tmpx = num - x - 1;
                    tmpy = num - y - 1;
                }
                else if (dir == 3)//270
                {
                    tmpx = num - y - 1;
                    tmpy = x;
                }
                int tmpid = tmpx + tmpy * num;
                table.tiles[i].id = tmpid;
            }
        }
    }

    /// <summary>
    /// Creates the 飞毛腿 enemy on a tile, scaled by beardLevel, which Settlement raises each time one
    /// is beaten. It knows every spell, gets talents and five soldiers for its level, and carries
    /// one treasure, level 4 when beardLevel is above 10 and level 3 otherwise, which Settlement
    /// hands to the winner.
    /// </summary>
    private static void AddPlotHero(int tileId)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        HeroTable hero = new HeroTable();
        hero.id = tileId;
        mapTable.heroes.Add(hero);

        hero.type = HeroType.Plot;
        hero.camp = Camp.棋手1;
        int level = mapTable.beardLevel;
        hero.attack = level + mapTable.attack;
        hero.def = level + mapTable.def;
        hero.magic = level + mapTable.attack;
        gameConfig.magicSysList.ForEach(c =>
        {
            hero.magics.Add(c.sysId);
        });
        //添加基础天赋 五个 + 勇气
       
        AddRandomTalentsByPlot(hero, level);
        //增加士兵
        AddSolidersByPowerByPlot(hero, level);
        //增加法宝 三级或者四级法宝
        int num = level > 10 ? 4 : 3;
        TreasureSysConfig treasureSysConfig = userData.GetRandomTreasureByLevel(num);
        if (treasureSysConfig != null)
        {
            hero.treasures.Add(treasureSysConfig.sysId);
        }
        int gate = GetRoundGate();
        BroadcastAsideMsg(string.Format("江湖传闻[color=#{0}]{1}[/color]({2})在此出现", "F22425", EvdeRoEvent.飞毛腿, gate));
    }

    /// <summary>
    /// Places the 流放者 on a random free tile only when IsCreateGateHero matches the current gate,
    /// then announces it with its power.
    /// </summary>
    private static void CreateRebelHero(List<TileInfo> tiles)
    {
        if (tiles.Count == 0)
        {
            return;
        }
        if (!IsCreateGateHero())
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, tiles.Count);
        TileInfo tileInfo = tiles[index];
        tiles.RemoveAt(index);
        tileInfo.g = EvdeRoEvent.流放者;
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);

        BroadcastAsideMsg(string.Format("[color=#{0}]{1}[/color]({2})就在此地，切莫放跑他", "F22425", EvdeRoEvent.流放者, mapTable.gate));
        int power = userData.GetRebelPower();
        BroadcastAsideMsg(string.Format("[color=#{0}]({1}当前战力:{2})[/color]", "F22425", EvdeRoEvent.流放者, power));
    }


    /// <summary>
    /// Builds the rebel for its next gate and saves it, since FreshRebelHero does not save.
    /// </summary>
    public static void InitRebelHero()
    {
        FreshRebelHero();
        RebelTable rebelTable = DBManager.GetTable<RebelTable>(TableName.RebelTable);
        DBManager.Sava(rebelTable);
    }

    /// <summary>
    /// Rebuilds the rebel for the gate from GetRebelNextGate: its stats are nextGate / 10 plus the
    /// run-wide enemy bonuses (gate 45 gives 4), it knows every spell, talents are spread with the
    /// same number of points, and soldiers are sized by CalcRebelPower. The lists are cleared first
    /// so nothing carries over from the previous rebel.
    /// </summary>
    private static void FreshRebelHero()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        RebelTable rebelTable = DBManager.GetTable<RebelTable>(TableName.RebelTable);
        int nextGate = userData.GetRebelNextGate();
        rebelTable.camp = Camp.棋手1;
        rebelTable.type = HeroType.Gate;
        rebelTable.gate = nextGate;
        int value = nextGate / 10;
        rebelTable.attack = value + mapTable.attack;
        rebelTable.def = value + mapTable.def;
        rebelTable.magic = value + mapTable.attack;
        rebelTable.magics.Clear();
        rebelTable.talents.Clear();
        rebelTable.sites.Clear();
        rebelTable.soliders.Clear();
        gameConfig.magicSysList.ForEach(config =>
        {
            rebelTable.magics.Add(config.sysId);
        });
        AddRandomTalents(rebelTable, value);
        AddSolidersByPower(rebelTable, userData.CalcRebelPower());
    }

    /// <summary>
    /// Every stack gets the same count, the total power divided by the summed power of one soldier
    /// of each type, plus 1: 10000 over 300 gives 33 + 1 = 34. Each soldier's stats are computed
    /// after it joins the table.
    /// </summary>
    private static void AddSolidersByPower(RebelTable heroTable, long totalPower)
    {
        List<SoliderSysConfig> soliderSysConfigs = gameConfig.GetRandomSoliderListByRace();
        List<int> avgPower = new List<int>();
        long power = 0;

        int soldId = 0;
        for (int i = 0; i < soliderSysConfigs.Count; i++)
        {
            SoliderInfo soliderInfo = new SoliderInfo();
            soldId++;
            soliderInfo.id = soldId;
            soliderInfo.sysId = soliderSysConfigs[i].sysId;
            heroTable.soliders.Add(soliderInfo);
            heroTable.sites.Add(soliderInfo.id);
            int maxHP = userData.GetSoliderMaxHP(heroTable, soliderInfo);
            int attack = userData.GetSoliderAttack(heroTable, soliderInfo);
            int def = userData.GetSoliderDef(heroTable, soliderInfo);
            int minDamage = userData.GetSoliderDamageMin(heroTable, soliderInfo);
            int maxDamage = userData.GetSoliderDamageMax(heroTable, soliderInfo);
            int p = userData.GetSoliderPower(maxHP, attack, def, minDamage, maxDamage);
            avgPower.Add(p);
            power += p;
        }
        int num = (int)(totalPower / power + 1);
        for (int i = 0; i < heroTable.soliders.Count; i++)
        {
            heroTable.soliders[i].num = num;
        }
        SetSoliderTag(heroTable.soliders);
        AddEmptySite(heroTable.sites);
        RandomChangeSite(heroTable.sites);
    }

    /// <summary>
    /// Spreads point levels at random over six talents; a talent reaching 3 is recorded at 3 and
    /// leaves the pool, so points beyond 18 are unused. Talents left at 1 or 2 are added at that
    /// level, and those at 0 are not added.
    /// </summary>
    private static void AddRandomTalents(RebelTable table, int point)
    {
        List<TalentType> list = new List<TalentType> { TalentType.攻击, TalentType.防御, TalentType.智力, TalentType.箭术, TalentType.勇气, TalentType.运气 };
        List<int> avgPoint = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            avgPoint.Add(0);
        }
        for (int i = 0; i < point; i++)
        {
            if (avgPoint.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, avgPoint.Count);
            avgPoint[index]++;
            if (avgPoint[index] >= 3)
            {
                TalentInfo newInfo = new TalentInfo();
                newInfo.level = 3;
                newInfo.sysId = list[index];
                table.talents.Add(newInfo);
                avgPoint.RemoveAt(index);
                list.RemoveAt(index);
            }
        }
        for (int i = 0; i < avgPoint.Count; i++)
        {
            if (avgPoint[i] > 0)
            {
                TalentInfo newInfo = new TalentInfo();
                newInfo.level = avgPoint[i];
                newInfo.sysId = list[i];
                table.talents.Add(newInfo);
            }
        }
    }

    /// <summary>
    /// Five soldiers of config level min(level, 6), each at that level with a day's production plus
    /// a random 1 to that amount: production 12 gives 13 to 24, and zero production gives 1.
    /// </summary>
    private static void AddSolidersByPowerByPlot(HeroTable heroTable, int level)
    {
        int value = level > 6 ? 6 : level;
        List<SoliderSysConfig> soliderSysConfigs = new List<SoliderSysConfig>();
        for (int i = 0; i < 5; i++)
        {
            SoliderSysConfig soliderSysConfig = gameConfig.GetRandomSoliderConfigByLevel(value);
            soliderSysConfigs.Add(soliderSysConfig);
        }
        int soldId = 0;
        for (int i = 0; i < soliderSysConfigs.Count; i++)
        {
            SoliderInfo soliderInfo = new SoliderInfo();
            soldId++;
            soliderInfo.id = soldId;
            soliderInfo.sysId = soliderSysConfigs[i].sysId;
            soliderInfo.level = value;
            soliderInfo.num += userData.GetSoliderDayProduction(heroTable, soliderInfo);
            
            int num = UnityEngine.Random.Range(1, soliderInfo.num + 1);
            soliderInfo.num += num;
            heroTable.soliders.Add(soliderInfo);
            heroTable.sites.Add(soliderInfo.id);
        }
        SetSoliderTag(heroTable.soliders);
        AddEmptySite(heroTable.sites);
        RandomChangeSite(heroTable.sites);
    }

    /// <summary>
    /// Orders by config level, highest first, then by count, largest first.
    /// </summary>
    private static void SortSoliders(List<SoliderInfo> soliders)
    {
        soliders.Sort(delegate (SoliderInfo a, SoliderInfo b)
        {
            SoliderSysConfig config1 = gameConfig.GetSoliderConfigBySysId(a.sysId);
            SoliderSysConfig config2 = gameConfig.GetSoliderConfigBySysId(b.sysId);
            if (config1.level == config2.level)
            {
                return b.num - a.num;
            }
            return config2.level - config1.level;
        });
    }

    /// <summary>
    /// Like AddRandomTalents, but 勇气 starts at 2, so the first point that lands on it completes it
    /// at level 3.
    /// </summary>
    private static void AddRandomTalentsByPlot(HeroTable table, int point)
    {
        List<TalentType> list = new List<TalentType> { TalentType.勇气, TalentType.攻击, TalentType.防御, TalentType.智力, TalentType.箭术, TalentType.运气 };
        List<int> avgPoint = new List<int>();
        avgPoint.Add(2);
        for (int i = 1; i < list.Count; i++)
        {
            avgPoint.Add(0);
        }
        for (int i = 0; i < point; i++)
        {
            if (avgPoint.Count == 0)
            {
                break;
            }
            int index = UnityEngine.Random.Range(0, avgPoint.Count);
            avgPoint[index]++;
            if (avgPoint[index] >= 3)
            {
                TalentInfo newInfo = new TalentInfo();
                newInfo.level = 3;
                newInfo.sysId = list[index];
                table.talents.Add(newInfo);
                avgPoint.RemoveAt(index);
                list.RemoveAt(index);
            }
        }
        for (int i = 0; i < avgPoint.Count; i++)
        {
            if (avgPoint[i] > 0)
            {
                TalentInfo newInfo = new TalentInfo();
                newInfo.level = avgPoint[i];
                newInfo.sysId = list[i];
                table.talents.Add(newInfo);
            }
        }
    }

    /// <summary>
    /// True only in custom mode, when the rebel's next gate is at most 100 and equals the raw gate.
    /// </summary>
    private static bool IsCreateGateHero()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        //非玩家模式直接结束
        if (!mapTable.custom)
        {
            return false;
        }

        int nextGate = userData.GetRebelNextGate();

        if (nextGate > 100)
        {
            return false;
        }

        return nextGate == mapTable.gate;

    }

    /// <summary>
    /// Starts a battle with the enemy on tileId unless one is already running. The player's
    /// fighters take camp 棋手2 and the enemy's take 棋手1, which moves first in round 1; tileId is
    /// kept on the map for Settlement and UseMagic2.
    /// </summary>
    public static bool Fight(int tileId)
    {
        FightTable table = DBManager.GetTable<FightTable>(TableName.FightTable);
        if (table.fighting)
        {
            return false;
        }
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.tileId = tileId;
        HeroTable heroTable = userData.GetMapHero();
        HeroTable enemy = userData.GetEnemyHeroTable(tileId);

        table.useMagic1 = false;
        table.useMagic2 = false;
        table.soliders1 = CreateSoliders_Fight(heroTable, Camp.棋手2);
        table.soliders2 = CreateSoliders_Fight(enemy, Camp.棋手1);

        table.fighting = true;
        table.surrender = false;
        table.preMove = Camp.棋手1;
        table.round = 1;
        DBManager.Sava(table);
        DBManager.Sava(mapTable);
        return true;
    }

    /// <summary>
    /// 投降
    /// </summary>
    public static void Surrender()
    {
        // Marks the fight as a surrendered loss; UpdateEnemyData_Game counts fightSurrenderNum
        // from this flag.
        FightTable table = DBManager.GetTable<FightTable>(TableName.FightTable);
        table.fighting = false;
        table.surrender = true;
        table.win = false;
        EventCenter.Broadcast(GameEvent.SurrenderChange);
    }

    /// <summary>
    /// After a fighter acts: unless a spell skip applies, CalcMorale returning false sets preMove
    /// to the fighter's camp. A change in magic buffs is broadcast with the fighter's standId.
    /// </summary>
    public static void FightNext(SoliderInfo_Fight info)
    {
        FightTable table = DBManager.GetTable<FightTable>(TableName.FightTable);
        bool isSkip = userData.MagicSkipHandle(info);
        if (!isSkip)
        {
            bool moral = userData.CalcMorale(info);
            if (!moral)
            {
                table.preMove = info.camp;
            }
        }
        bool magicBuffChange = userData.CalcMagicBuff(info);
        if (magicBuffChange)
        {
            EventCenter.Broadcast(GameEvent.FightMagicBuffChange,info.standId);
        }
        DBManager.Sava(table);
    }

    /// <summary>
    /// Rounds count up from the 1 set by Fight.
    /// </summary>
    public static void OnNewRound()
    {
        FightTable table = DBManager.GetTable<FightTable>(TableName.FightTable);
        table.round++;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.FightRoundChange);
    }

    /// <summary>
    /// Turns a hero's soldiers with a count above 0 into fighters. siteId is the soldier's slot;
    /// 棋手1 fighters stand on their slot index and the other camp mirrors it as 24 - slot, so slot 0
    /// stands on 24 and slot 9 on 15. Luck is read once for the whole hero, and totalNum keeps the
    /// starting count for loss statistics.
    /// </summary>
    private static List<SoliderInfo_Fight> CreateSoliders_Fight(HeroTable table, Camp camp)
    {
        List<SoliderInfo> soliders = table.soliders;
        List<SoliderInfo_Fight> fightSoliders = new List<SoliderInfo_Fight>();
        int lucky = userData.GetLucky(table);
        for (int i = 0; i < soliders.Count; i++)
        {
            SoliderInfo soliderInfo = soliders[i];
            if (soliderInfo.num > 0)
            {
                SoliderInfo_Fight info = new SoliderInfo_Fight();
                fightSoliders.Add(info);
                int morale = userData.GetSoliderMorale(table, soliderInfo);
                info.morale = morale;
                info.lucky = lucky;
                info.camp = camp;
                info.id = soliderInfo.id;
                info.siteId = table.sites.IndexOf(soliderInfo.id);
                if (camp == Camp.棋手1)
                {
                    info.standId = info.siteId;
                }
                else
                {
                    info.standId = 24 - info.siteId;
                }
                info.preRoundStandId = info.standId;
                info.sysId = soliderInfo.sysId;
                info.tag = soliderInfo.tag;

                info.num = soliderInfo.num;
                info.totalNum = info.num;

                info.HP = userData.GetSoliderMaxHP(table, soliderInfo);
                info.hp = info.HP;
                info.attack = userData.GetSoliderAttack(table, soliderInfo);
                info.def = userData.GetSoliderDef(table, soliderInfo);
                info.speed = userData.GetSoliderSpeed(table, soliderInfo);
                info.damageMin = userData.GetSoliderDamageMin(table, soliderInfo);
                info.damageMax = userData.GetSoliderDamageMax(table, soliderInfo);
            }
        }
        return fightSoliders;
    }
    
    /// <summary>
    /// Player spell: returns with nothing changed when magic is short, otherwise pays the cost,
    /// sets useMagic1 and applies the spell through userData.
    /// </summary>
    public static void UseMagic(int useMagicId, int tileId)
    {
        //调用法术操作
        MagicSysConfig config = gameConfig.GetMagicSysConfigBySysId(useMagicId);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        FightTable fight = DBManager.GetTable<FightTable>(TableName.FightTable);
        int cost = userData.GetMagicCost(mapTable.hero, useMagicId);
        if (mapTable.hero.magicValue >= cost)
        {
            mapTable.hero.magicValue = mapTable.hero.magicValue - cost;
        }
        else
        {
            return;
        }
        fight.useMagic1 = true;

        userData.UseMagic(useMagicId, tileId);

        EventCenter.Broadcast(GameEvent.FightMagicValueChang, cost);

        DBManager.Sava(mapTable);
        DBManager.Sava(fight);
        UpdataUseMagicNum();
    }

    /// <summary>
    /// Enemy spell: the enemy's magic is set to gate / 2 with a floor of 2 before casting, so gate
    /// 13 gives 6 and gate 3 gives 2.
    /// </summary>
    public static void UseMagic2(int useMagicId, int tileId)
    {
        //调用法术操作
        MagicSysConfig config = gameConfig.GetMagicSysConfigBySysId(useMagicId);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        FightTable fight = DBManager.GetTable<FightTable>(TableName.FightTable);
        HeroTable enemy = userData.GetEnemyHeroTable(mapTable.tileId);
        enemy.magic = mapTable.gate / 2;
        if (enemy.magic < 2)
        {
            enemy.magic = 2;
        }
        fight.useMagic2 = true;
        userData.UseMagic(enemy, useMagicId, tileId);
        //save
        DBManager.Sava(fight);
    }

    /// <summary>
    /// Marks the tile in mapTable.tileId as probed once its interaction is over: battle and plot
    /// tiles only after their enemy is gone, the 流放者 tile once IsCreateGateHero no longer holds,
    /// and tavern or treasure house tiles after they have been viewed. Missing or already probed
    /// tiles are ignored.
    /// </summary>
    public static void CheckEventTile()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int tileId = mapTable.tileId;
        TileInfo tileInfo = userData.GetTileById(tileId);
        if (tileInfo == null)
        {
            return;
        }
        if (tileInfo.probed)
        {
            return;
        }
        if ((int)tileInfo.g >= 20 && (int)tileInfo.g <= 26 || tileInfo.g >= EvdeRoEvent.枭城 && tileInfo.g <= EvdeRoEvent.邪恶帝国 || tileInfo.g == EvdeRoEvent.流放者 || tileInfo.g == EvdeRoEvent.飞毛腿)
        {
            //流放者流放特殊
            if (tileInfo.g == EvdeRoEvent.流放者)
            {
                RebelTable rebelTable = DBManager.GetTable<RebelTable>(TableName.RebelTable);
                bool create = IsCreateGateHero();
                if (create)
                {
                    return;
                }
            }
            else
            {
                HeroTable heroTable = userData.GetEnemyHeroTable(tileId);
                if (heroTable != null)
                {
                    return;
                }
            }
            ProbeTile(tileId, false, true, true);
        }
        else if (tileInfo.g == EvdeRoEvent.酒馆)
        {
            if (!mapTable.lookExchange)
            {
                return;
            }
            ProbeTile(tileId, false, true, true);
        }
        else if (tileInfo.g == EvdeRoEvent.藏宝阁)
        {
            if (!mapTable.lookBoxs)
            {
                return;
            }
            ProbeTile(tileId, false, true, true);
        }
    }

    /// <summary>
    /// Writes battle results back. Player soldiers take their fight count, but outside custom mode
    /// only half the loss, rounded up, applies: 100 down to 60 is a loss of 40 and ends at 80, and
    /// a loss of 1 still costs 1. A fight count above the old count leaves the old count.
    /// </summary>
    public static void Settlement(bool win)
    {
        FightTable table = DBManager.GetTable<FightTable>(TableName.FightTable);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        HeroTable enemyTable = userData.GetEnemyHeroTable(mapTable.tileId);
        table.fighting = false;
        table.win = win;
        table.getGold = 0;
        table.getDiamond = 0;
        table.getTreasureId = 0;
        table.getExp = userData.FightGetExp();
        Dictionary<int, int> sMap = new Dictionary<int, int>();
        table.soliders1.ForEach(s =>
        {
            sMap.Add(s.id, s.num);
        });
        List<SoliderInfo> heroSoliders = mapTable.hero.soliders;
        // Walking backwards lets hired soldiers at 0 be removed, with their slot freed, without
        // skipping the next entry.
        for (int i = heroSoliders.Count - 1; i >= 0; i--)
        {
            if(sMap.ContainsKey(heroSoliders[i].id))
            {
                int old = heroSoliders[i].num;
                int newNum = sMap[heroSoliders[i].id];
                if(newNum > old)
                {
                    //可能计算误差原因 损失数量 打胜仗还是得扣除1 打败只会扣一半
                    newNum = old;
                }
                else if(!mapTable.custom)
                {
                    int sub = old - newNum;
                    if (sub > 0)
                    {
                        int add = (sub + 1)/ 2;
                        newNum = old - add;
                    }
                    
                }
                heroSoliders[i].num = newNum;
              
            }
            if (heroSoliders[i].num == 0 && heroSoliders[i].hire)
            {
                SoliderInfo onRemove = heroSoliders[i];
                heroSoliders.RemoveAt(i);
                mapTable.hero.sites[mapTable.hero.sites.IndexOf(onRemove.id)] = 0;
            }
        }
        AddHeroExp(mapTable.hero, table.getExp);
        UpdateEnemyData_Game(enemyTable, win);
        // A win removes the enemy from the map; beating a 飞毛腿 hands over its first treasure and
        // raises beardLevel.
        if (win)
        {
            if (enemyTable.type == HeroType.Plot)
            {
                if (enemyTable.treasures.Count > 0)
                {
                    int treasureId = enemyTable.treasures[0];
                    table.getTreasureId = treasureId;
                    GetTreasure(mapTable.hero, treasureId);
                }
                mapTable.beardLevel++;
            }
            ClearFightTile(mapTable.tileId);
        }

        // Rebel losses persist between fights because each rebel stack keeps its remaining count.
        // A rebel with no stack left is beaten: its gate is recorded, diamonds are paid and a new
        // rebel is built for the next gate.
        if (userData.IsRebel())
        {
            RebelTable rebelTable = DBManager.GetTable<RebelTable>(TableName.RebelTable);
            Dictionary<int, int> rMap = new Dictionary<int, int>();
            bool die = true;
            bool drop = false;
            // die starts true and stays true only when every rebel fighter is at 0, which includes
            // an empty list.
            table.soliders2.ForEach(s =>
            {
                rMap.Add(s.id, s.num);
                if (die && s.num > 0)
                {
                    die = false;
                }
            });
            for (int i = 0; i < rebelTable.soliders.Count; i++)
            {
                int id = rebelTable.soliders[i].id;
                if (rMap.ContainsKey(id))
                {
                    if (rebelTable.soliders[i].num > rMap[id])
                    {
                        drop = true;
                    }
                    rebelTable.soliders[i].num = rMap[id];
                }
            }
            //死了就复活  死了就送钱
            if (die)
            {
                rebelTable.passGate = rebelTable.gate;
                table.getDiamond = userData.GetRebelWinDiamond();
                GetDiamond(table.getDiamond);
                FreshRebelHero();
                BroadcastAsideMsg(string.Format("太好了,我们击败了[color=#{0}]{1}[/color]({2})", "F22425", EvdeRoEvent.流放者, mapTable.gate));
            }
            else if (drop)
            {
                //只是损失了兵力
                BroadcastAsideMsg(string.Format("不错,我们打伤了[color=#{0}]{1}[/color]({2}),下次继续吧", "F22425", EvdeRoEvent.流放者, mapTable.gate));
            }
            else
            {
                BroadcastAsideMsg(string.Format("[color=#{0}]{1}[/color]的强大令人窒息", "F22425", EvdeRoEvent.流放者));
            }
            DBManager.Sava(rebelTable);
            EventCenter.Broadcast(GameEvent.RebelChange, rebelTable);
        }
        DBManager.Sava(mapTable);
        DBManager.Sava(table);
    }

    //继续游戏
    public static void Resurgence()
    {
        // Revives the run: each soldier above level 0 gains three days of production, through the
        // overload that does not skip hired soldiers.
        BroadcastAsideMsg("[color=#FEFE00]时光倒流,复活吧[/color]");
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        mapTable.resurgence = true;
        for (int i = 0; i < mapTable.hero.soliders.Count; i++)
        {
            SoliderInfo soliderInfo = mapTable.hero.soliders[i];
            if (soliderInfo.level > 0)
            {
                int day_production = userData.GetSoliderDayProduction(mapTable.hero, soliderInfo);
                day_production *= 3;
                AddSoliderNum(soliderInfo, day_production, true);
            }
        }
        DBManager.Sava(mapTable);
    }

    /// <summary>
    /// Removes the hero's soldier of this sysId and empties its slot; an unknown type is ignored.
    /// </summary>
    public static void Dissolve(int sysId)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        SoliderInfo info = userData.GetSoliderInfoBySysId(sysId);
        if (info == null)
        {
            return;
        }
        mapTable.hero.sites[mapTable.hero.sites.IndexOf(info.id)] = 0;
        mapTable.hero.soliders.Remove(info);
        DBManager.Sava(mapTable);
        EventCenter.Broadcast(GameEvent.DissolveChange);
    }

    /// <summary>
    /// Removes only the first enemy standing on the tile.
    /// </summary>
    private static void ClearFightTile(int tileId)
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        for (int i = 0; i < mapTable.heroes.Count; i++)
        {
            if (mapTable.heroes[i].id == tileId)
            {
                mapTable.heroes.RemoveAt(i);
                break;
            }
        }
    }

    private static void BroadcastAsideMsg (string msg)
    {
        CommonView.BroadcastAsideMsg(msg);
    }

 
    public static void FirsetEnterGame()
    {
        SettingTable table = DBManager.GetTable<SettingTable>(TableName.SettingTable);
        table.firstGame = false;
        DBManager.Sava(table);
    }

    //切换战斗状态
    public static void SwitchFightSpeed()
    {
        // Cycles fightSpeed through 0, 1, 2 and back to 0.
        SettingTable table = DBManager.GetTable<SettingTable>(TableName.SettingTable);
        int fightSpeed = table.fightSpeed;
        fightSpeed ++;
        if(fightSpeed > 2)
        {
            fightSpeed = 0;
        }
        table.fightSpeed = fightSpeed;
        DBManager.Sava(table);
    }

    private static void AddExplore()
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.total);
        data.explore ++;
        DBManager.Sava(data);
    }

    /// <summary>
    /// Folds the finished run into the records by reflection over every ObscuredInt field except
    /// id: the user table keeps the best value per field, and the total table adds each positive
    /// value. Fields whose best changed are passed to AddHighKey, and the user table is saved only
    /// when at least one did.
    /// </summary>
    private static void UpdateDataGame()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        DataTable dataTotal = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.total);
        DataTable dataGame = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        DataTable dataUser = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.user);
        if (mapTable.custom)
        {
            dataGame.gameDays = mapTable.days;
        }
        dataGame.gameTime += DBManager.GetGameTime();
        dataGame.getTreasure = mapTable.hero.treasures.Count;
        dataGame.getMagic = mapTable.hero.magics.Count - 1;
        FieldInfo[] fieldInfos = dataGame.GetType().GetFields();
        bool highChange = false;
        userData.ClearHighDic();
        for (int i = 0; i < fieldInfos.Length; i++)
        {
            // The full type name check limits both loops to ObscuredInt fields, and id is excluded
            // so each row keeps its own key.
            if (fieldInfos[i].Name == "id" || fieldInfos[i].FieldType.FullName != "CodeStage.AntiCheat.ObscuredTypes.ObscuredInt")
            {
                continue;
            }

            ObscuredInt tmp = (ObscuredInt)fieldInfos[i].GetValue(dataGame);
            ObscuredInt tmp2 = (ObscuredInt)fieldInfos[i].GetValue(dataUser);
            if ((int)tmp > (int)tmp2)
            {
                fieldInfos[i].SetValue(dataUser, tmp);
                highChange = true;
                userData.AddHighKey(fieldInfos[i].Name);
            }
        }
        for (int i = 0; i < fieldInfos.Length; i++)
        {
            if (fieldInfos[i].Name == "id" || fieldInfos[i].FieldType.FullName != "CodeStage.AntiCheat.ObscuredTypes.ObscuredInt")
            {
                continue;
            }
            ObscuredInt tmp = (ObscuredInt)fieldInfos[i].GetValue(dataGame);
            if ((int)tmp > 0)
            {
                // Only positive run values are added, so this loop never lowers a total.
                ObscuredInt tmp2 = (ObscuredInt)fieldInfos[i].GetValue(dataTotal) + (int)tmp;
                fieldInfos[i].SetValue(dataTotal, tmp2);
            }
          
        }
        dataTotal.gameNum ++;
        DBManager.Sava(dataTotal);
        if (highChange)
        {
            DBManager.Sava(dataUser);
        }

        DBManager.Sava(dataGame);
    }

    /// <summary>
    /// Zeroes every per-run statistic at the start of a run, then UpdateMaxPower_Game records the
    /// new hero's power as the first maximum.
    /// </summary>
    private static void ClearDataGame()
    {
        DataTable dataGame = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        dataGame.maxPower = 0;
        dataGame.maxPower_new = 0;
        dataGame.perfect = 0;
        dataGame.soliderLevel = 0;
        dataGame.explore = 0;
        dataGame.gameDays = 0;
        dataGame.gameTime = 0;
        dataGame.getGold = 0;
        dataGame.getDiamond = 0;
        dataGame.getExp = 0;
        dataGame.getTreasure = 0;
        dataGame.getMagic = 0;
        dataGame.enemyMaxPower = 0;
        dataGame.enemyNum = 0;
        dataGame.enemyTeam = 0;
        dataGame.enemySoliderNum = 0;
        dataGame.useMagicNum = 0;
        dataGame.probeNum = 0;
        dataGame.fightNum = 0;
        dataGame.fightWinNum = 0;
        dataGame.fightFailNum = 0;
        dataGame.fightSurrenderNum = 0;
        dataGame.highGate = 0;
        dataGame.getEnergy = 0;
        UpdateMaxPower_Game();
    }

    /// <summary>
    /// Tracks the best hero power of the run separately for custom mode (maxPower_new) and normal
    /// mode (maxPower). When the run's best also beats the DataTable read without a key, a copy of
    /// the hero is stored as a RoleTable, under key 2 for custom mode and through the unkeyed
    /// lookup otherwise, with type Data.
    /// </summary>
    private static void UpdateMaxPower_Game()
    {
        DataTable dataGame = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        int power = userData.GetHeroPower(mapTable.hero);
        if (mapTable.custom)
        {
            if ((int)dataGame.maxPower_new < power)
            {
                dataGame.maxPower_new = power;
                DBManager.Sava(dataGame);
                if ((int)DBManager.GetTable<DataTable>(TableName.DataTable).maxPower_new < (int)dataGame.maxPower_new)
                {
                    RoleTable roleTable = DBManager.GetTable<RoleTable>(TableName.RoleTable, 2);
                    if (roleTable == null)
                    {
                        roleTable = new RoleTable();
                        roleTable.id = 2;
                        roleTable.hero = new HeroTable();
                    }
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(mapTable.hero), roleTable.hero);
                    roleTable.hero.type = HeroType.Data;
                    roleTable.name = "无名";
                    DBManager.Sava(roleTable);
                    BroadcastAsideMsg(string.Format("[color=#{0}]困难·最高战力[/color]更新至([color=#{1}]{2}[/color])", "D9C921", "F22425", power));
                }
            }
        }
        else
        {
            if ((int)dataGame.maxPower < power)
            {
                dataGame.maxPower = power;
                DBManager.Sava(dataGame);
                if ((int)DBManager.GetTable<DataTable>(TableName.DataTable).maxPower < (int)dataGame.maxPower)
                {
                    RoleTable roleTable = DBManager.GetTable<RoleTable>(TableName.RoleTable);
                    if (roleTable == null)
                    {
                        roleTable = new RoleTable();
                        roleTable.hero = new HeroTable();
                    }
                    JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(mapTable.hero), roleTable.hero);
                    roleTable.hero.type = HeroType.Data;
                    roleTable.name = "无名";
                    DBManager.Sava(roleTable);
                    BroadcastAsideMsg(string.Format("[color=#{0}]容易·最高战力[/color]更新至([color=#{1}]{2}[/color])", "D9C921", "F22425", power));
                }
            }
        }
    }

    private static void UpdateSoliderLevel()
    {
        DataTable dataGame = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        dataGame.soliderLevel = dataGame.soliderLevel + 1;
        DBManager.Sava(dataGame);
    }

    /// <summary>
    /// Counts from the enemy fighters: stacks at 0 are lost teams, totalNum minus num are lost
    /// soldiers, and an enemy with no stack left adds one to enemyNum. Each fight counts once as a
    /// win or a loss, and a surrender is also a loss.
    /// </summary>
    private static void UpdateEnemyData_Game(HeroTable enemy, bool win)
    {
        DataTable dataGame = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        int power = userData.GetHeroPower(enemy);
        MapTable table = DBManager.GetTable<MapTable>(TableName.MapTable);
        if ((int)dataGame.enemyMaxPower < power)
        {
            dataGame.enemyMaxPower = power;
        }
        int dieTeamNum = 0;
        int dieSoliderNum = 0;
        bool die = true;
        FightTable fightTable = DBManager.GetTable<FightTable>(TableName.FightTable);
        fightTable.soliders2.ForEach(s =>
        {
            if (s.num == 0)
            {
                dieTeamNum++;
            }
            int num = s.totalNum - s.num;
            if (num > 0)
            {
                dieSoliderNum += num;
            }
            if (die && s.num > 0)
            {
                die = false;
            }
        });
        dataGame.enemyTeam += dieTeamNum;
        dataGame.enemySoliderNum += dieSoliderNum;
        if (die)
        {
            dataGame.enemyNum++;
        }
        dataGame.fightNum++;
        if (win)
        {
            dataGame.fightWinNum++;
        }
        else
        {
            dataGame.fightFailNum++;
            if (fightTable.surrender)
            {
                dataGame.fightSurrenderNum++;
            }
        }
        DBManager.Sava(dataGame);
    }

    /// <summary>
    /// Caps a single grant at 999999 for the statistic and broadcasts HeroExpChange with the capped
    /// amount.
    /// </summary>
    private static void UpdataGetExp(int exp)
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        if(exp > 999999)
        {
            exp = 999999;
        }
        data.getExp += exp;
        DBManager.Sava(data);
        EventCenter.Broadcast(GameEvent.HeroExpChange, exp);
    }

    private static void UpdataGetDiamond(int diamond)
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        data.getDiamond += diamond;
        DBManager.Sava(data);
    }

    private static void UpdataGetGold(int gold)
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        data.getGold += gold;
        DBManager.Sava(data);
    }

    private static void UpdataGetEnergy(int energy)
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        data.getEnergy += energy;
        DBManager.Sava(data);
    }

    private static void UpdatePerfect()
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        data.perfect ++;
        DBManager.Sava(data);
    }

    private static void UpdataUseMagicNum()
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        data.useMagicNum ++;
        DBManager.Sava(data);
    }

    private static void UpdataProbeNum()
    {
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (!mapTable.custom)
        {
            return;
        }
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        data.probeNum++;
        DBManager.Sava(data);
    }

    /// <summary>
    /// Runs after CreateMapData has raised the gate, so in custom mode highGate holds the gates
    /// cleared: entering gate 31 records 30. On entering gate 31 the science unlock popup appears
    /// when the user's best highGate was lower.
    /// </summary>
    private static void UpdataHighGate()
    {
        DataTable data = DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.game);
        MapTable mapTable = DBManager.GetTable<MapTable>(TableName.MapTable);
        if (mapTable.custom)
        {
            data.highGate = mapTable.gate - 1;
            DBManager.Sava(data);
        }

        if (mapTable.gate == 31)
        {
            if ((int)DBManager.GetTable<DataTable>(TableName.DataTable, DataTable.user).highGate < (int)data.highGate)
            {
                UIManager.Instance.ShowPopup_Probe(string.Format("[size=60]成功解锁[color=#{0}]科技[/color][/size]", "FEFE00"));
            }
        }
    }

    /// <summary>
    /// Starts a new editor map: clears the tiles, advances sysId and names the map 地图 plus the new
    /// id.
    /// </summary>
    public static void DivClearTiles()
    {
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        table.tiles.Clear();
        table.sysId++;
        table.name = "地图" + table.sysId;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.DivTableChange, table);
    }

    /// <summary>
    /// Inserts or updates the editor tile with this id and broadcasts the changed entry.
    /// </summary>
    public static void DivUpdateTileSysConfig(int tileId, Terrain terrain, EvdeRoEvent gameEvent = EvdeRoEvent.空地)
    {
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        TileSysConfig tileSysConfig = divData.GetTileSysConfigById(tileId);
        if (tileSysConfig == null)
        {
            tileSysConfig = new TileSysConfig();
            table.tiles.Add(tileSysConfig);
        }
        tileSysConfig.id = tileId;
        tileSysConfig.t = terrain;
        tileSysConfig.g = gameEvent;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.DivTileChange, tileSysConfig);

    }

    /// <summary>
    /// Removes the first entry with this id; when there is none, nothing is saved or broadcast.
    /// </summary>
    public static void DivDeleteTileSysConfig(int tileId)
    {
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        for (int i = 0; i < table.tiles.Count; i++)
        {
            if (table.tiles[i].id == tileId)
            {
                table.tiles.RemoveAt(i);
                DBManager.Sava(table);
                EventCenter.Broadcast(GameEvent.DivDeleteTileChange, tileId);
                return;
            }
        }
    }

    /// <summary>
    /// Copies terrain and event from the source tile to the target; a source without an entry
    /// deletes the target's entry, and copying a tile onto itself does nothing.
    /// </summary>
    public static void DivCopyTileSysConfig(int sourceId, int targetId)
    {
        if (sourceId == targetId)
        {
            return;
        }
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        TileSysConfig sourceCongfig = divData.GetTileSysConfigById(sourceId);
        if (sourceCongfig == null)
        {
            DivDeleteTileSysConfig(targetId);
            return;
        }
        DivUpdateTileSysConfig(targetId, sourceCongfig.t, sourceCongfig.g);
    }

    /// <summary>
    /// Like the tag and sysId setters below, saves and broadcasts only when the value changes.
    /// </summary>
    public static void DivSetName(string name)
    {
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        if (table.name == name)
        {
            return;
        }
        table.name = name;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.DivMapNameChange);
    }

    public static void DivSetTag(string tag)
    {
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        if (table.tag == tag)
        {
            return;
        }
        table.tag = tag;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.DivMapTagChange);
    }

    public static void DivSetSysId(int sysId)
    {
        DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
        if (table.sysId == sysId)
        {
            return;
        }
        table.sysId = sysId;
        DBManager.Sava(table);
        EventCenter.Broadcast(GameEvent.DivMapSysIdChange);
    }

    /// <summary>
    /// Editor only: writes the editor table's stored string to
    /// Resources/AutoLoad/Json/Map/Map_{sysId}.json under Application.dataPath, and writes nothing
    /// when that string is empty.
    /// </summary>
    public static void DivSaveMapData()
    {
        if (Utility.IsEditor())
        {
            DivTable table = DBManager.GetTable<DivTable>(TableName.DivTable);
            FileInfo t = new FileInfo(Application.dataPath + string.Format("/Resources/AutoLoad/Json/Map/Map_{0}.json", table.sysId));
            string divStr = DBManager.GetString(TableName.DivTable);
            if (!string.IsNullOrEmpty(divStr))
            {
                StreamWriter sw = t.CreateText();
                sw.Write(divStr);
                sw.Close();
            }
            UIManager.Instance.ShowPopup("保存成功!");
        }
        
    }

    /// <summary>
    /// 把普通数据转换成加密字段的数据
    /// </summary>
    public static void TransformAnti<T>(string json, T t) where T : BaseTable
    {
        // Loads plain JSON into a table whose numbers are ObscuredInt: each ObscuredInt field that
        // appears in the JSON as an int is set from it, and a field of type HeroTable is filled
        // recursively into the existing object. Fields of other types and non-int values are left
        // unchanged.
        JsonData jsonData = JsonMapper.ToObject(json);
        TransformAnti_JsonData(jsonData, t);
    }

    private static void TransformAnti_JsonData<T>(JsonData jsonData, T t) where T : BaseTable
    {
        FieldInfo[] fields = t.GetType().GetFields();
        foreach (FieldInfo field in fields)
        {
            if (jsonData.ContainsKey(field.Name))
            {
                JsonData tmpJsonData = jsonData[field.Name];
                if (field.FieldType.FullName == "CodeStage.AntiCheat.ObscuredTypes.ObscuredInt")
                {
                    if (tmpJsonData.IsInt)
                    {
                        ObscuredInt num = (int)tmpJsonData;
                        field.SetValue(t, num);
                    }
                }
                else if (field.FieldType.FullName == "HeroTable")
                {
                    TransformAnti_JsonData(tmpJsonData, (HeroTable)field.GetValue(t));
                }
            }
        }
    }
}
