/*
 * Serializable record pairing a BuffType id with a name and description.
 */
using System;

[Serializable]
public class BuffSysConfig
{
    public BuffType sysId;
    public string name;
    public string desc; //描述
}
