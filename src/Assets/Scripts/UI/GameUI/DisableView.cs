/*
 * Shows the player's name and id on a window at sortingOrder 200, above the other views shown.
 */
using FairyGUI;

public class DisableView : BaseView
{
	private GTextField infoGTextField;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		view.sortingOrder = 200;
	}

	private void OnEnable()
    {
		var name = DataManager.userData.GetPlayerName();
		var id = DataManager.userData.GetPlayerId();
		infoGTextField.text = string.Format("账号信息\n角色名称: {0}\n角色ID: {1}", name, id);
	}
}
