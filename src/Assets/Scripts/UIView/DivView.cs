/*
 * Shows a grid of tile buttons and five command buttons taken from the same list, and keeps them
 * in sync with division data through event callbacks. SetView must run first: it fills tiles,
 * gives every button except the last five an id equal to its index, and hides and realigns those
 * last five. OnEnable subscribes to three events and redraws; OnDisable removes the same three
 * listeners.
 */
using DG.Tweening;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class DivView : BaseView
{
    private GList tileGList;

    private GButton_Div[] tiles;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var children = tileGList.GetChildren();
        tiles = new GButton_Div[children.Length];
        //初始化更新格子
        for (int i = 0; i < children.Length; i++)
        {
            tiles[i] = children[i] as GButton_Div;
            if (i < children.Length - 5)
            {
                tiles[i].SetId(i);
            }
            else
            {
                tiles[i].Hide();
                tiles[i].SetTitleAlign();
            }
        }
    }

    private void OnDivTileChange(TileSysConfig config)
    {
        OnDivDeleteTileChange(config.id);
    }

    private void OnDivDeleteTileChange(int tileId)
    {
        tiles[tileId].FreshUI();
    }

    private void OnDivTableChange(DivTable table)
    {
        FreshTitle();
        FreshTileGList();
    }

    private void OnEnable()
    {
        EventCenter.AddListener<DivTable>(GameEvent.DivTableChange, OnDivTableChange);
        EventCenter.AddListener<TileSysConfig>(GameEvent.DivTileChange, OnDivTileChange);
        EventCenter.AddListener<int>(GameEvent.DivDeleteTileChange, OnDivDeleteTileChange);

        FreshTitle();
        FreshTileGList();
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener<DivTable>(GameEvent.DivTableChange, OnDivTableChange);
        EventCenter.RemoveListener<TileSysConfig>(GameEvent.DivTileChange, OnDivTileChange);
        EventCenter.RemoveListener<int>(GameEvent.DivDeleteTileChange, OnDivDeleteTileChange);
    }

    private void FreshTitle()
    {
        UIManager.SetMainTitle(DataManager.divData.GetName());
    }

    private void FreshTileGList()
    {
        // Redraws a fixed 25 tiles, so tiles must hold at least 25 entries; the five command
        // buttons are then rebound on every redraw, counting back from the end.
        for (int i = 0; i < 25; i++)
        {
            tiles[i].FreshUI();
        }
        tiles[tiles.Length - 5].BindReturn();
        tiles[tiles.Length - 4].BindReset();
        tiles[tiles.Length - 3].BindCopy();
        tiles[tiles.Length - 2].BindLoad();
        tiles[tiles.Length - 1].BindSave();
    }
}
