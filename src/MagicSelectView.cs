/*
 * Lets the player pick one of the map hero's spells, 25 per page. The first 25 buttons are spell
 * slots with overlay highlights. The end buttons are Length-5 for return, Length-4 for previous
 * page, Length-3 for details, Length-2 for next page and Length-1 for use. A page change reloads
 * the spells and then reapplies the current selection. A selection change updates the highlights,
 * the detail panel and the use button. An id of 0 means nothing is selected.
 */
using FairyGUI;

public class MagicSelectView : BaseView
{
    private GList magicGList;
    private GList foreGList;

    private GButton_MagicSelect[] magics;
    /// <summary>
    /// Not reset in OnEnable, so the last page is kept between openings unless FreshMagics finds it
    /// out of range.
    /// </summary>
    private int page = 1;

    private int selectMagicId;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var magicGObjects = magicGList.GetChildren();
        var foreGObjects = foreGList.GetChildren();
        magics = new GButton_MagicSelect[magicGObjects.Length];
        for (var i = 0; i < magicGObjects.Length; i++)
        {
            magics[i] = magicGObjects[i] as GButton_MagicSelect;
            // Only the 25 spell slots get an overlay object; FreshSelectUI touches only indices
            // 0–24.
            if (i < 25)
            {
                magics[i].SetForeGObject(foreGObjects[i]);
            }
        }

        EventCenter.AddListener<int>(GameEvent.MagicSelectPageChange, OnMagicSelecePageChange);
        EventCenter.AddListener<int>(GameEvent.MagicSelectChange, OnMagicSelectChange);

        magics[magics.Length - 5].BindReturn();
    }

    private void OnEnable()
    {
        // The selection is cleared on every open, while the page is kept.
        selectMagicId = 0;
        magics[magics.Length - 3].ShowScaleAction();
        FreshTitle();
        OnMagicSelecePageChange(page);
    }

    private void OnMagicSelecePageChange(int _page)
    {
        page = _page;
        FreshMagics();
        OnMagicSelectChange(selectMagicId);
    }

    private void OnMagicSelectChange(int magicId)
    {
        selectMagicId = magicId;
        FreshSelectUI();
        FreshSelectText();
    }

    private void FreshSelectUI()
    {
        for (var i = 0; i < 25; i++)
        {
            var isSelect = false;
            // With no selection, every slot is unhighlighted, even one whose GetMagicId returns 0.
            if (selectMagicId != 0) {
                isSelect = magics[i].GetMagicId() == selectMagicId;
            }
            magics[i].SetFore(isSelect);
        }
    }

    private void FreshSelectText()
    {
        if (selectMagicId == 0)
            magics[magics.Length - 3].Hide();
        else
        {
            var heroTable = DataManager.userData.GetMapHero();
            var magic = DataManager.userData.GetMagic(heroTable);
            magics[magics.Length - 3].FreshMagic(selectMagicId, magic, false);
        }

        // The use button is rebound even when selectMagicId is 0.
        magics[magics.Length - 1].BindUseMagic(selectMagicId);
    }

    //刷新标题
    private void FreshTitle()
    {
        var heroTable = DataManager.userData.GetMapHero();
        var grow = DataManager.userData.GetHighPropertyGrow(heroTable);
        var heroName = DataManager.userData.GetHeroName(heroTable);
        var growColor = DataManager.gameConfig.GetPropertyGrowColor(grow);
        UIManager.SetMainTitle("法术", heroName, "D9C921", growColor);
    }

    //刷新法术列表
    private void FreshMagics()
    {
        var heroTable = DataManager.userData.GetMapHero();
        // A page past the last spell falls back to 1. For example, 30 spells on page 3 gives 30 <=
        // 50, so page becomes 1; on page 2, 30 <= 25 is false, so the page is kept.
        if (page > 1 && heroTable.magics.Count <= (page - 1) * 25) page = 1;
        var magicValues = DataManager.userData.GetMagics(heroTable, page);
        var magic = DataManager.userData.GetMagic(heroTable);
        for (var i = 0; i < 25; i++)
        {
            if (i >= magicValues.Count)
                magics[i].Hide();
            else
                magics[i].FreshMagic(magicValues[i], magic, true);
        }
        var count = heroTable.magics.Count;

        if (count > 25) {
            // This is a ceiling division. For 30 spells, 30/25+1 = 2 and the remainder is nonzero,
            // so totalPage stays 2. For 50 spells, 3 minus 1 gives 2.
            int totalPage = count / 25 + 1;
            if (count % 25 == 0) {
                totalPage -= 1;
            }
            // Paging wraps around. With 2 pages, page 1's previous page is 0+2 = 2, and page 2's
            // next page is 3-2 = 1.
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
            magics[magics.Length - 4].Hide();
            magics[magics.Length - 2].Hide();
        }
        
    }
}
