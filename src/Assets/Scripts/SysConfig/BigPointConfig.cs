/*
 * Serializable plain record of integer and string fields, with no methods or defaults.
 */
using System;

[Serializable]
public class BigPointConfig
{
    public int sysId;
    public int pointNum;
    public int tatolPointNum;
    public int diff;
    public int basePower;
    public int buffLevel;
    public int award;
    public string awardType;
    public string name;
    public string races;
    public string tags;
}
