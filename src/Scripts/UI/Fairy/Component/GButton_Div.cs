/*
 * Serves two roles in the map editor: grid cells and toolbar buttons. SetId turns an instance into
 * a cell that shows its tile id and, when clicked, opens the DivMenu view for that tile. FreshUI
 * reads the tile's config from divData, shows the terrain name in the terrain's color and the
 * event name in orange, and hides either label when it has nothing to show. The Bind methods
 * instead set a two-line title and attach one toolbar action: load, save, copy, reset or return.
 */
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
/// <summary>
/// div按钮。
/// </summary>
public class GButton_Div : GButton
{
    private GTextField tagGTextField;
    private GTextField tileTypeGTextField;
    private GTextField titleGTextField;

    private int tileId;

    private bool used;
    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        // The base title is hidden; the three child labels carry all visible text.
        this._titleObject.visible = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }

    public void SetId(int id)
    {
        tileId = id;
        tagGTextField.visible = true;
        tagGTextField.text = id.ToString();
        onClick.Add(OnClick);       
    }

    public void Hide()
    {
        tagGTextField.visible = false;
        tileTypeGTextField.visible = false;
        titleGTextField.visible = false;
        touchable = false;
    }
    public void SetTitleAlign()
    {
        titleGTextField.align = AlignType.Center;
        titleGTextField.verticalAlign = VertAlignType.Middle;
    }

    /// <summary>
    /// 清空。
    /// </summary>
    public void Clear()
    {
        tileTypeGTextField.visible = false;
        titleGTextField.visible = false;
        touchable = false;       
    }
    public void FreshUI()
    {
        // The config can be null for a tile with no data; both lookups are then skipped and both
        // labels are hidden.
        TileSysConfig config = DataManager.divData.GetTileSysConfigById(tileId);

        TerrainSysConfig terrain = null;
        GameEventSysConfig gameEvent = null;

        if (config != null)
        {
            terrain = DataManager.gameConfig.GetTerrainSysConfigBySysId(config.t);
            gameEvent = DataManager.gameConfig.GetGameEventSysConfigBySysId(config.g);
        }

        if (terrain != null)
        {
            tileTypeGTextField.visible = true;
            tileTypeGTextField.text = $"[color=#{terrain.color}]{terrain.name}[/color]";
        }
        else
        {
            tileTypeGTextField.visible = false;
        }

        // An event whose sysId is 空地 counts as no event, so its name stays hidden.
        if (gameEvent != null && gameEvent.sysId != EvdeRoEvent.空地)
        {
            titleGTextField.visible = true;
            titleGTextField.text = $"[color=#{UIManager.Color_Orange}]{gameEvent.name}[/color]";         
        }
        else
        {
            titleGTextField.visible = false;
        }       
    }

    /// <summary>
    /// 绑定读取按钮。
    /// </summary>
    public void BindLoad()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("载入", "读取数据", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnLoad);   
    }
    /// <summary>
    /// 绑定保存按钮。
    /// </summary> 
    public void BindSave()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("保存", "缓存数据", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnSave);
    }
    /// <summary>
    /// 绑定复制按钮。
    /// </summary> 
    public void BindCopy()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("格式刷","复制黏贴", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnCopy);
    }
    /// <summary>
    /// 绑定重置按钮。
    /// </summary>
    public void BindReset()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("重置", "重新设计", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReset);   
    }
    /// <summary>
    /// 绑定返回按钮。
    /// </summary>
    public void BindReturn()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄小屋", UIManager.Color_Orange, UIManager.Color_White);
        onClick.Add(OnReturn);
    }
    private void OnReturn()
    {
        // Closes the Div view and opens the heroes view on the main layer.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Div).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
    }
    private void OnReset()
    {
        // Tiles are cleared first; the Div view is then hidden and shown again so it redraws from
        // the emptied data.
        DataManager.DivClearTiles();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Div).ShowView<DivView>(BaseView.Main, BaseView.Div);
    }

    private void OnCopy()
    {
        // The Copy view opens on top without hiding the Div view.
        MonoSingleton<UIManager>.Instance.ShowView<CopyView>(BaseView.Main, BaseView.Copy);
    }
  
    private void OnSave()
    {
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Div).ShowView<DivSaveView>(BaseView.Main, BaseView.DivSave);       
    }
   
    private void OnLoad()
    {       
        int id = 1;

        // Loads the map resource named Map_1, since id is fixed at 1.
        TextAsset textAsset = Pooler.GetResource<TextAsset>($"Map_{id}");

        // Fetches row 1 of DivTable, which the decompressed JSON then overwrites in place; fields
        // absent from the JSON keep their current values, and the table is saved afterwards.
        DivTable divTable = DBManager.GetTable<DivTable>(TableName.DivTable,1);

        JsonUtility.FromJsonOverwrite(ZipHelper.GZipDecompressString(textAsset.text), divTable); // 转换成table

        DBManager.Sava(divTable);

        MonoSingleton<UIManager>.Instance.ShowPopup("加载完成!");
    }

    private void OnClick()
    {      
        // The tile id goes to DivMenuView, which DivMenu's confirm and delete actions read as
        // DivMenuView.tileId.
        MonoSingleton<UIManager>.Instance.HideView(BaseView.Div).ShowView<DivMenuView, int>(BaseView.Main, BaseView.DivMenu, tileId);
    }
}
