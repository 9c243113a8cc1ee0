/*
 * A paged list of a hero's treasures, 25 per page. SetView gathers the rows, listens for page
 * changes and binds the main-view return once. OnEnable refreshes the title and current page and
 * rebinds the hero return each time, since the hero can differ between openings. The page field
 * keeps its value between openings and changes only through the page event or the reset check.
 */
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;

public class TreasuresView : BaseView
{
    GList treasureGList;
    GButton_Treasures[] treasures;

    HeroTable heroTable;
    int page = 1;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var children = treasureGList.GetChildren();
        treasures = new GButton_Treasures[children.Length];
        for (int i = 0; i < children.Length; i++)
        {
            treasures[i] = children[i] as GButton_Treasures;
        }

        // 监听翻页
        EventCenter.AddListener<int>(GameEvent.TreasurePageChange, OnTreasurePageChange);

        treasures[treasures.Length - 3].BindReturnMain();
    }

    public override void SetData<T1>(T1 arg1)
    {
        heroTable = (HeroTable)this.GetArgValue<T1>(arg1);
    }

    void OnEnable()
    {
        FreshTitle();
        FreshTreasureGList();

        treasures[treasures.Length - 5].BindReturn(heroTable);
    }

    void OnTreasurePageChange(int _page)
    {
        page = _page;
        FreshTreasureGList();
    }

    void FreshTitle()
    {
        int maxPropertyGrow = DataManager.userData.GetHighPropertyGrow(heroTable);
        string name = DataManager.userData.GetHeroName(heroTable);
        string quality_color = DataManager.gameConfig.GetPropertyGrowColor(maxPropertyGrow);

        UIManager.SetMainTitle("宝物", name, "D9C921", quality_color);
    }

    void FreshTreasureGList()
    {
        // 可能上次选中了第十页, 这次进来只有五页数据, 需要重置
        if (page > 1)
        {
            // A stored page that starts past the end falls back to page 1; for example, page 3
            // with 40 treasures gives 40 <= 50, so page becomes 1.
            if (heroTable.treasures.Count <= ((page-1) * 25))
            {
                page = 1;
            }
        }
        // 这里走个内存获取, 做到排序
        List<int> treasureIds = DataManager.userData.GetTreasures(heroTable, page);

        for (int i = 0; i < 25; i++)
        {
            if (i >= treasureIds.Count)
            {
                this.treasures[i].Hide();
            }
            else
            {
                this.treasures[i].FreshTreasure(treasureIds[i]);
            }
        }
        // 翻页数据
        int count = heroTable.treasures.Count;
        // The page buttons appear only with more than 25 treasures; totalPage is a ceiling
        // division, so 60 treasures give 3 pages and 50 give 2.
        if (count > 25)
        {
            int totalPage = count / 25 + 1;
            if (count % 25 == 0)
            {
                totalPage --;
            }
            int p = this.page - 1;
            // Paging wraps around: with 3 pages, going back from page 1 leads to page 3, and going
            // forward from page 3 leads to page 1.
            if (p < 1)
            {
                p += totalPage;
            }
            int n = this.page + 1;
            if (n > totalPage)
            {
                n -= totalPage;
            }
            this.treasures[this.treasures.Length - 4].BindPage(heroTable, "上一页", p, totalPage);
            this.treasures[this.treasures.Length - 2].BindPage(heroTable, "下一页", n, totalPage);
        }
        else
        {
            this.treasures[this.treasures.Length - 4].Hide();
            this.treasures[this.treasures.Length - 2].Hide();
        }
    }
}
