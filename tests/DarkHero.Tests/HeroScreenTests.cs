/*
 * Drives the game through its screens: Session.Run takes script steps (click a path, type into a
 * field, wait some seconds, screen) and returns the screen as text, which the tests search for
 * titles, popups and numbered buttons. Enter presses the login button and waits two seconds, so
 * every test starts in the hero hut. Passing a first session's DataPath to Enter starts the game
 * again on the same saved data, which is how the tests check that a choice was kept. Field reads a
 * table value from the saved data for checks the screen does not show.
 */
using System.Collections;
using Xunit;

namespace DarkHero.Tests
{
    /// <summary>The hero hut and the hero screens, gift codes and the top bar.</summary>
    public class HeroScreenTests
    {
        /// <summary>
        /// A first start passes no folder; passing a session's DataPath reopens that session's
        /// saved data.
        /// </summary>
        static Session Enter(string folder = null)
        {
            var s = new Session(folder);
            s.Run("click Login/enter", "wait 2");
            return s;
        }

        static string Field(Session s, string table, string field)
        {
            // Returns the value as text, so the tests compare with strings such as "100".
            return Session.Get(s.Table(table), field).ToString();
        }

        [Fact]
        public void FirstEntryCreatesTheFivePresetHeroesOnce()
        {
            string folder;
            using (var s = Enter())
            {
                folder = s.DataPath;
                // The five presets sit at indexes 0–4 and the custom slot at 5; the hut opens with
                // 钟馗 selected.
                string hut = s.Screen();
                Assert.Contains("title: 英雄小屋", hut);
                Assert.Contains("[0]: 钟馗 | 人族", hut);
                Assert.Contains("[4]: 敖丙 | 龙族", hut);
                Assert.Contains("[5]: 自定义 | 空白存档", hut);
                Assert.Contains("Label_Popup: 选择英雄钟馗", hut);
                Assert.Equal(5, ((IList)s.Call("DBManager", "GetTableList", new[] { "HeroTable" }, "HeroTable")).Count);
                // Hero 0 is playable from the start, so its button 29 offers an adventure.
                Assert.Contains("[29]: 冒险 | 开始旅程", s.Run("click Heros/hero/0", "screen"));
            }
            // Reopening the same folder must not add a second set of heroes, and hero 1 is still
            // locked behind 100 jade.
            using var again = Enter(folder);
            Assert.Equal(5, ((IList)again.Call("DBManager", "GetTableList", new[] { "HeroTable" }, "HeroTable")).Count);
            Assert.Contains("[29]: 解锁 | 玉石x100", again.Run("click Heros/hero/1", "screen"));
        }

        [Fact]
        public void HeroScreensTalentsSpellsTreasuresAndPaging()
        {
            using var s = Enter();
            string hero = s.Run("click Heros/hero/0", "screen");
            Assert.Contains("title: 钟馗 | 人族", hero);
            Assert.Contains("[1]: 攻击 | 4(0)", hero);
            Assert.Contains("[24]: 20 | 民兵", hero);
            // Row 24 holds the 20 militia that the swap test later moves.
            Assert.Contains("所有队伍攻击+4", s.Run("click Hero/solider/1", "screen"));

            // Hero buttons 12, 13 and 14 open the talent, spell and treasure screens, and 25 on
            // the first two goes back to the hero.
            string talents = s.Run("click Hero/solider/12", "click Talents/talent/0", "screen");
            Assert.Contains("[0]: 攻击 | 初级", talents);
            Assert.Contains("Label_Popup: 英雄攻击+2", talents);
            Assert.Contains("[0]: 骑术 | 初级", s.Run("click Talents/talent/28", "screen"));

            // the spell text scales with the hero's intelligence: 哪吒 2, 钟馗 1
            string spells = s.Run("click Talents/talent/25", "click Hero/solider/13", "click Magics/magic/0", "screen");
            Assert.Contains("title: 法术 | 哪吒", spells);
            Assert.Contains("造成20点火系伤害", spells);
            // After Magics/magic/26 the same spell reads 10: 20 at intelligence 2 and 10 at 1 is
            // ten fire damage per point.
            Assert.Contains("造成10点火系伤害", s.Run("click Magics/magic/26", "click Magics/magic/0", "screen"));

            string treasures = s.Run("click Magics/magic/25", "click Hero/solider/14", "screen");
            Assert.Contains("title: 宝物 | 钟馗", treasures);
            Assert.Contains("[27]: 主页 | 英雄小屋", treasures);
            // Button 27 on the treasure screen leads straight back to the hut.
            Assert.Contains("title: 英雄小屋", s.Run("click Treasures/treasure/27", "screen"));
        }

