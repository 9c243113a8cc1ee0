/*
 * Shows the 25 treasure boxes of the treasure-hall tile whose id SetData stores in the static
 * tileId; extra list children are hidden and one slot is bound as a return button. Each enable
 * first calls DataManager.LookBoxs for that tile, then redraws every box from GetBoxs. A
 * lucky-draw change redraws the boxes and binds the return slot again.
 */
using UnityEngine;
using FairyGUI;

public class BoxsView : BaseView
{
    public static int tileId
    {
        get; private set;
    }
    private GList boxGList;

    private GButton_Boxs[] boxs;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var goBoxs = boxGList.GetChildren();
        boxs = new GButton_Boxs[goBoxs.Length];

        for (int i = 0; i < goBoxs.Length; i++)
        {

            boxs[i] = goBoxs[i] as GButton_Boxs;

            if (i >= 25)
            {
                boxs[i].Hide();
                continue;
            }

            boxs[i].Fresh(i);
        }

        boxs[boxs.Length - 5].BindReturn();
        EventCenter.AddListener<int>(GameEvent.LuckyDrawNumChange, OnLuckyDrawNumChange);
    }

    public override void SetData<T1>(T1 arg1)
    {
        tileId = (int)GetArgValue(arg1);
    }

    private void OnEnable()
    {
        DataManager.LookBoxs(tileId);

        FreshTitle();
        FreshGList();
    }

    private void OnLuckyDrawNumChange(int boxId)
    {
        FreshGList();
        boxs[boxs.Length - 5].BindReturn();
    }

    private void FreshTitle()
    {
        UIManager.SetMainTitle("藏宝阁");
    }
    
    private void FreshGList()
    {
        var freshBoxs = DataManager.userData.GetBoxs();
        for (var i = 0; i < 25; i++)
        {
            // GetBoxs must hold at least 25 entries; each int is cast to BoxType.
            var freshBox = freshBoxs[i];

            boxs[i].FreshBoxInfo((BoxType)freshBox);
        }
    }
}
