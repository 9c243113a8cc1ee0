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
        public void Scratch()
        {
            using var s = Run();
            Do(s, ToFight + "|click FightArray/solider/29|wait 3");
            object ud = UserData(s), ft = Table(s, "FightTable"), map = Table(s, "MapTable");
            object ours = ((IList)Get(ft, "soliders1"))[0], archer = ((IList)Get(ft, "soliders1"))[1], enemy = ((IList)Get(ft, "soliders2"))[0];
            string o = "";
            Func<object, object, string> hit = (a, b) => { var list = Invoke(ud, "GetBeAttackers", a); Invoke(ud, "Attack", a, b, list); return NumHp(a) + " -> " + NumHp(b) + " backed " + Get(b, "backed"); };
            Action reset = () => { Unit(s, ours, 18, 10, 8, 5, 3, 2); Unit(s, enemy, 17, 40, 9, 3, 3, 1); Unit(s, archer, 4, 8, 16, 5, 3, 3); };
            reset(); o += "melee " + hit(ours, enemy) + "\n";
            o += "again " + hit(ours, enemy) + "\n";
            reset(); o += "ranged " + hit(archer, enemy) + "\n";
            foreach (int r in new[] { 10, 11, 20, 21, 30, 31 }) { reset(); Set(s, ft, "round", r); o += "round " + r + " " + hit(ours, enemy) + " x" + Invoke(ud, "GetRoundDamage") + "\n"; }
            Set(s, ft, "round", 1);
            foreach (var d in new[] { "偷袭", "多反", "疲劳", "强劲", "最小", "最大", "狙击", "零暴" }) { reset(); Set(s, map, "dayEventId", d); o += d + " " + hit(ours, enemy) + " / " + hit(ours, enemy) + "\n"; }
            Set(s, map, "dayEventId", "山");
            reset(); Set(s, ours, "attack", 1000); o += "atk1000 " + hit(ours, enemy) + "\n";
            reset(); Set(s, ours, "attack", 0); Set(s, enemy, "def", 200); o += "def200 " + hit(ours, enemy) + "\n";
            reset(); Set(s, ours, "lucky", 10); o += "lucky10 " + hit(ours, enemy) + "\n";
            reset(); Set(s, ours, "lucky", -10); o += "lucky-10 " + hit(ours, enemy) + "\n";
            File.WriteAllText("/tmp/h9out.txt", o);
        }
    }
}
