/*
 * Edits the cached custom-map data. Buttons 0, 1 and 2 show the name, sID and Tag from divData,
 * and each is re-bound to its input handler whenever its change event fires. OnEnable redraws all
 * three.
 */
using FairyGUI;

public class DivSaveView : BaseView
{
	private GList funcGList;

	private GButton_DivSave[] funcs;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		var children = funcGList.GetChildren();
		funcs = new GButton_DivSave[children.Length];
		for (int i = 0; i < funcs.Length; i++)
		{
			funcs[i] = children[i] as GButton_DivSave;
			
		}


		// The return, main and save buttons are counted from the end of the list.
		funcs[funcs.Length - 5].BindReturn();
		funcs[funcs.Length - 3].BindReturnMain();
		funcs[funcs.Length - 1].BindSave();

		EventCenter.AddListener(GameEvent.DivMapNameChange, OnDivMapNameChange);
		EventCenter.AddListener(GameEvent.DivMapSysIdChange, OnDivMapSysIdChange);
		EventCenter.AddListener(GameEvent.DivMapTagChange, OnDivMapTagChange);
	}

	private void OnDivMapNameChange()
    {
		var name = DataManager.divData.GetName();
		funcs[0].FreshText(UIManager.SetTextStyle_60_36("名字", name, ColorUtils.yellowHex, ColorUtils.whiteHex));
		funcs[0].BindInputName();
	}

	private void OnDivMapSysIdChange()
    {
		var sysId = DataManager.divData.GetSysId();
		funcs[1].FreshText(UIManager.SetTextStyle_60_36("sID", sysId.ToString(), ColorUtils.yellowHex, ColorUtils.whiteHex));
		funcs[1].BindInputSysId();
	}

	private void OnDivMapTagChange()
    {
		var tag = DataManager.divData.GetTag();
		funcs[2].FreshText(UIManager.SetTextStyle_60_36("Tag", tag, ColorUtils.yellowHex, ColorUtils.whiteHex));
		funcs[2].BindInputTag();
	}

	private void OnEnable()
    {
		FreshTitle();
		FreshTileGList();
	}

	private void FreshTitle()
    {
		UIManager.SetMainTitle("缓存数据");
	}

	private void FreshTileGList()
    {
		OnDivMapNameChange();
		OnDivMapSysIdChange();
		OnDivMapTagChange();
	}
}
