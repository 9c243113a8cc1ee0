using System;
using System.Collections;
using System.IO;
using Xunit;

namespace DarkHero.Tests
{
    /// <summary>Battles: prepare (J22), fight (J23), spells (J24), the result (J25), revive (J26), end the journey (J27), and the fight rules of UserData they rest on.</summary>
    public class BattleTests
    {
        // seed 1, 钟馗 (easy mode): the first map is not rotated; the 仙童 group stands on tile 13, reached through the coins on 18
        const string ToFight = "click BigMap/tile/18|wait 2|click BigMap/tile/13|wait 1";

        static Session Run(string folder = null)
        {
            var s = new Session(folder, 1);
            s.Run("click Login/enter", "wait 2", "click Heros/hero/0", "wait 1", "click Hero/solider/29", "wait 3");
            return s;
        }

        static string Do(Session s, string commands) { return s.Run(commands.Split('|')); }

        static object Table(Session s, string name) { return s.Call("DBManager", "GetTable", new[] { name }, name); }

        static void Save(Session s, object table) { s.Call("DBManager", "Sava", new[] { table.GetType().Name }, table); }

        static object Get(object o, string field) { return o.GetType().GetField(field).GetValue(o); }

        static void Set(Session s, object o, string field, object value)
        {
            var f = o.GetType().GetField(field);
            if (f.FieldType.IsEnum && value is string name) value = Enum.Parse(f.FieldType, name);
            else if (f.FieldType.Name == "ObscuredInt") value = f.FieldType.GetMethod("op_Implicit", new[] { typeof(int) }).Invoke(null, new[] { value });
            f.SetValue(o, value);
        }

        static object UserData(Session s) { return s.GetType("DataManager").GetField("userData").GetValue(null); }

        static object Invoke(object o, string method, params object[] args)
        {
            foreach (var m in o.GetType().GetMethods())
                if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(o, args);
            throw new MissingMethodException(method);
        }

        /// <summary>The hero of the running run, saved after the change.</summary>
        static void Hero(Session s, Action<object> change)
        {
            object map = Table(s, "MapTable");
            change(Get(map, "hero"));
            Save(s, map);
        }

        /// <summary>Sets a fighting unit to known numbers: no luck, no morale, fixed damage, full health.</summary>
        static object Unit(Session s, object u, int standId, int num, int hpEach, int attack, int def, int damage)
        {
            foreach (var (f, v) in new (string, object)[] { ("standId", standId), ("preRoundStandId", standId), ("num", num), ("totalNum", num), ("HP", hpEach), ("hp", hpEach),
                ("attack", attack), ("def", def), ("damageMin", damage), ("damageMax", damage), ("lucky", 0), ("morale", 0) })
                Set(s, u, f, v);
            foreach (var f in new[] { "die", "handle", "moved", "attacked", "backed", "twoMoved" }) Set(s, u, f, false);
            ((IList)Get(u, "magics")).Clear();
            return u;
        }

        static string NumHp(object u) { return Get(u, "num") + "(" + Get(u, "hp") + ")"; }

        [Fact]
        public void J22_PrepareABattle_TheJinYiWeiTalentRevealsTheEnemy()
        {
            using var s = Run();
            string array = Do(s, ToFight + "|screen");
            Assert.Contains("title: 排兵布阵", array);
            Assert.Contains("[24]: 20 | 民兵", array);
            Assert.Contains("[27]: 布阵 | 改变阵容", array);
            Assert.Contains("[29]: 挑战 | 进入战场", array);
            Assert.DoesNotContain("仙童", array);

            // 锦衣卫 1: placement with hidden numbers; details need level 3
            Hero(s, h => Set(s, h, "talentPoint", 3));
            s.Call("DataManager", "UpTalent", new string[0], "锦衣卫");
            string seen = Do(s, "click FightArray/solider/25|wait 1|click BigMap/tile/13|wait 1|click FightArray/solider/7|screen");
            Assert.Contains("[7]: ??? | 仙童", seen);
            Assert.Contains("Label_Popup: 需要高级锦衣卫天赋", seen);
            s.Call("DataManager", "UpTalent", new string[0], "锦衣卫");
            s.Call("DataManager", "UpTalent", new string[0], "锦衣卫");
            string known = Do(s, "click FightArray/solider/25|wait 1|click BigMap/tile/13|wait 1|click FightArray/solider/7|screen");
            Assert.Contains("[7]: 2 | 仙童", known);
            Assert.Contains("Label_SoliderProperty: 仙童 | 阵营:仙族 | 类型:地面 | 生命:9", known);

            Assert.Contains("title: 钟馗vs仙童", Do(s, "click FightArray/solider/29|wait 2|screen"));
            Assert.True((bool)Get(Table(s, "FightTable"), "fighting"));
        }

