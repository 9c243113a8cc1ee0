/*
 * Runs the online features against a local GameServer.Server that the constructor starts and
 * points the game at through the DARKHERO_SERVER environment variable; Dispose restores the
 * earlier value and stops the server. xUnit builds a new instance for each test, so each test gets
 * its own server, whose first player is FirstPlayerId, shown as 玩家10001. The tests use the screens
 * like the hero tests and read server state through RoleCount, SetDisable and GetRoleJson.
 * HardRunEnded plays a whole hard run so the ranking tests have uploaded values to list.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Xunit;

namespace DarkHero.Tests
{
    /// <summary>The online parts: login and ban, ranking, rename, ads, error reports.</summary>
    public class OnlineTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server();
        /// <summary>
        /// Kept so Dispose can put the variable back as it was, null included.
        /// </summary>
        readonly string oldServer = Environment.GetEnvironmentVariable("DARKHERO_SERVER");

        public OnlineTests()
        {
            // Start is given port 0; the address the game uses is read back from server.Address.
            server.Start(0);
            Environment.SetEnvironmentVariable("DARKHERO_SERVER", server.Address);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DARKHERO_SERVER", oldServer);
            server.Stop();
        }

        [Fact]
        public void TheHutLogsInAndABannedRoleSeesDisableView()
        {
            // Not in a using: it is disposed by hand before the role count is checked and before
            // its folder is reopened.
            var first = new Session();
            string screen = first.Run("click Login/enter", "wait 2", "screen");
            Assert.Matches("登录中\\.\\.\\. .*\n.*登录成功! ", screen);
            Assert.DoesNotContain("Disable", screen);
            first.Dispose();
            Assert.Equal(1, server.RoleCount);
            // Bans the first player, so the next login with the saved account is refused play.
            Assert.True(server.SetDisable(GameServer.Server.FirstPlayerId));

            using var again = new Session(first.DataPath);
            screen = again.Run("click Login/enter", "wait 2", "screen");
            // The second login reuses the saved account rather than creating a second role.
            Assert.Equal(1, server.RoleCount);   // the saved account logs in again
            Assert.Contains("Disable\n  info: 账号信息 | 角色名称: 玩家10001 | 角色ID: 10001", screen);
            // Disable covers the hut, so clicks on heroes are refused.
            Assert.Contains("refused: covered by Disable", again.Run("click Heros/hero/0"));
        }

        // a hard run: a contract troop, one talent if asked (the best power is then recorded), ended; back in the hut
        internal static Session HardRunEnded(string name, bool learn)
        {
            var s = new Session();
            // Slot 5 is the custom hero, named by the caller; the map screen is read once to find
            // the contract tile.
            string map = s.Run("click Login/enter", "wait 2", "click Heros/hero/5", "wait 1", "type InputName/text " + name, "click InputName/get", "wait 3", "screen");
            // Takes the index of the first tile whose label ends in 契约, from buttons listed as
            // [index]: label.
            string contract = Regex.Match(map, @"\[(\d+)\]: \S+契约").Groups[1].Value;
            // Opens that tile, picks the first contract and confirms it with button 29.
            s.Run("click BigMap/tile/" + contract, "click Contract/contract/0", "click Contract/contract/29", "wait 1");
            if (learn)
                s.Run("click BigMap/tile/29", "click TalentGet/talent/0", "click TalentGet/talent/29", "wait 1", "click Hero/solider/25");
            // Tile 25 with a confirmation ends the run; after the report closes, the caller owns
            // the open session and must dispose it.
            s.Run("click BigMap/tile/25", "click Button_ConfirmWindow", "wait 2", "click ReportData/close", "wait 1");
            return s;
        }

        [Fact]
        public void RankListsHoldTheUploadedValuesAndARowOpensThatHero()
        {
            using var s = HardRunEnded("王五", true);
            // The best-power line appears only because the run learned a talent, so an empty match
            // fails here.
            string power = Regex.Match(s.Screen(), @"困难·最高战力更新至\((\d+)\)").Groups[1].Value;
            Assert.NotEqual("", power);
            // Button 27 opens the ranking, which also brings the lists up to date.
            string screen = s.Run("click Heros/hero/27", "wait 1", "screen");
            Assert.Contains("排行数据更新完成！", screen);
            Assert.Contains("title: 排行榜", screen);
            screen = s.Run("click Rank/rank/22", "wait 1", "screen");
            Assert.Contains("title: 游戏次数累计", screen);
            // One ended run counts as one game for player 10001.
            Assert.Contains("playerName: 玩家10001\n      value: 1\n", screen);
            // ranksort 25 with rank 1 selects single-run power, whose value must equal the power
            // the run recorded.
            screen = s.Run("click RankSort/ranksort/25", "wait 1", "click Rank/rank/1", "wait 1", "screen");
            Assert.Contains("title: 战力值单局", screen);
            Assert.Contains("rank: 1\n      playerName: 玩家10001\n      value: " + power + "\n", screen);
            Assert.Contains("[29]: 我的 | 第1名", screen);
            // Row 0 with a confirmation opens the listed hero, 王五, as a custom hero.
            screen = s.Run("click RankSort/ranksort/0", "wait 1", "click Button_ConfirmWindow2", "wait 1", "screen");
            Assert.Contains("title: 王五 | 自定义", screen);
            Assert.Contains("[25]: 返回 | 排行榜", screen);
        }

        [Fact]
        public void ARowWithoutAnUploadedHeroAndARankBeyondTheListShowMessages()
        {
            using (var other = HardRunEnded("赵六", false))
                other.Run("click Heros/hero/27", "wait 1");
            using var s = new Session(seed: 2);   // another player: the uid comes from the time and the random seed
            string screen = s.Run("click Login/enter", "wait 2", "click Heros/hero/27", "wait 1", "click Rank/rank/3", "wait 1", "screen");
            Assert.Contains("title: 探索格数单局", screen);
            Assert.Contains("rank: 1\n      playerName: 玩家10001\n", screen);
            // The new player is not listed and sees 500+, and button 29 answers with
            // encouragement.
            Assert.Contains("[29]: 我的 | 500+", screen);
            Assert.Contains("继续努力，总有上榜的一天！", s.Run("click RankSort/ranksort/29", "screen"));
            screen = s.Run("click RankSort/ranksort/0", "wait 1", "click Button_ConfirmWindow2", "wait 1", "screen");
            // That row has no uploaded hero, so opening it shows no data and the list stays open.
            Assert.Contains("Label_Popup: 暂无数据!", screen);
            Assert.Contains("title: 探索格数单局", screen);
        }

        [Fact]
        public void RenameOnceAndAnEmptyNameIsRefused()
        {
            // Disposed by hand before its folder is reopened.
            var s = new Session();
            string screen = s.Run("click Login/enter", "wait 2", "click Heros/hero/27", "wait 1", "screen");
            Assert.Contains("name: 玩家10001\n      Label_Action_Shake: 可改名字！", screen);
            // Confirming an empty name is refused and the input box stays open.
            screen = s.Run("click Rank/rank/29", "wait 0.5", "click InputRoleName/confirm", "screen");
            Assert.Contains("Label_Popup_Probe: 请输入名字", screen);
            Assert.Contains("InputRoleName", screen);
            // A typed name closes the box, replaces the player name, drops the rename hint and
            // reaches the server's role.
            screen = s.Run("type InputRoleName/text 夜行者", "click InputRoleName/confirm", "wait 1", "screen");
            Assert.DoesNotContain("InputRoleName", screen);
            Assert.Contains("name: 夜行者\n", screen);
            Assert.DoesNotContain("可改名字！", screen);
            // A second rename is refused.
            Assert.Contains("refused", s.Run("click Rank/rank/29"));
            Assert.Contains("\"playerName\":\"夜行者\"", server.GetRoleJson(GameServer.Server.FirstPlayerId));
            s.Dispose();

            using var again = new Session(s.DataPath);
            screen = again.Run("click Login/enter", "wait 2", "click Heros/hero/27", "wait 1", "screen");
            // Button 29 stays locked after a restart.
            Assert.Contains("[29] (locked)\n      name: 夜行者\n", screen);
        }

        [Fact]
        public void JadeAdThenCountdownAndTheGoldAdDuringARun()
        {
            using var s = new Session();
            // The jade button offers a video ad worth one jade.
            string screen = s.Run("click Login/enter", "wait 2", "click Common/diamond", "screen");
            Assert.Contains("Button_ConfirmWindow2: 广告 | 观看视频 | 奖励1玉石", screen);
            screen = s.Run("click Button_ConfirmWindow2", "wait 2", "screen");
            Assert.Contains("Label_Popup: 获得奖励1玉石", screen);
            // Five seconds later the button shows a countdown of 00:00 or 00:01 minutes instead of
            // a new offer.
            screen = s.Run("wait 5", "click Common/diamond", "screen");
            Assert.Matches("Label_Popup: 倒计时 00:0[01]:\\d\\d", screen);
            Assert.DoesNotContain("Button_ConfirmWindow2", screen);

            // Starts a run with hero 0; before any gold is earned the gold button only shows the
            // collecting message.
            s.Run("click Heros/hero/0", "wait 1", "click Hero/solider/29", "wait 2");
            Assert.Contains("Label_Popup: 正在从世界各地收集铜钱...", s.Run("click Common/gold", "screen"));
            // gold earned this run reaches the pool's threshold
            var map = s.Call("DBManager", "GetTable", new[] { "MapTable" }, "MapTable");
            // Sets the run's total gold to 12000 on the MapTable object GetTable returns, which
            // the test relies on being the one the game reads; the offer is then 22000.
            map.GetType().GetField("totalGoldNum").SetValue(map, 12000);
            // Reads the current gold from the screen so the reward can be checked as an exact
            // increase.
            int gold = int.Parse(Regex.Match(s.Screen(), @"gold: (\d+)").Groups[1].Value);
            screen = s.Run("click Common/gold", "screen");
            Assert.Contains("Button_ConfirmWindow2: 广告 | 观看视频 | 奖励铜钱 | 22000", screen);
            screen = s.Run("click Button_ConfirmWindow2", "wait 2", "screen");
            Assert.Contains("Label_Popup: 获得奖励22000铜钱", screen);
            Assert.Contains("gold: " + (gold + 22000), screen);
            // After one gold reward the button shows the collecting message again.
            Assert.Contains("Label_Popup: 正在从世界各地收集铜钱...", s.Run("click Common/gold", "screen"));
        }

        [Fact]
        public void ErrorsAndExceptionsMakeDebugRowsOtherLogsDoNot()
        {
            using var s = new Session();
            s.Run("click Login/enter", "wait 1");
            // The test keeps this list and reads its Count after logging, so it expects new Debug
            // rows to land in the same list.
            var rows = (IList)s.GetType("cn.bmob.api.BmobUnity").GetMethod("Rows").Invoke(null, new object[] { "Debug" });
            int before = rows.Count;
            s.Call("UnityEngine.Debug", "Log", new string[0], "只是一条日志");
            s.Call("UnityEngine.Debug", "LogWarning", new string[0], "一条警告");
            // Plain logs and warnings add no row.
            Assert.Equal(before, rows.Count);
            s.Call("UnityEngine.Debug", "LogError", new string[0], "出错了");
            s.Call("UnityEngine.Debug", "LogException", new string[0], new InvalidOperationException("异常了"));
            // LogError and LogException add one row each, in call order.
            Assert.Equal(before + 2, rows.Count);
            var row = (IDictionary)rows[before];
            Assert.Equal("出错了", row["condition"]);
            // Each row carries the game's version and a non-empty stack trace; an exception row's
            // condition begins with its type name and message.
            Assert.Equal("ver:1.5", row["ver"]);
            Assert.False(string.IsNullOrEmpty((string)row["stackTrace"]));
            Assert.StartsWith("InvalidOperationException: 异常了", (string)((IDictionary)rows[before + 1])["condition"]);
        }
    }
}
