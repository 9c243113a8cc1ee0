/*
 * Shows a hero's learned talents. SetData stores the hero, and its two-argument form also stores
 * the hero list used for paging. OnEnable sets the title, coloured by the hero's highest property
 * growth, and fills up to 25 talent rows. The trailing buttons return to the hero or the main view
 * and page to the previous or next hero in the list.
 */
using System.Collections.Generic;
using FairyGUI;

public class TalentsView : BaseView
{
    GList talentGList;
    GButton_Talents[] talents;

    HeroTable heroTable;
    List<HeroTable> heroTables;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var children = talentGList.GetChildren();
        talents = new GButton_Talents[children.Length];
        for (int i = 0; i < children.Length; i++)
        {
            talents[i] = children[i] as GButton_Talents;
        }
    }

    public override void SetData<T1>(T1 arg1)
    {
        heroTable = (HeroTable)this.GetArgValue<T1>(arg1);
    }

    public override void SetData<T1, T2>(T1 arg1, T2 arg2)
    {
        this.heroTable = (HeroTable)this.GetArgValue<T1>(arg1);
        this.heroTables = (List<HeroTable>)this.GetArgValue<T2>(arg2);
    }

    void OnEnable()
    {
        FreshTitle();
        FreshTalentGList();
    }

    void FreshTitle()
    {
        int maxPropertyGrow = DataManager.userData.GetHighPropertyGrow(heroTable);
        string name = DataManager.userData.GetHeroName(heroTable);
        string quality_color = DataManager.gameConfig.GetPropertyGrowColor(maxPropertyGrow);

        UIManager.SetMainTitle("天赋", name, "D9C921", quality_color);
    }

    void FreshTalentGList()
    {
        // 重排列表
        List<TalentInfo> talentInfos = heroTable.talents;
        // Sorts the hero's own talents list in place, higher level first with ties broken by
        // ascending sysId; for example, (level 3, id 7), (3, 2), (1, 1) becomes id 2, id 7, id 1.
        talentInfos.Sort((TalentInfo a, TalentInfo b) => {
            var level1 = a.level;
            var level2 = b.level;
            if (level1 == level2)
            {
                return a.sysId - b.sysId;
            }
            return level2 - level1;
        });

        for (int i = 0; i < 25; i++)
        {
            // Only the first 25 talents get a row; rows past the talent count are hidden.
            if (i >= talentInfos.Count)
            {
                talents[i].Hide();
            }
            else
            {
                talents[i].FreshTalent(talentInfos[i].sysId, talentInfos[i].level);
            }
        }

        talents[talents.Length - 5].BindReturn(heroTable);
        talents[talents.Length - 3].BindReturnMain();

        talents[talents.Length - 4].BindPage(DataManager.userData.GetPageHeroTable(heroTables, heroTable, -1), "上一页");
        talents[talents.Length - 2].BindPage(DataManager.userData.GetPageHeroTable(heroTables, heroTable, 1), "下一页");
    }
}
