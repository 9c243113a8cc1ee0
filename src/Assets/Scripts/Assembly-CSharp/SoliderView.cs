/*
 * A soldier detail page. SetView gathers the list rows and subscribes to soldier, dissolve and
 * gold events. SetData resolves the hero's soldier and its config, and it must run before the view
 * is enabled, because every refresh reads them. OnEnable fills the title, the reinforcement and
 * count rows, and every property and skill row. Rows are addressed by position: fixed rows 0 to
 * 15, skill rows from 16, and five navigation buttons at the end of the list. A level change
 * re-runs the title and count refresh with an animated reinforcement figure, and a gold change
 * refreshes them without the tween.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using FairyGUI;
using UnityEngine;

public class SoliderView : BaseView
{
    GList propertyGList;

    HeroTable heroTable;
    SoliderInfo soliderInfo;
    SoliderSysConfig soliderConfig;

    GButton_Solider[] descripts;
    Tweener tweener;

    public override void SetView(GComponent view)
    {
        base.SetView(view);

        // propertyGList is read here, so base.SetView must come first; a child that is not a
        // GButton_Solider becomes a null entry.
        var children = propertyGList.GetChildren();
        descripts = new GButton_Solider[children.Length];
        for (int i = 0; i < children.Length; i++)
        {
            descripts[i] = children[i] as GButton_Solider;
        }

        // 监听士兵更新
        EventCenter.AddListener<SoliderInfo>(GameEvent.SoliderChange, OnSoliderChange);

        // 监听解散
        EventCenter.AddListener(GameEvent.DissolveChange, OnDissolveChange);

        // 金币更新
        EventCenter.AddListener<int>(GameEvent.GoldChange, OnGoldChange);
    }

    public override void SetData<T1, T2>(T1 arg1, T2 arg2)
    {
        // arg1 is the HeroTable and arg2 the hero's soldier id; the soldier info and config found
        // here feed every later refresh.
        heroTable = (HeroTable)this.GetArgValue<T1>(arg1);
        int heroSoliderId = (int)this.GetArgValue<T2>(arg2);
        soliderInfo = DataManager.userData.GetSoliderInfo(heroTable, heroSoliderId);
        soliderConfig = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
    }

    // 士兵等级改变
    void OnSoliderChange(SoliderInfo soliderInfo)
    {
        FreshTitle();
        FreshSoliderInfo(true);
    }

    // 解散士兵
    void OnDissolveChange()
    {
        // Clicks the button that FreshPropertyGList binds at Length-4 as a page button, so after a
        // dissolve the view moves to the soldier that binding points to.
        descripts[descripts.Length - 4].onClick.Call();
    }

    // 金币更新
    void OnGoldChange(int gold)
    {
        FreshSoliderInfo(false);
    }

    void OnEnable()
    {
        // The refreshes run between MainView's OnStart and OnEnd, and FreshPropertyGList reports
        // rows 6, 7, 12, 13 and each skill row through OnAdd in between.
        MainView.Instance.OnStart();

        FreshTitle();
        FreshSoliderInfo(false);
        FreshPropertyGList();

        MainView.Instance.OnEnd();
    }

    void OnDisable()
    {
        MainView.Instance.OnStart();
    }

    // 刷新标题
    void FreshTitle()
    {
        // A hired soldier shows only its name; otherwise a level text formatted from
        // soliderInfo.level is added as the second part of the title.
        if (soliderInfo.hire)
        {
            UIManager.SetMainTitle(soliderConfig.name);
            return;
        }
        string leveDesc = string.Format("{0}级", soliderInfo.level);
        UIManager.SetMainTitle(soliderConfig.name, leveDesc, "D9C921", "FFFFFF");
    }

    void DoFresh(int num, bool isShow)
    {
        string color;
        string desc;
        // Positive values get an explicit plus sign and the first colour, zero gets white and
        // negatives the third colour; ToString already supplies the minus, so 3 shows +3 and -2
        // shows -2.
        if (num > 0)
        {
            color = "02E702";
            desc = string.Format("+{0}", num);
        }
        else
        {
            desc = num.ToString();
            if (num == 0)
            {
                color = "FFFFFF";
            }
            else
            {
                color = "F22425";
            }
        }

        // Row 4 holds the reinforcement figure; isShow false writes it through
        // FreshTextNoneAction, true through FreshText.
        if (!isShow)
        {
            descripts[4].FreshTextNoneAction(UIManager.SetTextStyle_36_60("增援数量", desc, "D9C921", color));
        }
        else
        {
            descripts[4].FreshText(UIManager.SetTextStyle_36_60("增援数量", desc, "D9C921", color));
        }
    }

    void FreshSoliderInfo(bool isShow)
    {
        // isShow true is the animated path used on a level change: the count row is written
        // without action, and the reinforcement row counts up from the value before the level-up.
        if (isShow)
        {
            // 不触发事件
            descripts[14].FreshTextNoneAction(UIManager.SetTextStyle_36_60("数量", string.Format("{0}", soliderInfo.num), "D9C921", "FFFFFF"));

            // 增员量
            int newNum = DataManager.userData.GetSoliderDayProduction(heroTable, soliderInfo);
            // The starting value is today's production minus one level's increase; for example,
            // production 20 with an increase of 5 animates from 15 up to 20 over one second.
            int oldNum = newNum - soliderConfig.production;
            // Any running tween is killed first, so an older animation does not keep overwriting
            // row 4 with stale numbers.
            if (tweener != null)
            {
                tweener.Kill(false);
            }
            DoFresh(oldNum, false);
            tweener = DOTween.To(() => oldNum, (x) => 
            {
                DoFresh(x, false);
            }, newNum, 1);
        }
        else
        {
            // Without animation, the final production value is written straight away.
            int newNum = DataManager.userData.GetSoliderDayProduction(heroTable, soliderInfo);
            DoFresh(newNum, true);
            descripts[14].FreshText(UIManager.SetTextStyle_36_60("数量", string.Format("{0}", soliderInfo.num), "D9C921", "FFFFFF"));
        }
        
        // 刷新底部按钮
        if (soliderInfo.hire)
        {
            // 这里判断英雄身上是否已经有游侠了
            if (DataManager.userData.DataHero(heroTable))
            {
                // For a hired soldier, the last button is hidden when DataHero reports true for
                // this hero and bound to dissolve otherwise; a soldier that is not hired gets the
                // level-up binding instead.
                descripts[descripts.Length - 1].Hide();
            }
            else
            {
                descripts[descripts.Length - 1].BindDissolve(soliderInfo.sysId);
            }
        }
        else
        {
             descripts[descripts.Length - 1].BindUpLevel(heroTable, soliderInfo);
        }
    }

    void FreshPropertyGList()
    {
        // Rows 0 to 3 hold name, race, kind and either the hire label or the per-level increase;
        // rows 4 and 14 are left to FreshSoliderInfo.
        string color = DataManager.gameConfig.GetQualityColor(soliderConfig.level);
        string tag = DataManager.userData.GetSoliderTag(soliderInfo);

        descripts[0].FreshText(UIManager.SetTextStyle_36_60("名字", soliderConfig.name, "D9C921", color, tags: tag));
        descripts[1].FreshText(UIManager.SetTextStyle_36_60("阵营", soliderConfig.race, "D9C921", "FFFFFF"));
        descripts[2].FreshText(UIManager.SetTextStyle_36_60("类型", soliderConfig.kind.ToString(), "D9C921"));
        if (soliderInfo.hire)
        {
            descripts[3].FreshText(UIManager.SetTextStyle_48("游侠", "D9C921"));
        }
        else
        {
            descripts[3].FreshText(UIManager.SetTextStyle_36_60("每级增量", string.Format("+{0}", soliderConfig.production), "D9C921", "02E702"));
        }

        // 基础属性
        int maxHP = DataManager.userData.GetSoliderMaxHP(heroTable, soliderInfo);
        int attack = DataManager.userData.GetSoliderAttack(heroTable, soliderInfo);
        int def = DataManager.userData.GetSoliderDef(heroTable, soliderInfo);
        int dmgMin = DataManager.userData.GetSoliderDamageMin(heroTable, soliderInfo);
        int dmgMax = DataManager.userData.GetSoliderDamageMax(heroTable, soliderInfo);

        descripts[5].FreshText(UIManager.SetTextStyle_36_60("生命值", string.Format("{0}", maxHP), "D9C921"));

        // The attack and defence rows also carry a description with the percentage bonus or
        // reduction computed from the raw stat.
        int attackAdd = DataManager.userData.CalcAttackAdd(attack);
        descripts[6].FreshText(UIManager.SetTextStyle_36_60("攻击", string.Format("{0}", attack), "D9C921")).FreshDesc(string.Format("队伍造成的[color=#{0}]基础伤害[/color]增加[color=#{1}]{2}%[/color]", "D9C921", "02E702", attackAdd));
        MainView.Instance.OnAdd(6);

        int defReduce = DataManager.userData.CalcDefReduce(def);
        descripts[7].FreshText(UIManager.SetTextStyle_36_60("防御", string.Format("{0}", def), "D9C921")).FreshDesc(string.Format("队伍受到的[color=#{0}]基础伤害[/color]减少[color=#{1}]{2}%[/color]", "D9C921", "02E702", defReduce));
        MainView.Instance.OnAdd(7);

        descripts[8].FreshText(UIManager.SetTextStyle_36_60("最小伤害", string.Format("{0}", dmgMin), "D9C921"));
        descripts[9].FreshText(UIManager.SetTextStyle_36_60("最大伤害", string.Format("{0}", dmgMax), "D9C921"));

        // Power is derived from the five stats read above, so it is computed after them.
        int power = DataManager.userData.GetSoliderPower(maxHP, attack, def, dmgMin, dmgMax);
        descripts[10].FreshText(UIManager.SetTextStyle_36_60("单兵力", string.Format("{0}", power), "D9C921"));

        int speed = DataManager.userData.GetSoliderSpeed(heroTable, soliderInfo);
        string speedDesc = DataManager.gameConfig.GetSpeedDesc(speed);
        string speedColor = DataManager.gameConfig.GetSpeedQualityColor(speed);
        descripts[11].FreshText(UIManager.SetTextStyle_36_60("速度", string.Format("{0}", speed), "D9C921", tags: speedDesc ?? "", tagsColor: speedColor));

        int morale = DataManager.userData.GetSoliderMorale(heroTable, soliderInfo);
        string moraleColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(morale);
        string moraleDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(morale);
        // Each morale point is worth 10 percent: morale 2 gives 20% excitement and 0% fear, and
        // morale -3 gives 0% excitement and 30% fear.
        int moraleExcited = morale > 0 ? morale * 10 : 0;            // 兴奋概率
        int moraleFear = morale < 0 ? morale * -10 : 0;              // 恐惧概率
        descripts[12].FreshText(UIManager.SetTextStyle_36_60("勇气", string.Format("{0}", morale), "D9C921", tags: moraleDesc ?? "", tagsColor: moraleColor)).FreshDesc(
                $"[color=#{"02E702"}]兴奋[/color] {moraleExcited}%\n(当前回合[color=#{"D9C921"}]再次行动[/color])\n" +
                $"[color=#{"F22425"}]恐惧[/color] {moraleFear}%\n(当前回合[color=#{"D9C921"}]无法行动[/color])");
        MainView.Instance.OnAdd(12);

        int lucky = DataManager.userData.GetLucky(heroTable);
        string luckyColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(lucky);
        string luckyDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(lucky);
        // Luck follows the same rule: luck 1 gives 10% critical and 0% miss, and luck -2 gives 0%
        // critical and 20% miss.
        int luckyCritical = lucky > 0 ? lucky * 10 : 0;              // 暴击概率
        int luckyMiss = lucky < 0 ? lucky * -10 : 0;                 // 闪避概率
        descripts[13].FreshText(UIManager.SetTextStyle_36_60("运气", string.Format("{0}", lucky), "D9C921", tags: luckyDesc ?? "", tagsColor: luckyColor)).FreshDesc(
                $"[color=#{"02E702"}]暴击[/color] {luckyCritical}%\n(队伍造成的[color=#{"D9C921"}]总伤害[/color]增加[color=#{"02E702"}]100%[/color])\n" +
                $"[color=#{"F22425"}]闪避[/color] {luckyMiss}%\n(队伍造成的[color=#{"D9C921"}]伤害[/color]固定为[color=#{"F22425"}]1[/color])");
        MainView.Instance.OnAdd(13);

        descripts[15].FreshText(UIManager.SetTextStyle_48("技能", "D9C921"));

        // The navigation buttons sit at the end of the list: Length-5 returns to the hero,
        // Length-3 to the main view, and Length-4 and Length-2 page through the hero's soldiers
        // with offsets 1 and -1.
        descripts[descripts.Length - 5].BindReturn(heroTable);
        descripts[descripts.Length - 3].BindReturnMain();

        descripts[descripts.Length - 4].BindPage(heroTable, DataManager.userData.GetPageSoliderInfo(heroTable, soliderInfo, 1), "上一页");

        descripts[descripts.Length - 2].BindPage(heroTable, DataManager.userData.GetPageSoliderInfo(heroTable, soliderInfo, -1), "下一页");

        // Skills come from the config's public fields: every true bool whose name does not start
        // with an underscore is treated as a skill flag and looked up by its field name.
        System.Reflection.FieldInfo[] fieldInfos = soliderConfig.GetType().GetFields();
        int start = 16;
        for (int i = 0; i < fieldInfos.Length; i++)
        {
            System.Reflection.FieldInfo fieldInfo = fieldInfos[i];
            if (fieldInfo.Name[0] != '_' && fieldInfo.FieldType.ToString() == "System.Boolean" && (bool)fieldInfo.GetValue(soliderConfig) == true)
            {
                MainView.Instance.OnAdd(start);
                SkillSysConfig skillConfig = DataManager.gameConfig.GetSkillConfigByProperty(fieldInfo.Name);
                string desc = skillConfig.desc;
                // A skill tied to a magic (magicId above zero) gets the magic's description
                // appended on a new line.
                if (skillConfig.magicId > 0)
                {
                    MagicSysConfig magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(skillConfig.magicId);
                    desc += "\n" + magicSysConfig.desc;
                }
                descripts[start].FreshText(UIManager.SetTextStyle_48(skillConfig.name, "D9C921")).FreshDesc(desc);
                start++;
            }
        }
        // 清理剩余的
        for (int i = start; i < descripts.Length - 5; i++)
        {
            // Rows after the last skill, up to the five navigation buttons, are hidden, so a
            // soldier with fewer skills shows no leftover rows from a previous soldier.
            descripts[i].Hide();
        }
    }
}
