/*
 * Shows a HeroTable's lineup as a grid of GButton_CloudTeam buttons paired with foreground
 * objects. SetData must supply the table before OnEnable binds the return button and draws each
 * site, and a site-change event redraws a single button.
 */
using FairyGUI;

public class CloudTeamView : BaseView
{
	private GList foreGList;
	private GList cloudTeamGList;
	private GButton_CloudTeam[] cloudTeams;

	private HeroTable heroTable;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		var children = cloudTeamGList.GetChildren();
		var forgList = foreGList.GetChildren();

		cloudTeams = new GButton_CloudTeam[children.Length];
		for (int i = 0; i < children.Length; i++)
		{
			cloudTeams[i] = children[i] as GButton_CloudTeam;
			if (i < forgList.Length)
			{
				cloudTeams[i].SetForeGObject(forgList[i]);
			}
		}


		cloudTeams[cloudTeams.Length - 3].BindReturnMain();

		EventCenter.AddListener<int>(GameEvent.SoliderSiteChange, OnSoliderSiteChange);
	}

	public override void SetData<T1>(T1 arg1)
	{
		this.heroTable = (HeroTable)this.GetArgValue<T1>(arg1);
	}

	private void OnEnable()
	{
		UIManager.SetMainTitle("阵容调整");

		cloudTeams[cloudTeams.Length - 5].BindReturn(this.heroTable);

		FreshGList();
	}

	private void FreshGList()
	{
		// Sites 9 down to 0 map to buttons Length-15 through Length-6; with 20 buttons, i=5 gives
		// site 9 and i=14 gives site 0.
		for (int i = cloudTeams.Length - 15; i < cloudTeams.Length - 5; i++)
		{
			var site = cloudTeams.Length - 6 - i;
			OnSoliderSiteChange(site);
		}
	}

	private void OnSoliderSiteChange(int site)
	{
		int soliderId = heroTable.sites[site];
		// This inverts the mapping in FreshGList, so site 0 goes to button Length-6.
		var index = cloudTeams.Length - 6 - site;

		cloudTeams[index].FreshSoliderInfo(this.heroTable, soliderId);
	}
}
