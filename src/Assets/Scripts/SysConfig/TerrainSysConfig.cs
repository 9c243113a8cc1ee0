/*
 * Serializable record keyed by a Terrain value, with an integer value, a name, a color string and
 * two descriptions.
 */
using System;

[Serializable]
public class TerrainSysConfig
{
    public Terrain sysId;
    public int value;
    public string name;
    public string color;
    public string desc;   //描述
    public string descDiv;   //描述主要事件特殊的
}
