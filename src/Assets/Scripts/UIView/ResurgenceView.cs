/*
 * Shows the revive screen: the units from GetResurgenceList fill the first slots of bgGList by
 * their x and y, the remaining slots up to 24 are hidden, and two slots counted from the end
 * become the give-up and revive buttons.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class ResurgenceView : BaseView
{
    private GList bgGList;
    private GButton_Resurgence[] resurgences;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        GObject[] objs = bgGList.GetChildren();
        resurgences = new GButton_Resurgence[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            resurgences[i] = objs[i] as GButton_Resurgence;
        }
        resurgences[resurgences.Length - 5].BindGiveUp();
        resurgences[resurgences.Length - 3].BindResurgence();
    }

    void OnEnable()
    {
        UIManager.SetMainTitle("复活");
        FreshGList();
    }

    private void FreshGList()
    {
        List<Vector2Int> resurgenceList = DataManager.userData.GetResurgenceList();
        for(int i = 0; i < resurgenceList.Count; i++)
        {
            resurgences[i].FreshSoliderInfo(resurgenceList[i].x, resurgenceList[i].y);
        }

        // Hides from the list's count up to slot 24; e.g. 3 units fill slots 0–2 and hide slots
        // 3–24.
        for (int i = resurgenceList.Count; i < 25; i++)
        {
            resurgences[i].Hide();
        }
    }
}
