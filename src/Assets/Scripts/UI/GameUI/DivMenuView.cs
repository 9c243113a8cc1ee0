/*
 * Menu for choosing a terrain and a game event for the static tileId. Buttons 0 to 9 hold terrains
 * and buttons 10 to 22 hold one page of 13 events. Fixed buttons counted from the end handle
 * paging, return, main, delete and confirm. SetView builds everything for page 1, and page-change
 * events redraw only the event buttons.
 */
using FairyGUI;

public class DivMenuView : BaseView
{
	private GList menuGList;
	private GList foreGList;
	public static int tileId { get; private set; }

	private GButton_DivMenu[] menus;

	private int page = 1;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		var children = menuGList.GetChildren();
		menus = new GButton_DivMenu[children.Length];
		for (int i = 0; i < children.Length; i++)
		{
			menus[i] = children[i] as GButton_DivMenu;
		}

		FreshTileGList();

		EventCenter.AddListener<int>(GameEvent.DivMenuPageChange, OnDivMenuPageChange);
	}

	public override void SetData<T1>(T1 arg1)
	{
		tileId = (int)this.GetArgValue<T1>(arg1);
	}

	private void OnEnable()
    {
		FreshTitle();
	}

	private void OnDivMenuPageChange(int _page)
    {
		page = _page;
		FreshGameEvents();
	}

	private void FreshTitle()
    {
		UIManager.SetMainTitle("选择菜单", string.Format("({0})", tileId), ColorUtils.yellowHex, ColorUtils.whiteHex);
	}

	private void FreshGameEvents()
    {
		var eventList = DataManager.gameConfig.GetGameEventSysList(page);
		// Slot i shows event i-10 of the current page, and slots with no event are hidden.
		for (int i = 10; i < 23; i++)
		{
			var j = i - 10;
			if (j < eventList.Count)
            {
				menus[i].SetGameEventConfig(eventList[j]);
			}
			else
			{
				menus[i].Hide();
			}
		}

		// 设置page显示
		var listCount = DataManager.gameConfig.gameEventSysList.Count;
		// Page count is rounded up: 27 events give 27/13+1=3 pages, while 26 give 3-1=2 because
		// the remainder is 0.
		var pageAmout = listCount / 13 + 1; // 分页总数
		if (listCount % 13 == 0)
        {
			pageAmout -= 1;
		}

		// Paging wraps around: on page 1 of 3 "previous" goes to 3, and on page 3 "next" goes to
		// 1.
		var upPage = page - 1;
		if (upPage < 1)
        {
			upPage += pageAmout;
		}

		var downPage = page + 1;
		if (downPage > pageAmout)
        {
			downPage -= pageAmout;
		}

		menus[menus.Length - 7].BindPage("上一页", upPage, pageAmout);
		menus[menus.Length - 6].BindPage("下一页", downPage, pageAmout);
	}

	private void FreshTileGList()
    {
		// Every foreground object is hidden first, and slots then take theirs; terrain slots past
		// the list's end get none.
		var forgList = foreGList.GetChildren();
		for (int i = 0; i < forgList.Length; i++)
		{
			forgList[i].visible = false;
		}

		var terrainList = DataManager.gameConfig.terrainSysList;

		var gEventList = DataManager.gameConfig.GetGameEventSysList(page);

		for (int i = 0; i < 10; i++)
		{
			if (i >= terrainList.Count)
            {
				break;
            }
			menus[i].SetTerrainConfig(terrainList[i]);
			menus[i].SetForeGObject(forgList[i]);
		}

		for (int i = 10; i < 23; i++)
		{
			menus[i].SetForeGObject(forgList[i]);
		}
		FreshGameEvents();

		menus[menus.Length - 5].BindReturn();
		menus[menus.Length - 3].BindReturnMain();
		menus[menus.Length - 2].BindDelete();
		menus[menus.Length - 1].BindConfirm();


		// The first terrain and the first event on the page start out selected.
		GButton_DivMenu.OnSelected_Terrain(menus[0]);
		GButton_DivMenu.OnSelected_GameEvent(menus[10]);
	}

}
