/*
 * Drives the exploration map of 25 tiles. It binds each tile button to its index and redraws tiles
 * from user data on enable and on each map, touch, enemy, mobility, day, reinforcement, level,
 * gold or exchange event. Fixed slots at the end of the list become function tiles for return,
 * calendar, mobility, reinforcement countdown and hero. Listeners added in OnEnable are removed
 * one for one in OnDisable; the reinforcement listener is added once in SetView. Reinforcement
 * arrivals are queued and shown one at a time by a looping tween that stops itself when the queue
 * runs dry.
 */
using FairyGUI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BigMapView : BaseView
{
    /// <summary>
    /// Ids carried in the sysId slot of a reinforcement event; only getGold and getMagicValue get
    /// their own branch in PopSoliderNum, and any other id is looked up as a soldier.
    /// </summary>
    public const int getGold = 1;
    public const int getMagicValue = 2;
    public const int getExp = 3;
    public const int getDiamond = 4;
    public const int getTreasure = 5;

    private GList tileGList;

    private GButton_BigMap[] tiles;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var tileGObjects = tileGList.GetChildren();
        tiles = new GButton_BigMap[tileGObjects.Length];
        for (int i = 0; i < tileGObjects.Length; i++)
        {
            tiles[i] = tileGObjects[i] as GButton_BigMap;
            tiles[i].SetTile(i);
        }

        EventCenter.AddListener<int, int>(GameEvent.SoliderReinforce, OnSoliderReinforce);
    }

    /// <summary>
    /// Pending pops as (sysId, num) pairs, taken from the front so they show in arrival order.
    /// </summary>
    private List<Vector2Int> soliderNumPopList = new List<Vector2Int>();
    /// <summary>
    /// Non-null only while the pop loop runs; StartPop checks it so a second loop is never started.
    /// </summary>
    private Tweener soliderNumPopTw;

    private void OnEnable()
    {
        DataManager.userData.ResetClickNum();

        EventCenter.AddListener<MapTable>(GameEvent.MapTableChange, OnMapTableChange);
        EventCenter.AddListener<int>(GameEvent.MapTouchedChange, OnMapTouchedChange);
        EventCenter.AddListener<int,bool>(GameEvent.MapReouchChange, OnMapTouchedChangeAndShow);
        EventCenter.AddListener<int>(GameEvent.MapEnemyNumChange, OnMapTouchedChange);
        EventCenter.AddListener<int>(GameEvent.HeroMobilityChange, FreshMobility);
        EventCenter.AddListener(GameEvent.GameDaysChange, FreshCalendar);
        EventCenter.AddListener(GameEvent.HeroReinforceChange, FreshReinforce);
        EventCenter.AddListener(GameEvent.HeroLevelChange, OnHeroLevelChange);
        EventCenter.AddListener<int>(GameEvent.GoldChange, OnGoldChange);
        EventCenter.AddListener(GameEvent.LookExchangeChange, OnLookExchangeChange);

        FreshTitle();
        FreshTileGList();
        FreshMobility();
        FreshReinforce();
        FreshCalendar();

        DataManager.CheckEventTile();


        // When GetGuide reports the explore guide, this shows a tip on tile colours: black is out
        // of sight, grey is out of reach and highlighted is explorable. It also says exploring
        // costs mobility and shortens the reinforcement countdown, and that zero mobility ends the
        // day.
        if (DataManager.userData.GetGuide(GuideView.GuideType.Guide_Explore))
        {
            string tips = "";
            tips += "[color=#D9C921][size=60]探索说明[/size][/color]\n";
            tips += "[color=#D9C921]黑色[/color]方格代表[color=#D9C921]不在视野内[/color]\n";
            tips += "[color=#D9C921]灰色[/color]方格代表[color=#D9C921]不在可探索范围内[/color]\n";
            tips += "[color=#D9C921]高亮[/color]方格代表[color=#D9C921]可探索[/color]\n";
            tips += "探索会消耗行动力及缩短增援间隔\n";
            tips += "当行动力为0时将进入下一天\n";
            tips += "当增援间隔为0时将获得增援";
            GuideView.ShowGuide(GuideView.GuideType.Guide_Explore, GuideView.allListGGraph, tips);
        }
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener<MapTable>(GameEvent.MapTableChange, OnMapTableChange);
        EventCenter.RemoveListener<int>(GameEvent.MapTouchedChange, OnMapTouchedChange);
        EventCenter.RemoveListener<int,bool>(GameEvent.MapReouchChange, OnMapTouchedChangeAndShow);
        EventCenter.RemoveListener<int>(GameEvent.MapEnemyNumChange, OnMapTouchedChange);
        EventCenter.RemoveListener<int>(GameEvent.HeroMobilityChange, FreshMobility);
        EventCenter.RemoveListener(GameEvent.GameDaysChange, FreshCalendar);
        EventCenter.RemoveListener(GameEvent.HeroReinforceChange, FreshReinforce);
        EventCenter.RemoveListener(GameEvent.HeroLevelChange, OnHeroLevelChange);
        EventCenter.RemoveListener<int>(GameEvent.GoldChange, OnGoldChange);
        EventCenter.RemoveListener(GameEvent.LookExchangeChange, OnLookExchangeChange);
    }

    private void OnLookExchangeChange()
    {
        // Only the first exchange tile among the 25 is refreshed; the loop breaks after it.
        for (var i = 0; i < 25; i++)
        {
            if (!DataManager.userData.IsExchange(i))
            {
                continue;
            }
            tiles[i].FreshUI();
            break;
        }
    }

    private void OnGoldChange(int gold)
    {
        // The gold amount is ignored; a gold change just re-runs the hero tile's notice refresh.
        OnHeroLevelChange();
    }

    private void OnHeroLevelChange()
    {
        var index = tiles.Length - 1;
        tiles[index].FreshShakeGLabel();
    }

    private void OnSoliderReinforce(int sysId, int num)
    {
        soliderNumPopList.Add(new Vector2Int(sysId, num));
        StartPop();
    }

    private void OnMapTableChange(MapTable table)
    {
        FreshTitle();
        FreshTileGList();
    }

    private void OnMapTouchedChangeAndShow(int tileId, bool isShow)
    {
        OnMapTouchedChange(tileId);
        if (isShow)
        {
            tiles[tileId].Show();
        }
    }

    private void OnMapTouchedChange(int tileId)
    {
        tiles[tileId].FreshUI();
    }

    private void StartPop()
    {
        if (soliderNumPopTw == null)
        {
            // An empty 0.1-second tween looping forever serves as a timer, and each finished step
            // pops one queued entry. The zero-delay DelayDo prints the header and pops the first
            // entry at once. Three queued entries therefore show at about 0, 0.1 and 0.2 seconds,
            // and the next step finds the queue empty and kills the loop.
            soliderNumPopTw = DOTween.To(() => 0, x => { }, 0, 0.1f).SetLoops(-1).OnStepComplete(() => PopSoliderNum());
            TweenerManager.DelayDo(0f, () =>
            {
                CommonView.BroadcastAsideMsg("我方援兵已抵达:");
                PopSoliderNum();
            });
        }
    }

    private void PopSoliderNum()
    {
        if (soliderNumPopList.Count > 0)
        {
            var soliderNum = soliderNumPopList[0];
            soliderNumPopList.RemoveAt(0);
            // The Vector2Int indexer gives x for 0 and y for 1, so these are the sysId and the
            // count.
            var sysId = soliderNum[0];
            var num = soliderNum[1];
            string msg = null;
            string msgColor = null;
            string numColor = null;
            GObject at = null;
            // Gold and magic value pop as numbers over the hero tile through ShowPopup_Num and
            // skip BroadcastAsideMsg.
            if (sysId == getGold)
            {
                msg = "铜钱";
                msgColor = "D9C921";
                numColor = "FEFE00";
                at = tiles[tiles.Length - 1];

                ShowPopup_Num(num, at, msg, msgColor);
            }
            else if (sysId == getMagicValue)
            {
                msg = "法力值";
                msgColor = "2FFAE5";
                numColor = "02E702";
                at = tiles[tiles.Length - 1];

                ShowPopup_Num(num, at, msg, msgColor);
            }
            else
            {
                // A soldier pop takes its colour from the soldier's quality level and is both
                // broadcast and shown as a tip over the reinforcement tile; 3 of a soldier becomes
                // its coloured name followed by +3 in 02E702.
                var solider = DataManager.gameConfig.GetSoliderConfigBySysId(soliderNum[0]);
                msg = solider.name;
                msgColor = DataManager.gameConfig.GetQualityColor(solider.level);
                numColor = "02E702";
                at = tiles[tiles.Length - 2];

                var broadCast = string.Format("[color=#{0}]{1}[/color][color=#{2}]+{3}[/color]", msgColor, msg, numColor, num);
                CommonView.BroadcastAsideMsg(broadCast);
                MonoSingleton<UIManager>.Instance.ShowTip_Num(broadCast, at);
            }
        }
        else
        {
            // With the queue empty, the loop is stopped and the handle cleared so the next
            // reinforcement starts a fresh one.
            if (soliderNumPopTw != null)
            {
                soliderNumPopTw.Kill();
                soliderNumPopTw = null;
            }
        }
    }

    private void FreshTitle()
    {
        var title = DataManager.userData.GetMapName();
        var titleDesc = DataManager.userData.GetMapDirection();
        UIManager.SetMainTitle(title, titleDesc, "D9C921", "FFFFFF");
    }

    private void FreshTileGList()
    {
        // Every tile is redrawn first and the return and hero tiles are bound afterwards, so their
        // bindings hide the terrain and event text FreshUI just set.
        for (int i = 0; i < 25; i++)
        {
            tiles[i].FreshUI();
        }
        tiles[tiles.Length - 5].BindReturnMain();
        tiles[tiles.Length - 1].BindHero();
    }

    private void FreshMobility(int change = 0)
    {
        if (change != 0)
        {
            TweenerManager.DelayDo(0f, () =>
            {
                ShowPopup_Num(change, tiles[tiles.Length - 4], null, "D9C921");
            });
        }

        var max = DataManager.userData.GetMaxMobility();
        var curActive = DataManager.userData.GetMobility();
        tiles[tiles.Length - 4].FreshText(UIManager.SetTextStyle_48_48("行动力", string.Format("{0}/{1}", curActive, max), "D9C921", "FFFFFF"));
        CheckMobility0();
    }

    private void CheckMobility0()
    {
        // Mobility at zero or below opens the new-day view.
        if (DataManager.userData.GetMobility() <= 0)
        {
            ShowView<NewDayView>(Main, NewDay);
        }

        // Reinforcement collection is deferred through DelayDo on every call, whether or not the
        // day ended.
        TweenerManager.DelayDo(0f, () =>
        {
            DataManager.GetReinforce();
        });
    }

    private void FreshReinforce()
    {
        var reinforceTime = DataManager.userData.GetReinforceTime();
        tiles[tiles.Length - 2].FreshText(UIManager.SetTextStyle_48_48("下次增援", string.Format("{0}格", reinforceTime), "D9C921", "FFFFFF"));
    }

    private void FreshCalendar()
    {
        tiles[tiles.Length - 3].BindDayDesc();
    }

    /// <summary>
    /// Opens the calendar tile's day-event popup without a click.
    /// </summary>
    public void FreshDayEvent()
    {
        tiles[tiles.Length - 3].FreshDayDesc();
    }
}