        [Fact]
        public void J23_FightMoveStandLookResumeWithTheRoundBonusAndFinishOnAuto()
        {
            string folder;
            using (var s = Run())
            {
                folder = s.DataPath;
                string board = Do(s, ToFight + "|click FightArray/solider/29|wait 3|screen");
                Assert.Contains("[17]: 2(9) | 仙童", board);   // the enemy's AI has moved it up from site 7
                Assert.Contains("move: shown 14 18 19 22", board);
                Assert.Contains("stand: shown 24", board);
                Assert.Contains("[25]: 投降 | 我太难了", board);

                string look = Do(s, "click Fight/tile/28|click FightLook/fore/17|screen");
                Assert.Contains("Label_SoliderProperty: 仙童 | 阵营:仙族", look);
                Assert.DoesNotContain("move: shown", look);

                string moved = Do(s, "click FightLook/close|click Fight/tile/19|screen");
                Assert.Contains("[19]: 20(8) | 民兵", moved);
                Assert.Contains("stand: shown 19", moved);
                string archer = Do(s, "click Fight/tile/19|wait 1|screen");
                Assert.Contains("stand: shown 23", archer);
                Assert.Contains("attack: shown 17", archer);   // a ranged unit that has not moved reaches any enemy

                Set(s, Table(s, "FightTable"), "round", 11);
                Save(s, Table(s, "FightTable"));
            }
            // a battle closed mid-way resumes on the next start
            using var again = new Session(folder, 1);
            string resumed = again.Run("click Login/enter", "wait 2", "screen");
            Assert.Contains("title: 钟馗vs仙童", resumed);
            Assert.Contains("[26]: 回合 | 11", resumed);
            Assert.Contains("Label_Action_Shake: 总伤害增加100%", resumed);
            Assert.Contains("stand: shown 23", resumed);

            Assert.Contains("speed: x2", again.Run("click Common/speed", "screen"));
            string shot = Do(again, "click Fight/tile/17|wait 2|screen");
            Assert.Contains("0(0) | 仙童", shot);   // 8 archers x2 after round 10 wipe the 2 仙童
            Assert.Contains("Label_Magic_Big: 胜利", shot);
        }

        [Fact]
        public void J24_CastSpells_DayBansTooLittleManaATargetedAndAnAreaSpell()
        {
            using var s = Run();
            s.Call("DataManager", "GetMagic", new string[0], 203);
            s.Call("DataManager", "GetMagic", new string[0], 501);
            object map = Table(s, "MapTable");
            foreach (var h in (IList)Get(map, "heroes"))
                if ((int)Get(h, "id") == 13) Set(s, ((IList)Get(h, "soliders"))[0], "num", 40);   // a group that outlasts two rounds
            Save(s, map);
            Do(s, ToFight + "|click FightArray/solider/29|wait 3");

            // the day events that ban spells
            Set(s, map, "dayEventId", "无法");
            Assert.Contains("Label_Popup: 今日禁止使用法术", Do(s, "click Fight/tile/29|screen"));
            Set(s, map, "dayEventId", "禁火");
            string banned = Do(s, "click Fight/tile/29|click MagicSelect/magic/0|click MagicSelect/magic/29|screen");
            Assert.Contains("[2]: 雷暴术 | 全伤雷", banned);
            Assert.Contains("Label_Popup: 请选择法术!!", banned);   // the banned 火球术 could not be chosen
            Assert.Contains("今日禁止使用火系法术", Do(s, "click MagicSelect/magic/0|screen"));
            Set(s, map, "dayEventId", "山");

            // 雷暴术 costs 30 of the 20 mana
            string poor = Do(s, "click MagicSelect/magic/2|click MagicSelect/magic/29|screen");
            Assert.Contains("[29]: 施法 | 20/30", poor);
            Assert.Contains("Label_Popup: 法力值不足!!", poor);

            // 火球术 (单体) picks its target in MagicUseView: only enemies can be chosen
            string use = Do(s, "click MagicSelect/magic/0|click MagicSelect/magic/29|wait 1|screen");
            Assert.Contains("mask: shown 23 24", use);
            Assert.Contains("selectMagic: 火球术 | 单伤火", use);
            string fire = Do(s, "click MagicUse/fore/17|screen|click Button_ConfirmWindow|screen");
            Assert.Contains("Button_ConfirmWindow: 施放法术 | 火球术", fire);
            Assert.Contains("[17]: 39(8) | 仙童", fire);
            Assert.Contains("Label_Num: 火球术-10", fire);
            Assert.Contains("[29]: 施法 | 15/20 (grayed)", fire);

            // once a round: the button stays locked until the next round; then the area spell 嗜血术 goes through CFPManager.Magic_203
            string round2 = Do(s, "wait 2|click Fight/tile/24|wait 1|click Fight/tile/23|wait 3|screen");
            Assert.Contains("[26]: 回合 | 2", round2);
            string area = Do(s, "click Fight/tile/29|click MagicSelect/magic/1|click MagicSelect/magic/29|screen|wait 3|screen");
            Assert.Contains("Label_Magic_Big: 嗜血术", area);
            Assert.Contains("buff0: 嗜血术1", area);
            Assert.Contains("[29]: 施法 | 5/20", area);
        }

        [Fact]
        public void Scratch()
        {
        }
    }
}
