/*
 * Lets the player pick soldiers for a team on a tile. SetData takes a level code and a tile id,
 * and tileId is static so other code can read it. OnEnable clears the shared selection and refills
 * 25 contract slots. Buttons 25 and 29 are bound to return and select.
 */
using FairyGUI;

public class ContractView : BaseView
{
	private GList foreGList;
	private GList contractGList;
	public static int tileId { get; private set; }

	private GButton_Contract[] contracts;

	private int soliderLevel;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		var children = contractGList.GetChildren();
		var forgList = foreGList.GetChildren();

		contracts = new GButton_Contract[children.Length];
		for (int i = 0; i < children.Length; i++)
		{
			contracts[i] = children[i] as GButton_Contract;
			if(i < forgList.Length)
            {
				contracts[i].SetForeGObject(forgList[i]);
			}
		}

		contracts[29].BindSelect();
		contracts[25].BindReturn();
	}

	public override void SetData<T1, T2>(T1 arg1, T2 arg2)
	{
		// The first argument is offset by 1000, so 1003 yields level 3.
		this.soliderLevel = (int)this.GetArgValue<T1>(arg1) - 1000;
		tileId = (int)this.GetArgValue<T2>(arg2);
	}

	private void OnEnable()
    {
		UIManager.SetMainTitle("配置队伍");
		GButton_Contract.ClearSelected();

		FreshGList();
	}

	private void FreshGList()
    {
		var list = DataManager.userData.GetNoneSoliderConfig(soliderLevel);
		// Slots past the end of the config list are hidden.
		for (int i = 0; i < 25; i++)
		{
			if (i >= list.Count)
            {
				contracts[i].Hide();
            }
            else
            {
				contracts[i].FreshConfig(list[i]);
				contracts[i].FreshUI();
			}
		}
		var otherSoliders = DataManager.userData.GetMapHeroSoliders();
		for (int i = 0; i < otherSoliders.Count; i++)
        {
			SoliderSysConfig soliderConfig = DataManager.gameConfig.GetSoliderConfigBySysId(otherSoliders[i].sysId);
			// Map hero soldiers fill slots from 24 downward and overwrite whatever the loop above
			// put there.
			int index = 24 - i;
			contracts[index].FreshConfig(soliderConfig);
			contracts[index].FreshSoliderInfo();
		}
	}

}
