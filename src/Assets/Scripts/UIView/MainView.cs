/*
 * Runs the main screen: it publishes itself as Instance, shows the common view, attaches a
 * RecordTime play-time recorder, and on enable opens the fight, big-map or heroes view depending
 * on play state. It also keeps a row of overlay markers taken from clickGList, whose visibility
 * other views drive by index through OnStart, then OnAdd, then OnEnd. A gold, diamond, energy or
 * hero-exp change above 999999, or a held diamond count above that, calls
 * DataManager.SetNoReportData.
 */
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;

public class MainView : BaseView
{
    public static MainView Instance { get; private set; }
    public static string ver = "ver:1.5";
    private GTextField titleGTextField;
    private GTextField verGTextField;
    private RecordTime recordTime;
    private GList clickGList;
    private GObject[] clicks;

    /// <summary>
    /// Indices into clicks that OnAdd queues, OnEnd shows and OnStart clears.
    /// </summary>
    List<int> clickList = new List<int>();

    public override void SetView(GComponent view)
    {
        // Set first, so code reached from the calls below already sees this view as Instance.
        Instance = this;
        base.SetView(view);
        EventCenter.AddListener<string>(GameEvent.MainTitleChange, OnMainTitleChange);

        this.ShowView<CommonView>(Main, Common);
        recordTime = gameObject.AddComponent<RecordTime>();

        clicks = clickGList.GetChildren();
        OnStart();

        verGTextField.text = ver;
        EventCenter.AddListener<int>(GameEvent.GoldChange, OnGoldChange);
        EventCenter.AddListener<int>(GameEvent.DiamondChange, OnDiamondChange);
        EventCenter.AddListener<int>(GameEvent.EnergyChang, OnEnergyChang);
        EventCenter.AddListener<int>(GameEvent.HeroExpChange, OnHeroExpChange);
        // Checks the diamonds already held, since the change listener only sees later changes.
        CheckNowDia();
    }

    public void OnStart()
    {
        clickList.Clear();
        for (int i = 0; i < clicks.Length; i++)
        {
            clicks[i].visible = false;
        }
    }

    /// <summary>
    /// Returns this so calls chain, e.g. OnAdd(a).OnAdd(b); nothing shows until OnEnd, and each
    /// index must be below clicks.Length.
    /// </summary>
    public MainView OnAdd(int index)
    {
        clickList.Add(index);
        return this;
    }

    /// <summary>
    /// Duplicate indices are harmless; the list is kept, so only OnStart hides the markers again.
    /// </summary>
    public void OnEnd()
    {
        for (int i = 0; i < clickList.Count; i++)
        {
            int n = clickList[i];
            clicks[n].visible = true;
        }
    }

    void OnEnable()
    {
        if(DataManager.userData.Playing())
        {
            if(DataManager.userData.Fighting())
            {
                this.ShowView<FightView, bool, int>(Main, Fight, true, 0);
            }
            else
            {
                DataManager.userData.OpenBigMapOrGameOver();
            }
        }
        else
        {
            this.ShowView<HerosView>(Main, Heros);
        }
    }
    private void OnMainTitleChange(string title)
    {
        titleGTextField.text = title;
    }

    private void OnGoldChange(int goldChange)
    {
        if (goldChange > 999999)
        {
            DataManager.SetNoReportData();
        }
    }

    private void OnDiamondChange(int dimondChange)
    {
        if (dimondChange > 999999)
        {
            DataManager.SetNoReportData();
        }
        CheckNowDia();
    }

    private void CheckNowDia()
    {
        if (DataManager.userData.GetDiamondNum() > 999999)
        {
            DataManager.SetNoReportData();
        }
    }

    private void OnEnergyChang(int energyChange)
    {
        if (energyChange > 999999)
        {
            DataManager.SetNoReportData();
        }
    }

    private void OnHeroExpChange(int expChange)
    {
        if (expChange > 999999)
        {
            DataManager.SetNoReportData();
        }
    }
}
