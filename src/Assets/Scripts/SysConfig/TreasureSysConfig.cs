/*
 * Serializable treasure record; effectKeys and effectValues are separate lists that both start
 * empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TreasureSysConfig
{
    public int sysId; //枚举索引
    public int level;
    public string name; //名称
    public string desc; //描述
    public List<string> effectKeys = new List<string>();
    public List<int> effectValues = new List<int>();
}
