/*
 * Look panel for a fight: each fore button broadcasts FightLook with its own index, and showing or
 * hiding the panel broadcasts FightLookChange true or false so the board can switch its overlays.
 */
using FairyGUI;
using UnityEngine;

public class FightLookView : BaseView
{
    private GButton closeGButton;

    private GList foreGList;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        //绑定关闭
        closeGButton.onClick.Add(Close);
        var gs = foreGList.GetChildren();
        for (int i = 0; i < gs.Length; i++)
        {
            // Copies i so each click handler keeps its own index instead of the loop's final
            // value.
            int standId = i;
            gs[i].asButton.onClick.Add(() => 
            {
                EventCenter.Broadcast(GameEvent.FightLook, standId);
            });
        }
    }

    private void OnEnable()
    {
        EventCenter.Broadcast(GameEvent.FightLookChange, true);
    }

    private void OnDisable()
    {
        EventCenter.Broadcast(GameEvent.FightLookChange, false);
    }
}
