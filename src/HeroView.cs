/*
 * Shows a hero's detail page. The rows show level, attack, defense, intelligence, knowledge, mana,
 * mobility, reinforcement, view, total power and gold, and buttons bind talents, spells,
 * treasures, navigation and the ten squad slots. Each row is a child of soliderGList reached by a
 * fixed index. Rows 0–14 are counted from the front. Navigation buttons are Length-5 to Length-1,
 * and squad slots are Length-15 to Length-6. SetData must set heroTable, plus the hero list used
 * for paging, before OnEnable refreshes everything between MainView.Instance.OnStart and OnEnd,
 * with OnAdd(n) for each row. Site-change and soldier-count events redraw the squad slots.
 */
using FairyGUI;
using System.Collections.Generic;

public class HeroView : BaseView
{
    private GList soliderGList;

    /// <summary>
    /// Typed wrappers over soliderGList's children. They are addressed only by the fixed indices
    /// listed above, so the list layout must match.
    /// </summary>
    private GButton_Hero[] soliders;
    private HeroTable heroTable;
    private List<HeroTable> heroTables;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var soliderGObjects = soliderGList.GetChildren();
        soliders = new GButton_Hero[soliderGObjects.Length];
        for (var i = 0; i < soliderGObjects.Length; i++)
        {
            // With the as cast, a child that is not a GButton_Hero is stored as null.
            soliders[i] = soliderGObjects[i] as GButton_Hero;
        }