        [Fact]
        public void UnlockNezhaWithTheJadeOfAGiftCode()
        {
            using var s = Enter();
            // Button 26 opens the gift-code box; the claim leaves exactly the 100 jade the unlock
            // needs.
            s.Run("click Heros/hero/26", "type Input/text JADE2026", "click Input/get", "click Input/close");
            Assert.Equal("100", Field(s, "UserTable", "diamondNum"));

            string ask = s.Run("click Heros/hero/1", "click Hero/solider/29", "screen");
            // Button 29 on a locked hero first asks to spend 100 jade.
            Assert.Contains("Button_ConfirmWindow: 消耗100玉石 | 解锁哪吒", ask);
            // a tap elsewhere closes the offer: still locked
            Assert.Contains("[29]: 解锁 | 玉石x100", s.Run("click Hero/solider/1", "screen"));

            // Confirming spends all 100 jade and turns button 29 into the adventure button, which
            // the reopened game still shows.
            string done = s.Run("click Hero/solider/29", "click Button_ConfirmWindow", "screen");
            Assert.Contains("Label_Popup: 成功解锁!哪吒", done);
            Assert.Contains("[29]: 冒险 | 开始旅程", done);
            Assert.Equal("0", Field(s, "UserTable", "diamondNum"));

            using var again = Enter(s.DataPath);
            Assert.Contains("[29]: 冒险 | 开始旅程", again.Run("click Heros/hero/1", "screen"));
        }

        [Fact]
        public void TwoSitesSwapAndStaySwapped()
        {
            using var s = Enter();
            // Button 27 opens the troop sites, which are chosen with two taps.
            s.Run("click Heros/hero/0", "click Hero/solider/27");
            // the same site twice only deselects it
            Assert.Contains("[24]: 20 | 民兵", s.Run("click Array/site/9", "click Array/site/9", "screen"));
            // Tapping 9 then 7 swaps them: the militia move from row 24 to row 22.
            string swapped = s.Run("click Array/site/9", "click Array/site/7", "screen");
            Assert.Contains("[22]: 20 | 民兵", swapped);
            Assert.DoesNotContain("[24]: 20 | 民兵", swapped);

            using var again = Enter(s.DataPath);
            Assert.Contains("[22]: 20 | 民兵", again.Run("click Heros/hero/0", "screen"));
        }

        [Fact]
        public void GiftCodesAndTheirChecks()
        {
            using var s = Enter();
            s.Run("click Heros/hero/26");
            // An empty code is refused with a prompt.
            Assert.Contains("Label_Popup_Probe: 请输入礼包码", s.Run("click Input/get", "screen"));
            Assert.Contains("领取成功获得100玉石", s.Run("type Input/text JADE2026", "click Input/get", "screen"));
            // A code can be claimed only once, and an unknown code is refused.
            Assert.Contains("Label_Popup_Probe: 已经领取过了", s.Run("type Input/text JADE2026", "click Input/get", "screen"));
            Assert.Contains("Label_Popup_Probe: 奖品码不存在!", s.Run("type Input/text NOPE2026", "click Input/get", "screen"));
            Assert.Contains("领取成功获得50能源 | (当前拥有50点能源)", s.Run("type Input/text ENERGY2026", "click Input/get", "screen"));
            // The refused attempts added nothing: only the one jade claim and the one energy claim
            // are stored.
            Assert.Equal("100", Field(s, "UserTable", "diamondNum"));
            Assert.Equal("50", Field(s, "UserTable", "energy"));
        }

