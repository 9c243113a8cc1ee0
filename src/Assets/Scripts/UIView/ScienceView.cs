/*
 * Runs the tech screen: each of 25 slots in scienceGList is filled from the configured science
 * systems and the user's ScienceInfo for that sysId, and slots past the config count are hidden.
 * Slot i is paired with child i of foreGList. Enabling and disabling broadcast ScienceViewChange
 * true and false, and enabling also clears the selection. A ScienceChange event refreshes the data
 * while keeping the selection and updates the cost on the last slot.
 */
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;


public class ScienceView : BaseView
{
    GList foreGList;
    GButton_Science[] sciences;
    private GList scienceGList;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        GObject[] objs = scienceGList.GetChildren();
        GObject[] objs1 = foreGList.GetChildren();
        sciences = new GButton_Science[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            sciences[i] = objs[i] as GButton_Science;
            // foreGList may have fewer children; slots beyond its count get no fore object.
            if (i < objs1.Length)
            {
                sciences[i].SetForeGObject(objs1[i]);
            }
        }

        sciences[sciences.Length-5].BindReturn();
        sciences[sciences.Length-2].BindGetDesc();
        sciences[sciences.Length - 1].BindUpScience();

        EventCenter.AddListener(GameEvent.ScienceChange, OnScienceChange);
    }

    void OnScienceChange()
    {
        // false keeps the current selection, unlike the refresh in OnEnable.
        FreshGList(false);
        sciences[sciences.Length - 1].FreshCost();
    }

    void OnEnable()
    {
        UIManager.SetMainTitle("科技");
        EventCenter.Broadcast(GameEvent.ScienceViewChange, true);
        GButton_Science.ClearSelected();
        FreshGList(true);
    }

    void OnDisable()
    {
        EventCenter.Broadcast(GameEvent.ScienceViewChange, false);
    }

    private void FreshGList(bool isUnSelected)
    {
        List<ScienceSysConfig> scienceSysList = DataManager.gameConfig.scienceSysList;
        for (int i = 0; i < 25; i++)
        {
            if (isUnSelected)
            {
                sciences[i].UnSelected();
            }

            if (i >= scienceSysList.Count)
            {
                sciences[i].Hide();
            }
            else
            {
                ScienceInfo scienceInfo = DataManager.userData.GetScienceInfo(scienceSysList[i].sysId);
                sciences[i].FreshData(scienceSysList[i], scienceInfo);
            }
        }
    }
}
