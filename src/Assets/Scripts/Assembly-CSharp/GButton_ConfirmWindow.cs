/*
 * A button that, when clicked, runs the optional callback set through SetCallBack and then removes
 * itself from its parent; the click handler is attached when FairyGUI constructs the button.
 */
using System;
using FairyGUI;
using FairyGUI.Utils;

public class GButton_ConfirmWindow : GButton
{
    private Action callback;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);

        onClick.Add(OnClick);
    }

    public void SetCallBack(Action cb)
    {
        callback = cb;
    }

    void OnClick()
    {
        if (callback != null)
        {
            callback();
        }
        RemoveFromParent();
    }
}
