/*
 * Shows a hero's spell list, 25 per page. With one argument, SetData sets either the hero or the
 * page, depending on the value's runtime type. With two arguments, it sets the hero and the hero
 * list and resets to page 1. With more than 25 spells, the previous and next buttons page through
 * spells with wraparound. Otherwise they switch to the neighbouring hero from heroTables.
 */
using FairyGUI;
using System.Collections.Generic;

public class MagicsView : BaseView
{
    private GList magicGList;

    private GButton_Magics[] magics;

    private HeroTable heroTable;
    private List<HeroTable> heroTables;
    private int page = 1;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var magicGObjects = magicGList.GetChildren();
        magics = new GButton_Magics[magicGObjects.Length];
        for (var i = 0; i < magicGObjects.Length; i++)
        {
            magics[i] = magicGObjects[i] as GButton_Magics;
        }
    }

    public override void SetData<T1>(T1 arg1)
    {
        var data = GetArgValue(arg1);
        // Calling GetType needs a non-null argument; values that are neither a HeroTable nor an
        // int are ignored.
        var type = data.GetType();
        if (type == typeof(HeroTable))
        {
            heroTable = (HeroTable) data;
        }
        else if (type == page.GetType())
        {
            page = (int) data;
        }
    }
    public override void SetData<T1, T2>(T1 arg1, T2 arg2)
    {
        heroTable = (HeroTable) GetArgValue(arg1);
        heroTables = (List<HeroTable>) GetArgValue(arg2);
        page = 1;
    }

    private void OnEnable()
    {
        FreshTitle();
        FreshMagicGList();
    }

    //刷新标题
    private void FreshTitle()
    {
        var grow = DataManager.userData.GetHighPropertyGrow(heroTable);
        var heroName = DataManager.userData.GetHeroName(heroTable);
        var growColor = DataManager.gameConfig.GetPropertyGrowColor(grow);
        UIManager.SetMainTitle("法术", heroName, "D9C921", growColor);
    }

    //刷新法术列表
    private void FreshMagicGList()
    {
        var magicValues = DataManager.userData.GetMagics(heroTable, page);
        var magic = DataManager.userData.GetMagic(heroTable);

        // Only the first 25 buttons are spell slots; slots past the spells on this page are
        // hidden.
        for (var i = 0; i < 25; i++)
        {
            if (i >= magicValues.Count)
                magics[i].Hide();
            else
                magics[i].FreshMagic(magicValues[i], magic);
        }

        // Length-5 returns to this hero and Length-3 returns to the main view.
        magics[magics.Length - 5].BindReturn(heroTable);
        magics[magics.Length - 3].BindReturnMain();
        
        var count = heroTable.magics.Count;
        
        if (count > 25) {
            // Uses the same ceiling and wraparound math as MagicSelectView. For 60 spells,
            // totalPage is 3, page 1's previous page is 3 and page 3's next page is 1.
            int totalPage = count / 25 + 1;
            if (count % 25 == 0) {
                totalPage -= 1;
            }
            var beforePage = page - 1;
            if (beforePage < 1) {
                beforePage = beforePage + totalPage;
            }
            var afterPage = page + 1;
            if (afterPage > totalPage) {
                afterPage = afterPage - totalPage;
            }
            magics[magics.Length - 4].BindPageMagics(heroTable, "上一页", beforePage, totalPage);
            magics[magics.Length - 2].BindPageMagics(heroTable, "下一页", afterPage, totalPage);

        }
        else {
            // With 25 or fewer spells, the page buttons switch heroes instead. After a
            // one-argument SetData, heroTables is still the list from the last two-argument call.
            magics[magics.Length - 4].BindPage(DataManager.userData.GetPageHeroTable(heroTables, heroTable, -1), "上一页");
            magics[magics.Length - 2].BindPage(DataManager.userData.GetPageHeroTable(heroTables, heroTable, 1), "下一页");
        }
        
    }
}
