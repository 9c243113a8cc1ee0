/*
 * Builds the leaderboard menu: fixed slots of rankGList get section headers (BindTitle with a
 * colour) or board buttons (BindRankTitle plus a rank key), slot 25 becomes a return button and
 * slot 29 shows the player's role name. Each time the view is enabled it sets the main title and
 * shows slots 0–24 again.
 */
using FairyGUI;
using LitJson;
public class RankView : BaseView
{
    private GList rankGList;
    private GButton_Rank[] ranks;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        GObject[] objs = rankGList.GetChildren();
        ranks = new GButton_Rank[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            ranks[i] = objs[i] as GButton_Rank;
        }

        ranks[0].BindTitle("极限榜", "F22425");
        // Keys starting "h_" pass true to SetRankKey, and keys starting "t_" pass false.
        ranks[1].BindRankTitle("战力值", "[size=30]单次最高\n[color=#F22425]困难模式[/color][/size]").SetRankKey("h_power", true);
        ranks[2].BindRankTitle("通关数", "[size=30]单次最高\n[color=#F22425]困难模式[/color][/size]").SetRankKey("h_checkpoint", true);
        ranks[3].BindRankTitle("探索格数", "[size=30]单次最高\n[color=#F22425]困难模式[/color][/size]").SetRankKey("h_tiles", true);
        ranks[4].BindRankTitle("游戏天数", "[size=30]单次最高\n[color=#F22425]困难模式[/color][/size]").SetRankKey("h_day", true);

        ranks[5].BindTitle("财富榜", "FEFE00");
        ranks[6].BindRankTitle("铜钱获取", "单次最高").SetRankKey("h_gold", true);
        ranks[7].BindRankTitle("玉石获取", "单次最高").SetRankKey("h_diamond", true);
        ranks[8].BindRankTitle("能源获取", "单次最高").SetRankKey("h_energy", true);

        ranks[11].BindRankTitle("铜钱获取", "累计总数").SetRankKey("t_gold", false);
        ranks[12].BindRankTitle("玉石获取", "累计总数").SetRankKey("t_diamond", false);
        ranks[13].BindRankTitle("能源获取", "累计总数").SetRankKey("t_energy", false);

        ranks[15].BindTitle("爆肝榜", "FD3FEA");
        ranks[16].BindRankTitle("游戏时长", "单次最高").SetRankKey("h_time", true);

        ranks[21].BindRankTitle("游戏时长", "累计总数").SetRankKey("t_time", false);
        ranks[22].BindRankTitle("游戏次数", "累计总数").SetRankKey("t_times", false);

        ranks[25].BindReturn();

        FreshRoleName();
    }

    /// <summary>
    /// Public so the role-name slot can be refreshed again after SetView.
    /// </summary>
    public void FreshRoleName()
    {
        ranks[29].BindRoleName();
    }

    void OnEnable()
    {
        UIManager.SetMainTitle("排行榜");
        for (int i = 0; i < 25; i++)
        {
            ranks[i].Show();
        }
    }
}
