/*
 * Serializable skill record with magicId, value, property, name and description.
 */
using System;

[Serializable]
public class SkillSysConfig
{
    public int sysId;
    public int magicId;   //技能给的魔法 可能没有施放方式  无限施法
    public int value;
    public string property;
    public string name;
    public string desc;
}
