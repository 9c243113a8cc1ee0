/*
 * Lays out the formation sites, pairing each site with the highlight overlay at the same list
 * position, and wires the close button; each time the view is enabled it drops any half-made
 * selection and hides every highlight.
 */
using UnityEngine;
using FairyGUI;

public class ArrayView : BaseView
{
    private GList siteGList;
    private GList foreGList;

    private GButton closeGButton;

    private GButton_Array[] sites;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var siteGObjects = siteGList.GetChildren();
        var foreGObjects = foreGList.GetChildren();
        sites = new GButton_Array[siteGObjects.Length];
        for (int i = 0; i < siteGObjects.Length; i++)
        {
            // Sites are stored in reverse: list child 0 becomes site 9 and child 9 becomes site 0,
            // which fills the array only when the list holds ten children.
            int reverseIndex =9 - i;
            var foreGObj = foreGObjects[i];

            sites[reverseIndex] = siteGObjects[i] as GButton_Array;
            
            sites[reverseIndex].Fresh(reverseIndex, foreGObj);
        }

        closeGButton.onClick.Add(OnClose);
    }

    private void OnEnable()
    {
        GButton_Array.ClearSelected();
        for (int i = 0; i < sites.Length; i++)
        {
            sites[i].UnSelected();
        }
    }

    private void OnClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        Close();
    }
}
