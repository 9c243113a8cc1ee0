/*
 * Shows an exchange shop of five slots whose goods and counts come from user data, plus command
 * buttons at fixed offsets from the end of the button list. SetView pairs each button with the
 * fore object at the same index and binds return, refresh and buy. SetData must store the tile id
 * before OnEnable passes it to DataManager.LookExchange.
 */
using FairyGUI;
using UnityEngine;

public class ExchangeView : BaseView
{
    private GList foreGList;

    private GList exchangeGList;

    private GButton_Exchange[] exchanges;

    private int tileId;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var gs = exchangeGList.GetChildren();
        var showGs = foreGList.GetChildren();
        exchanges = new GButton_Exchange[gs.Length];
        //初始化更新格子
        for (int i = 0; i < gs.Length; i++)
        {
            exchanges[i] = gs[i] as GButton_Exchange;
            if (i < showGs.Length)
            {
                exchanges[i].SetForeGObject(showGs[i]);
            }
        }
        exchanges[exchanges.Length - 5].BindReturn();
        exchanges[exchanges.Length - 2].BindFresh();
        exchanges[exchanges.Length - 1].BindBuy();
        // Registered once here and not removed in OnDisable, so it stays subscribed while the view
        // is hidden.
        EventCenter.AddListener<int>(GameEvent.ExchangeChange, OnExchangeChange);
    }

    public override void SetData<T1>(T1 arg1)
    {
        tileId = (int)GetArgValue(arg1);
    }

    private void OnEnable()
    {
        DataManager.LookExchange(tileId);
        UIManager.SetMainTitle("酒楼");
        FreshGList();
    }

    public void FreshGList()
    {
        GButton_Exchange.ClearSelected();
        var goodsIds = DataManager.userData.GetExchangeData();
        // The exchange data holds ids in entries 0-4 and counts in 5-9; slot 2, for example, reads
        // goodsIds[2] and goodsIds[7].
        for (int i = 0; i < 5; i++)
        {
            int goodId = goodsIds[i];
            int num = goodsIds[i + 5];
            exchanges[i].Fresh(i, goodId, num);
            exchanges[i].UnSelected();
        }
    }

    private void OnExchangeChange(int index)
    {
        exchanges[exchanges.Length - 1].FreshGold();
        GButton_Exchange.ClearSelected();
        // A bought slot is redrawn as empty, with id 0 and count 0, after the buy button's gold is
        // refreshed.
        exchanges[index].Fresh(index, 0, 0);
        exchanges[index].UnSelected();
    }
}
