/*
 * Plays the game through text commands on a Session, checks the screen dumps it prints, and uses
 * reflection to set up and inspect battles. Do splits a '|'-joined script into Session.Run
 * commands. Map, Troops and Enemy edit the MapTable object and save it back, so the commands that
 * follow run against the changed data. Invoke calls UserData's fight rules by name. The Duel
 * fixture gives three units fixed stats, so the damage, retaliation and morale tests can assert
 * exact num(hp) pairs, where num counts units and hp is the health left in the top unit. Tests
 * that open a second Session on the same data folder check what the next start picks up from disk.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;

namespace DarkHero.Tests
{
    using static Session;

    /// <summary>Battles and the damage, retaliation and morale rules of UserData they rest on.</summary>
    public class BattleTests
    {
        // seed 1, 钟馗 (easy): the first map is not rotated; the 仙童 group on tile 13 is reached through the coins on 18
        const string ToFight = "click BigMap/tile/18|wait 2|click BigMap/tile/13|wait 1";
        /// <summary>
        /// ToFight followed by the 挑战 button at site 29 of the formation screen, so a battle is
        /// under way when the script returns.
        /// </summary>
        const string Start = ToFight + "|click FightArray/solider/29|wait 3";
        /// <summary>
        /// Two speed clicks and then auto, so the battle plays itself; callers follow it with a
        /// long wait before reading the result.
        /// </summary>
        const string Auto = "click Common/speed|click Common/speed|click Common/auto";

        /// <summary>
        /// Each '|'-separated piece is one command, so a command in these scripts can't itself
        /// contain '|'.
        /// </summary>
        static string Do(Session s, string commands) { return s.Run(commands.Split('|')); }

        /// <summary>
        /// Matches on name and parameter count only, not on parameter types. If two overloads have
        /// the same count, whichever GetMethods lists first is called. Arguments and results travel
        /// as object, and a missing method throws MissingMethodException.
        /// </summary>
        static object Invoke(object o, string method, params object[] args)
        {
            foreach (var m in o.GetType().GetMethods())
                if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(o, args);
            throw new MissingMethodException(method);
        }

        /// <summary>Changes the saved run (MapTable) through DBManager.</summary>
        static void Map(Session s, Action<object> change)
        {
            // The change reaches the save only through s.Save, so the lambda must edit the table
            // object in place rather than build a new one.
            object map = s.Table("MapTable");
            change(map);
            s.Save(map);
        }

        /// <summary>
        /// Every troop of the player's hero gets the same count. The revive test uses 1 to make a
        /// battle fail and 0 to leave an empty army for the next start.
        /// </summary>
        static void Troops(Session s, int num) { Map(s, m => { foreach (var x in (IList)Get(Get(m, "hero"), "soliders")) Set(x, "num", num); }); }

        static void Enemy(Session s, int tileId, int num)
        {
            // Only the first unit group of the enemy hero whose id equals the tile id is resized.
            // A tile id that matches no hero changes nothing.
            Map(s, m => { foreach (var h in (IList)Get(m, "heroes")) if ((int)Get(h, "id") == tileId) Set(((IList)Get(h, "soliders"))[0], "num", num); });
        }

        /// <summary>
        /// The value -1 stands for no troop with this sysId; no real count equals it, so
        /// Assert.Equal fails instead of matching.
        /// </summary>
        static int Troop(Session s, int sysId)
        {
            foreach (var x in (IList)Get(Get(s.Table("MapTable"), "hero"), "soliders"))
                if ((int)Get(x, "sysId") == sysId) return (int)Get(x, "num");
            return -1;
        }

        [Fact]
        public void PrepareABattle_TheJinYiWeiTalentRevealsTheEnemy()
        {
            using var s = EasyRun();
            string array = Do(s, ToFight + "|screen");
            Assert.Contains("title: 排兵布阵", array);
            Assert.Contains("[24]: 20 | 民兵", array);
            Assert.Contains("[27]: 布阵 | 改变阵容", array);
            Assert.Contains("[29]: 挑战 | 进入战场", array);
            Assert.DoesNotContain("仙童", array);

            // Leaves the battle screen through site 25, selects tile 13 again and picks enemy site
            // 7, so the screen reflects the current talent level.
            const string Again = "click FightArray/solider/25|wait 1|click BigMap/tile/13|wait 1|click FightArray/solider/7|screen";
            // Gives enough talent points for the three UpTalent calls on 锦衣卫 below.
            Map(s, m => Set(Get(m, "hero"), "talentPoint", 3));
            s.Call("DataManager", "UpTalent", new string[0], "锦衣卫");
            string seen = Do(s, Again);
            Assert.Contains("[7]: ??? | 仙童", seen);
            Assert.Contains("Label_Popup: 需要高级锦衣卫天赋", seen);
            s.Call("DataManager", "UpTalent", new string[0], "锦衣卫");
            s.Call("DataManager", "UpTalent", new string[0], "锦衣卫");
            string known = Do(s, Again);
            Assert.Contains("[7]: 2 | 仙童", known);
            Assert.Contains("Label_SoliderProperty: 仙童 | 阵营:仙族 | 类型:地面 | 生命:9", known);

            // Opening the battle shows both sides in the title and marks the FightTable as
            // fighting.
            Assert.Contains("title: 钟馗vs仙童", Do(s, "click FightArray/solider/29|wait 2|screen"));
            Assert.True((bool)Get(s.Table("FightTable"), "fighting"));
        }

        [Fact]
        public void Fight_MoveStandLookAndResumeWithTheRoundBonus()
        {
            string folder;
            using (var s = EasyRun())
            {
                folder = s.DataPath;
                string board = Do(s, Start + "|screen");
                Assert.Contains("[17]: 2(9) | 仙童", board);   // the enemy's AI moved it up from site 7
                Assert.Contains("move: shown 14 18 19 22", board);
                Assert.Contains("stand: shown 24", board);
                Assert.Contains("[25]: 投降 | 我太难了", board);

                // The look panel is opened on the enemy at 17; while it is open, the move markers
                // are hidden.
                string look = Do(s, "click Fight/tile/28|click FightLook/fore/17|screen");
                Assert.Contains("Label_SoliderProperty: 仙童 | 阵营:仙族", look);
                Assert.DoesNotContain("move: shown", look);

                string moved = Do(s, "click FightLook/close|click Fight/tile/19|screen");
                Assert.Contains("[19]: 20(8) | 民兵", moved);
                Assert.Contains("stand: shown 19", moved);
                // Clicking the unit's own tile ends its turn, and the unit at 23 takes the next
                // turn.
                string archer = Do(s, "click Fight/tile/19|wait 1|screen");
                Assert.Contains("stand: shown 23", archer);
                Assert.Contains("attack: shown 17", archer);   // a ranged unit that has not moved reaches any enemy

                // Round 11 is saved before the session closes. The resumed battle shows it
                // together with the +100 % damage bonus, which matches GetRoundDamage 2 in the
                // damage test.
                object fight = s.Table("FightTable");
                Set(fight, "round", 11);
                s.Save(fight);
            }
            using var again = new Session(folder, 1);   // a battle closed mid-way resumes on the next start
            string resumed = again.Run("click Login/enter", "wait 2", "click Common/speed", "screen");
            Assert.Contains("title: 钟馗vs仙童", resumed);
            Assert.Contains("[26]: 回合 | 11", resumed);
            Assert.Contains("Label_Action_Shake: 总伤害增加100%", resumed);
            Assert.Contains("stand: shown 23", resumed);
            Assert.Contains("speed: x2", resumed);

            // The doubled damage lets the single ranged shot at 17 win, and the report lists the 2
            // 仙童.
            string shot = Do(again, "click Fight/tile/17|wait 3|screen");
            Assert.Contains("title: 战斗胜利", shot);
            Assert.Contains("[11]: 2 | 仙童", shot);
        }

        [Fact]
        public void CastSpells_DayBansTooLittleManaATargetedAndAnAreaSpell()
        {
            using var s = EasyRun();
            // After these two grants, the spell list holds 火球术, 嗜血术 and 雷暴术 at sites 0, 1 and 2.
            s.Call("DataManager", "GetMagic", new string[0], 203);
            s.Call("DataManager", "GetMagic", new string[0], 501);
            Enemy(s, 13, 40);   // a group that outlasts two rounds
            Do(s, Start);
            // dayEventId is set on this object below without a Save, so these steps rely on
            // s.Table returning the very object the game reads.
            object map = s.Table("MapTable");

            Set(map, "dayEventId", "无法");
            Assert.Contains("Label_Popup: 今日禁止使用法术", Do(s, "click Fight/tile/29|screen"));
            Set(map, "dayEventId", "禁火");
            string banned = Do(s, "click Fight/tile/29|click MagicSelect/magic/0|click MagicSelect/magic/29|screen");
            Assert.Contains("[2]: 雷暴术 | 全伤雷", banned);
            Assert.Contains("Label_Popup: 请选择法术!!", banned);   // the banned 火球术 was not chosen
            Assert.Contains("今日禁止使用火系法术", Do(s, "click MagicSelect/magic/0|screen"));
            Set(map, "dayEventId", "山");

            // With 雷暴术 selected, the cast button shows 20/30 and the cast is refused.
            string poor = Do(s, "click MagicSelect/magic/2|click MagicSelect/magic/29|screen");
            Assert.Contains("[29]: 施法 | 20/30", poor);
            Assert.Contains("Label_Popup: 法力值不足!!", poor);

            string use = Do(s, "click MagicSelect/magic/0|click MagicSelect/magic/29|wait 1|screen");
            Assert.Contains("mask: shown 23 24", use);   // 火球术 targets an enemy only
            Assert.Contains("selectMagic: 火球术 | 单伤火", use);
            // Target 17 is picked, and the confirm window casts the spell. 10 damage:
            // 360−10=350=38×9+8, so 39(8).
            string fire = Do(s, "click MagicUse/fore/17|screen|click Button_ConfirmWindow|screen");
            Assert.Contains("Button_ConfirmWindow: 施放法术 | 火球术", fire);
            Assert.Contains("[17]: 39(8) | 仙童", fire);
            Assert.Contains("Label_Num: 火球术-10", fire);
            Assert.Contains("[29]: 施法 | 15/20 (grayed)", fire);

            // one spell a round; in round 2 the area spell 嗜血术 plays CFPManager.Magic_203 and buffs the whole army
            Assert.Contains("[26]: 回合 | 2", Do(s, "wait 2|click Fight/tile/24|wait 1|click Fight/tile/23|wait 3|screen"));
            string area = Do(s, "click Fight/tile/29|click MagicSelect/magic/1|click MagicSelect/magic/29|screen|wait 4|screen");
            Assert.Contains("Label_Magic_Big: 嗜血术", area);
            Assert.Contains("buff0: 嗜血术1", area);
            Assert.Contains("[29]: 施法 | 5/20", area);
        }

        [Fact]
        public void TheResult_ASurrenderIsALossAWinGivesExpAndLevelsUp()
        {
            using var s = EasyRun();
            // Site 25 is 投降; confirming it ends the battle as a loss that gives no experience.
            string give = Do(s, Start + "|click Fight/tile/25|screen|click Button_ConfirmWindow|wait 3|screen");
            Assert.Contains("Button_ConfirmWindow: 放弃挑战", give);
            Assert.Contains("title: 战斗失败", give);
            Assert.DoesNotContain("经验", give);
            Assert.Contains("[13]: 几个 | 仙童", Do(s, "click Report/close|wait 1|screen"));   // the group stays

            // 12 仙童 and 99 exp set up a rematch; its 16 exp takes the hero from level 1 to 2.
            Enemy(s, 13, 12);
            Map(s, m => Set(Get(m, "hero"), "exp", 99));
            string won = Do(s, "click BigMap/tile/13|wait 1|click FightArray/solider/29|wait 2|" + Auto + "|wait 8|screen");
            Assert.Contains("title: 战斗胜利", won);
            Assert.Contains("[11]: 12 | 仙童", won);
            Assert.Contains("[21]: 经验 | 16", won);
            Assert.Contains("哇,升级啦(1 >> 2)", won);
            Assert.Contains("天赋点+1", won);
            // easy mode: half the dead are lost, rounded up
            object archers = ((IList)Get(s.Table("FightTable"), "soliders1"))[0];
            // Half the dead, rounded up: 5 dead lose (5+1)/2=3, and 4 dead lose (4+1)/2=2.
            int lost = ((int)Get(archers, "totalNum") - (int)Get(archers, "num") + 1) / 2;
            Assert.Contains("[1]: " + lost + " | 弓手", won);
            // The hero's 弓手 (sysId 102) count starts at 8, so the map keeps 8 minus the loss.
            Assert.Equal(8 - lost, Troop(s, 102));
            string map = Do(s, "click Report/close|wait 1|screen");
            Assert.Contains("title: 青石村", map);
            Assert.DoesNotContain("仙童", map);
        }

        [Fact]
        public void ReviveOnceAfterADefeatOrGiveUp()
        {
            string copy = Session.NewFolder(), folder;
            using (var s = EasyRun())
            {
                folder = s.DataPath;
                s.Call("DataManager", "NextMap", new string[0]);   // from gate 2 a lost army ends the run
                // One unit per troop against 30 enemies on tile 5 makes the auto battle a loss, as
                // the asserts below check.
                Troops(s, 1);
                Enemy(s, 5, 30);
                string lost = Do(s, "click BigMap/tile/5|click FightArray/solider/29|wait 1|" + Auto + "|wait 6|screen");
                Assert.Contains("title: 战斗失败", lost);
                Assert.Contains("[1]: 1 | 弓手", lost);

                string offer = Do(s, "click Report/close|wait 4|screen");
                Assert.Contains("title: 复活", offer);
                Assert.Contains("[0]: 24 | 弓手", offer);
                Assert.Contains("[25]: 放弃 | 结束旅程", offer);
                // The save is copied while the revive offer is on screen, so a Session on copy
                // starts at the same offer and can take the give-up branch.
                File.Copy(Path.Combine(folder, "PlayerPrefs.json"), Path.Combine(copy, "PlayerPrefs.json"));

                string revived = Do(s, "click Resurgence/bg/27|screen|click Button_ConfirmWindow2|wait 3|screen");
                Assert.Contains("Button_ConfirmWindow2: 广告 | 观看视频 | 复活队伍", revived);
                Assert.Contains("title: 柳树坡 | (第2关)", revived);
                Assert.Contains("时光倒流,复活吧", revived);
                Assert.Equal(24, Troop(s, 102));
                // The revive is used up, so an empty army now makes the next start end the run.
                Troops(s, 0);
            }
            using (var again = new Session(folder, 1))   // once a run: the next lost army ends the journey
                Assert.Contains("title: 数据统计 | (单局)", again.Run("click Login/enter", "wait 2", "screen"));

            using var other = new Session(copy, 1);
            Assert.Contains("title: 复活", other.Run("click Login/enter", "wait 2", "screen"));
            string end = other.Run("click Resurgence/bg/25", "screen", "click Button_ConfirmWindow", "wait 2", "screen");
            Assert.Contains("Button_ConfirmWindow: 结束旅程", end);
            Assert.Contains("title: 数据统计 | (单局)", end);
            Assert.Contains("失败次数 | 1次", end);
        }

        [Fact]
        public void EndTheJourneyAndSeeTheRunStatistics()
        {
            using var s = EasyRun();
            // Moves to 18, attacks 17 and wins, then closes the report and returns to the map,
            // where tile 25 asks to end the journey.
            Do(s, Start + "|click Fight/tile/18|click Fight/tile/17|wait 5|click Report/close|wait 1");
            Assert.Contains("Button_ConfirmWindow: 结束旅程", Do(s, "click BigMap/tile/25|screen"));
            string stats = Do(s, "click Button_ConfirmWindow|wait 3|screen");
            Assert.Contains("title: 数据统计 | (单局)", stats);
            Assert.Contains("获得铜钱 | 693", stats);
            Assert.Contains("获得经验 | 3", stats);
            Assert.Contains("战斗次数 | 1次", stats);
            Assert.Contains("胜利次数 | 1次", stats);
            Assert.Contains("击败士兵 | 2个", stats);
            Assert.False((bool)Get(s.Table("MapTable"), "playing"));
            Assert.Contains("title: 英雄小屋", Do(s, "click ReportData/close|wait 1|screen"));
        }

        /// <summary>A started battle whose units get known numbers (no luck or morale, attack = defence, fixed damage):
        /// 10 民兵 (8 hp, damage 2) on 18 beside 40 仙童 (9 hp, damage 1) on 17, 8 弓手 (16 hp, damage 3) far off on 4.</summary>
        sealed class Duel : IDisposable
        {
            public readonly Session s = EasyRun();
            /// <summary>
            /// ud is DataManager's static userData, on which the fight rules are invoked. Units are
            /// taken by list position: the archer is first and the melee unit second in soliders1,
            /// and the one enemy group is first in soliders2.
            /// </summary>
            public readonly object ud, fight, map, melee, archer, enemy;

            public Duel()
            {
                Do(s, Start);
                ud = s.GetType("DataManager").GetField("userData").GetValue(null);
                fight = s.Table("FightTable");
                map = s.Table("MapTable");
                archer = ((IList)Get(fight, "soliders1"))[0];
                melee = ((IList)Get(fight, "soliders1"))[1];
                enemy = ((IList)Get(fight, "soliders2"))[0];
            }

            /// <summary>
            /// Equal num and totalNum, HP and hp, and attack and def give each unit a whole top
            /// unit and a 100 % attack factor. Clearing the flags starts a fresh round for every
            /// unit. The default day 山 gives the baseline results that the other days are compared
            /// against.
            /// </summary>
            public Duel Reset(string day = "山", int round = 1)
            {
                foreach (var (u, stand, num, hp, damage) in new[] { (melee, 18, 10, 8, 2), (enemy, 17, 40, 9, 1), (archer, 4, 8, 16, 3) })
                {
                    foreach (var (f, v) in new (string, object)[] { ("standId", stand), ("preRoundStandId", stand), ("num", num), ("totalNum", num), ("HP", hp), ("hp", hp),
                        ("attack", 3), ("def", 3), ("damageMin", damage), ("damageMax", damage), ("lucky", 0), ("morale", 0) })
                        Set(u, f, v);
                    foreach (var f in new[] { "die", "handle", "moved", "attacked", "backed", "twoMoved" }) Set(u, f, false);
                }
                Set(map, "dayEventId", day);
                Set(fight, "round", round);
                return this;
            }

            public Duel With(object unit, string field, object value) { Set(unit, field, value); return this; }

            /// <summary>Attacks as a player would order it (the target must be among GetBeAttackers): "attacker -> target" as num(hp).</summary>
            public string Hit(object attacker)
            {
                // The target list from GetBeAttackers is passed in. Attack also applies the
                // enemy's answer, which is why the attacker's num(hp) can change.
                Invoke(ud, "Attack", attacker, enemy, Invoke(ud, "GetBeAttackers", attacker));
                return Get(attacker, "num") + "(" + Get(attacker, "hp") + ") -> " + Get(enemy, "num") + "(" + Get(enemy, "hp") + ")";
            }

            public bool Call(string method, object unit) { return (bool)Invoke(ud, method, unit); }

            public void Dispose() { s.Dispose(); }
        }

        [Fact]
        public void FightRules_Damage_ScalesWithAttackDefenceLuckTheDayAndTheRound()
        {
            using var d = new Duel();
            // 10 x 2 = 20: 40 x 9 = 360 hp -> 340 = 38 仙童, the top one at 7; 38 x 1 back: 80 -> 42 hp = 6 民兵
            Assert.Equal("6(2) -> 38(7)", d.Reset().Hit(d.melee));
            // 最小 takes damageMin: 10×1=10, 350=38×9+8, so 39(8). 最大 takes damageMax: 30,
            // 330=36×9+6, so 37(6).
            Assert.EndsWith("-> 39(8)", d.Reset("最小").With(d.melee, "damageMin", 1).With(d.melee, "damageMax", 3).Hit(d.melee));   // 10
            Assert.EndsWith("-> 37(6)", d.Reset("最大").With(d.melee, "damageMin", 1).With(d.melee, "damageMax", 3).Hit(d.melee));   // 30
            // The factor is capped at 500 %: 20×5=100, 260=28×9+8, so 29(8). With def 200 the
            // floor of 10 % gives 2: 358=39×9+7, so 40(7).
            Assert.EndsWith("-> 29(8)", d.Reset().With(d.melee, "attack", 1000).Hit(d.melee));   // attack − defence + 100 % at most 500 %
            Assert.EndsWith("-> 40(7)", d.Reset().With(d.enemy, "def", 200).Hit(d.melee));   // at least 10 %: 2
            // Lucky: 40, 320=35×9+5, so 36(5). Unlucky: 1, 359, so 40(8). Under 狙击 the answer is
            // doubled too: 36×2=72, 80−72=8, so 1(8).
            Assert.EndsWith("-> 36(5)", d.Reset().With(d.melee, "lucky", 10).Hit(d.melee));   // lucky: x2
            Assert.EndsWith("-> 40(8)", d.Reset().With(d.melee, "lucky", -10).Hit(d.melee));   // unlucky: 1
            Assert.Equal("1(8) -> 36(5)", d.Reset("狙击").Hit(d.melee));   // always lucky, the answer too
            Assert.EndsWith("-> 38(7)", d.Reset("零暴").With(d.melee, "lucky", 10).Hit(d.melee));   // never lucky
            // The answer is rounded down. 疲劳: 39×0.5=19.5 gives 19, 80−19=61=7×8+5, so 8(5). 强劲:
            // 37×1.5=55.5 gives 55, 80−55=25, so 4(1).
            Assert.Equal("8(5) -> 39(8)", d.Reset("疲劳").Hit(d.melee));   // −50 %
            Assert.Equal("4(1) -> 37(6)", d.Reset("强劲").Hit(d.melee));   // +50 %
            // Bonus 1, 2, 3 and 5 multiply the 20 damage. Round 21: 360−60=300=33×9+3, so 34(3).
            // Round 31: 100 damage leaves 29, whose answer of 29×5=145 exceeds the 80 hp.
            foreach (var (round, after, bonus) in new[] { (10, "38(7)", 1), (11, "36(5)", 2), (21, "34(3)", 3), (31, "29(8)", 5) })
            {
                Assert.EndsWith("-> " + after, d.Reset("山", round).Hit(d.melee));
                Assert.Equal(bonus, Invoke(d.ud, "GetRoundDamage"));
            }
            Assert.True((bool)Get(d.melee, "die"));   // round 31: 29 x 5 back
        }

        [Fact]
        public void FightRules_Retaliation_OncePerRoundInMeleeNeverForAShotFromAfar()
        {
            using var d = new Duel();
            Assert.Equal("6(2) -> 38(7)", d.Reset().Hit(d.melee));
            Assert.True((bool)Get(d.enemy, "backed"));
            // The melee unit holds 42 hp (5×8+2). 12 damage: 340−12=328=36×9+4, so 37(4).
            Assert.Equal("6(2) -> 37(4)", d.Hit(d.melee));   // no second answer this round
            Invoke(d.ud, "ResetSoliderInfo");
            // The answer counts the enemies left after the hit: 316=35×9+1 leaves 36, and 42−36=6,
            // so 1(6).
            Assert.Equal("1(6) -> 36(1)", d.Hit(d.melee));   // a new round: 36 strike back again

            // The shot deals 8×3=24, so 336=37×9+3 gives 38(3). A unit that has moved gets no
            // target from afar.
            Assert.Equal("8(16) -> 38(3)", d.Reset().Hit(d.archer));   // a shot from afar is not answered
            Assert.False((bool)Get(d.enemy, "backed"));
            Assert.Empty((IList)Invoke(d.ud, "GetBeAttackers", d.Reset().With(d.archer, "moved", true).archer));
            d.Reset().With(d.archer, "standId", 22);   // beside the enemy a ranged unit fights in melee
            Assert.Single((IList)Invoke(d.ud, "GetBeAttackers", d.archer));
            // The 38 remaining answer the adjacent archer: 128−38=90=5×16+10, so 6(10).
            Assert.Equal("6(10) -> 38(3)", d.Hit(d.archer));

            Assert.Equal("10(8) -> 38(7)", d.Reset("偷袭").Hit(d.melee));
            d.Reset("多反").Hit(d.melee);
            // Under 多反 the second hit (12, giving 37(4)) is answered by 37 units: 42−37=5, so
            // 1(5).
            Assert.Equal("1(5) -> 37(4)", d.Hit(d.melee));   // every attack answered
        }

        [Fact]
        public void FightRules_Morale_HighGivesOneMoreActionLowLosesATurn()
        {
            using var d = new Duel();
            // High morale after moving grants another action by clearing moved and handle.
            Assert.True(d.Reset().With(d.melee, "morale", 10).With(d.melee, "moved", true).Call("CalcMorale", d.melee));
            Assert.False((bool)Get(d.melee, "handle"));
            Assert.False((bool)Get(d.melee, "moved"));
            Assert.False(d.With(d.melee, "moved", true).Call("CalcMorale", d.melee));   // once a round
            Assert.False(d.Reset().With(d.melee, "morale", 10).Call("CalcMorale", d.melee));   // only after acting
            Assert.False(d.Reset().With(d.melee, "moved", true).Call("CalcMorale", d.melee));   // morale 0

            // Low morale costs the turn by setting handle, and only once.
            Assert.True(d.Reset().With(d.melee, "morale", -10).Call("CalcUnMorale", d.melee));
            Assert.True((bool)Get(d.melee, "handle"));
            Assert.False(d.Call("CalcUnMorale", d.melee));
            Assert.False(d.Reset().Call("CalcUnMorale", d.melee));

            // 一次 refuses the extra action even at morale 10. 两次 grants it at morale 0 and stops a
            // lost turn at morale −10.
            Assert.False(d.Reset("一次").With(d.melee, "morale", 10).With(d.melee, "moved", true).Call("CalcMorale", d.melee));
            Assert.True(d.Reset("两次").With(d.melee, "moved", true).Call("CalcMorale", d.melee));
            Assert.False(d.Reset("两次").With(d.melee, "morale", -10).Call("CalcUnMorale", d.melee));

            // FightNext without an extra action records the camp that moved (ties in speed go to the other side next)
            d.Reset().With(d.melee, "moved", true).With(d.fight, "preMove", "棋手1");
            d.s.Call("DataManager", "FightNext", new string[0], d.melee);
            Assert.Equal("棋手2", Get(d.fight, "preMove").ToString());
        }
    }
}