        [Fact]
        public void MusicMuteIsKeptAcrossARestart()
        {
            using var s = Enter();
            // Besides greying the button, muting must set AudioListener.volume to 0.
            string muted = s.Run("click Common/music", "wait 1.2", "screen");
            Assert.Contains("music (grayed)", muted);
            Assert.Contains("Label_Popup: 关闭音乐", muted);
            Assert.Equal(0f, (float)s.GetType("UnityEngine.AudioListener").GetProperty("volume").GetValue(null));

            // After the restart the saved mute is applied before any click, and unmuting brings
            // the volume back to 1.
            using var again = Enter(s.DataPath);
            Assert.Contains("music (grayed)", again.Screen());
            Assert.Equal(0f, (float)again.GetType("UnityEngine.AudioListener").GetProperty("volume").GetValue(null));
            string on = again.Run("click Common/music", "wait 1.2", "screen");
            Assert.Contains("Label_Popup: 打开音乐", on);
            Assert.DoesNotContain("music (grayed)", on);
            Assert.Equal(1f, (float)again.GetType("UnityEngine.AudioListener").GetProperty("volume").GetValue(null));
        }

        [Fact]
        public void AutoBattleAndSpeedCycleAndAreSaved()
        {
            using var s = Enter();
            // Auto battle starts off, shown greyed.
            Assert.Contains("auto (grayed)", s.Screen());
            string auto = s.Run("click Common/auto", "screen");
            Assert.Contains("Label_Popup: 开启自动战斗", auto);
            Assert.DoesNotContain("auto (grayed)", auto);
            // Each click moves the speed one step in x1, x2, x3, x1: the fourth, unchecked click
            // leaves x2, which the restart must find.
            Assert.Contains("speed: x2", s.Run("click Common/speed", "screen"));
            Assert.Contains("Label_Popup: 3倍速", s.Run("click Common/speed", "screen"));
            Assert.Contains("speed: x1", s.Run("click Common/speed", "screen"));
            s.Run("click Common/speed");

            using var again = Enter(s.DataPath);
            string kept = again.Screen();
            Assert.Contains("speed: x2", kept);
            Assert.DoesNotContain("auto (grayed)", kept);
            // Auto is still on after the restart, so the next click turns it off.
            Assert.Contains("Label_Popup: 关闭自动战斗", again.Run("click Common/auto", "screen"));
        }

        [Fact]
        public void AsideLogAndTheEasyAndHardBuffChips()
        {
            using var s = Enter();
            // No buff chip exists in the hut before a run.
            Assert.DoesNotContain("buff0", s.Screen());
            // Starts a preset run with hero 0 and taps the first chip, which reads easy.
            string run = s.Run("click Heros/hero/0", "click Hero/solider/29", "wait 3", "click Common/buffs/0", "screen");
            Assert.Contains("新的旅程，能否带来新的收获?", run);
            Assert.Contains("buff0: 易", run);
            Assert.Contains("Label_Popup: 容易难度:使用预设英雄冒险", run);
            // gate 31: the enemies grow stronger, a second chip
            for (int i = 0; i < 30; i++) s.Call("DataManager", "NextMap", new string[0]);
            string strong = s.Run("click Common/buffs/1", "screen");
            Assert.Contains("buff1: 强敌", strong);
            Assert.Contains("Label_Popup: 敌人越来越强大了; | 已强化1层,敌军攻防共提升1次", strong);

            using var hard = Enter();
            // Slot 5 asks for a name first; a custom run gets the hard chip, whose text says
            // enemies cast spells.
            string custom = hard.Run("click Heros/hero/5", "type InputName/text 阿强", "click InputName/get", "wait 3", "click Common/buffs/0", "screen");
            Assert.Contains("buff0: 难", custom);
            Assert.Contains("困难难度:使用自定义英雄冒险,敌人会施放法术", custom);
        }
    }
}
