/*
 * Edits a single map tile. Instances act as terrain choices, event choices, page buttons, or the
 * confirm, delete and return buttons of the DivMenu view. Three statics hold the chosen terrain
 * button, the chosen event button and the confirm button, and every pick moves the highlight and
 * makes the confirm button redraw "terrain|event". When BanTerrain reports the chosen terrain as
 * banned, the event highlight fades to alpha 0 and confirm stores 空地 as the event. Confirm and
 * delete both act on DivMenuView.tileId and then return to the Div view.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
public class GButton_DivMenu : GButton
{
    /// <summary>
    /// Registered by BindConfirm; every pick and ClearSelected refresh its text when it is set.
    /// </summary>
    private static GButton_DivMenu confirmGButton;

    /// <summary>
    /// At most one terrain button and one event button are picked at a time, shared by all
    /// instances.
    /// </summary>
    private static GButton_DivMenu selectedTerrain;
    private static GButton_DivMenu selectedGameEvent;

    private GTextField titleGTextField;
    private TerrainSysConfig terrainSysConfig;
    private GameEventSysConfig gameEventSysConfig;
    private GObject foreGObject;

    private int tileId;
    private int page;
    public static void ClearSelected()
    {
        selectedTerrain = null;
        selectedGameEvent = null;
        if (confirmGButton != null)
        {
            confirmGButton.FreshConfirmText();
        }
    }
    public static void OnSelected_Terrain(GButton_DivMenu selected)
    {
        // Alpha defaults to 1 and drops to 0 only when the new terrain is banned; it applies only
        // if an event is already picked.
        float _alpha = 1;
        if (selectedGameEvent != null)
        {
            // The newly picked terrain is checked, not the previous one.
            TerrainSysConfig config =  selected.GetTerrainSysConfig();

            if (DataManager.gameConfig.BanTerrain(config))
            {
                _alpha = 0;
            }

            selectedGameEvent.SetAlpha(_alpha);

        }

        if (selectedTerrain == null)
        {
            selectedTerrain = selected;
        }
        else if (selectedTerrain.id != selected.id) // 如果选择的不是同一个
        {
            selectedTerrain.UnSelected();
            selectedTerrain = selected;
        }

        // Runs even when the same button is clicked again, so the highlight stays on.
        selectedTerrain.Selected();


        if (confirmGButton != null)
        {
            confirmGButton.FreshConfirmText();
        }
    }
    public static void OnSelected_GameEvent(GButton_DivMenu selected)
    {
        float _alpha = 1;
        // Here the terrain already picked decides the alpha, matching the rule in
        // OnSelected_Terrain.
        if (selectedTerrain != null)
        {
            TerrainSysConfig config =  selectedTerrain.GetTerrainSysConfig();

            if (DataManager.gameConfig.BanTerrain(config))
            {
                _alpha = 0;
            }
        }

        if (selectedGameEvent == null)
        {
            selectedGameEvent = selected;
        }
        else if (selectedGameEvent.id != selected.id) // 如果选择的不是同一个
        {
            selectedGameEvent.UnSelected();
            selectedGameEvent = selected;
        }

        selectedGameEvent.Selected();
        // Applied after Selected, so under a banned terrain the event stays picked but its
        // highlight is invisible.
        selectedGameEvent.SetAlpha(_alpha);

        if (confirmGButton != null)
        {
            confirmGButton.FreshConfirmText();
        }
    }
    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
      
        this._titleObject.visible = false;
        touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this,this);
    }

    public void SetForeGObject(GObject fore)
    {
        foreGObject = fore;
    }

    public void Selected()
    {
        if (foreGObject != null)
        {
            foreGObject.visible = true;
        }
    }
    public void UnSelected()
    {
        if (foreGObject != null)
        {
            foreGObject.visible = false;
        }
    }
    public void SetAlpha(float _alpha)
    {
        // Unlike Selected and UnSelected, there is no null check, so SetForeGObject must run
        // first.
        foreGObject.alpha = _alpha;
    }

    public void SetTerrainConfig(TerrainSysConfig config)
    {
        touchable = true;
        terrainSysConfig = config;
        string value = null;
        // With value 5 and a descDiv of "+{0}", the text becomes "+5"; with a value of 0 or less,
        // descDiv is shown as written.
        if (terrainSysConfig.value > 0)
        {
            value = string.Format(terrainSysConfig.descDiv, terrainSysConfig.value);
        }
        else
        {
            value = terrainSysConfig.descDiv;
        }

        titleGTextField.text = UIManager.SetTextStyle_60_36(terrainSysConfig.name, value, terrainSysConfig.color, UIManager.Color_White);
        onClick.Add(OnClick);
    }
    public void Hide()
    {
        touchable = false;
        titleGTextField.visible = false;
    }

    public void SetGameEventConfig(GameEventSysConfig config)
    {
        touchable = true;
        titleGTextField.visible = true;
        gameEventSysConfig = config;
        titleGTextField.text = UIManager.SetTextStyle_60_36(gameEventSysConfig.name, gameEventSysConfig.descDiv, UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnClick);
    }

    public TerrainSysConfig GetTerrainSysConfig()
    {
        return terrainSysConfig;
    }
    public GameEventSysConfig GetGameEventSysConfig()
    {
        return gameEventSysConfig;
    }
    public void BindPage(string title,int _page,int pages)
    {
        page = _page;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36(title, $"{page}/{pages}", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnChangePage);
    }

    private void OnChangePage()
    {      
        // Broadcasts the page number, then reselects the picked event so its highlight and alpha
        // are applied again after the page changes.
        EventCenter.Broadcast<int>(GameEvent.DivMenuPageChange, page);
        if (selectedGameEvent != null)
        {
            OnSelected_GameEvent(selectedGameEvent);
        }
    }


    /// <summary>
    /// 绑定返回按钮。
    /// </summary>
    public void BindReturn()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "Div地图", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturn);
    }
    /// <summary>
    /// 绑定主页按钮。
    /// </summary>
    public void BindReturnMain()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("主页", "英雄小屋", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturnMain);
    }
    /// <summary>
    /// 绑定确定按钮。
    /// </summary>
    public void BindConfirm()
    {
        // Registering here lets every later pick refresh this button's text.
        confirmGButton = this;
        touchable = true;        
        onClick.Add(OnConfirm);
        FreshConfirmText();      
    }
    /// <summary>
    /// 绑定删除按钮。
    /// </summary>
    public void BindDelete()
    {
        touchable = true;
        
        titleGTextField.text = UIManager.SetTextStyle_60_36("删除", "重置数据", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnDelete);
    }
    public void FreshConfirmText()
    {
        // Picking terrain T and event E yields "T|E" with T in its color; with nothing picked, it
        // reads 地形|事件.
        string content = "{0}|{1}";
        string terrain = "地形";
        string gameEvent = "事件";
        bool isFIt = true;

        if (selectedTerrain != null)
        {
            TerrainSysConfig config = selectedTerrain.GetTerrainSysConfig();
            terrain = $"[color=#{config.color}]{config.name}[/color]";

            if (DataManager.gameConfig.BanTerrain(config))
            {
                isFIt = false;
            }
        }
        // A banned terrain keeps the 事件 placeholder even when an event is picked.
        if (selectedGameEvent != null && isFIt)
        {
            gameEvent = selectedGameEvent.GetGameEventSysConfig().name;
        }

        content = string.Format(content, terrain, gameEvent);
        titleGTextField.text = UIManager.SetTextStyle_60_36("确定", content, UIManager.Color_Orange, UIManager.Color_White);
    }
    private void OnReturnMain()
    {
        MonoSingleton<UIManager>.Instance.HideView(BaseView.DivMenu).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
    }
    private void OnReturn()
    {
        MonoSingleton<UIManager>.Instance.HideView(BaseView.DivMenu).ShowView<DivView>(BaseView.Main, BaseView.Div);
    }
    private void OnConfirm()
    {
        // These defaults apply when nothing is picked: 草地 as the terrain and 空地 as the event.
        Terrain terrain = Terrain.草地;
        EvdeRoEvent gameEvent = EvdeRoEvent.空地;

        if (selectedTerrain != null)
        {
            terrain = selectedTerrain.GetTerrainSysConfig().sysId;
        }
        if (selectedGameEvent != null)
        {
            gameEvent = selectedGameEvent.GetGameEventSysConfig().sysId;
        }

        // The ban is checked again on the final terrain, so a banned terrain always stores 空地.
        if (DataManager.gameConfig.BanTerrain(terrain))
        {
            gameEvent = EvdeRoEvent.空地;
        }

        DataManager.DivUpdateTileSysConfig(DivMenuView.tileId, terrain, gameEvent);
        OnReturn();
    }

    private void OnDelete()
    {
        DataManager.DivDeleteTileSysConfig(DivMenuView.tileId);
        OnReturn();
    }

    private void OnClick()
    {      
        // The stored config decides the role; terrain is checked first.
        if (terrainSysConfig != null)
        {
            OnSelected_Terrain(this);
        }
        else if (gameEventSysConfig != null)
        {
            OnSelected_GameEvent(this);
        }  
    }
}
