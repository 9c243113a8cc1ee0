/*
 * Serializable record for one ScienceType: level cap, value, price, an alwaysTake flag and texts.
 */
using System;

[Serializable]
public class ScienceSysConfig
{
    public ScienceType sysId;
    public int maxLevel;
    public int value;
    public int price;
    public bool alwaysTake;
    public string name;
    public string nextDesc;
    public string desc;
}
