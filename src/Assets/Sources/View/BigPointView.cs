/*
 * Lets the player pick one of up to 25 stage points for the hero passed in through SetData, with
 * return, home and start buttons on fixed slots near the end of the list. SetView pairs each of
 * the first 25 points with its highlight overlay. OnEnable sets the title and reloads each point's
 * config, so SetData must run before the view is enabled for the return and start buttons to carry
 * the hero.
 */
using FairyGUI;
using UnityEngine;

public class BigPointView : BaseView
{
    private HeroTable heroTable;

    private GList bigPointGList;

    private GButton_BigPoint[] bigPoints;
    private GList foreGList;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var tileGObjects = bigPointGList.GetChildren();
        var foreGObjects = foreGList.GetChildren();
        bigPoints = new GButton_BigPoint[tileGObjects.Length];
        for (int i = 0; i < bigPoints.Length; i++)
        {
            bigPoints[i] = tileGObjects[i] as GButton_BigPoint;
            if (i < 25)
            {
                bigPoints[i].SetForeGObject(foreGObjects[i]);
            }
        }
        bigPoints[bigPoints.Length - 3].BindReturnMain();
    }

    public override void SetData<T1>(T1 arg1)
    {
        heroTable = (HeroTable)GetArgValue(arg1);
    }

    private void OnEnable()
    {
        FreshTitle();
        FreshTileGList();
    }

    private void FreshTitle()
    {
        UIManager.SetMainTitle("选择关卡");
    }

    private void FreshTileGList()
    {
        var sysIds = DataManager.gameConfig.bigPointSysList;
        for (int i = 0; i < bigPoints.Length; i++)
        {
            if (i >= 25)
            {
                break;
            }
            // Slot i shows config sysId i + 1, so slot 0 is stage 1.
            var sysId = i + 1;
            var config = DataManager.gameConfig.GetBigPointBySysId(sysId);
            bigPoints[i].FreshConfig(config);
            bigPoints[i].FreshUI();
        }
        bigPoints[bigPoints.Length - 5].BindReturn(heroTable);
        bigPoints[bigPoints.Length - 1].BindStartGame(heroTable);
    }
}
