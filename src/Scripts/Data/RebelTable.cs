/*
 * A hero record extended with a gate number and a passed-gate number.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class RebelTable : HeroTable
{
    /** 关卡 */
    public ObscuredInt                gate;
    /** 通过关卡 */
    public ObscuredInt                passGate;
}
