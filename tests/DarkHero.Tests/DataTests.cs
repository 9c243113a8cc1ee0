/*
 * Exercises the run rules by calling the DataManager statics and the userData object through
 * Session reflection, with no screen involved. FirstEntry builds the state of a fresh install,
 * NewRun starts a run on it, and the tests read MapTable and its tiles to check probing, map
 * loading and which map file each gate draws from. MapNames reads the shipped map files directly,
 * so a loaded map's name can be traced back to its file number. Each test works on its own
 * Session, and a second Session opened on the same DataPath shows what was saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DarkHero.Tests
{
    /// <summary>The rules under a run, through the game's own DataManager/UserData calls: first entry, a new run, probing, the map families.</summary>
    public class DataTests
    {
        /// <summary>
        /// Passed as Session.Call's string-array argument when a call needs no entries there.
        /// </summary>
        static readonly string[] none = new string[0];

        /// <summary>
        /// Converts the member through its text, so any member that prints as an integer works; a
        /// null member throws on ToString.
        /// </summary>
        static int I(object o, string name) { return int.Parse(Session.Get(o, name).ToString()); }
        /// <summary>
        /// userData is a static field on DataManager, so GetValue takes null for the instance.
        /// </summary>
        static object UD(Session s) { return s.GetType("DataManager").GetField("userData").GetValue(null); }
        /// <summary>
        /// Chooses the overload from the runtime types of the arguments; a null argument makes the
        /// ConvertAll lambda throw.
        /// </summary>
        static object U(Session s, string method, params object[] args) { var ud = UD(s); return ud.GetType().GetMethod(method, Array.ConvertAll(args, a => a.GetType())).Invoke(ud, args); }
        static object Map(Session s) { return s.Table("MapTable"); }
        /// <summary>
        /// Copies the tiles into a new list that does not follow later changes, which is why the
        /// tests call Tiles again after each step.
        /// </summary>
        static List<object> Tiles(Session s) { return ((IList)Session.Get(Map(s), "tiles")).Cast<object>().ToList(); }
        /// <summary>
        /// g is the tile's kind code: the tests use 1 for the birth tile, 14 for coins and 21 or 22
        /// for enemies.
        /// </summary>
        static int G(object tile) { return (int)Session.Get(tile, "g"); }

        /// <summary>The first entry as LoginView and HerosView make it: tables, the five preset heroes, hero 101 free.</summary>
        static Session FirstEntry()
        {
            // The tests expect UnlockHero to be true for 101 and false for 102 after these steps.
            var s = new Session();
            s.Call("DataManager", "Init", none);
            for (int hero = 101; hero <= 105; hero++) s.Call("DataManager", "InitHero", none, hero);
            s.Call("DataManager", "GetHero", none, 101);
            s.Call("DataManager", "InitRebelHero", none);
            return s;
        }

        static void NewRun(Session s, int hero, bool custom = false)
        {
            // A preset run passes the id of the hero row found by its sysId; a custom run passes
            // the given number as it is, such as 10001.
            int id = custom ? hero : I(U(s, "GetHeroBySysId", hero), "id");
            s.Call("DataManager", "PlayGame", none, id, custom, "阿飞", false);
        }

        /// <summary>
        /// Calls NextMap until the gate reaches the target, relying on each call raising the gate;
        /// if the gate is already there, nothing is called.
        /// </summary>
        static void NextMapTo(Session s, int gate)
        {
            while (I(Map(s), "gate") < gate) s.Call("DataManager", "NextMap", none);
        }

        /// <summary>Map file number by map name (names are unique among the map files).</summary>
        static Dictionary<string, int> MapNames()
        {
            var names = new Dictionary<string, int>();
            // Reads every file in the Map folder copied next to the test binaries.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "AutoLoad", "Json", "Map")))
            {
                // The files hold gzip-compressed JSON text, so each is decompressed before
                // parsing.
                string json = ZipHelper.GZipDecompressString(File.ReadAllText(file));
                string name = Newtonsoft.Json.Linq.JObject.Parse(json)["name"].ToString();
                // The file number is the name after its first four characters, so Map_1 gives 1; a
                // repeated map name would keep the last file read.
                names[name] = int.Parse(Path.GetFileNameWithoutExtension(file).Substring(4));
            }
            return names;
        }

        [Fact]
        public void FirstEntryCreatesTheTablesAndThePresetHeroes()
        {
            using var s = FirstEntry();
            var setting = s.Call("DBManager", "GetTable", new[] { "SettingTable" }, "SettingTable");
            Assert.True((bool)Session.Get(setting, "openGuide"));
            Assert.NotNull(s.Call("DBManager", "GetTable", new[] { "UserTable" }, "UserTable"));
            Assert.Equal(5, ((IList)s.Call("DBManager", "GetTableList", new[] { "HeroTable" }, "HeroTable")).Count);
            Assert.True((bool)U(s, "UnlockHero", 101));
            Assert.False((bool)U(s, "UnlockHero", 102));
            Assert.Equal(105, I(U(s, "GetHeroBySysId", 105), "sysId"));
            Assert.False((bool)U(s, "Playing"));

            // a second start finds them again instead of creating them
            using var again = new Session(s.DataPath);
            // Only Init runs here, so the unlocked hero and the five rows must come from what the
            // first session saved.
            again.Call("DataManager", "Init", none);
            Assert.True((bool)U(again, "UnlockHero", 101));
            Assert.Equal(5, ((IList)again.Call("DBManager", "GetTableList", new[] { "HeroTable" }, "HeroTable")).Count);
        }

        [Fact]
        public void ANewRunWithHero101LoadsMap1AndStandsOnTheBirthTile()
        {
            using var s = FirstEntry();
            NewRun(s, 101);
            var map = Map(s);
            Assert.True((bool)Session.Get(map, "playing"));
            Assert.Equal(1, I(map, "gate"));
            Assert.Equal("青石村", Session.Get(map, "name"));
            Assert.Equal(5000, I(map, "goldNum"));
            Assert.Equal(101, I(Session.Get(map, "hero"), "sysId"));
            // Exactly one tile is probed when the run starts, and it is the birth tile.
            var probed = Tiles(s).Where(t => (bool)Session.Get(t, "probed")).ToList();
            Assert.Single(probed);
            Assert.Equal(1, G(probed[0]));   // 出生
            Assert.Equal(25, Tiles(s).Count);
            // The run is recorded as one that hero 101 can continue.
            Assert.True((bool)U(s, "HasMapGoOnBySysId", 101));
        }

        [Fact]
        public void ProbingATileCostsOneMobilityAndAppliesItsEvent()
        {
            using var s = FirstEntry();
            NewRun(s, 101);
            // Single() fails the test if Map_1 has no coin tile or more than one.
            int coins = Tiles(s).Where(t => G(t) == 14).Select(t => (int)Session.Get(t, "id")).Single();   // 铜钱, next to the birth tile on Map_1
            int gold = I(Map(s), "goldNum");
            Assert.True((bool)s.Call("DataManager", "ProbeTile", none, coins));
            // Mobility goes from 3 to 2, the one point the probe costs.
            Assert.Equal(2, (int)U(s, "GetMobility"));
            Assert.Equal(6, (int)U(s, "GetReinforceTime"));
            Assert.InRange(I(Map(s), "goldNum") - gold, 500, 1000);
            Assert.True((bool)U(s, "IsProbedTileById", coins));

            // refused, at no cost: the same tile again, an enemy, a tile out of reach
            int enemy = Tiles(s).Where(t => G(t) == 21 || G(t) == 22).Select(t => (int)Session.Get(t, "id")).First();
            // Picks a tile RetouchTileById reports as out of reach; First() fails the test if
            // every tile is reachable.
            int far = Tiles(s).Where(t => !(bool)U(s, "RetouchTileById", (int)Session.Get(t, "id"))).Select(t => (int)Session.Get(t, "id")).First();
            foreach (int tile in new[] { coins, enemy, far })
                Assert.False((bool)s.Call("DataManager", "ProbeTile", none, tile));
            // Mobility still at 2 shows that none of the three refusals cost anything.
            Assert.Equal(2, (int)U(s, "GetMobility"));
        }

        [Fact]
        public void NextMapTakesItsMapFromTheRightFamily()
        {
            var names = MapNames();
            using var s = FirstEntry();
            // In a preset run with hero 102, gate 10 uses Map_10, gate 11 draws from files 101–120
            // and gate 26 from 501–510.
            NewRun(s, 102);
            NextMapTo(s, 10);
            Assert.Equal(10, names[(string)Session.Get(Map(s), "name")]);
            NextMapTo(s, 11);
            Assert.InRange(names[(string)Session.Get(Map(s), "name")], 101, 120);
            NextMapTo(s, 26);
            Assert.InRange(names[(string)Session.Get(Map(s), "name")], 501, 510);
            NextMapTo(s, 30);
            Assert.Equal("第30关", U(s, "GetMapName"));   // easy runs: generated from gate 30
            // The generated gate-30 map has six tiles of kind 26 and one of kind 2.
            Assert.Equal(6, Tiles(s).Count(t => G(t) == 26));
            Assert.Equal(1, Tiles(s).Count(t => G(t) == 2));

            // custom runs: Map_0 first, then the special missions at multiples of 5 from 30, generated between them
            NewRun(s, 10001, true);
            // The new run starts over on Map_0 although the session had already reached gate 30.
            Assert.Equal(0, names[(string)Session.Get(Map(s), "name")]);
            NextMapTo(s, 25);
            Assert.InRange(names[(string)Session.Get(Map(s), "name")], 101, 120);
            NextMapTo(s, 29);
            Assert.InRange(names[(string)Session.Get(Map(s), "name")], 501, 510);
            NextMapTo(s, 30);
            // Gates 30, 35 and 40 load mission files 2002, 2001 and 2006, while gate 31 between
            // them is generated.
            Assert.Equal(2002, names[(string)Session.Get(Map(s), "name")]);
            NextMapTo(s, 31);
            Assert.Equal("第31关", U(s, "GetMapName"));
            NextMapTo(s, 35);
            Assert.Equal(2001, names[(string)Session.Get(Map(s), "name")]);
            NextMapTo(s, 40);
            Assert.Equal(2006, names[(string)Session.Get(Map(s), "name")]);
        }

        [Fact]
        public void EveryPresetHeroGoesPastGate31()
        {
            using var s = FirstEntry();
            for (int hero = 101; hero <= 105; hero++)
            {
                // GetHero makes each preset playable before its run; the map's hero must still be
                // that preset at gate 32.
                s.Call("DataManager", "GetHero", none, hero);
                NewRun(s, hero);
                NextMapTo(s, 32);
                Assert.Equal("第32关", U(s, "GetMapName"));
                Assert.Equal(hero, I(Session.Get(Map(s), "hero"), "sysId"));
            }
        }
    }
}
