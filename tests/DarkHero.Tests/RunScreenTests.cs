/*
 * Tests for the screens met during a run, each reached by clicks and checked against Screen text.
 * CustomRun starts a run with the custom hero 阿飞, and EasyRun comes from Session. Explore moves to
 * the next map through DataManager.NextMap and probes tiles by reflection, and Reach repeats
 * Explore until a wanted building opens with enough gold. Item indexes are read from the screen
 * with regexes or Item, so the tests follow whatever random offers appear rather than fixed
 * positions. Gold parses the "gold:" line, and costs are checked as the difference between two
 * reads.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace DarkHero.Tests
{
    using static Session;

    /// <summary>The screens of a run: contract, tavern, treasure house, talents, soldiers, 10× draw, mana.</summary>
    public class RunScreenTests
    {
        static Session CustomRun()
        {
            var s = new Session();
            // Hero 5 asks for a name, and the wait of 3 lets the first map appear before the
            // session is returned.
            s.Run("click Login/enter", "wait 2", "click Heros/hero/5", "wait 1", "type InputName/text 阿飞", "click InputName/get", "wait 3");
            return s;
        }

        /// <summary>The next map, explored with the game's own DataManager.NextMap / ProbeTile on every tile it can reach but taverns and treasure houses.</summary>
        static void Explore(Session s, bool probe = true)
        {
            // userData is a static field of DataManager. Is calls one of its boolean methods with
            // a tile index.
            var ud = s.GetType("DataManager").GetField("userData").GetValue(null);
            bool Is(string method, int tile) => (bool)ud.GetType().GetMethod(method).Invoke(ud, new object[] { tile });
            s.Call("DataManager", "NextMap", new string[0]);
            // With probe false the map is only created, not explored; Reach uses this for the maps
            // before skip.
            if (!probe) return;
            // The passes are repeated so that tiles next to ones probed in an earlier pass get
            // their turn; t runs over indexes 0 to 24. Exchange and treasure-box tiles are skipped
            // so they are left for the tests to click.
            for (int pass = 0; pass < 4; pass++)
                for (int t = 0; t < 25; t++)
                    if (!Is("IsExchange", t) && !Is("IsTreasureBox", t)) s.Call("DataManager", "ProbeTile", new string[0], t);
            // Probing brings up the new-day card, which is closed here so later clicks reach the
            // map.
            s.Run("wait 1", "click NewDay/close", "wait 0.3");
        }

        /// <summary>Explores maps (past gate 10 when `skip` is 9) until, with at least `gold`, a tile `name` opens its view when clicked; returns the tile index.</summary>
        static string Reach(Session s, string name, string title, int skip = 9, int gold = 0)
        {
            // At most 30 maps are tried before the test fails.
            for (int map = 0; map < 30; map++)
            {
                // Maps before skip are neither probed nor searched: with skip 9 the search starts
                // on the tenth map, while skip 0 searches from the first.
                Explore(s, map >= skip);
                if (map < skip) continue;
                string screen = s.Screen();
                var m = Regex.Match(screen, @"\[(\d+)\]: " + name + "\n");
                // The click happens only when the item is listed and gold is high enough. The
                // title must then show, because a listed building can still refuse to open, as a
                // treasure house does once its two boxes are used.
                if (m.Success && Gold(screen) >= gold && s.Run("click BigMap/tile/" + m.Groups[1].Value, "wait 1", "screen").Contains("title: " + title + "\n")) return m.Groups[1].Value;
            }
            throw new Xunit.Sdk.XunitException(name + " not reached");
        }

        /// <summary>
        /// A screen without a gold line gives an empty group, and int.Parse throws.
        /// </summary>
        static int Gold(string screen) => int.Parse(Regex.Match(screen, @"gold: (\d+)").Groups[1].Value);

        [Fact]
        public void PickTroopsAtContractTiles()
        {
            using var s = CustomRun();
            string tile = Item(s.Screen(), "二级契约");
            string screen = s.Run("click BigMap/tile/" + tile, "wait 1", "screen");
            Assert.Contains("title: 配置队伍", screen);
            Assert.Contains("[29]: 确定 | 未选择", screen);

            Assert.Contains("Label_Popup: 请选择一个队伍", s.Run("click Contract/contract/29", "wait 0.3", "screen"));
            // A 仙族 troop cannot be picked while it is locked.
            Assert.Contains("Label_Popup: 未解锁哪吒", s.Run("click Contract/contract/" + Item(screen, @"\S+ \| 仙族"), "wait 0.3", "screen"));
            Assert.Contains("[29]: 确定 | 弓手", s.Run("click Contract/contract/" + Item(screen, @"弓手 \| 人族"), "wait 0.3", "screen"));
            screen = s.Run("click Contract/contract/29", "wait 1", "screen");
            Assert.Contains("契约之地", screen);
            Assert.Contains("行动力 | 8/3", screen);

            // the second contract: the troop already picked is listed apart (last items), a level-3 troop joins
            screen = s.Run("click BigMap/tile/" + Item(screen, "三级契约"), "wait 1", "screen");
            // The troop picked at the first contract is listed last, at item 24.
            Assert.Contains("[24]: 弓手 | 人族", screen);
            s.Run("click Contract/contract/" + Item(screen, @"刀客 \| 人族"), "wait 0.3", "click Contract/contract/29", "wait 1");
            screen = s.Run("click BigMap/tile/29", "wait 1", "click TalentGet/talent/27", "wait 1", "screen");
            // The new 刀客 starts at 0 next to the 15 弓手.
            Assert.Contains("[23]: 0 | 刀客", screen);
            Assert.Contains("[24]: 15 | 弓手", screen);
        }

        [Fact]
        public void HireMercenariesAndRefreshTheTavern()
        {
            using var s = EasyRun();
            // 100000 gold is asked for so every offer can be paid.
            Reach(s, "酒馆", "酒楼", gold: 100000);
            string screen = s.Screen();
            Assert.Contains("title: 酒楼", screen);
            Assert.Contains("Label_Popup: 请选择一个游侠", s.Run("click Exchange/exchange/29", "wait 0.3", "screen"));

            // a new type joins as a mercenary, an owned type grows; each costs what its offer says
            string newType = Item(screen, @"\d+ \| \S+ \| \d+铜钱\n(?!      race: 已上阵)");
            // The groups are the offered count, the troop name and the cost.
            var offer = Regex.Match(screen, @"\[" + newType + @"\]: (\d+) \| (\S+) \| (\d+)铜钱");
            int gold = Gold(screen);
            // with no talent, treasure or price day event an offer costs the troops' list price
            var exchange = (System.Collections.IList)Get(s.Table("MapTable"), "exchange");
            var gameConfig = s.GetType("DataManager").GetField("gameConfig").GetValue(null);
            // The exchange list holds the offered troop ids, and GetSoliderConfigBySysId gives
            // that troop's config. For example, a list price of 5 for an offer of 20 troops must
            // read 100铜钱.
            var config = gameConfig.GetType().GetMethod("GetSoliderConfigBySysId").Invoke(gameConfig, new[] { exchange[int.Parse(newType)] });
            Assert.Equal((int)Get(config, "price") * int.Parse(offer.Groups[1].Value), int.Parse(offer.Groups[3].Value));
            Assert.Contains("[29]: 招募 | " + offer.Groups[3].Value + "铜钱", s.Run("click Exchange/exchange/" + newType, "wait 0.3", "screen"));
            screen = s.Run("click Exchange/exchange/29", "wait 1", "screen");
            Assert.Contains(offer.Groups[2].Value + "+" + offer.Groups[1].Value, screen);
            Assert.Contains("gold: " + (gold - int.Parse(offer.Groups[3].Value)), screen);
            // A bought offer leaves the list.
            Assert.DoesNotMatch(@"\[" + newType + @"\]: \d+ \| ", screen);
            // Without the negation, the same pattern finds an offer for a type the army already
            // has.
            string owned = Item(screen, @"\d+ \| \S+ \| \d+铜钱\n      race: 已上阵");
            offer = Regex.Match(screen, @"\[" + owned + @"\]: (\d+) \| (\S+) \| (\d+)铜钱");
            screen = s.Run("click Exchange/exchange/" + owned, "wait 0.3", "click Exchange/exchange/29", "wait 1", "screen");
            Assert.Contains(offer.Groups[2].Value + "+" + offer.Groups[1].Value, screen);
            Assert.DoesNotMatch(@"\[" + owned + @"\]: \d+ \| ", screen);

            // refresh: 1 jade or 10000 gold gives five new offers
            gold = Gold(screen);
            screen = s.Run("click Exchange/exchange/28", "wait 0.3", "screen");
            Assert.Contains("select1: 玉石 | 1玉石", screen);
            Assert.Contains("select2: 铜钱 | 10000铜钱", screen);
            screen = s.Run("click Component_Select2Window/select2", "wait 1", "screen");
            Assert.Contains("gold: " + (gold - 10000), screen);
            Assert.Equal(5, Regex.Matches(screen, @"\[[0-4]\]: \d+ \| ").Count);
            // The jade refresh leaves gold unchanged, so the expected gold is still the amount
            // after the 10000 refresh.
            screen = s.Run("click Component_Select2Window/select1", "wait 1", "screen");
            Assert.Contains("gold: " + (gold - 10000), screen);
            Assert.Equal(5, Regex.Matches(screen, @"\[[0-4]\]: \d+ \| ").Count);

            // a thief leaves the hero without gold: the buy button says so, buying is refused
            s.Call("DataManager", "StealGold", new string[0], 999999);
            screen = s.Run("click Exchange/exchange/0", "wait 0.3", "screen");
            Assert.Contains("[29]: 招募 | 铜钱不足", screen);
            Assert.Contains("Label_Popup: 铜钱不足!", s.Run("click Exchange/exchange/29", "wait 0.3", "screen"));
            // After the refused buy, all five offers are still listed.
            Assert.Equal(5, Regex.Matches(s.Screen(), @"\[[0-4]\]: \d+ \| ").Count);
        }

        [Fact]
        public void OpenTwoBoxesAtTheTreasureHouse()
        {
            using var s = EasyRun();
            string tile = Reach(s, "藏宝阁", "藏宝阁");
            string screen = s.Screen();
            Assert.Contains("title: 藏宝阁", screen);
            Assert.Equal(25, Regex.Matches(screen, @"\]: 宝箱\(\d+\)").Count);

            // Box labels count from 1, so box index 3 is 宝箱(4).
            Assert.Contains("Button_ConfirmWindow2: 宝箱(4) | 免费开启", s.Run("click Boxs/box/3", "wait 0.3", "screen"));
            screen = s.Run("click Button_ConfirmWindow2", "wait 1", "screen");
            Assert.Contains("Label_Popup_Probe: 打开宝箱(4)", screen);
            Assert.DoesNotContain("]: 宝箱(4)", screen);

            // the second box: 1 jade or a rewarded video (the SDK answers with a reward)
            screen = s.Run("click Boxs/box/0", "wait 0.3", "screen");
            Assert.Contains("select1: 玉石 | 消耗1个", screen);
            Assert.Contains("select2: 广告 | 观看视频 | 免费获取", screen);
            screen = s.Run("click Component_Select2Window/select2", "wait 1", "screen");
            Assert.Contains("Label_Popup_Probe: 打开宝箱(1)", screen);
            // Two boxes have been opened, so 23 of the 25 remain.
            Assert.Equal(23, Regex.Matches(screen, @"\]: 宝箱\(\d+\)").Count);

            Assert.Contains("Label_Popup: 你已经打开两个宝箱了 | 下次有缘再来吧", s.Run("click Boxs/box/1", "wait 0.3", "screen"));
            // Item 25 closes the treasure house. The tile then refuses to open again, and no Boxs
            // screen is shown.
            screen = s.Run("click Boxs/box/25", "wait 1", "click BigMap/tile/" + tile, "wait 0.3", "screen");
            Assert.Contains("Label_Popup: 藏宝阁的大门紧紧地关闭着", screen);
            Assert.DoesNotContain("\nBoxs\n", screen);

            // the next treasure house: free again, the second box for 1 jade
            Reach(s, "藏宝阁", "藏宝阁", 0);
            string box = Item(s.Screen(), @"宝箱\(\d+\)\n");
            Assert.Contains("免费开启", s.Run("click Boxs/box/" + box, "wait 0.3", "screen"));
            s.Run("click Button_ConfirmWindow2", "wait 1");
            box = Item(s.Screen(), @"宝箱\(\d+\)\n");
            s.Run("click Boxs/box/" + box, "wait 0.3");
            screen = s.Run("click Component_Select2Window/select1", "wait 1", "screen");
            // The box opened with jade is named by its index plus 1.
            Assert.Contains("Label_Popup_Probe: 打开宝箱(" + (int.Parse(box) + 1) + ")", screen);
            Assert.Contains("Label_Popup: 你已经打开两个宝箱了 | 下次有缘再来吧", s.Run("click Boxs/box/" + Item(screen, @"宝箱\(\d+\)\n"), "wait 0.3", "screen"));
        }

        [Fact]
        public void RerollAndLearnATalent()
        {
            using var s = CustomRun();
            string screen = s.Run("click BigMap/tile/29", "wait 1", "screen");
            Assert.Contains("title: 学习天赋 | 剩余1点", screen);
            Assert.Contains("[29]: 学习 | 确定选择", screen);
            Assert.Contains("Label_Popup: 请选择一个天赋", s.Run("click TalentGet/talent/29", "wait 0.3", "screen"));

            // reroll the five offers for 1 jade, then for a rewarded video
            string Offer(string scr) => Regex.Match(scr, @"talent\n(.|\n)*?\[25\]").Value;
            string before = Offer(screen);
            Assert.Contains("select2: 广告 | 观看视频 | 免费获取", s.Run("click TalentGet/talent/28", "wait 0.3", "screen"));
            string afterJade = Offer(s.Run("click Component_Select2Window/select1", "wait 1", "screen"));
            Assert.NotEqual(before, afterJade);
            Assert.Equal(5, Regex.Matches(afterJade, @"\]: \S+ \| 初级").Count);
            s.Run("click TalentGet/talent/28", "wait 0.3");
            screen = s.Run("click Component_Select2Window/select2", "wait 1", "screen");
            Assert.NotEqual(afterJade, Offer(screen));

            string talent = Regex.Match(screen, @"\[0\]: (\S+) \| 初级").Groups[1].Value;
            screen = s.Run("click TalentGet/talent/0", "wait 0.3", "click TalentGet/talent/29", "wait 1", "screen");
            Assert.Contains("Label_Popup: 已习得初级" + talent, screen);
            Assert.Contains("[12]: 天赋 | 已学1种", screen);
            // With the one point spent, the hero screen no longer shows "天赋点!".
            Assert.DoesNotContain("天赋点!", s.Run("click Hero/solider/25", "wait 1", "screen"));
        }

        [Fact]
        public void UpgradeSoldiersAndDismissAMercenary()
        {
            using var s = EasyRun();
            Reach(s, "酒馆", "酒楼", gold: 100000);
            // A new-type mercenary is bought, the tavern is closed with 25, and tile 29 opens the
            // hero screen.
            string screen = s.Run("click Exchange/exchange/" + Item(s.Screen(), @"\d+ \| \S+ \| \d+铜钱\n(?!      race: 已上阵)"), "wait 0.3", "click Exchange/exchange/29", "wait 1",
                "click Exchange/exchange/25", "wait 1", "click BigMap/tile/29", "wait 1", "screen");
            // If the talent screen comes up first, item 27 closes it.
            if (screen.Contains("\nTalentGet\n")) screen = s.Run("click TalentGet/talent/27", "wait 1", "screen");

            // 民兵 from level 1 to the maximum 10, each level for its price
            screen = s.Run("click Hero/solider/" + Item(screen, @"\d+ \| 民兵"), "wait 1", "screen");
            Assert.Contains("title: 民兵 | 1级", screen);
            // Each pass reads the price shown before clicking and expects gold to drop by exactly
            // that price, taking 民兵 from level 2 up to 10.
            for (int level = 2; level <= 10; level++)
            {
                string price = Regex.Match(screen, @"\[29\]: 升级 \| (\d+)铜钱").Groups[1].Value;
                int gold = Gold(screen);
                screen = s.Run("click Solider/property/29", "wait 0.6", "screen");
                Assert.Contains("Label_Popup: 民兵已升级至" + level + "级", screen);
                Assert.Contains("gold: " + (gold - int.Parse(price)), screen);
            }
            Assert.Contains("Label_Popup: 民兵已达最大等级", s.Run("click Solider/property/29", "wait 0.3", "screen"));

            // the mercenary: dismissed after a confirmation
            screen = s.Run("click Solider/property/25", "wait 1", "screen");
            // The lookahead skips 民兵 and 弓手, so the item found is the mercenary hired above.
            string mercenary = Item(screen, @"\d+ \| (?!民兵|弓手)\S+\n");
            screen = s.Run("click Hero/solider/" + mercenary, "wait 1", "screen");
            Assert.Contains("[29]: 解散 | 移除队伍", screen);
            Assert.Contains("Button_ConfirmWindow: 解散队伍", s.Run("click Solider/property/29", "wait 0.3", "screen"));
            screen = s.Run("click Button_ConfirmWindow", "wait 1", "click Solider/property/25", "wait 1", "screen");
            Assert.DoesNotMatch(@"\[" + mercenary + @"\]: \d+ \| ", screen);

            // 弓手 without gold
            s.Call("DataManager", "StealGold", new string[0], 999999);
            screen = s.Run("click Hero/solider/" + Item(screen, @"\d+ \| 弓手"), "wait 1", "click Solider/property/29", "wait 0.3", "screen");
            Assert.Contains("Label_Popup: 铜钱不足!", screen);
            // The refused upgrade leaves 弓手 at level 1.
            Assert.Contains("title: 弓手 | 1级", screen);
        }

        [Fact]
        public void DrawTenTroopsForJadeOrGold()
        {
            using var s = EasyRun();
            string screen = s.Run("click BigMap/tile/29", "wait 1", "screen");
            // Count reads the number shown in front of a troop name.
            int Count(string scr, string name) => int.Parse(Regex.Match(scr, @"\]: (\d+) \| " + name).Groups[1].Value);
            int archers = Count(screen, "弓手"), militia = Count(screen, "民兵");

            screen = s.Run("click Hero/solider/29", "wait 0.3", "screen");
            Assert.Contains("select1: 玉石 | 10玉石", screen);
            Assert.Contains("select2: 铜钱 | 100000铜钱", screen);
            for (int draw = 0; draw < 2; draw++)
            {
                // The choice window stays open after a draw, so select1 is clicked again without
                // reopening it.
                screen = s.Run("click Component_Select2Window/select1", "wait 1", "screen");
                var popups = Regex.Matches(screen, "Label_Popup_Probe: 玉石10连抽(.*)");
                // The last popup line is taken as this draw's result; its "弓手+8" and "民兵+12"
                // entries are added to the expected counts.
                string popup = popups[popups.Count - 1].Groups[1].Value;
                archers += 8 * Regex.Matches(popup, @"弓手\+8").Count;
                militia += 12 * Regex.Matches(popup, @"民兵\+12").Count;
                Assert.Equal(archers, Count(screen, "弓手"));
                Assert.Equal(militia, Count(screen, "民兵"));
            }

            screen = s.Run("click Component_Select2Window/select2", "wait 0.3", "screen");
            // 5000 gold is short of the 100000 draw, so it is refused and the counts stay the
            // same.
            Assert.Contains("Label_Popup: 铜钱不足!", screen);
            Assert.Contains("gold: 5000", screen);
            Assert.Equal(militia, Count(screen, "民兵"));

            // richer after exploring a few maps: the draw for 100000 gold
            s.Run("click Hero/solider/25", "wait 1");
            // Up to 20 more maps are explored until gold reaches 100000.
            for (int i = 0; i < 20 && Gold(s.Screen()) < 100000; i++) Explore(s);
            screen = s.Run("click BigMap/tile/29", "wait 1", "screen");
            if (screen.Contains("\nTalentGet\n")) screen = s.Run("click TalentGet/talent/27", "wait 1", "screen");
            int gold = Gold(screen);
            militia = Count(screen, "民兵");
            screen = s.Run("click Hero/solider/29", "wait 0.3", "click Component_Select2Window/select2", "wait 1", "screen");
            Assert.Contains("gold: " + (gold - 100000), screen);
            // The gold draw's popup also begins with "玉石10连抽". Every "民兵+n" on that line is added.
            foreach (Match m in Regex.Matches(Regex.Match(screen, "Label_Popup_Probe: 玉石10连抽(.*)").Value, @"民兵\+(\d+)")) militia += int.Parse(m.Groups[1].Value);
            Assert.Equal(militia, Count(screen, "民兵"));
        }

        [Fact]
        public void RefillMana()
        {
            using var s = CustomRun();
            // 知识 raises the maximum (10 per point): learning it leaves the mana below the maximum
            string LearnKnowledge()
            {
                string scr = s.Run("click BigMap/tile/29", "wait 1", "screen");
                // Offers are rerolled with jade up to 40 times until 知识 is among them, then it is
                // learned.
                for (int i = 0; i < 40 && !Regex.IsMatch(scr, @"\]: 知识 \| 初级"); i++)
                    scr = s.Run("click TalentGet/talent/28", "wait 0.3", "click Component_Select2Window/select1", "wait 1", "screen");
                return s.Run("click TalentGet/talent/" + Item(scr, @"知识 \| 初级"), "wait 0.3", "click TalentGet/talent/29", "wait 1", "screen");
            }
            // The maximum rises to 30 while the current mana stays at 10, so the refill of 20
            // brings it to 30/30.
            Assert.Contains("[5]: 法力值 | 10/30(1)", LearnKnowledge());
            string screen = s.Run("click Hero/solider/5", "wait 0.3", "screen");
            Assert.Contains("Component_Select2Window\n  title: 恢复20点法力值", screen);
            Assert.Contains("select1: 玉石 | (消耗1个)", screen);
            Assert.Contains("select2: 广告 | 观看视频 | 免费回复", screen);
            Assert.Contains("[5]: 法力值 | 30/30(1)", s.Run("click Component_Select2Window/select2", "wait 1", "screen"));
            Assert.Contains("Label_Popup: 法力值已满无需恢复!", s.Run("click Hero/solider/5", "wait 0.3", "screen"));

            // another custom hero, refilled for jade
            s.Run("click Hero/solider/25", "wait 1", "click BigMap/tile/25", "wait 0.3", "click Button_ConfirmWindow", "wait 2", "click ReportData/close", "wait 1",
                "click Heros/hero/6", "wait 1", "type InputName/text 阿二", "click InputName/get", "wait 3");
            Assert.Contains("[5]: 法力值 | 10/30(1)", LearnKnowledge());
            s.Run("click Hero/solider/5", "wait 0.3");
            Assert.Contains("[5]: 法力值 | 30/30(1)", s.Run("click Component_Select2Window/select1", "wait 1", "screen"));
        }
    }
}
