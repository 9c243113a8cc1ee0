/*
 * Serializable hero record of stats and cost, with soldier, talent, treasure and magic lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HeroSysConfig
{
    public string name;
    public string race;
    public int cost;
    public int sysId;
    public int attack;
    public int def;
    public int magic;
    public int knowledge;
    public List<SoliderInfo> soliders = new List<SoliderInfo>();
    public List<TalentInfo> talents = new List<TalentInfo>();
    /// <summary>
    /// Unlike the other lists, this one has no initialiser, so it is null until assigned.
    /// </summary>
    public List<int> treasures;
    public List<int> magics = new List<int>();
}
