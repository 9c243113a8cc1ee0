/*
 * Serializable record keyed by a TalentType, with a name, a description and a levelEffects list
 * that starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TalentSysConfig
{
    public TalentType sysId;
    public string name;
    public string desc;            //描述
    public List<int> levelEffects = new List<int>();  //后面按照level为顺序
}
