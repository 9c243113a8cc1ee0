/*
 * Serializable map record: an id, a name and a TileInfo list that starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MapSysConfig
{
    public int sysId;
    public string name;
    public List<TileInfo> tiles = new List<TileInfo>();
}
