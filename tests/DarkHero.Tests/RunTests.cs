/*
 * Drives whole runs of the game through a Session, mostly by sending Player commands and checking
 * the printed screen text, and sometimes by calling DataManager and DBManager through reflection
 * to skip ahead. The helpers build on each other. ProbeAll reveals tiles directly through
 * DataManager.ProbeTile. Explore and FightAll click lit tiles and enemy groups as a player would.
 * NextMapTo jumps to a gate, and Enter and EndJourney confirm the two dialogs that leave a map.
 * Each test opens its own Session, so the game's static state starts fresh, and the restart tests
 * open a later Session on the same DataPath to check what was saved.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DarkHero.Tests
{
    using static Session;

    /// <summary>Runs and the map: start/continue/restart, explore, new day, next area, rebirth, tutorial, play time, resume.</summary>
    public class RunTests
    {
        /// <summary>
        /// An empty type-argument list for Session.Call, used when the game method called is not
        /// generic.
        /// </summary>
        static readonly string[] none = new string[0];

        /// <summary>
        /// Reads the static DataManager.userData object and invokes the named method on it with the
        /// tile index as its only argument, casting the result to bool; ProbeAll uses it to leave
        /// out tiles that must not be probed.
        /// </summary>
        static bool Is(Session s, string method, int tile)
        {
            var ud = s.GetType("DataManager").GetField("userData").GetValue(null);
            return (bool)ud.GetType().GetMethod(method).Invoke(ud, new object[] { tile });
        }

        /// <summary>Explores every tile it can reach with the game's own DataManager.ProbeTile (not taverns, treasure houses, the rebirth gate).</summary>
        static string ProbeAll(Session s)
        {
            // Five passes over indexes 0-24, so tiles that could not be probed on an earlier pass
            // are tried again once later tiles are done.
            for (int pass = 0; pass < 5; pass++)
                for (int t = 0; t < 25; t++)
                    if (!Is(s, "IsExchange", t) && !Is(s, "IsTreasureBox", t) && !Is(s, "IsRebirth", t)) s.Call("DataManager", "ProbeTile", none, t);
            // The returned text includes the screen taken before the NewDay close click, so
            // callers still see popups that probing raised, such as the perfect-exploration
            // reward.
            return s.Run("wait 1", "screen", "click NewDay/close", "wait 0.5");
        }

        /// <summary>
        /// GetRoundGate is invoked with a single null argument; if the run is already at or past
        /// the gate, no NextMap call is made.
        /// </summary>
        static void NextMapTo(Session s, int gate)
        {
            while ((int)s.Call("DataManager", "GetRoundGate", none, new object[] { null }) < gate) s.Call("DataManager", "NextMap", none);
            s.Run("wait 0.5");
        }

        /// <summary>Clicks reachable event tiles one by one (as a player taps the lit ones) until the screen shows `until`.</summary>
        static string Explore(Session s, string until)
        {
            string screen = s.Screen();
            // At most 60 steps; each step either makes one move or ends the loop.
            for (int n = 0; n < 60; n++)
            {
                // A NewDay window covers the map: the screen is retaken after a wait and only
                // closed if it does not already show `until`, so a caller waiting for the day text
                // gets it back.
                if (screen.Contains("\nNewDay\n"))
                {
                    screen = s.Run("wait 1", "screen");
                    if (screen.Contains(until)) break;
                    screen = s.Run("click NewDay/close", "wait 0.3", "screen");
                }
                if (screen.Contains(until)) break;
                bool moved = false;
                // Matches indented list lines whose label is a single token, so enemy groups,
                // which carry a `label | value` pair, are not clicked here.
                foreach (Match m in Regex.Matches(screen, @"^    \[(\d+)\]: (\S+)$", RegexOptions.Multiline))
                {
                    // Indexes above 24 are not map tiles, and the entrance, rebirth gate and the
                    // other named tiles are never clicked (the entrance and gate ask for
                    // confirmation).
                    if (int.Parse(m.Groups[1].Value) > 24 || Regex.IsMatch(m.Groups[2].Value, "入口|轮回门|酒馆|藏宝阁|铜山")) continue;
                    string next = s.Run("click BigMap/tile/" + m.Groups[1].Value, "wait 0.5", "screen");
                    // A click counts as a move only if the mobility line changed or a NewDay
                    // window appeared; otherwise the next listed tile is tried, and if none moves
                    // the loop stops.
                    if (Regex.Match(next, "行动力 \\| \\S+").Value != Regex.Match(screen, "行动力 \\| \\S+").Value || next.Contains("\nNewDay\n")) { screen = next; moved = true; break; }
                }
                if (!moved) break;
            }
            return screen;
        }

        /// <summary>Wins every reachable enemy group with auto-battle on; returns the screen after the last one.</summary>
        static string FightAll(Session s)
        {
            string screen = s.Screen();
            for (int n = 0; n < 10; n++)
            {
                bool fought = false;
                // Enemy groups are the list lines with a `label | value` pair.
                foreach (Match m in Regex.Matches(screen, @"^    \[(\d+)\]: \S+ \| \S+$", RegexOptions.Multiline))
                {
                    // Only a tile whose click opens FightArray starts a fight; any other tile is
                    // passed over.
                    if (int.Parse(m.Groups[1].Value) > 24 || !s.Run("click BigMap/tile/" + m.Groups[1].Value, "wait 0.5", "screen").Contains("\nFightArray\n")) continue;
                    s.Run("click FightArray/solider/29", "wait 2");
                    // Polls up to 30 times, waiting five seconds each time, for the Report window;
                    // the next line requires the victory title, so a lost battle fails the test.
                    for (int w = 0; w < 30 && !s.Screen().Contains("\nReport\n"); w++) s.Run("wait 5");
                    Assert.Contains("title: 战斗胜利", s.Screen());
                    screen = s.Run("click Report/close", "wait 1", "screen");
                    fought = true;
                    // After one fight the scan restarts on the new screen, since the enemy list
                    // has changed; at most 10 fights are made.
                    break;
                }
                if (!fought) break;
            }
            return screen;
        }

        static string Enter(Session s, string screen)
        {
            // The confirm dialog text is checked before confirming, so a wrong entrance tile fails
            // here and not in a later step.
            Assert.Contains("Button_ConfirmWindow: 前往新区域", s.Run("click BigMap/tile/" + Item(screen, "入口"), "wait 0.3", "screen"));
            return s.Run("click Button_ConfirmWindow", "wait 1", "screen");
        }

        static string EndJourney(Session s)
        {
            // Item 25 lies past the map tiles and is the one that ends the journey; confirming it
            // returns the run statistics screen.
            Assert.Contains("Button_ConfirmWindow: 结束旅程", s.Run("click BigMap/tile/25", "wait 0.3", "screen"));
            return s.Run("click Button_ConfirmWindow", "wait 1", "screen");
        }

        /// <summary>
        /// Returns the whole `gold: N` text, or an empty string if it is absent, so tests can look
        /// for it with Assert.Contains on a later screen.
        /// </summary>
        static string Gold(string screen) { return Regex.Match(screen, @"gold: \d+").Value; }

        [Fact]
        public void StartContinueAndRestartRunsWithPresetHeroes()
        {
            using var s = EasyRun();
            string screen = s.Screen();
            Assert.Contains("title: 青石村 | (第1关)", screen);
            Assert.Contains("buff0: 易", screen);
            Assert.Contains("新的旅程，能否带来新的收获?", screen);
            // Picking up the coin tile moves gold away from the starting 5000, and the continued
            // run must keep that amount.
            screen = s.Run("click BigMap/tile/" + Item(screen, "铜钱"), "wait 0.5", "screen");
            string gold = Gold(screen);
            Assert.NotEqual("gold: 5000", gold);

            // continue: the same map, gold and mobility
            Assert.Contains("title: 数据统计 | (单局)", EndJourney(s));
            // After the report, choosing hero 0 again offers restart or continue, because the run
            // is still stored.
            screen = s.Run("click ReportData/close", "wait 1", "click Heros/hero/0", "wait 1", "click Hero/solider/29", "wait 0.5", "screen");
            Assert.Contains("select1: 重来 | 重头开始", screen);
            Assert.Contains("select2: 继续 | 回到游戏", screen);
            screen = s.Run("click Component_Select2Window/select2", "wait 3", "screen");
            Assert.Contains("继续旅程，究竟有怎样的冒险在等着呢?", screen);
            Assert.Contains(gold, screen);
            // One move was spent on the coin tile, so mobility reads 2 of 3.
            Assert.Contains("行动力 | 2/3", screen);

            // restart: confirm deleting, a fresh run
            EndJourney(s);
            // The first select1 chooses restart, which asks to delete data; the second select1
            // confirms, giving a fresh run at 5000 gold and full mobility.
            s.Run("click ReportData/close", "wait 1", "click Heros/hero/0", "wait 1", "click Hero/solider/29", "wait 0.5", "click Component_Select2Window/select1", "wait 0.5");
            Assert.Contains("title: 删除数据", s.Screen());
            screen = s.Run("click Component_Select2Window/select1", "wait 3", "screen");
            Assert.Contains("title: 青石村 | (第1关)", screen);
            Assert.Contains("gold: 5000", screen);
            Assert.Contains("行动力 | 3/3", screen);

            // a second hero, unlocked with jade, starts its own run
            EndJourney(s);
            // Hero 1 needs a confirm first; only then does its adventure button appear.
            s.Run("click ReportData/close", "wait 1", "click Heros/hero/1", "wait 1", "click Hero/solider/29", "wait 0.5", "click Button_ConfirmWindow", "wait 0.5");
            Assert.Contains("[29]: 冒险 | 开始旅程", s.Screen());
            screen = s.Run("click Hero/solider/29", "wait 3", "screen");
            Assert.Contains("title: 青石村 | (第1关)", screen);
            Assert.Contains("[29]: 哪吒 | 查看信息", screen);
            Assert.Contains("行动力 | 4/4", screen);
        }

        [Fact]
        public void CreateContinueAndRestartACustomHeroRun()
        {
            using var s = new Session();
            // Hero slot 5 is a custom slot; asking for it without a name brings up the name
            // prompt.
            s.Run("click Login/enter", "wait 2", "click Heros/hero/5", "wait 1");
            Assert.Contains("Label_Popup_Probe: 请输入名字", s.Run("click InputName/get", "wait 0.3", "screen"));
            string screen = s.Run("type InputName/text 阿飞", "click InputName/get", "wait 3", "screen");
            Assert.Contains("title: 契约之地 | (第0关)", screen);
            Assert.Contains("buff0: 难", screen);
            Assert.Contains("[29]: 阿飞 | 查看信息", screen);
            // The custom run starts at gate 0 on hard, with mobility 9 over a maximum of 3.
            Assert.Contains("行动力 | 9/3", screen);
            Assert.Contains("下次增援 | 13格", screen);
            Assert.Matches(@"\]: 二级契约\n", screen);
            s.Run("click BigMap/tile/" + Item(screen, "二级契约"), "wait 1");
            // The archer contract is picked and then item 29 is clicked; this costs one move, so
            // mobility goes from 9 to 8.
            screen = s.Run("click Contract/contract/" + Item(s.Screen(), @"弓手 \| 人族"), "wait 0.3", "click Contract/contract/29", "wait 1", "screen");
            Assert.Contains("行动力 | 8/3", screen);

            // the slot keeps the run: continue it
            EndJourney(s);
            screen = s.Run("click ReportData/close", "wait 1", "screen");
            // The report lists the stored run in slot 5 and a new blank custom slot 6.
            Assert.Contains("[5]: 阿飞 | 第0层", screen);
            Assert.Contains("[6]: 自定义 | 空白存档", screen);
            screen = s.Run("click Heros/hero/5", "wait 0.5", "click Component_Select2Window/select2", "wait 3", "screen");
            Assert.Contains("title: 契约之地 | (第0关)", screen);
            Assert.Contains("行动力 | 8/3", screen);

            // past gate 0 a restart asks about the line-up; keeping it starts at gate 1 with the old troops
            NextMapTo(s, 1);
            EndJourney(s);
            // Select1 twice chooses restart and then confirms it; because the run is past gate 0,
            // a line-up question follows.
            s.Run("click ReportData/close", "wait 1", "click Heros/hero/5", "wait 0.5", "click Component_Select2Window/select1", "wait 0.5", "click Component_Select2Window/select1", "wait 0.5");
            Assert.Contains("title: 是否变更阵容", s.Screen());
            screen = s.Run("click Component_Select2Window/select2", "wait 3", "screen");
            Assert.Contains("title: 青石村 | (第1关)", screen);
            Assert.Contains("行动力 | 3/3", screen);
            // Opening the hero and talent 27 shows the troop list, where the kept archers appear.
            Assert.Contains("[24]: 15 | 弓手", s.Run("click BigMap/tile/29", "wait 0.5", "click TalentGet/talent/27", "wait 0.5", "screen"));
        }

        [Fact]
        public void ExploreTilesForGoldReinforcementsAndAPerfectMap()
        {
            using var s = EasyRun();
            string screen = s.Run("click BigMap/tile/" + Item(s.Screen(), "铜钱"), "wait 0.5", "screen");
            Assert.Matches(@"Label_Popup_Probe: 探索了附近,发现一袋铜钱; \| 获得\d+铜钱", screen);
            Assert.Contains("行动力 | 2/3", screen);
            // One move has been spent and the reinforcement countdown stands at 6 tiles.
            Assert.Contains("下次增援 | 6格", screen);

            screen = Explore(s, "我方援兵已抵达:");
            Assert.Contains("我方援兵已抵达:", screen);
            // Reinforcements add 8 archers, and the countdown restarts at 7.
            Assert.Matches(@"\]: 弓手\+8 ", screen);
            Assert.Contains("下次增援 | 7格", screen);

            // gate 2 explored to the last tile, enemies beaten: a perfect exploration
            screen = Enter(s, ProbeAll(s));
            s.Run("click Common/auto");
            // Up to four rounds of fighting and probing, stopping as soon as the probe output
            // shows the perfect-exploration popup; screen is only updated from ProbeAll.
            for (int n = 0; n < 4 && !screen.Contains("完美探索"); n++)
            {
                FightAll(s);
                screen = ProbeAll(s);
            }
            Assert.Matches(@"Label_Popup_Probe: (.* \| )?完美探索 \| 奖励1200铜钱\n", screen);

            // a lake needs the talent 水上漂
            NextMapTo(s, 3);
            screen = ProbeAll(s);
            // A list item with an optional label, followed by an indented `tile: 湖泊` line.
            var lake = Regex.Match(screen, @"\[(\d+)\](: \S+)?\n      tile: 湖泊");
            Assert.True(lake.Success, screen);
            Assert.Contains("Label_Popup: 需要学习水上漂天赋", s.Run("click BigMap/tile/" + lake.Groups[1].Value, "wait 0.3", "screen"));
        }

        [Fact]
        public void NewDaysBringLuckMobilityAndIncome()
        {
            using var s = EasyRun();
            string screen = Explore(s, "\nNewDay\n");
            // The first day change reports a luck grade, +1 mana and +3 mobility.
            Assert.True(Regex.IsMatch(screen, @"dayDesc: 新的一天 \| (大凶|凶|小凶|平|小吉|吉|大吉) 运气[+-]\d \| 法力值\+1 \| 行动力\+3 \| 风平浪静的一天"), screen);
            Assert.Contains("[27]: 山 | 0年1天", screen);
            Assert.Contains("第1天 山:风平浪静的一天", screen);
            Assert.Contains("行动力 | 3/3", screen);
            s.Run("wait 1", "click NewDay/close", "wait 0.3");
            Assert.DoesNotContain("\nNewDay\n", s.Screen());
            // Explores on until the day counter reaches day 2.
            screen = Explore(s, "第2天 山");
            Assert.Contains("[27]: 山 | 0年2天", screen);
            s.Run("click NewDay/close", "wait 0.3");

            // a gold mine (Map_5) pays 1000 a day
            NextMapTo(s, 5);
            s.Run("click Common/auto");
            // Up to four rounds of probing and fighting on gate 5 until the gold-mine popup
            // appears in the probe output.
            for (int n = 0; n < 4 && !screen.Contains("占领了一个金矿"); n++)
            {
                screen = ProbeAll(s);
                FightAll(s);
            }
            Assert.Contains("每日可获得1000铜钱", screen);
            NextMapTo(s, 6);
            screen = Explore(s, "\nNewDay\n");
            var income = Regex.Match(screen, @"dayDesc: 新的一天 \| .* \| 铜钱\+(\d+) \| ");
            Assert.True(income.Success, screen);
            // The day's gold in the description must be at least the mine's 1000.
            Assert.True(int.Parse(income.Groups[1].Value) >= 1000);
        }

        [Fact]
        public void TheEntranceLeadsToTheNextAreaOfEachFamily()
        {
            using var s = EasyRun();
            // Entering from gate 1 leads to gate 2.
            string screen = Enter(s, ProbeAll(s));
            Assert.Contains("title: 柳树坡 | (第2关)", screen);

            NextMapTo(s, 10);
            Assert.Contains("title: 铁壁城 | (第10关)", s.Screen());
            screen = Enter(s, ProbeAll(s));
            // Gate 10's entrance leads to gate 11, in an area with a different title.
            Assert.Matches(@"title: \S+ \| \(第11关\)", screen);
            Assert.DoesNotContain("title: 铁壁城", screen);

            NextMapTo(s, 29);
            screen = Enter(s, ProbeAll(s));
            // At gate 30 the title is only the gate number, and item 25 offers to end the journey.
            Assert.Contains("title: 第30关\n", screen);
            Assert.Contains("[25]: 休息 | 结束旅程", screen);
        }

        [Fact]
        public void RebirthThroughTheGateOfMap510()
        {
            using var s = EasyRun();
            // Map_510 is one of the ten drawn for gates 26-29: new runs until it comes up
            for (int run = 0; run < 20 && !OnMap(s, "轮回台"); run++)
            {
                // Each new run is started with DataManager.PlayGame for hero 101's id; the other
                // arguments are passed as false, empty and false.
                if (run > 0) s.Call("DataManager", "PlayGame", none, HeroId(s, 101), false, "", false);
                while (!OnMap(s, "轮回台") && (int)s.Call("DataManager", "GetRoundGate", none, new object[] { null }) < 29) s.Call("DataManager", "NextMap", none);
            }
            string screen = ProbeAll(s);
            string gate = Regex.Match(screen, @"title: 轮回台 \| \(第(\d+)关\)").Groups[1].Value;
            // The gate number comes from the title; it is empty if the map was never reached.
            Assert.True(gate != "", screen);
            // The pattern ends in a newline so that only an item whose label is exactly 轮回门
            // matches.
            Assert.Contains("Button_ConfirmWindow: 轮回重生 | 重头开始", s.Run("click BigMap/tile/" + Item(screen, "轮回门\n"), "wait 0.3", "screen"));
            screen = s.Run("click Button_ConfirmWindow", "wait 3", "screen");
            Assert.Contains("你坠入了轮回门,一阵天旋地转,", screen);
            Assert.Matches(@"继承\d+点知识", screen);
            Assert.Contains("gold: 5000", screen);
            // Rebirth starts one gate further on: for example, from gate 27 the new run is at gate
            // 28.
            Assert.Contains("(第" + (int.Parse(gate) + 1) + "关)", screen);
            Assert.Contains("Label_Action_Shake: 天赋点!+1", screen);
        }

        static int HeroId(Session s, int sysId)
        {
            // userData.GetHeroBySysId finds the hero record; its id field is the value that
            // PlayGame takes.
            var ud = s.GetType("DataManager").GetField("userData").GetValue(null);
            var hero = ud.GetType().GetMethod("GetHeroBySysId").Invoke(ud, new object[] { sysId });
            return (int)hero.GetType().GetField("id").GetValue(hero);
        }

        static bool OnMap(Session s, string name)
        {
            // Loads the current MapTable row through the generic DBManager.GetTable and compares
            // its name field.
            var map = s.Call("DBManager", "GetTable", new[] { "MapTable" }, "MapTable");
            return (string)map.GetType().GetField("name").GetValue(map) == name;
        }

        [Fact]
        public void TheTutorialLeadsThroughTheFirstRunAndBattle()
        {
            using var s = new Session();
            Assert.Contains("Label_Popup: 选择英雄钟馗", s.Run("click Login/enter", "wait 2", "screen"));
            Assert.Contains("Label_Popup: 点击冒险", s.Run("click Heros/hero/0", "wait 1", "screen"));
            string screen = s.Run("click Hero/solider/29", "wait 3", "screen");
            Assert.Contains("Label_Popup_Probe: 探索说明 | 黑色方格代表不在视野内", screen);
            // The Guide overlay is shown during the first map.
            Assert.Contains("\nGuide\n", screen);
            screen = Enter(s, ProbeAll(s));
            Assert.DoesNotContain("\nGuide\n", screen);

            // the first battle: 进入战斗, then the battle explanation, closed by the report
            ProbeAll(s);
            screen = s.Screen();
            foreach (Match m in Regex.Matches(screen, @"^    \[(\d+)\]: \S+ \| \S+$", RegexOptions.Multiline))
                if (int.Parse(m.Groups[1].Value) < 25 && s.Run("click BigMap/tile/" + m.Groups[1].Value, "wait 1", "screen").Contains("\nFightArray\n")) break;
            Assert.Contains("Label_Popup: 进入战斗", s.Screen());
            screen = s.Run("click Common/auto", "click FightArray/solider/29", "wait 2", "screen");
            Assert.Contains("Label_Popup_Probe: 操作说明 | 黄色方格代表待机", screen);
            // Waits up to 30 times five seconds for the report; by then the guide must be gone.
            for (int w = 0; w < 30 && !s.Screen().Contains("\nReport\n"); w++) s.Run("wait 5");
            Assert.DoesNotContain("\nGuide\n", s.Screen());

            // done: no guide on the next start
            using var again = new Session(s.DataPath);
            again.Run("click Login/enter", "wait 2");
            Assert.DoesNotContain("\nGuide\n", again.Screen());
        }

        [Fact]
        public void PlayTimeIsRecordedAcrossARestart()
        {
            string folder;
            using (var s = EasyRun())
            {
                // Waits 25 seconds; the saved gametime is expected to read 20 when the session
                // closes.
                s.Run("wait 25");
                folder = s.DataPath;
            }
            Assert.Contains("\"gametime\": 20", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
            using var again = new Session(folder);
            again.Run("click Login/enter", "wait 2", "wait 15");
            // With 15 more seconds after the restart, the report must show a total between
            // 00:00:30 and 00:00:39.
            Assert.Matches(@"游戏时长 \| 00:00:3\d", EndJourney(again));
        }

        [Fact]
        public void ARunAndABattleResumeAfterARestart()
        {
            string folder, gold;
            using (var s = EasyRun())
            {
                // The gold after the coin tile is kept to compare against after the restart.
                gold = Gold(s.Run("click BigMap/tile/" + Item(s.Screen(), "铜钱"), "wait 0.5", "screen"));
                folder = s.DataPath;
            }
            using (var again = new Session(folder))
            {
                string screen = again.Run("click Login/enter", "wait 2", "screen");
                Assert.Contains("又见面了", screen);
                Assert.Contains("title: 青石村 | (第1关)", screen);
                Assert.Contains(gold, screen);
                Assert.Contains("行动力 | 2/3", screen);
                Assert.Contains("Label_Popup_Probe: 探索说明", screen);   // the tutorial step of the map comes back too
                // leave in the middle of a battle
                ProbeAll(again);
                screen = again.Screen();
                foreach (Match m in Regex.Matches(screen, @"^    \[(\d+)\]: \S+ \| \S+$", RegexOptions.Multiline))
                    if (int.Parse(m.Groups[1].Value) < 25 && again.Run("click BigMap/tile/" + m.Groups[1].Value, "wait 1", "screen").Contains("\nFightArray\n")) break;
                // A battle is started and the session is closed while it is running.
                Assert.Contains("title: 钟馗vs", again.Run("click FightArray/solider/29", "wait 2", "screen"));
            }
            using var third = new Session(folder);
            string fight = third.Run("click Login/enter", "wait 2", "screen");
            Assert.Contains("title: 钟馗vs", fight);
            // The third start goes straight back into that battle, which offers surrender at item
            // 25.
            Assert.Contains("[25]: 投降 | 我太难了", fight);
        }
    }
}
