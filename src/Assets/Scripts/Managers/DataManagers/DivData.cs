/*
 * Keeps the current DivTable and a tile lookup keyed by tile id, both updated only through the
 * EventCenter events registered in RegisterListeners. A DivTableChange event replaces the table
 * and rebuilds the map from its tiles; DivTileChange adds or replaces one tile, and
 * DivDeleteTileChange removes one. The name, id, sysId and tag getters read divTable directly, so
 * they need a DivTableChange first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DivData : BaseData 
{
    private DivTable divTable;
    private Dictionary<int, TileSysConfig> divTileMap = new Dictionary<int, TileSysConfig>();

    #region 接收事件

    protected override void RegisterListeners()
    {
        base.RegisterListeners();
        EventCenter.AddListener<DivTable>(GameEvent.DivTableChange, OnDivTableChange);
        EventCenter.AddListener<TileSysConfig>(GameEvent.DivTileChange, OnDivTileChange);
        EventCenter.AddListener<int>(GameEvent.DivDeleteTileChange, OnDivDeleteTileChange);
        
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        EventCenter.RemoveListener<DivTable>(GameEvent.DivTableChange, OnDivTableChange);
        EventCenter.RemoveListener<TileSysConfig>(GameEvent.DivTileChange, OnDivTileChange);
        EventCenter.RemoveListener<int>(GameEvent.DivDeleteTileChange, OnDivDeleteTileChange);
    }

    private void OnDivTableChange(DivTable table)
    {
        divTable = table;
        // The map is cleared before refilling so tiles from a previous table do not remain.
        divTileMap.Clear();
        for (int i = 0; i < divTable.tiles.Count; i++)
        {
            TileSysConfig c = divTable.tiles[i];
            OnDivTileChange(c);
        }
    }

    
    #endregion

    /// <summary>
    /// Keyed by config.id, so a later config with the same id replaces the earlier one.
    /// </summary>
    private void OnDivTileChange(TileSysConfig config)
    {
        if (!divTileMap.ContainsKey(config.id))
        {
            divTileMap[config.id] = null;
        }
        divTileMap[config.id] = config;
    }
    private void OnDivDeleteTileChange(int tileId)
    {
        divTileMap.Remove(tileId);
    }

    public TileSysConfig GetTileSysConfigById(int id)
    {
        return divTileMap.GetValue(id);
    }

    public string GetName()
    {
        return divTable.name;
    }
    public int GetId()
    {
        return divTable.id;
    }
    public int GetSysId()
    {
        return divTable.sysId;
    }
    public string GetTag()
    {
        return divTable.tag;
    }
}
