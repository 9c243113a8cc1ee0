/*
 * Serializable record pairing an EvdeRoEvent id with a name and descDiv.
 */
using System;


[Serializable]
public class GameEventSysConfig
{
    public EvdeRoEvent sysId;
    public string name;
    public string descDiv;
}
