/*
 * Serializable unit record of stats and bool ability flags. AIData reads kind, rangeAttack,
 * roundAttack, rift, kite and sleep to steer computer turns; the other flags are plain data here.
 */
using System;

[Serializable]
public class SoliderSysConfig
{
    public string race;
    public string name;
    public string build;
    public string desc;
    /// <summary>
    /// AIData compares this with 远程, 飞行 and 地面 to decide when 远程 targets are preferred.
    /// </summary>
    public SoliderKind kind;
    public int sysId;
    public int attack;
    public int damageMin;
    public int damageMax;
    public int hp;
    public int production;
    public int def;
    public int speed;
    public int level;
    public int price;

    public bool _isReinforce;
    public bool _recommend;
    public bool _awesome;

    public bool undead;
    public bool flight;
    public bool curse;
    public bool noRetaliation;
    public bool vampire;
    /// <summary>
    /// Makes GetRomoteBeAttacker pick the target with the most enemies around it.
    /// </summary>
    public bool rangeAttack;
    public bool income;
    public bool doubleAttack;
    public bool doubleShoot;
    public bool undeadDamageDouble;
    public bool inmuneCurse;
    public bool robot;
    public bool dispel;
    public bool stable;
    public bool unlimitedRetaliation;
    public bool roundAttack;
    public bool antiMagic;
    /// <summary>
    /// Lets AILv1 choose the first nearby site where RiftHasEnemy holds.
    /// </summary>
    public bool rift;
    public bool recover;
    public bool palsy;
    public bool resist;
    public bool blindness;
    public bool inmuneElement;
    public bool petrifaction;
    public bool assimilation;
    public bool judge;
    public bool gasElement;
    public bool fireElement;
    public bool waterElement;
    public bool dragon;
    public bool retaliationDamageHalve;
    public bool shield;
    /// <summary>
    /// Lets a unit that can shoot step to a kite site and rerun its turn.
    /// </summary>
    public bool kite;
    public bool steal;
    public bool punch;
    public bool dodge;
    public bool unInjury;
    /// <summary>
    /// Makes StartAI pass the unit's turn with FightStand.
    /// </summary>
    public bool sleep;
    public bool absorb;
    public bool boom;
    public bool heart;
    public bool immortal;
    public bool link1;
    public bool link2;
    public bool link3;
    public bool link4;
    public bool link5;
}
