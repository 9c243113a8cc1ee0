/*
 * A closable debug text window drawn at sortingOrder 101, whose text comes from SetData.
 */
using FairyGUI;

public class DebugView : BaseView
{
	private GTextField debugGTextField;
	private GButton exitGButton;

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		exitGButton.onClick.Add(() => {
			Close();
		});
		view.sortingOrder = 101;
	}

	public override void SetData<T1>(T1 arg1)
	{
		debugGTextField.text = (string)this.GetArgValue<T1>(arg1);
	}


}
