/*
 * Drives the dress-up window end to end: each test builds a save folder with Save, starts the game
 * from it through GameRun, sends touch and wait commands, and matches text in the screen dump, the
 * log or the saved avatar data. Save starts from one first-boot save made lazily and shared by
 * every test, and copies it into a fresh folder before editing, so tests never write into each
 * other's data. DressUp is the common path from that folder to the open window.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // The dress-up window, opened from the island's Avatar button.
    public class AvatarTests
    {
        /// <summary>
        /// Lazy runs the first boot at most once per test process, when Save first asks for it; its
        /// default mode makes other threads wait for that same folder rather than boot again.
        /// </summary>
        static readonly System.Lazy<string> s_Start = new System.Lazy<string>(() =>
        {
            using (var run = new GameRun()) return run.ToIsland().Persistent;
        });

        // Copies the save of a first boot, then writes the chef level, coins, diamonds, the level tutorials seen and the
        // map 1 levels passed (1-01 to 1-lastLevel) into it, and, dressed, the red apron, the ponytail and the chef hat owned and worn;
        // the next run starts from there.
        static string Save(int lastLevel, int lv = 1, int coins = 0, int diamonds = 0, bool dressed = false)
        {
            // Each call gets its own temporary folder, so the edits below never reach the shared
            // first-boot save.
            string folder = Directory.CreateTempSubdirectory("game-").FullName;
            foreach (string file in Directory.GetFiles(s_Start.Value)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return GameRun.Edit(folder, save =>
            {
                JsonNode currency = save["currency"];
                currency["_lv"] = lv;
                currency["_coins"] = coins;
                currency["_diamonds"] = diamonds;
                save["guide"]["_steps"] = new JsonArray(91, 96);
                // Levels are counted from 100: Save(102) passes 2 to GameRun.Map and Save(103)
                // passes 3, while Save(0) gives -100, clamped to 0, so no level is passed.
                save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, Math.Max(0, lastLevel - 100), 1, 0));
                // Dressed sets the worn clothes and hair to id 2 and the worn adornments to the
                // list [1], and the owned lists to [2], [2] and [1], so all three items are both
                // worn and owned.
                if (dressed)
                    foreach (string key in new[] { "_clothes", "_hair", "_adorns", "_csowned", "_hsowned", "_asowned" })
                        save["avatar"][key] = key == "_clothes" || key == "_hair" ? 2 : new JsonArray(key == "_csowned" || key == "_hsowned" ? 2 : 1);
            });
        }

        /// <summary>
        /// The caller owns and disposes the returned run; the one-second wait gives the window time
        /// to open before the first screen dump.
        /// </summary>
        static GameRun DressUp(string folder, System.Collections.Generic.Dictionary<string, string> settings = null)
        {
            var run = new GameRun(folder, settings: settings);
            run.ToIsland().Do("touch Avatar", "wait 1");
            return run;
        }

        static JsonNode Avatar(GameRun run)
        {
            return run.Saved()["avatar"];
        }

        /// <summary>
        /// Each element is cast to int and joined with commas, so [2] gives "2" and an empty list
        /// gives an empty string.
        /// </summary>
        static string Ids(JsonNode list) { return string.Join(",", list.AsArray().Select(n => (int)n)); }

        /// <summary>
        /// A fresh run has no level passed, so touching Avatar only shows the unlock hint;
        /// Save(102) passes two levels of map 1 and the same touch opens the window with clothes_1
        /// and hair_1 worn and owned.
        /// </summary>
        [Fact]
        public void TheWindowOpensOnceTheGlobalsLevelIsPassedWithTheHintBefore()
        {
            using (var run = new GameRun())
            {
                run.ToIsland().Do("touch Avatar", "wait 0.5");
                string island = run.Screen();
                Assert.Matches("hint_error_font\\(Clone\\)\\n\\s+Text text=\"Unlocks after level 1-2.\"", island);
                Assert.Matches("Avatar \\[button\\]\\n\\s+Locked", island);
                Assert.DoesNotContain("dress_up", island);
            }
            using (var run = DressUp(Save(102)))
            {
                string window = run.Screen();
                Assert.Contains("dress_up/Prefabs/dress_up", window);
                // Locked is looked for only in the dump before the first "Pop"; IndexOf gives -1
                // when there is none, and Substring then throws, failing the test.
                Assert.DoesNotContain("Locked", window.Substring(0, window.IndexOf("Pop")));
                Assert.DoesNotContain("Share [button]", window);
                Assert.Contains("WaitressGraphic(Clone) atlas=clothes_1 slots=hair_back:hair_1_back,hair_side:hair_1_side,hair_front:hair_1_front", window);
                Assert.Matches("Icon sprite=clothes_1\\n\\s+Skill text=\"Walk 0% faster\"\\n\\s+Owned text=\"Owned\"", window);
            }
        }

        /// <summary>
        /// At chef level 2 the clothes item stays locked until level 3, so its tap leaves clothes_1
        /// on, while hair_2 and adorn_1, priced in diamonds and coins, go on when tapped though not
        /// owned, and the Save button counts those two.
        /// </summary>
        [Fact]
        public void TabsListItemsLockedByChefLevelOwnedOrPricedAndATapPutsOneOn()
        {
            using (var run = DressUp(Save(102, lv: 2)))
            {
                run.Do("touch Content/Item(Clone)");
                string clothes = run.Screen();
                Assert.Matches("Icon sprite=clothes_2\\n\\s+Locked\\n\\s+Text text=\"Unlocks at chef level 3\"", clothes);
                Assert.Contains("WaitressGraphic(Clone) atlas=clothes_1 ", clothes);
                run.Do("touch Hair", "touch Content/Item(Clone)", "wait 0.5");
                string hair = run.Screen();
                Assert.Matches("Worn\\n\\s+Icon sprite=hair_2\\n\\s+Skill text=\"Walk 5% faster\"\\n\\s+Buy \\[button\\]\\n\\s+DiamondIcon\\n\\s+Price text=\"20\"", hair);
                Assert.Contains("slots=hair_back:hair_2_back,hair_side:hair_2_side,hair_front:hair_2_front", hair);
                run.Do("touch Adornment", "touch Content/Item(Clone)", "wait 0.5");
                string adorn = run.Screen();
                Assert.Matches("Icon sprite=adorn_1\\n\\s+Skill text=\"Earn 3% more coins\"\\n\\s+Buy \\[button\\]\\n\\s+CoinIcon\\n\\s+Price text=\"1000\"", adorn);
                Assert.Contains("hair_front:hair_2_front,hat_back:adorn_1_back,hat_side:adorn_1_side,hat_front:adorn_1_front", adorn);
                Assert.Matches("Save \\[button\\]\\n\\s+Count text=\"2\"", adorn);
            }
        }

        /// <summary>
        /// With 1000 coins the apron is refused: the checkout test charges 3000 coins for the apron
        /// and the 1000-coin hat together, so the apron costs 2000. With no diamonds the 20-diamond
        /// ponytail leads to the store, and the hat then takes all 1000 coins.
        /// </summary>
        [Fact]
        public void BuyingOneItemTakesItsPriceOrIsRefusedWhenShort()
        {
            using (var run = DressUp(Save(102, lv: 3, coins: 1000)))
            {
                run.Do("touch Content/Item(Clone)/Buy", "wait 0.5", "touch Button0", "wait 0.5");
                Assert.Contains("Content text=\"Not enough coins.\"", run.Screen());
                run.Do("touch Button0", "wait 0.5", "touch Hair", "touch Content/Item(Clone)/Buy", "wait 0.5", "touch Button0", "wait 1");
                Assert.Contains("store/Prefabs/store", run.Screen());
                run.Do("touch Button0", "touch Close", "wait 1", "touch Adornment", "touch Content/Item(Clone)/Buy", "wait 0.5", "touch Button0", "wait 1.5");
                string window = run.Screen();
                Assert.Matches("Coin\\n\\s+Count text=\"0\"", window);
                Assert.Matches("Worn\\n\\s+Icon sprite=adorn_1\\n\\s+Skill text=\"Earn 3% more coins\"\\n\\s+Owned", window);
                JsonNode avatar = Avatar(run);
                Assert.Equal("1", Ids(avatar["_asowned"]));
                // Both lists empty join to "", so this checks that neither the apron nor the
                // ponytail was granted.
                Assert.Equal("", Ids(avatar["_csowned"]) + Ids(avatar["_hsowned"]));
            }
        }

        // Online, the buy record on the log server lists what was owned before the buy.
        [Fact]
        public void TheBuyRecordListsWhatWasOwnedBefore()
        {
            using (var server = new TestServer())
            {
                string folder = GameRun.Edit(Save(102, lv: 3, coins: 1000), save => save["avatar"]["_hsowned"] = new JsonArray(2));
                using (var run = DressUp(folder, server.Settings()))
                    run.Do("touch Adornment", "touch Content/Item(Clone)/Buy", "wait 0.5", "touch Button0", "wait 3");
                // The using statement above disposes the run before the records are read; Single
                // fails the test unless exactly one AvataBuy record arrived.
                JsonNode buy = server.Records.Single(r => r.type == "AvataBuy").value;
                // The adornment list is [] though the hat was just bought, since the record holds
                // what was owned before; a missing field prints as empty and breaks the match.
                Assert.Equal("buy_one [] [2] []", $"{buy["status"]} {buy["cur_cloths"]?.ToJsonString()} {buy["cur_hairs"]?.ToJsonString()} {buy["cur_adorns"]?.ToJsonString()}");
            }
        }

        [Fact]
        public void SaveListsWhatIsWornAndNotOwnedThenBuyAllOwnsWearsAndKeepsIt()
        {
            string folder;
            // Wearing all three unowned items and saving lists them at checkout for 2000 + 1000 =
            // 3000 coins and 20 diamonds, leaving 5000 - 3000 = 2000 coins and 100 - 20 = 80
            // diamonds after BuyAll.
            using (var run = DressUp(Save(102, lv: 3, coins: 5000, diamonds: 100)))
            {
                run.Do("touch Content/Item(Clone)", "touch Hair", "touch Content/Item(Clone)", "touch Adornment", "touch Content/Item(Clone)",
                    "touch Save", "wait 0.5");
                string checkout = run.Screen();
                Assert.Contains("Title text=\"Buy 3 items\"", checkout);
                Assert.Matches("Name text=\"Red apron\"(.|\\n)*Name text=\"Chef hat\"(.|\\n)*Name text=\"Ponytail\"", checkout);
                Assert.Matches("Coins\\n\\s+Count text=\"3000\"\\n\\s+Diamonds\\n\\s+Count text=\"20\"\\n\\s+BuyAll", checkout);
                run.Do("touch BuyAll", "wait 1");
                string island = run.Screen();
                Assert.DoesNotContain("dress_up", island);
                Assert.Matches("Coin\\n\\s+Count text=\"2000\"", island);
                Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"80\"", island);
                JsonNode avatar = Avatar(run);
                Assert.Equal("2 2 1", $"{avatar["_clothes"]} {avatar["_hair"]} {Ids(avatar["_adorns"])}");
                Assert.Equal("2 2 1", $"{Ids(avatar["_csowned"])} {Ids(avatar["_hsowned"])} {Ids(avatar["_asowned"])}");
                folder = run.Persistent;
            }
            using (var run = DressUp(folder))
            {
                string window = run.Screen();
                Assert.Contains("atlas=clothes_2 slots=hair_back:hair_2_back,hair_side:hair_2_side,hair_front:hair_2_front,hat_back:adorn_1_back", window);
                Assert.Matches("Worn\\n\\s+Icon sprite=clothes_2\\n\\s+Skill text=\"Earn 5% more coins\"\\n\\s+Owned", window);
            }
        }

        [Fact]
        public void UntickingAllOfTheCheckoutKeepsNoneAndTakesTheItemsOff()
        {
            // Unticking the only checkout item takes it off again: clothes_1 shows, nothing is
            // charged, and the saved worn clothes stay 0 with nothing owned, printed as "0 ".
            using (var run = DressUp(Save(102, lv: 3, coins: 5000)))
            {
                run.Do("touch Content/Item(Clone)", "touch Save", "wait 0.5", "touch Checkout/Scroll/Content/Item(Clone)");
                string checkout = run.Screen();
                Assert.Contains("atlas=clothes_1 ", checkout);
                Assert.Matches("Title text=\"Buy 0 items\"(.|\\n)*BuyNone \\[button\\]", checkout);
                run.Do("touch BuyNone", "wait 1");
                Assert.DoesNotContain("dress_up", run.Screen());
                Assert.Matches("Coin\\n\\s+Count text=\"5000\"", run.Screen());
                JsonNode avatar = Avatar(run);
                Assert.Equal("0 ", $"{avatar["_clothes"]} {Ids(avatar["_csowned"])}");
            }
        }

        [Fact]
        public void OnlineWithFacebookTheDressUpPhotoIsSharedThroughIt()
        {
            using (var server = new TestServer())
            {
                // The Facebook user is added to the test server's settings before the run starts;
                // the share is checked by the POST line in the log and by the share window
                // closing.
                var settings = server.Settings();
                settings["GAME_FB_USER"] = "1001:Ann";
                using (var run = new GameRun(Save(103), settings: settings))
                {
                    run.Do("wait 5", "touch Facebook", "wait 8", "touch Avatar", "wait 1", "touch Share", "wait 1");
                    Assert.Matches("dress_up_share\\n\\s+Photo\\n\\s+Share \\[button\\]", run.Screen());
                    run.Do("touch dress_up_share/Share", "wait 1");
                    Assert.Contains("Facebook: POST me/photos", run.Log);
                    Assert.DoesNotContain("dress_up_share", run.Screen());
                }
            }
        }

        // Level 1 of the burger shop, its three customers served: the grill's patty to the board, the burger to each.
        [Fact]
        public void TheWaitressWearsTheSavedOutfitInALevelAndItsSkillsCount()
        {
            using (var run = new GameRun(Save(0, dressed: true)))
            {
                run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                run.Until("OrderFrame", 30);
                Assert.Contains("waitress(Clone) atlas=clothes_2 slots=hair_back:hair_2_back,hair_side:hair_2_side,hair_front:hair_2_front,"
                    + "hat_back:adorn_1_back,hat_side:adorn_1_side,hat_front:adorn_1_front", run.Screen());
                Assert.Contains("waiter's speed = 4.2", run.Log);
                string end = LevelTests.Win(run);
                var m = Regex.Match(end, "Score text=\"(\\d+)\"(.|\\n)*Coins text=\"(\\d+)\"");
                // Stars are counted among the lines indented at least eight spaces right after
                // "Stars"; with none, stars - 1 is -1 and the index throws.
                int stars = Regex.Matches(Regex.Match(end, "Stars(\\n\\s{8,}Star\\d)*").Value, "Star\\d").Count;
                // Expected coins are the score raised by 8% (clothes_2's 5% plus adorn_1's 3%,
                // added rather than compounded) and rounded, plus 20, 60 or 120 for one to three
                // stars: a score of 500 with two stars gives 540 + 60 = 600.
                Assert.Equal(System.Math.Round(int.Parse(m.Groups[1].Value) * 1.08) + new[] { 20, 60, 120 }[stars - 1], int.Parse(m.Groups[3].Value));
            }
        }

        // The Save count and the checkout's charge follow what is worn and bought: an item bought on its own while
        // worn leaves the count, and one unticked at the checkout, worn again and saved again is granted when paid for.
        [Fact]
        public void TheCheckoutCountsAndChargesOnlyWhatItGrants()
        {
            // The hat bought alone for 1000 coins drops the Save count from 1 to 0; the apron,
            // worn and saved again after its untick, is the one checkout item, and BuyAll charges
            // its 2000, leaving 5000 - 1000 - 2000 = 2000.
            using (var run = DressUp(Save(102, lv: 3, coins: 5000)))
            {
                run.Do("touch Adornment", "touch Content/Item(Clone)");
                Assert.Matches("Save \\[button\\]\\n\\s+Count text=\"1\"", run.Screen());
                run.Do("touch Content/Item(Clone)/Buy", "wait 0.5", "touch Button0", "wait 0.5");
                Assert.Matches("Save \\[button\\]\\n\\s+Count text=\"0\"", run.Screen());
                run.Do("touch Clothes", "touch Content/Item(Clone)", "touch Save", "wait 0.5", "touch Checkout/Scroll/Content/Item(Clone)",
                    "touch Clothes", "touch Content/Item(Clone)", "touch Save", "wait 0.5");
                Assert.Contains("Title text=\"Buy 1 items\"", run.Screen());
                run.Do("touch BuyAll", "wait 1");
                JsonNode avatar = Avatar(run);
                Assert.Equal("2 2 1", $"{avatar["_clothes"]} {Ids(avatar["_csowned"])} {Ids(avatar["_adorns"])}");
                Assert.Matches("Coin\\n\\s+Count text=\"2000\"", run.Screen());
            }
        }

        // The saved hat taken off shows as not worn when its tab is shown again, and a touch puts it back on.
        [Fact]
        public void AWornHatTakenOffShowsAsNotWornAndATouchPutsItBackOn()
        {
            using (var run = DressUp(Save(102, lv: 3, dressed: true)))
            {
                // Touching the worn hat takes it off; switching to Clothes and back rebuilds the
                // Adornment list, which must not mark the hat Worn.
                run.Do("touch Adornment", "touch Content/Item(Clone)", "wait 0.5", "touch Clothes", "touch Adornment");
                string adorn = run.Screen();
                Assert.Contains("Icon sprite=adorn_1", adorn);
                Assert.DoesNotMatch("Worn\\n\\s+Icon sprite=adorn_1", adorn);
                run.Do("touch Content/Item(Clone)", "wait 0.5");
                Assert.Contains("hat_back:adorn_1_back,hat_side:adorn_1_side,hat_front:adorn_1_front", run.Screen());
            }
        }
    }
}
