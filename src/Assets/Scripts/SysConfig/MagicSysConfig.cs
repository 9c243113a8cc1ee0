/*
 * Serializable magic record; AIData.ParseMagic reads kinds[0], the optional kinds[1] and kinds[2]
 * to choose targets.
 */
using System;

[Serializable]
public class MagicSysConfig
{
    public MagicType[] kinds;
    public TargetType target;
    public int sysId;
    public int targetSysId;
    public int level;
    public int cost;
    public int value;
    public string name;
    public string property;
    public string valueFrom;
    public string desc;
}
