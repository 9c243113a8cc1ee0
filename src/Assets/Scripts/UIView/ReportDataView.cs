/*
 * Shows the statistics screen in one of three modes held in the static type: per game (1), totals
 * (2) or best (3). FreshList clears MainView's markers, resets and hides every row, fills rows
 * from the DataTable for that mode with a label, unit, value and key, then reveals the markers
 * queued with MainView.OnAdd. The last row links between modes: in totals mode it is bound to the
 * best view, and in best mode to the totals view, with its marker queued either way. Closing
 * clears the user's high dictionary and returns to the heroes view.
 */
using FairyGUI;
using UnityEngine;


public class ReportDataView : BaseView
{
    private GList reportDataGList;
    private GButton closeGButton;
    private GButton_ReportData[] reports;

    /// <summary>
    /// Static, so a mode set by SetData or by the ReportDataChange event outlives this instance;
    /// any value other than 1–3 leaves every row hidden.
    /// </summary>
    public static int type { get; private set; }
    public const int gameData = 1;
    public const int totalGameData = 2;
    public const int highGameData = 3;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        GObject[] objs = reportDataGList.GetChildren();
        reports = new GButton_ReportData[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            reports[i] = objs[i] as GButton_ReportData;
            reports[i].Hide();
        }

        closeGButton.onClick.Add(OnClose);
        EventCenter.AddListener<int>(GameEvent.ReportDataChange, OnReportDataChange);
    }

    /// <summary>
    /// GetArgValue's result is cast to int; it takes effect on the next FreshList, which OnEnable
    /// runs.
    /// </summary>
    public override void SetData<T1>(T1 arg1)
    {
        type = (int)GetArgValue<T1>(arg1);
    }

    /// <summary>
    /// Sets the mode and redraws at once, so the mode can change while the view is open.
    /// </summary>
    private void OnReportDataChange(int t)
    {
        type = t;
        FreshList();
    }

    void OnEnable()
    {
        FreshList();
    }

    void OnDisable()
    {
        MainView.Instance.OnStart();
    }

    private void FreshList()
    {
        // OnStart here clears old markers, and OnEnd at the end of this method reveals those the
        // fill methods queue, so the two must stay around the fill.
        MainView.Instance.OnStart();
        GButton_ReportData.Restart();
        for(int i = 0;  i < reports.Length; i++)
        {
            reports[i].Hide();
        }

        if (type == gameData)
        {
            GButton_ReportData.SetDelayDo(true);
            UIManager.SetMainTitle("数据统计", "(单局)", "D9C921", "FFFFFF");
            // IsCustom decides whether row 0 shows maxPower_new or maxPower.
            if (DataManager.userData.IsCustom())
            {
                OnGameData(DataManager.userData.GetDataTableGame(), "maxPower_new");
            }
            else
            {
                OnGameData(DataManager.userData.GetDataTableGame(), "maxPower");
            }

            
        }
        else if (type == totalGameData)
        {
            UIManager.SetMainTitle("数据统计", "(累计)", "D9C921", "FFFFFF");
            OnTotalGameData();
        }
        else if(type == highGameData)
        {
            UIManager.SetMainTitle("数据统计", "(最高)", "D9C921", "FFFFFF");
            DataTable dataTable = DataManager.userData.GetDataTableUser();
            // Best mode shows whichever power is larger after the int casts, and a tie picks
            // maxPower_new; e.g. 1200 against 900 shows maxPower_new.
            if ((int)dataTable.maxPower_new >= (int)dataTable.maxPower)
            {
                OnGameData(dataTable, "maxPower_new");
            }
            else
            {
                OnGameData(dataTable, "maxPower");
            }
        }
        MainView.Instance.OnEnd();
    }

    /// <summary>
    /// Fills rows 0–13 and 16–22; rows 14 and 15 stay hidden in this mode. A null unit is passed
    /// for the gold, diamond, energy, exp and time rows.
    /// </summary>
    private void OnTotalGameData()
    {
        DataTable dataTable = DataManager.userData.GetDataTableTotal();
        reports[0].DoAction("游戏次数", "次", (int)dataTable.gameNum, "gameNum");
        reports[1].DoAction("队伍升级·总", "次", (int)dataTable.soliderLevel, "soliderLevel");
        reports[2].DoAction("完美探索·总", "次", (int)dataTable.perfect, "perfect");
        reports[3].DoAction("探索地图·总", "次", (int)dataTable.explore, "explore");
        reports[4].DoAction("探索格数·总", "格", (int)dataTable.probeNum, "probeNum");
        reports[5].DoAction("游戏天数·总", "天", (int)dataTable.gameDays, "gameDays");

        reports[6].DoAction("获得铜钱·总", null, (int)dataTable.getGold, "getGold");
        reports[7].DoAction("获得玉石·总", null, (int)dataTable.getDiamond, "getDiamond");
        reports[8].DoAction("获得能源·总", null, (int)dataTable.getEnergy, "getEnergy");
        reports[9].DoAction("获得经验·总", null, (int)dataTable.getExp, "getExp");

        reports[10].DoAction("获得宝物·总", "个", (int)dataTable.getTreasure, "getTreasure");
        reports[11].DoAction("习得法术·总", "次", (int)dataTable.getMagic, "getMagic");
        reports[12].DoAction("使用魔法·总", "次", (int)dataTable.useMagicNum, "useMagicNum");

        reports[13].DoAction("游戏时长·总", null, (int)dataTable.gameTime, "gameTime");

        reports[16].DoAction("战斗次数·总", "次", (int)dataTable.fightNum, "fightNum");
        reports[17].DoAction("胜利次数·总", "次", (int)dataTable.fightWinNum, "fightWinNum");
        reports[18].DoAction("失败次数·总", "次", (int)dataTable.fightFailNum, "fightFailNum");
        reports[19].DoAction("投降次数·总", "次", (int)dataTable.fightSurrenderNum, "fightSurrenderNum");

        reports[20].DoAction("击败敌人·总", "格", (int)dataTable.enemyNum, "enemyNum");
        reports[21].DoAction("击败队伍·总", "队", (int)dataTable.enemyTeam, "enemyTeam");
        reports[22].DoAction("击败士兵·总", "个", (int)dataTable.enemySoliderNum, "enemySoliderNum");

        if (type == totalGameData)
        {
            // The last row becomes the link to the best view, and its marker is queued for
            // MainView.OnEnd.
            reports[reports.Length-1].BindHighView();
            MainView.Instance.OnAdd(reports.Length-1);
        }
    }

    /// <summary>
    /// powerKey picks both the field and the key for row 0; rows 1–22 read the same fields whatever
    /// the key.
    /// </summary>
    private void OnGameData(DataTable dataTable, string powerKey)
    {
        if (powerKey == "maxPower_new")
        {
            reports[0].DoAction("最高战力·我", null, (int)dataTable.maxPower_new, "maxPower_new");
        }
        else
        {
            reports[0].DoAction("最高战力·我", null, (int)dataTable.maxPower, "maxPower");
        }

        reports[1].DoAction("队伍升级", "次", (int)dataTable.soliderLevel, "soliderLevel");
        reports[2].DoAction("完美探索", "次", (int)dataTable.perfect, "perfect");
        reports[3].DoAction("探索地图", "次", (int)dataTable.explore, "explore");
        reports[4].DoAction("探索格数", "格", (int)dataTable.probeNum, "probeNum");
        reports[5].DoAction("游戏天数", "天", (int)dataTable.gameDays, "gameDays");

        reports[6].DoAction("获得铜钱", null, (int)dataTable.getGold, "getGold");
        reports[7].DoAction("获得玉石", null, (int)dataTable.getDiamond, "getDiamond");
        reports[8].DoAction("获得能源", null, (int)dataTable.getEnergy, "getEnergy");
        reports[9].DoAction("获得经验", null, (int)dataTable.getExp, "getExp");

        reports[10].DoAction("获得宝物", "个", (int)dataTable.getTreasure, "getTreasure");
        reports[11].DoAction("习得魔法", "次", (int)dataTable.getMagic, "getMagic");
        reports[12].DoAction("使用魔法", "次", (int)dataTable.useMagicNum, "useMagicNum");

        reports[13].DoAction("游戏时长", null, (int)dataTable.gameTime, "gameTime");
        reports[14].DoAction("最高关卡", "关", (int)dataTable.highGate, "highGate");
        reports[15].DoAction("最高战力·敌", null, (int)dataTable.enemyMaxPower, "enemyMaxPower");

        reports[16].DoAction("战斗次数", "次", (int)dataTable.fightNum, "fightNum");
        reports[17].DoAction("胜利次数", "次", (int)dataTable.fightWinNum, "fightWinNum");
        reports[18].DoAction("失败次数", "次", (int)dataTable.fightFailNum, "fightFailNum");
        reports[19].DoAction("投降次数", "次", (int)dataTable.fightSurrenderNum, "fightSurrenderNum");

        reports[20].DoAction("击败敌人", "格", (int)dataTable.enemyNum, "enemyNum");
        reports[21].DoAction("击败队伍", "队", (int)dataTable.enemyTeam, "enemyTeam");
        reports[22].DoAction("击败士兵", "个", (int)dataTable.enemySoliderNum, "enemySoliderNum");

        // In best mode row 0 also gets BindHighHero and the last row links to totals; both markers
        // are queued, the last row first.
        if (type == highGameData)
        {
            reports[0].BindHighHero();
            reports[reports.Length - 1].BindTotalView();
            MainView.Instance.OnAdd(reports.Length - 1).OnAdd(0);
        }
    }

    /// <summary>
    /// Leaving always goes to HerosView, whatever view opened this one.
    /// </summary>
    private void OnClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        DataManager.userData.ClearHighDic();
        Close();
        this.ShowView<HerosView>(Main, Heros);
    }
}