        // The site event passes a squad site index, which OnSoliderSiteChange maps back to a
        // button.
        EventCenter.AddListener<int>(GameEvent.SoliderSiteChange, OnSoliderSiteChange);
        EventCenter.AddListener(GameEvent.SoliderNumChange, OnSoliderNumChange);
    }

    /// <summary>
    /// The one-argument form replaces only heroTable; heroTables keeps whatever an earlier
    /// two-argument call set.
    /// </summary>
    public override void SetData<T1>(T1 arg1)
    {
        heroTable = (HeroTable) GetArgValue(arg1);
    }

    public override void SetData<T1, T2>(T1 arg1, T2 arg2)
    {
        heroTable = (HeroTable) GetArgValue(arg1);
        heroTables = (List<HeroTable>) GetArgValue(arg2);
    }

    /// <summary>
    /// The refreshes run between OnStart and OnEnd, with each row reported through OnAdd in
    /// between.
    /// </summary>
    private void OnEnable()
    {
        MainView.Instance.OnStart();
        FreshTitle();
        FreshSoliderGList();
        MainView.Instance.OnEnd();

        // Child 29 is the fixed target for guide step 1; ShowGuide shows it only if that step is
        // still pending.
        GuideView.ShowGuide(1, soliderGList.GetChildren()[29], "点击冒险");
    }

    /// <summary>
    /// Disabling only calls OnStart; there is no matching OnEnd here.
    /// </summary>
    private void OnDisable()
    {
        MainView.Instance.OnStart();
    }

    //刷新标题
    private void FreshTitle()
    {
        var grow = DataManager.userData.GetHighPropertyGrow(heroTable);
        var race = DataManager.userData.GetHeroRace(heroTable);
        var heroName = DataManager.userData.GetHeroName(heroTable);
        var growColor = DataManager.gameConfig.GetPropertyGrowColor(grow);
        UIManager.SetMainTitle(heroName, race, growColor, "FFFFFF");
    }

    //刷新士兵列表
    private void FreshSoliderGList()
    {
        //刷新等级和经验
        var level = (int) heroTable.level;
        var heroExp = (int) heroTable.exp;
        var upexp = DataManager.userData.GetHeroEXP(heroTable);
        // At level 99 the experience target shows as "~" instead of the value from GetHeroEXP.
        if (level == 99)
            soliders[0].FreshText(UIManager.SetTextStyle_48_60_36(
                "等级.",
                $"{heroExp}/~",
                "D9C921",
                "FFFFFF",
                $"{level}",
                "FFFFFF",
                "",
                "FFFFFF"));
        else
            soliders[0].FreshText(UIManager.SetTextStyle_48_60_36(
                "等级.",
                $"{heroExp}/{upexp}",
                "D9C921",
                "FFFFFF",
                $"{level}",
                "FFFFFF",
                "",
                "FFFFFF"));

        //刷新属性值
        var atk = DataManager.userData.GetAttack(heroTable);
        var atkGrow = DataManager.userData.GetAttackGrow(heroTable);
        // FreshText returns an object that FreshDesc is chained on. The description uses UBB color
        // tags, with D9C921 for labels and 02E702 for values.
        soliders[1].FreshText(UIManager.SetTextStyle_36_60(
            "攻击",
            $"{atk}",
            "D9C921",
            "FFFFFF",
            "",
            "FFFFFF",
            $"({atkGrow})",
            DataManager.gameConfig.GetPropertyGrowColor(atkGrow))
        )
            .FreshDesc($"所有队伍[color=#{"D9C921"}]攻击[/color][color=#{"02E702"}]+{atk}[/color]\n英雄[color=#{"D9C921"}]攻击成长[/color]:每级[color=#{"D9C921"}]攻击[/color][color=#{"02E702"}]+{atkGrow}[/color]");
        // The argument to OnAdd matches the row index just filled.
        MainView.Instance.OnAdd(1);

        var def = DataManager.userData.GetDef(heroTable);
        var defGrow = DataManager.userData.GetDefGrow(heroTable);
        soliders[2].FreshText(UIManager.SetTextStyle_36_60(
            "防御",
            $"{def}",
            "D9C921",
            "FFFFFF",
            "",
            "FFFFFF",
            $"({defGrow})",
            DataManager.gameConfig.GetPropertyGrowColor(defGrow))
        )
            .FreshDesc($"所有队伍[color=#{"D9C921"}]防御[/color][color=#{"02E702"}]+{def}[/color]\n英雄[color=#{"D9C921"}]防御成长[/color]:每级[color=#{"D9C921"}]防御[/color][color=#{"02E702"}]+{defGrow}[/color]");
        MainView.Instance.OnAdd(2);

        var magic = DataManager.userData.GetMagic(heroTable);
        var magicGrow = DataManager.userData.GetMagicGrow(heroTable);
        soliders[3].FreshText(UIManager.SetTextStyle_36_60(
                "智力",
                $"{magic}",
                "D9C921",
                "FFFFFF",
                "",
                "FFFFFF",
                $"({magicGrow})",
                DataManager.gameConfig.GetPropertyGrowColor(magicGrow))
        )
            .FreshDesc($"加强英雄施展的法术效果\n英雄[color=#{"D9C921"}]智力成长[/color]:每级[color=#{"D9C921"}]智力[/color][color=#{"02E702"}]+{magicGrow}[/color]");
        MainView.Instance.OnAdd(3);

        var knowlege = DataManager.userData.GetKnowledge(heroTable);
        var knowlegeGrow = DataManager.userData.GetKnowledgeGrow(heroTable);
        var maxMagicValue = DataManager.userData.GetMaxMagicValue(heroTable);
        soliders[4].FreshText(UIManager.SetTextStyle_36_60(
                "知识",
                $"{knowlege}",
                "D9C921",
                "FFFFFF",
                "",
                "FFFFFF",
                $"({knowlegeGrow})",
                DataManager.gameConfig.GetPropertyGrowColor(knowlegeGrow))
        )
            .FreshDesc($"[color=#{"D9C921"}]最大法力值[/color][color=#{"02E702"}]+{maxMagicValue}[/color]\n英雄[color=#{"D9C921"}]知识成长[/color]:每级[color=#{"D9C921"}]知识[/color][color=#{"02E702"}]+{knowlegeGrow}[/color]");
        MainView.Instance.OnAdd(4);

        // Row 5 (mana) is filled by FreshMagicValue so other code can refresh it alone; the OnAdd
        // numbering stays in row order.
        FreshMagicValue();
        var maxMobility = DataManager.userData.GetMaxMobility(heroTable);
        // Mobility shows as current over maximum, where the current value comes straight from
        // heroTable.
        soliders[6].FreshText(UIManager.SetTextStyle_48_48(
                "行动力",
                $"{heroTable.mobility}/{maxMobility}",
                "D9C921",
                "FFFFFF",
                "",
                "FFFFFF",
                "",
                "FFFFFF")
        )
            .FreshDesc($"当前行动力:[color=#{"02E702"}]{heroTable.mobility}[/color]\n行动力耗尽则原地休息:[color=#{"D9C921"}]天数[/color][color=#{"02E702"}]+1[/color]\n[color=#{"F22425"}](总天数越高敌人越强)[/color]");
        MainView.Instance.OnAdd(6);

        var soliderReinforceTime = DataManager.userData.GetSoliderReinforceTime(heroTable);
        soliders[7].FreshText(UIManager.SetTextStyle_48_48(
            "增援速度",
            $"{soliderReinforceTime}格",
            "D9C921",
            "FFFFFF",
            "",
            "FFFFFF",
            "",
            "FFFFFF"))
            .FreshDesc($"每探索[color=#{"02E702"}]{soliderReinforceTime}格[/color]获得一次[color=#{"D9C921"}]队伍增援[/color]\n(数值越低增援速度越快)");
        MainView.Instance.OnAdd(7);

        var view = DataManager.userData.GetView(heroTable);
        soliders[8].FreshText(UIManager.SetTextStyle_48_48("视野", $"{view}格", "D9C921", "FFFFFF",
                "", "FFFFFF", "", "FFFFFF"))
            .FreshDesc("探索时的可视范围\n(数值越大范围越大)");
        MainView.Instance.OnAdd(8);

        var power = DataManager.userData.GetHeroPower(heroTable);
        soliders[9].FreshText(UIManager.SetTextStyle_48_36(
            "总兵力",
            $"{power}",
            "D9C921",
            "FFFFFF",
            "",
            "FFFFFF",
            "",
            "FFFFFF"));
        // The gold-ore and daily-income rows show only while Playing() is true; otherwise rows 10
        // and 11 are hidden.
        if (DataManager.userData.Playing()) {
            var goldOre = DataManager.userData.GetGoldOre();
            soliders[10].FreshText(UIManager.SetTextStyle_48_48(
                "金矿数",
                $"{goldOre}",
                "D9C921",
                "FFFFFF",
                "",
                "FFFFFF",
                "",
                "FFFFFF"));
            var gold = DataManager.userData.GetDayGold(heroTable);
            soliders[11].FreshText(UIManager.SetTextStyle_48_48(
                "日收入",
                $"{gold}",
                "D9C921",
                "FFFFFF",
                "",
                "FFFFFF",
                "",
                "FFFFFF"));
        }
        else {
            soliders[10].Hide();
            soliders[11].Hide();
        }

        soliders[12].BindTalent(heroTable, heroTables);
        soliders[13].BindMagic(heroTable, heroTables);
        soliders[14].BindTreasure(heroTable);

        // The end-relative indices are Length-5 for return, Length-4 for previous hero, Length-3
        // for array, Length-2 for next hero and Length-1 for start.
        soliders[soliders.Length - 5].BindReturn(heroTable);
        soliders[soliders.Length - 3].BindArray(heroTable);
        soliders[soliders.Length - 1].BindStartGame(heroTable);
        // GetPageHeroTable is called with -1 and +1 to pick the neighbouring hero in heroTables
        // for the page buttons.
        soliders[soliders.Length - 4].BindPage(
            DataManager.userData.GetPageHeroTable(heroTables, heroTable, -1), "上一页");
        soliders[soliders.Length - 2].BindPage(
            DataManager.userData.GetPageHeroTable(heroTables, heroTable, 1), "下一页");

        //刷新队伍
        for (var i = soliders.Length - 15; i < soliders.Length - 5; i++)
        {
            var site = soliders.Length - 6 - i;
            OnSoliderSiteChange(site);
        }
    }

    //队伍位置改变事件
    private void OnSoliderSiteChange(int site)
    {
        // The site is used directly as an index into heroTable.sites.
        var siteValue = heroTable.sites[site];
        // Inverts the mapping used in the loops: for site 0, gbtn = Length-6, which is the last
        // squad button.
        var gbtn = soliders.Length - 6 - site;
        soliders[gbtn].FreshSoliderInfo(heroTable, siteValue);
    }

    //刷新队伍
    private void OnSoliderNumChange()
    {
        // Same ten-slot reverse mapping as in FreshSoliderGList; it redraws every slot after the
        // soldier count changes.
        for (var i = soliders.Length - 15; i < soliders.Length - 5; i++)
        {
            var site = soliders.Length - 6 - i;
            OnSoliderSiteChange(site);
        }
    }

    //刷新法力值
    public void FreshMagicValue()
    {
        // Public, so row 5 can be redrawn alone after mana changes, without refreshing the whole
        // list.
        var maxMagicValue = DataManager.userData.GetMaxMagicValue(heroTable);
        var recoverMagicValue = DataManager.userData.GetRecoverMagicValue(heroTable);
        soliders[5].FreshText(UIManager.SetTextStyle_48_36(
            "法力值",
            $"{heroTable.magicValue}/{maxMagicValue}",
            "D9C921",
            "FFFFFF",
            "",
            "FFFFFF",
            $"({recoverMagicValue})",
            "2FFAE5"));

        if (DataManager.userData.Playing()) {
            // Passes the missing mana, maximum minus current; for example 100 max and 60 current
            // gives 40. Outside play this display is hidden instead.
            soliders[5].FreshMagicValue(maxMagicValue - (int) heroTable.magicValue);
            MainView.Instance.OnAdd(5);
        }
        else {
            soliders[5].HideFreshMagicValue();
        }
    }
}
