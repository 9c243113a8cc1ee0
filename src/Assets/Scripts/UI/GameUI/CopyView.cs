/*
 * Wraps each foreground child as a GButton_Copy refreshed with its index, and clears their
 * selection each time the view opens.
 */
using FairyGUI;

public class CopyView : BaseView
{
	private GList foreGList;
	private GButton closeGButton;

	private GButton_Copy[] tiles;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		var forgList = foreGList.GetChildren();

		tiles = new GButton_Copy[forgList.Length];
		for (int i = 0; i < forgList.Length; i++)
		{
			tiles[i] = forgList[i] as GButton_Copy;
			tiles[i].Fresh(i);
		}

		closeGButton.onClick.Add(() => {
			Close();
		});
	}

	private void OnEnable()
    {
		for (int i = 0; i < tiles.Length; i++)
		{
			tiles[i].UnSelected();
		}
	}
}
