/*
 * Provides one text dialog whose behavior depends on the GameEvent passed as SetData's second
 * argument. It can set a custom map's name, sys id or tag, or redeem a code. SetData fills the
 * initial text and sets the length limit for that event. Event types not handled in OnSubmit do
 * nothing when submitted.
 */
using FairyGUI;
using DG.Tweening;

public class InputView : BaseView
{
    private GButton closeGButton;
    private GButton getGButton;
    private GTextInput textGTextInput;
    private GameEvent eventType;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        closeGButton.onClick.Add(OnClose);
        getGButton.onClick.Add(OnSubmit);
    }

    public override void SetData<T1, T2>(T1 arg1, T2 arg2)
    {
        textGTextInput.text = (string) GetArgValue(arg1);
        // eventType must be set before SetMaxLength, which reads it.
        eventType = (GameEvent) GetArgValue(arg2);
        SetMaxLength();
    }

    private void SetMaxLength()
    {
        // The limit is 10 characters for codes, 1 for a map tag and 5 for everything else.
        if (eventType == GameEvent.SourceCodeChange)
            textGTextInput.maxLength = 10;
        else if (eventType == GameEvent.DivMapTagChange)
            textGTextInput.maxLength = 1;
        else
            textGTextInput.maxLength = 5;
    }
    
    private void OnClose()
    {
        Close();
        MonoSingleton<AudioManager>.Instance.PlayClick();
    }

    private void OnSubmit()
    {
        if (eventType == GameEvent.DivMapNameChange)
        {
            DataManager.DivSetName(textGTextInput.text);
            Close();
        }
        else if (eventType == GameEvent.DivMapSysIdChange)
        {
            // Input that is not a number leaves the sys id unchanged, but the dialog still closes.
            int id = 0;
            if (int.TryParse(textGTextInput.text, out id))
            {
                DataManager.DivSetSysId(id);
            }
            Close();
        }
        else if (eventType == GameEvent.SourceCodeChange)
        {
            // The code branch keeps the dialog open. Success clears the text and plays a sound;
            // failure plays the error sound and keeps the text so it can be edited.
            var result = DataManager.GetCipher(textGTextInput.text);
            if (result)
            {
                textGTextInput.text = "";
                MonoSingleton<AudioManager>.Instance.PlayUpSolider();
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
            }
        }
        else if (eventType == GameEvent.DivMapTagChange)
        {
            DataManager.DivSetTag(textGTextInput.text);
            Close();
        }
    }
}
