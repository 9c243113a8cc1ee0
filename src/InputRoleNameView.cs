/*
 * Renames the player's role through NetController.ModifyName. Only when the request reports
 * success does the dialog close and the rank view refresh its role name; on failure the dialog
 * stays open with the typed text.
 */
using FairyGUI;
using LitJson;

public class InputRoleNameView : BaseView
{
    private GButton closeGButton;
    private GButton confirmGButton;
    private GTextInput textGTextInput;
    public override void SetView(GComponent view)
    {
        base.SetView(view);
        closeGButton.onClick.Add(OnClose);
        confirmGButton.onClick.Add(OnSubmit);
    }

    private void OnEnable()
    {
        // The input is cleared each time the dialog is enabled.
        textGTextInput.text = "";
    }

    private void OnClose()
    {
        Close();
        MonoSingleton<AudioManager>.Instance.PlayClick();
    }

    private void OnSubmit()
    {
        var text = textGTextInput.text;
        // Null or empty names never reach the network call.
        if (string.IsNullOrEmpty(text))
        {
            MonoSingleton<UIManager>.Instance.ShowPopup_Probe("请输入名字", true, 150f);
            return;
        }
        NetController.ModifyName(text, (bool isOk, JsonData data) =>
        {
            if (!isOk)
                return;
            Close();
            MonoSingleton<UIManager>.Instance.GetViewClass<RankView>(Rank)
                .FreshRoleName();
        });
    }
}
