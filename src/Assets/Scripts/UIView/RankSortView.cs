/*
 * Shows one leaderboard in pages of 25 rows held in slots 0–24 of ranksortGList, with slots 25–29
 * bound to return, last page, return to main, next page and the player's own rank. SetRankData
 * stores the entries and page count; Fresh then sets the title, fills the current page and finds
 * the player's rank. For four board titles each filled row also queues its MainView marker, which
 * OnEnd reveals after the page is filled.
 */
using FairyGUI;
using LitJson;

public class RankSortView : BaseView
{
    private int page = 1;
    private int totalPage = 1;

    private GList ranksortGList;
    private GButton_RankSort[] ranks;

    private string rankName;
    private string desc;

    private JsonData rankData;
    public override void SetView(GComponent view)
    {
        base.SetView(view);
        GObject[] objs = ranksortGList.GetChildren();
        ranks = new GButton_RankSort[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            ranks[i] = objs[i] as GButton_RankSort;
        }
        ranks[25].BindReturn();
        ranks[27].BindReturnMain();
    }

    public RankSortView SetRankData(JsonData rankData)
    {
        this.rankData = rankData;
        page = 1;
        // E.g. 30 entries give 30/25+1 = 2 pages; the cap limits paging to 20 pages (500 entries),
        // and the next line drops the empty page an exact multiple adds: 50 give 3 then 2, while
        // 500 give 21, capped to 20, and stay 20.
        totalPage = rankData.Count / 25 + 1;
        if(totalPage > 20)
        {
            totalPage = 20;
        }

        if (rankData.Count > 0 && rankData.Count % 25 == 0 && totalPage * 25 > rankData.Count) totalPage--;
        if (rankData.Count > 25)
        {
            ranks[26].LastPage();
            ranks[28].NextPage();
        }
        else
        {
            ranks[26].Hide();
            ranks[28].Hide();
        }

        return this;
    }

    /// <summary>
    /// Wraps around: stepping past the last page goes to page 1, and stepping before page 1 goes to
    /// the last page.
    /// </summary>
    public void ChangePage(int change)
    {
        page += change;
        if(page > totalPage)
        {
            page = 1;
        }
        else if(page <= 0)
        {
            page = totalPage;
        }
        FreshByPage();
    }
    /// <summary>
    /// Rank is 1-based: 25 gives page 2, minus 1 for the exact multiple, so page 1; 26 gives page 2
    /// and slot 26-25-1 = 0, which is played only if that page is already shown; otherwise the page
    /// just switches.
    /// </summary>
    public void JumpRank(int rank)
    {
        int pagenum = rank / 25 + 1;
        if (rank % 25 == 0) pagenum--;
        if (page == pagenum)
        {
            int n = rank - (pagenum - 1) * 25 - 1;
            ranks[n].Play();
        }
        else
        {
            page = pagenum;
            FreshByPage();
        }
    }

    public void Fresh()
    {
        Fresh(rankName, desc);
    }

    public void Fresh(string rankName, string desc)
    {
        this.rankName = rankName;
        this.desc = desc;

        UIManager.SetMainTitle(rankName + "[size=48]" + desc + "[/size]");
        FreshByPage();
        FreshMyRank();
    }

    public void FreshByPage()
    {
        // Clears MainView's markers first so those of the previous page don't linger.
        MainView.Instance.OnStart();
        bool isShowHigh = IsShowHighData();
        int start = (page - 1) * 25;
        int index = 0;
        for (int i = start; i < start + 25; i++)
        {
            int rankNum = i + 1;
            ranks[index].HideHighData();
            if (i >= rankData.Count)
            {
                ranks[index].Hide();
            }
            else
            {
                ranks[index].SetRankData(rankNum, rankData[i]);
                if (rankName == "游戏时长")
                {
                    ranks[index].FreshTime();
                }

                if (isShowHigh)
                {
                    MainView.Instance.OnAdd(index);
                    ranks[index].BindHighData();
                }
            }
            index++;
        }
        if(isShowHigh) MainView.Instance.OnEnd();
    }

    private void FreshMyRank()
    {
        // Stays 0 when the player's id is not among the entries.
        int myRank = 0;
        string playerID = DataManager.userData.GetPlayerIdStr();
        for (int i = 0; i < rankData.Count; i++)
        {
            if (rankData[i]["playerId"].ToString() == playerID)
            {
                myRank = i + 1;
                break;
            }
        }

        ranks[29].BindMyRank(myRank);
    }

    void OnDisable()
    {
        MainView.Instance.OnStart();
    }

    /// <summary>
    /// These four titles are the ones RankView binds to its slots 1–4.
    /// </summary>
    bool IsShowHighData()
    {
        if (rankName == "战力值") return true;
        if (rankName == "通关数") return true;
        if (rankName == "探索格数") return true;
        if (rankName == "游戏天数") return true;
        return false;
    }

}
