/*
 * Decides each turn of a computer-controlled unit in a fight, and supplies a base class whose Init
 * re-registers event listeners. AIData schedules each decision through TweenerManager.DelayDo
 * after delayTime. AILv1 then reads the board from DataManager.userData and may cast a magic whose
 * target tile comes from ParseMagic. Otherwise it picks a target with GetRomoteBeAttacker or
 * GetRandomBeAttacker. Decisions are reported by EventCenter broadcasts: AIUseMagicChange,
 * FightMove, FightBeAttack and FightStand. A move that needs a follow-up step stores its delayed
 * call in autoAI, so StopAutoAI can cancel that pending step.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

public class AIData : BaseData
{
    /// <summary>
    /// StartAI runs AILv1 only while this is 1.
    /// </summary>
    private int computerAILv = 1;
    private int playerAILv = 1;

    public void SetComputerAILevel(int level)
    {
        computerAILv = level;
    }
    public void SetPlayerAILevel(int level)
    {
        playerAILv = level;
    }

    /// <summary>
    /// Seconds waited before each scheduled AI step, and between a move and the attack or stand
    /// that follows it.
    /// </summary>
    float delayTime = 0.5f;
    /// <summary>
    /// The latest pending delayed call. StartAI and AILv1's follow-up steps overwrite it, and
    /// StopAutoAI kills it.
    /// </summary>
    DG.Tweening.Tweener autoAI;

    /// <summary>
    /// 开始AI
    /// </summary>
    /// <param name="soliderInfo"></param>
    public void StartAI(SoliderInfo_Fight soliderInfo)
    {
        // Kills any step still pending from an earlier start, so two decision chains do not run
        // for one turn.
        StopAutoAI();
        autoAI = TweenerManager.DelayDo(delayTime, delegate ()
        {
            // A 棋手1 unit while Holiday() is true, or any unit whose config has sleep set, passes
            // the turn by broadcasting FightStand.
            if ((DataManager.userData.Holiday() && soliderInfo.camp == Camp.棋手1) || DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId).sleep)
            {
                EventCenter.Broadcast(GameEvent.FightStand);

            }
            else
            {
                if (computerAILv == 1)
                {
                    AILv1(soliderInfo);
                }
            }
        });
    }
    /// <summary>
    /// 停止AI
    /// </summary>
    public void StopAutoAI()
    {
        if (autoAI != null)
        {
            autoAI.Kill();
        }
    }
    /// <summary>
    /// 延迟选择站
    /// </summary>
    public void DelayStand()
    {
        // The call is not stored in autoAI, so StopAutoAI cannot cancel it.
        TweenerManager.DelayDo(delayTime, delegate ()
        {
            EventCenter.Broadcast(GameEvent.FightStand);
        });
    }
    /// <summary>
    /// 延迟选择进攻
    /// </summary>
    /// <param name="soliderInfo"></param>
    public void DelayMod(SoliderInfo_Fight soliderInfo)
    {
        // This call is not kept in autoAI either, and AILv1 runs here without StartAI's holiday
        // and sleep checks.
        TweenerManager.DelayDo(delayTime, delegate ()
        {
            AILv1(soliderInfo);
        });
    }

    /// <summary>
    /// 解析魔法返回TileID
    /// </summary>
    /// <param name="magicId"></param>
    /// <param name="tileMap"></param>
    /// <returns></returns>
    private int ParseMagic(int magicId, Dictionary<int, SoliderInfo_Fight> tileMap)
    {
        // -1 means no cast; AILv1 then falls through to its normal attack logic.
        int tileId = -1;
        if (magicId != -1)
        {
            MagicSysConfig magicConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
            // kinds[0] selects the targeting branch below; an empty kinds array makes this index
            // throw.
            MagicType kind = magicConfig.kinds[0];
            MagicType subject = MagicType.伤害;
            MagicType property = MagicType.佛系;
            // With one kind, subject stays 伤害; with fewer than three, the else branch sets
            // property to 伤害. Example: kinds {单体, 恢复} gives subject 恢复 and property 伤害.
            if (magicConfig.kinds.Length > 1)
            {
                subject = magicConfig.kinds[1];
            }
            if (magicConfig.kinds.Length > 2)
            {
                property = magicConfig.kinds[2];
            }
            else
            {
                property = MagicType.伤害;
            }
            // Each ban stops the cast before any target search; apart from BanMagic, the bans are
            // matched against property (the third kind), not subject.
            if (DataManager.userData.BanMagic()) return tileId;
            if (DataManager.userData.BanControl() && property == MagicType.控制) return tileId;
            if (DataManager.userData.BanRecover() && property == MagicType.恢复) return tileId;
            if (DataManager.userData.BanDebuff() && property == MagicType.减益) return tileId;
            if (DataManager.userData.BanBuff() && property == MagicType.增益) return tileId;
            if (DataManager.userData.BanRay() && property == MagicType.雷系) return tileId;
            if (DataManager.userData.BanIce() && property == MagicType.冰系) return tileId;
            if (DataManager.userData.BanFire() && property == MagicType.火系) return tileId;
            // Area-wide magics return tile 0 once HasTargetByComputerUseAllMagic finds a target:
            // in camp 棋手2 for 伤害 and 减益, in 棋手1 for 增益 and 恢复. Any other subject keeps -1.
            if (kind == MagicType.全体)
            {
                if (subject == MagicType.伤害)
                {
                    if (DataManager.userData.HasTargetByComputerUseAllMagic(magicId, Camp.棋手2, tileMap))
                        tileId = 0;
                }
                else if (subject == MagicType.增益)
                {
                    if (DataManager.userData.HasTargetByComputerUseAllMagic(magicId, Camp.棋手1, tileMap))
                        tileId = 0;
                }
                else if (subject == MagicType.减益)
                {
                    if (DataManager.userData.HasTargetByComputerUseAllMagic(magicId, Camp.棋手2, tileMap))
                        tileId = 0;
                }
                else if (subject == MagicType.恢复)
                {
                    if (DataManager.userData.HasTargetByComputerUseAllMagic(magicId, Camp.棋手1, tileMap))
                        tileId = 0;
                }
            }
            else if (kind == MagicType.连五)
            {
                // 连五 and the 十字, 环八 and 圈九 searches always look in camp 棋手2, whatever the subject.
                tileId = DataManager.userData.GetTargetByComputerUseMoreMagic_LianWu(magicId, Camp.棋手2, tileMap);
            }
            else if (kind == MagicType.十字 || kind == MagicType.环八 || kind == MagicType.圈九)
            {
                tileId = DataManager.userData.GetTargetByComputerUseMoreMagic_Range(magicId, Camp.棋手2, tileMap, kind);
            }
            else if (kind == MagicType.单体)
            {
                // Single-target magics aim at 棋手2 for 伤害 and 减益 and at 棋手1 for 增益 and 恢复; any
                // other subject keeps -1.
                if (subject == MagicType.伤害)
                {
                    tileId = DataManager.userData.GetTargetByComputerUseSingleMagic_Damage(magicId, Camp.棋手2, tileMap);
                }
                else if (subject == MagicType.增益)
                {
                    tileId = DataManager.userData.GetTargetByComputerUseSingleMagic_AddRoReduce(magicId, Camp.棋手1, tileMap);
                }
                else if (subject == MagicType.减益)
                {
                    tileId = DataManager.userData.GetTargetByComputerUseSingleMagic_AddRoReduce(magicId, Camp.棋手2, tileMap);
                }
                else if (subject == MagicType.恢复)
                {
                    tileId = DataManager.userData.GetTargetByComputerUseSingleMagic_Recover(magicId, Camp.棋手1, tileMap);
                }
            }
        }
        return tileId;
    }
    /// <summary>
    /// 是否是发行版
    /// </summary>
    /// <returns></returns>
    private bool IsRelease()
    {
        MapTable table = DBManager.GetTable<MapTable>(TableName.MapTable);
        // Gates 110 and 140 are also the gates where AILv1 uses a fixed magic id, so magic stays
        // enabled there even during specific missions.
        int gate = DataManager.GetRoundGate();
        if (gate == 110 || gate == 140)
        {
            //假期和圣剧关卡
            return true;
        }
        return !DataManager.IsSpecificMissions();
    }
    /// <summary>
    /// 简单AI
    /// </summary>
    /// <param name="soliderInfo"></param>
    private void AILv1(SoliderInfo_Fight soliderInfo)
    {
        //地图情况
        Dictionary<int, SoliderInfo_Fight> tileMap = DataManager.userData.GetSoliderInfo_FightMap();
        // mod is passed to every target search; when true, both pickers choose uniformly at
        // random.
        bool mod = DataManager.userData.SoliderFightMod(soliderInfo);
        //释放AI魔法
        if (IsRelease() && DataManager.userData.IsCustom() && soliderInfo.camp == Camp.棋手1 && DataManager.userData.UseMagicComputer())
        {
            // Only 棋手1 units try magic, and only while IsRelease, IsCustom and UseMagicComputer
            // all hold.
            int magicId = 101;
            int tileMagicId = -1;

            MapTable table = DBManager.GetTable<MapTable>(TableName.MapTable);
            int gate = DataManager.GetRoundGate();
            if (gate == 110)
            {
                magicId = 402;
            }
            else if (gate == 140)
            {
                magicId = 501;
            }
            else
            {
                List<MagicSysConfig> magics = null;
                if (DataManager.userData.IsUseHighMagicComputer())
                {
                    magics = DataManager.gameConfig.GetHighMagic();
                }
                else
                {
                    magics = DataManager.gameConfig.GetLowMagic();
                }
                // Int Random.Range excludes the upper bound, so the index runs from 0 to Count-1;
                // an empty list makes the index throw.
                magicId = magics[UnityEngine.Random.Range(0, magics.Count)].sysId;
            }

            tileMagicId = ParseMagic(magicId, tileMap);
            // A found tile ends the turn with the cast; -1 falls through to the attack logic
            // below.
            if (tileMagicId != -1)
            {
                EventCenter.Broadcast<int, int>(GameEvent.AIUseMagicChange, magicId, tileMagicId);
                return;
            }

        }
        //找到被攻击者
        //优先找可直接攻击的后排，其次是最近的前排
        bool isRemote = true;
        SoliderSysConfig soliderConfig = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        // isRemote is set by this search and selects the branch below that attacks without moving.
        List<SoliderInfo_Fight> beAttackers = DataManager.userData.FIght_AI_GetBeAttacker(soliderInfo, mod, tileMap, out isRemote);
        // When mod and isRemote are false and the unit can shoot, a kite unit moves to the kite
        // site and reruns AILv1 after delayTime, which rebuilds tileMap and the target list. A
        // site of -1 skips the move and goes on below.
        if (!mod && !isRemote && DataManager.userData.IsCanRemote(soliderConfig, soliderInfo))
        {
            if (soliderConfig.kite)
            {
                int siteId = DataManager.userData.Fight_AI_GetKiteSite(soliderInfo, tileMap);
                if (siteId != -1)
                {
                    EventCenter.Broadcast<int>(GameEvent.FightMove, siteId);
                    autoAI = TweenerManager.DelayDo(delayTime, delegate ()
                    {
                        AILv1(soliderInfo);
                    });
                    return;
                }
            }
        }
        // With no target listed, the unit walks toward Fight_AI_Find's pick and then stands; a
        // negative site makes it stand at once.
        if (beAttackers.Count == 0)
        {
            //寻找可攻击对象
            SoliderInfo_Fight findSolider = DataManager.userData.Fight_AI_Find(soliderInfo, mod, tileMap);
            //移动
            int siteId = DataManager.userData.Fight_AI_MoveTo(soliderInfo, findSolider);
            if (siteId >= 0)
            {
                EventCenter.Broadcast<int>(GameEvent.FightMove, siteId);
                autoAI = TweenerManager.DelayDo(delayTime, delegate ()
                {
                    EventCenter.Broadcast(GameEvent.FightStand);
                });
            }
            else
            {
                EventCenter.Broadcast(GameEvent.FightStand);
            }
        }
        else if (isRemote)
        {
            //随机一个攻击
            SoliderInfo_Fight beAttacker = GetRomoteBeAttacker(mod, beAttackers, soliderInfo, tileMap);
            EventCenter.Broadcast<SoliderInfo_Fight>(GameEvent.FightBeAttack, beAttacker);

        }
        else
        {
            //随机一个攻击
            SoliderInfo_Fight beAttacker = GetRandomBeAttacker(mod, beAttackers, soliderInfo, tileMap);
            //找最近位置防御不管远程还是近战一律只打前排
            List<int> nears = DataManager.userData.Fight_AI_GetSites(soliderInfo, beAttacker, tileMap);
            if (soliderConfig.rift || soliderConfig.roundAttack)//无视前排和沙尘暴
            {
                // Default site; reading it requires nears to hold at least one entry.
                int siteId = nears[0];
                //裂缝可以选到后排
                if (soliderConfig.rift)
                {
                    // A rift unit takes the first site, in nears order, where RiftHasEnemy holds;
                    // if none does, it keeps nears[0].
                    for (int i = 0; i < nears.Count; i++)
                    {
                        if (DataManager.userData.RiftHasEnemy(nears[i], beAttacker.standId, soliderInfo))
                        {
                            siteId = nears[i];
                            break;
                        }
                    }
                }
                else
                {
                    // The comparator returns n - m, so sites sort by NearEnemyNum in descending
                    // order. Example: counts of 1 for a and 3 for b give 2, which places b first.
                    nears.Sort((int a, int b) =>
                    {
                        int m = DataManager.userData.NearEnemyNum(a, soliderInfo, tileMap);
                        int n = DataManager.userData.NearEnemyNum(b, soliderInfo, tileMap);
                        return n - m;
                    });
                    siteId = nears[0];
                }
                // Already on the chosen site: attack at once. Otherwise move, then attack after
                // delayTime.
                if (siteId == soliderInfo.standId)
                {
                    EventCenter.Broadcast<SoliderInfo_Fight>(GameEvent.FightBeAttack, beAttacker);
                }
                else
                {
                    EventCenter.Broadcast<int>(GameEvent.FightMove, siteId);
                    autoAI = TweenerManager.DelayDo(delayTime, delegate ()
                    {
                        EventCenter.Broadcast<SoliderInfo_Fight>(GameEvent.FightBeAttack, beAttacker);
                    });
                }
            }
            else
            {
                // Other units attack at once when adjacent; otherwise they move to a random site
                // from nears and attack after delayTime.
                if (DataManager.userData.IsNear(soliderInfo.standId, beAttacker.standId))
                {
                    EventCenter.Broadcast<SoliderInfo_Fight>(GameEvent.FightBeAttack, beAttacker);
                }
                else
                {
                    int siteId = nears[UnityEngine.Random.Range(0, nears.Count)];
                    EventCenter.Broadcast<int>(GameEvent.FightMove, siteId);
                    autoAI = TweenerManager.DelayDo(delayTime, delegate ()
                    {
                        EventCenter.Broadcast<SoliderInfo_Fight>(GameEvent.FightBeAttack, beAttacker);
                    });
                }
            }
        }
    }
    /// <summary>
    ///  优先获得攻击
    /// </summary>
    /// <param name="mod"></param>
    /// <param name="list"></param>
    /// <returns></returns>
    private SoliderInfo_Fight GetRomoteBeAttacker(bool mod, List<SoliderInfo_Fight> list, SoliderInfo_Fight attacker, Dictionary<int, SoliderInfo_Fight> tileMap)
    {
        // list is non-empty here, because AILv1 calls this only after ruling out beAttackers.Count
        // == 0. mod or Melee() makes the pick uniform.
        bool isMelee = DataManager.userData.Melee();
        if (mod || isMelee)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId);
        // rangeAttack sorts the caller's list in place, descending by NearEnemyNum at each
        // target's standId, so list[0] has the most enemies around it.
        if (config.rangeAttack)
        {
            list.Sort((SoliderInfo_Fight a, SoliderInfo_Fight b) =>
            {
                int m = DataManager.userData.NearEnemyNum(a.standId, attacker, tileMap);
                int n = DataManager.userData.NearEnemyNum(b.standId, attacker, tileMap);
                return n - m;
            });
            return list[0];
        }
        List<SoliderInfo_Fight> remoteList = new List<SoliderInfo_Fight>();
        // Only a 远程 attacker without kite collects 远程 targets; any other attacker picks at random
        // from the whole list.
        if (config.kind == SoliderKind.远程 && !config.kite)
        {
            list.ForEach((SoliderInfo_Fight s) =>
            {
                if (DataManager.gameConfig.GetSoliderConfigBySysId(s.sysId).kind == SoliderKind.远程)
                {
                    remoteList.Add(s);
                }
            });
        }
        if (remoteList.Count > 0)
        {
            return remoteList[UnityEngine.Random.Range(0, remoteList.Count)];
        }
        else
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
    /// <summary>
    /// 随机攻击
    /// </summary>
    /// <param name="mod"></param>
    /// <param name="list"></param>
    /// <returns></returns>
    private SoliderInfo_Fight GetRandomBeAttacker(bool mod, List<SoliderInfo_Fight> list, SoliderInfo_Fight attacker, Dictionary<int, SoliderInfo_Fight> tileMap)
    {
        // As in GetRomoteBeAttacker, AILv1 only calls this with a non-empty list.
        bool isMelee = DataManager.userData.Melee();
        if (mod || isMelee)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        List<SoliderInfo_Fight> remoteList = new List<SoliderInfo_Fight>();
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId);
        // Only 飞行 and 地面 attackers collect 远程 targets. If any exist, one of them is chosen at
        // random and the sorts below are skipped.
        if (config.kind == SoliderKind.飞行 || config.kind == SoliderKind.地面)//优先打远程
        {
            list.ForEach((SoliderInfo_Fight s) =>
            {
                if (DataManager.gameConfig.GetSoliderConfigBySysId(s.sysId).kind == SoliderKind.远程)
                {
                    remoteList.Add(s);
                }
            });
        }
        if (remoteList.Count > 0)
        {
            return remoteList[UnityEngine.Random.Range(0, remoteList.Count)];
        }
        else
        {
            // rift sorts by NearEnemyNum and roundAttack by NearEnemyNum_Round, both in descending
            // order, so list[0] has the most enemies nearby.
            if (config.rift)//优先打多的那队扩大范围
            {
                list.Sort((SoliderInfo_Fight a, SoliderInfo_Fight b) =>
                {
                    int m = DataManager.userData.NearEnemyNum(a.standId, attacker, tileMap);
                    int n = DataManager.userData.NearEnemyNum(b.standId, attacker, tileMap);
                    return n - m;
                });
                return list[0];
            }
            else if (config.roundAttack)//优先打多的那队扩大范围
            {
                list.Sort((SoliderInfo_Fight a, SoliderInfo_Fight b) =>
                {
                    int m = DataManager.userData.NearEnemyNum_Round(a.standId, attacker, tileMap);
                    int n = DataManager.userData.NearEnemyNum_Round(b.standId, attacker, tileMap);
                    return n - m;
                });
                return list[0];
            }
            else
            {
                // Entries with backed true sort ahead of those with false: a false a against a
                // true b returns 1, which moves b first. List.Sort is not stable, so equal entries
                // keep no set order.
                list.Sort((SoliderInfo_Fight a, SoliderInfo_Fight b) =>
                {
                    if (a.backed == false)
                    {
                        if (b.backed == false)
                            return 0;
                        else
                            return 1;
                    }
                    else
                    {
                        return b.backed ? 0 : -1;
                    }
                });
                return list[0];
            }
        }
    }
}

/// <summary>
/// 数据基类 Init时(重新)注册监听
/// </summary>
public class BaseData
{
    /// <summary>
    /// Removing first means a repeated Init leaves each listener registered once, provided an
    /// override's RemoveListeners undoes what its RegisterListeners adds.
    /// </summary>
    public virtual void Init()
    {
        RemoveListeners();
        RegisterListeners();
    }

    protected virtual void RegisterListeners()
    {
    }

    protected virtual void RemoveListeners()
    {
    }
}
