/*
 * Serializable record pairing a DayEventId with a name and description.
 */
using System;

[Serializable]
public class DayEventSysConfig
{
    public DayEventId sysId;
    public string name;
    public string desc;
}
