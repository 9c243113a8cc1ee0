/*
 * Tests of long-term progress that reach into the running game by reflection. Map returns the
 * session's MapTable, Set and Int write and read its fields, Army overwrites troop counts, and
 * GoToGate moves the run to a chosen gate through DataManager.NextMap. WalkTo then taps a
 * breadth-first path of tiles the way a player would. Each test asserts on Screen text after
 * scripted clicks: the exile and beard-hero fights, the statistics screens, the hard-mode best
 * hero surviving a restart through DataPath, and the science tree bought with energy. Fields are
 * set after a run has started and before the gate change or fight that should see them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace DarkHero.Tests
{
    using static Session;

    /// <summary>Progress: exile, beard hero, statistics, science.</summary>
    public class ProgressTests
    {
        static object Map(Session s) { return s.Table("MapTable"); }

        // the running run jumps to the area after `gate` through the game's own NextMap
        static void GoToGate(Session s, int gate)
        {
            // The gate is stored one lower because NextMap moves on from it: GoToGate(s, 30)
            // writes 29, and the next map is the gate-30 area that the exile test then finds.
            Set(Map(s), "gate", gate - 1);
            s.Call("DataManager", "NextMap", new string[0]);
            // The wait lets the new map show before the caller reads Screen.
            s.Run("wait 1");
        }

        /// <summary>
        /// Reads a public field by name and passes it through Convert.ToInt32, so any numeric or
        /// enum field comes back as int. If the field name does not exist, GetField returns null
        /// and the call throws.
        /// </summary>
        static int Int(object o, string field) { return Convert.ToInt32(o.GetType().GetField(field).GetValue(o)); }

        // sets every soldier of the running hero to n (the army as it would have grown over earlier gates)
        static void Army(Session s, int n)
        {
            // The hero comes from the MapTable's hero field, and each entry of its soliders list
            // gets the same num.
            object hero = Map(s).GetType().GetField("hero").GetValue(Map(s));
            foreach (var soldier in (IList)hero.GetType().GetField("soliders").GetValue(hero)) Set(soldier, "num", n);
        }

        // taps, as a player, a shortest way over quiet tiles (grass/snow/desert/swamp; stories, coins, chests...) from the
        // explored ones to the tile with event g, then the tile itself; closes the new-day card on the way
        static void WalkTo(Session s, int g)
        {
            var tiles = (IList)Map(s).GetType().GetField("tiles").GetValue(Map(s));
            // size is the side of a square grid taken from the tile count, so 25 tiles give size
            // 5. A tile with event g must exist; otherwise target stays -1 and indexing from with
            // it throws.
            int n = tiles.Count, size = (int)Math.Sqrt(n), target = -1;
            var quiet = new bool[n];
            var from = new int[n];
            var queue = new Queue<int>();
            foreach (var t in tiles)
            {
                int id = Int(t, "id"), ter = Int(t, "t"), ev = Int(t, "g");
                // from[id] encodes the search: -2 means not reached, -1 marks an explored start
                // tile, and any other value is the tile id the walk came from. Tile ids are used
                // directly as indexes, so they must run from 0 to n-1.
                from[id] = -2;
                if (ev == g) target = id;
                // A tile can be walked through only when both its terrain and its event are in the
                // listed sets. Any other tile can only be the end of the walk, and only if it is
                // the target.
                quiet[id] = (ter == 1 || ter >= 11) && (ev == 0 || ev >= 4 && ev <= 6 || ev == 9 || ev >= 14 && ev <= 19 || ev >= 30 && ev <= 40);
                // Every explored tile is enqueued as a start, so the path begins at whichever
                // explored tile is nearest the target.
                if ((bool)t.GetType().GetField("probed").GetValue(t)) { from[id] = -1; queue.Enqueue(id); }
            }
            // The breadth-first search stops as soon as the target has a predecessor or the queue
            // runs empty. If the target is itself already explored, the loop never runs and the
            // path stays empty.
            while (queue.Count > 0 && from[target] == -2)
            {
                int c = queue.Dequeue();
                // Left and right become -1 on the edge columns so the index cannot wrap to the
                // next row. With size 5, tile 4 has no right neighbour and tile 5 has no left one.
                // Up and down can fall outside 0..n-1, which the next check catches.
                foreach (int d in new[] { c % size > 0 ? c - 1 : -1, c % size < size - 1 ? c + 1 : -1, c - size, c + size })
                    if (d >= 0 && d < n && from[d] == -2 && (quiet[d] || d == target)) { from[d] = c; if (d != target) queue.Enqueue(d); }
            }
            var path = new List<int>();
            // The path is rebuilt from the target back to a start tile, and Insert(0) puts it in
            // walking order. If the target was never reached, from[target] is -2 and the path is
            // just the target, so only that tile is tapped.
            for (int c = target; c >= 0 && from[c] != -1; c = from[c]) path.Insert(0, c);
            foreach (int id in path)
            {
                s.Run("click BigMap/tile/" + id, "wait 0.5");
                // The new-day card can come up between taps; it is closed before the next tap so
                // that tap lands on the map.
                if (s.Screen().Contains("\nNewDay\n")) s.Run("wait 1", "click NewDay/close", "wait 0.5");
            }
        }

        [Fact]
        public void TheExileAtHardGate30IsWoundedThenBeatenForJade()
        {
            using var s = new Session();
            Assert.Contains("Label_Popup: 强敌流放者已在第30关出现 | 请英雄大大前往击败 | (悬赏:奖励15玉石)", s.Run("click Login/enter", "wait 2", "click Heros/hero/25", "screen"));
            // a hard-mode run: a contract gives the army (3000 archers by gate 30)
            string screen = s.Run("click Heros/hero/5", "type InputName/text 阿飞", "click InputName/get", "wait 3", "screen");
            // The contract tile's index is read from the screen as the item whose text ends in
            // "级契约". Troop 0 is then picked and item 29 confirms the choice.
            s.Run("click BigMap/tile/" + Regex.Match(screen, @"\[(\d+)\]: .级契约").Groups[1].Value, "wait 0.5", "click Contract/contract/0", "click Contract/contract/29", "wait 0.5");
            // The army is set before GoToGate so it is already in place when gate 30 is reached.
            Army(s, 3000);
            GoToGate(s, 30);
            Assert.Contains("流放者(30)就在此地，切莫放跑他", s.Screen());
            // The walk ends on the tile with event 11, and the fight title checked next names the
            // exile.
            WalkTo(s, 11);
            // The speed button is pressed twice before the fight. Auto is then turned on, and the
            // 30-second wait lets the fight end.
            screen = s.Run("click Common/speed", "click Common/speed", "click FightArray/solider/29", "wait 2", "screen");
            Assert.Contains("title: 阿飞vs流放者(30)", screen);
            screen = s.Run("click Common/auto", "wait 30", "screen");
            Assert.Contains("title: 战斗失败", screen);
            Assert.Contains("不错,我们打伤了流放者(30),下次继续吧", screen);
            // revived, the army grown to 300000, the second fight beats it
            s.Run("click Report/close", "wait 3", "click Resurgence/bg/27", "click Button_ConfirmWindow2", "wait 3");
            Army(s, 300000);
            // The exile's tile is found again on the map by the "流放者" item, and its index is read
            // from the screen.
            screen = s.Run("click BigMap/tile/" + Regex.Match(s.Screen(), @"\[(\d+)\]: 流放者").Groups[1].Value, "wait 0.5", "click FightArray/solider/29", "wait 30", "screen");
            Assert.Contains("title: 战斗胜利", screen);
            Assert.Contains("玉石 | 15", screen);
            Assert.Contains("太好了,我们击败了流放者(30)", screen);
            // After the win, map tile 25 with its confirm ends the run, as in the statistics test.
            // The hero hut item 25 then shows the exile's next gate, 40, with a reward of 20.
            screen = s.Run("click Report/close", "wait 1", "click BigMap/tile/25", "click Button_ConfirmWindow", "wait 2", "click ReportData/close", "wait 1", "click Heros/hero/25", "screen");
            Assert.Contains("[25]: 流放者 | 编号40", screen);
            Assert.Contains("强敌流放者已在第40关出现 | 请英雄大大前往击败 | (悬赏:奖励20玉石)", screen);
        }

        [Fact]
        public void TheBeardHeroFromGate11GivesHisTreasure()
        {
            using var s = new Session();
            s.Run("click Login/enter", "wait 2", "click Heros/hero/0", "wait 0.5", "click Hero/solider/29", "wait 2");
            Set(Map(s), "unOpenBeardNum", 5);   // five areas without him: he comes in the next one
            Army(s, 2000);
            GoToGate(s, 11);
            Assert.Contains("江湖传闻飞毛腿(11)在此出现", s.Screen());
            WalkTo(s, 13);
            string screen = s.Run("click Common/speed", "click Common/speed", "click FightArray/solider/29", "wait 2", "screen");
            Assert.Contains("title: 钟馗vs飞毛腿(1)", screen);
            screen = s.Run("click Common/auto", "wait 30", "screen");
            Assert.Contains("title: 战斗胜利", screen);
            // The treasure name is taken from the victory report and must not be empty. It is then
            // expected as item 0 of the screen reached through Hero/solider/14, after the talent
            // screen opened by tile 29 is closed with 27.
            string treasure = Regex.Match(screen, @"宝物 \| (\S+)").Groups[1].Value;
            Assert.NotEqual("", treasure);
            screen = s.Run("click Report/close", "wait 2", "click BigMap/tile/29", "wait 0.5", "click TalentGet/talent/27", "wait 0.5", "click Hero/solider/14", "wait 0.5", "screen");
            Assert.Contains("[0]: " + treasure, screen);
        }

        [Fact]
        public void StatisticsShowBestAndTotalsAndTheBestHero()
        {
            using var s = new Session();
            // Before any run has been played, the best-data view shows "暂无数据!".
            string screen = s.Run("click Login/enter", "wait 2", "click Heros/hero/28", "wait 0.5", "click ReportData/reportData/0", "screen");
            Assert.Contains("title: 数据统计 | (最高)", screen);
            Assert.Contains("Label_Popup: 暂无数据!", screen);
            // an easy run with 钟馗, ended at once
            s.Run("click ReportData/close", "wait 0.5", "click Heros/hero/0", "wait 0.5", "click Hero/solider/29", "wait 2",
                "click BigMap/tile/25", "click Button_ConfirmWindow", "wait 2");
            // Ending an easy run at once with tile 25 and its confirm opens the single-run
            // statistics.
            Assert.Contains("title: 数据统计 | (单局)", s.Screen());
            screen = s.Run("click ReportData/close", "wait 1", "click Heros/hero/28", "wait 1", "screen");
            Assert.Contains("[0]: 最高战力·我 | 408", screen);
            Assert.Contains("[29]: 统计 | 累计数据", screen);
            // Item 0 opens a two-way choice. Select1 is the hard-mode entry, empty here, while
            // select2 opens the easy-mode best hero, 钟馗.
            screen = s.Run("click ReportData/reportData/0", "click Component_Select2Window/select1", "screen");
            Assert.Contains("Label_Popup: 暂无数据!", screen);
            screen = s.Run("click ReportData/reportData/0", "click Component_Select2Window/select2", "wait 0.5", "screen");
            Assert.Contains("title: 钟馗 | 人族", screen);
            Assert.Contains("[25]: 返回 | 数据统计", screen);
            // Item 29 switches between best data and totals; after one run the game count is 1.
            screen = s.Run("click Hero/solider/25", "wait 0.5", "click ReportData/reportData/29", "wait 1", "screen");
            Assert.Contains("title: 数据统计 | (累计)", screen);
            Assert.Contains("[0]: 游戏次数 | 1次", screen);
            Assert.Contains("[29]: 统计 | 最高数据", screen);
        }

        [Fact]
        public void TheHardBestHeroIsKeptAfterARestart()
        {
            // The session returned after a hard run with 王五 is disposed before a new Session is
            // opened on its DataPath, so the record must come back from disk.
            var s = OnlineTests.HardRunEnded("王五", true);
            s.Dispose();
            using var again = new Session(s.DataPath);
            string screen = again.Run("click Login/enter", "wait 2", "click Heros/hero/28", "wait 1", "click ReportData/reportData/0", "screen");
            Assert.Contains("select1: 困难 | 315", screen);
            screen = again.Run("click Component_Select2Window/select1", "wait 0.5", "screen");
            Assert.Contains("title: 王五 | 自定义", screen);
        }

        [Fact]
        public void ScienceUnlocksAtHardGate30AndUpgradesWithEnergy()
        {
            using var s = new Session();
            Assert.Contains("Label_Popup: 到达困难第31关解锁", s.Run("click Login/enter", "wait 2", "click Heros/hero/29", "screen"));
            // a hard-mode run reaches gate 31 (unlock), then gate 40 with 117 perfect explorations behind it: (3+117)x2 energy
            s.Run("click Heros/hero/5", "type InputName/text 阿飞", "click InputName/get", "wait 3");
            GoToGate(s, 31);
            Assert.Contains("成功解锁科技", s.Screen());
            // perfectNum is written after the gate-31 unlock and before gate 40, so the gate-40
            // supply counts it.
            Set(Map(s), "perfectNum", 117);
            GoToGate(s, 40);
            Assert.Contains("能源补给 | 获得240点能源", s.Screen());
            s.Run("click BigMap/tile/25", "click Button_ConfirmWindow", "wait 2", "click ReportData/close", "wait 1",
                "click Heros/hero/26", "type Input/text ENERGY2026", "click Input/get");
            // After the code is entered, the total reads 290, which is 50 more than the 240 from
            // gate 40.
            Assert.Contains("(当前拥有290点能源)", s.Screen());
            string screen = s.Run("click Input/close", "click Heros/hero/29", "wait 0.5", "click Science/science/29", "screen");
            Assert.Contains("[14]: 宝物 | 0级", screen);
            Assert.Contains("energy: 290", screen);
            Assert.Contains("Label_Popup: 请选择一项科技", screen);
            Assert.Contains("1.能源在第31关开始出现", s.Run("click Science/science/28", "screen"));
            // 宝物 to its max level 3 (40+80+120), then once more
            s.Run("click Science/science/14", "click Science/science/29", "click Science/science/29", "click Science/science/29");
            screen = s.Run("click Science/science/29", "screen");
            Assert.Contains("[14]: 宝物 | 3级", screen);
            Assert.Contains("[29]: 升级 | 已满级", screen);
            Assert.Contains("Label_Popup: 已满级!!", screen);
            // 攻击 1 (20), 增持 1 (10), 白豆 1 (10); 攻击 2 would cost 40 of the 10 left
            s.Run("click Science/science/4", "click Science/science/29", "click Science/science/3", "click Science/science/29", "click Science/science/5", "click Science/science/29");
            screen = s.Run("click Science/science/4", "click Science/science/29", "wait 0.5", "screen");
            Assert.Contains("[4]: 攻击 | 1级", screen);
            Assert.Contains("energy: 10", screen);
            Assert.Contains("Label_Popup: 能源不足!!", screen);
            // the next run starts with them: +1000 gold, 3 low treasures, 白豆 troops (民兵 20 + 12)
            screen = s.Run("click Science/science/25", "wait 0.5", "click Heros/hero/0", "wait 0.5", "click Hero/solider/29", "wait 3", "screen");
            Assert.Contains("超前的科技使你变得更加强大", screen);
            Assert.Contains("gold: 6000", screen);
            Assert.Contains("民兵+12", screen);
            screen = s.Run("click BigMap/tile/29", "screen");
            Assert.Contains("[24]: 32 | 民兵", screen);
        }
    }
}
