/*
 * Checks island-side progression from saves whose tutorials are all recorded, with currency,
 * quest, achievement, bonus or restaurant fields rewritten before the run. Each test boots to the
 * island, touches through windows and asserts both the screen dump and the fields the game wrote
 * back to storage.json. Tests that set bouns._time to now skip the first "touch Close" that the
 * others use to dismiss the island's first popup. Time fields are Unix seconds, so a field is aged
 * by subtracting seconds from Now.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // The island and progression: restaurants, the level list, upgrades, chef level, energy, quests,
    // achievements and the intro story.
    public class IslandTests
    {
        /// <summary>
        /// Unix seconds, the unit these tests use for every time field they write.
        /// </summary>
        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        // A save from a first start whose tutorials are done, changed by edit before the next start.
        static string Save(Action<JsonNode> edit)
        {
            string folder;
            // A short first start writes a fresh save to a new folder that stays after the run is
            // disposed.
            using (var run = new GameRun()) { run.Do("wait 5", "quit"); folder = run.Persistent; }
            // Steps 90 to 96 are all set so no tutorial interrupts the test. edit runs after them,
            // so it can still override the guide steps.
            GameRun.Edit(folder, save => { save["guide"]["_steps"] = new JsonArray(90, 91, 92, 93, 94, 95, 96); edit(save); });
            return folder;
        }

        // The burger shop's levels passed with these stars (gifts not yet opened).
        static Action<JsonNode> Stars(params int[] stars) { return save => save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, stars, 0)); }

        [Fact]
        public void RestaurantsShowTheirStateAndTheUnlockWindowFindsMoreStarsOrOpens()
        {
            // Stars 3, 3 and 2 total 8, which the list shows as 8/15. The locked second
            // restaurant's window shows "You have: 8/9", one short, so Find opens the burger
            // shop's level list.
            using (var run = new GameRun(Save(Stars(3, 3, 2))))
            {
                string island = run.ToIsland().Screen();
                Assert.Matches("Restaurant1\\(Clone\\) \\[button\\]\\n\\s+Normal\\n.*\\n\\s+m_StarText text=\"8/15\"", island);
                Assert.Matches("Restaurant2\\(Clone\\) \\[button\\]\\n\\s+m_LockedObject", island);
                run.Do("touch Close", "wait 1", "touch Restaurant2(Clone)", "wait 1");
                Assert.Matches("Stars text=\"You have: 8/9\"\\n.*\\n\\s+Find \\[button\\]\\n\\s+Label text=\"Find\"", run.Screen());
                run.Do("touch Find", "wait 1");
                Assert.Matches("choose_level\\n\\s+Title text=\"Burger Shop\"", run.Screen());
            }
            // With 3, 3 and 3, that is 9 stars, the same button opens restaurant 2 instead: it
            // shows 0 stars and its save entry has _owned 1.
            using (var run = new GameRun(Save(Stars(3, 3, 3))))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant2(Clone)", "wait 1", "touch Find", "wait 1");
                Assert.Matches("Restaurant2\\(Clone\\) \\[button\\]\\n\\s+Normal\\n.*\\n\\s+m_StarText text=\"0/\\d+\"", run.Screen());
                Assert.Equal(1, (int)run.Saved()["mapProxy"]["_maps"].AsArray().First(m => (int)m["_mapId"] == 2)["_owned"]);
            }
        }

        [Fact]
        public void TheLevelListShowsStarsLocksAndOpensAGiftOnceThenALevelShowsItsTargetBoostersAndStarts()
        {
            // Two levels passed with 3 and 2 stars and their gifts unopened (gift 0).
            using (var run = new GameRun(Save(Stars(3, 2))))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2");
                string list = run.Screen();
                Assert.Matches("Stars text=\"5/15\"", list);
                Assert.Matches("Item1 \\[button\\]\\n\\s+Complete\\n\\s+Star1\\n\\s+Star2\\n\\s+Star3\\n\\s+Gift", list);
                Assert.Matches("Item2 \\[button\\]\\n\\s+Complete\\n\\s+Star1\\n\\s+Star2\\n\\s+Gift", list);
                Assert.Matches("Item3 \\[button\\]\\n\\s+Unlock\\n\\s+m_GiftNode\\n\\s+m_LevelText text=\"3\"", list);
                Assert.Matches("Item4 \\[button\\]\\n\\s+Lock", list);
                // Showing the list opens both gifts. The diamond count reads 4, and it stays 4
                // after the list is closed and reopened, with every _gift then 1.
                Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"4\"", list);
                run.Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item2", "wait 1");
                string begin = run.Screen();
                Assert.Matches("Title text=\"Level 1-2\"\\n\\s+Stars\\n\\s+Star1\\n\\s+Star2\\n\\s+Target\\n\\s+Text text=\"Earn 80 coins\"", begin);
                // At level 1-2 the SuperCooker booster is locked while Tip is available with a
                // count of 1.
                Assert.Matches("SuperCooker \\[button disabled\\]\\n\\s+Lock \\[button\\]", begin);
                Assert.Matches("Tip \\[button\\]\\n\\s+Count text=\"1\"", begin);
                Assert.Equal(4, (int)run.Saved()["currency"]["_diamonds"]);
                Assert.True(run.Saved()["mapProxy"]["_maps"][0]["_levs"].AsArray().All(l => (int)l["_gift"] == 1));
                run.Do("touch Start", "frames 2");
                Assert.Contains("MapUpdatingScene", run.Screen());
            }
        }

        [Fact]
        public void AKitchenUpgradeIsBoughtWithCoinsSavedAndRefusedWhenShort()
        {
            // The player has 350 coins. The grill upgrade costs 300, which leaves 50, so the next
            // one, the burger at 250, is refused with "Not enough coins.".
            using (var run = new GameRun(Save(save => { save["currency"]["_coins"] = 350; save["bouns"]["_time"] = Now(); })))
            {
                run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2", "touch Upgrade", "wait 1");
                Assert.Matches("m_TitleText text=\"Grill\"\\n(.*\\n)*\\s+m_BuyCoinsText text=\"300\"", run.Screen());
                run.Do("touch Buy", "wait 1");
                Assert.Matches("Label text=\"Grill\"\\n\\s+Points\\n\\s+Level2\\n\\s+m_UpgradeObject", run.Screen());
                run.Do("touch Item(Clone)/Normal", "wait 1", "touch Buy", "wait 1");
                Assert.Matches("m_TitleText text=\"Burger\"\\n(.*\\n)*\\s+m_BuyCoinsText text=\"250\"", run.Screen());
                Assert.Contains("Content text=\"Not enough coins.\"", run.Screen());
                JsonNode saved = run.Saved();
                Assert.Equal(50, (int)saved["currency"]["_coins"]);
                // Only the grill has a content entry after the purchase, at level 2; the refused
                // burger writes none.
                JsonNode grill = saved["mapProxy"]["_maps"][0]["_contents"].AsArray().Single();
                Assert.Equal((1, 2), ((int)grill["_id"], (int)grill["_lv"]));
            }
        }

        [Fact]
        public void TheChefLevelPanelShowsExpAndReachingALevelOpensItsWindowWithCoinsAndGems()
        {
            // Exp 45 of 50 shows as slider 0.9. Quest ids 1, 3 and 5 with the first at 500
            // progress make its Collect available.
            string folder = Save(save => { save["currency"]["_exp"] = 45; save["task"]["_taskId"] = new JsonArray(1, 3, 5); save["task"]["_taskProgress"] = new JsonArray(500, 0, 0); save["bouns"]["_time"] = Now(); });
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch ChefLevel", "wait 1");
                Assert.Matches("m_Slider slider=0.9\\n\\s+m_ExpText text=\"45/50\"", run.Screen());
                // Back closes the chef panel before the quest list opens.
                run.Do("touch Back", "touch Task", "wait 1", "touch Collect", "wait 1");
                Assert.Matches("level_up\\n\\s+Level text=\"2\"\\n\\s+Coin\\n\\s+Count text=\"X200\"\\n\\s+Diamond\\n\\s+Count text=\"X1\"", run.Screen());
                run.Do("touch Ok", "wait 1");
                string island = run.Screen();
                Assert.DoesNotContain("level_up", island);
                Assert.Matches("ChefLevel \\[button\\]\\n\\s+Level text=\"2\"", island);
                Assert.Matches("Coin\\n\\s+Count text=\"200\"", island);
                JsonNode currency = run.Saved()["currency"];
                // After level 2 is reached, the save must hold exp 5, the 200 coins and 1 diamond
                // of the level-up window, and zero in both _pre fields.
                Assert.Equal(new[] { 2, 5, 200, 0, 1, 0 }, new[] { "_lv", "_exp", "_coins", "_preCoins", "_diamonds", "_preDiamonds" }.Select(k => (int)currency[k]));
            }
        }

        [Fact]
        public void EnergyComesBackOverTimeWithATimerIsUnlimitedForAWhileAndIsSpentOnALevel()
        {
            // Two energies and a refill time 65 minutes back must yield 4 energies, saved, with
            // the timer in its 24th or 25th minute.
            using (var run = new GameRun(Save(save => { save["currency"]["_energies"] = 2; save["currency"]["_energyTime"] = Now() - 65 * 60; })))
            {
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"4\"\\n\\s+Time text=\"2[45]:\\d\\d\"", run.ToIsland().Screen());
                Assert.Equal(4, (int)run.Saved()["currency"]["_energies"]);
            }
            // Ten hours back from 3 fills the bar to 5 and shows Full.
            using (var run = new GameRun(Save(save => { save["currency"]["_energies"] = 3; save["currency"]["_energyTime"] = Now() - 10 * 3600; })))
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"5\"\\n\\s+Time text=\"Full\"", run.ToIsland().Screen());
            // 0 energies but unlimited time 600 s ahead: the timer shows 09:5x or 10:00 and a
            // level can still be started.
            using (var run = new GameRun(Save(save => { save["currency"]["_energies"] = 0; save["currency"]["_energyUnlimitTime"] = Now() + 600; })))
            {
                Assert.Matches("Energy \\[button\\]\\n\\s+Time text=\"(09:5\\d|10:00)\"\\n\\s+Unlimited", run.ToIsland().Screen());
                run.Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 1", "touch Start", "frames 2");
                Assert.Contains("MapUpdatingScene", run.Screen());
            }
            using (var run = new GameRun(Save(save => { })))
            {
                // From the unedited save, starting level 1-1 must leave 4 energies saved once the
                // level has run ten seconds.
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 1", "touch Start", "wait 10");
                Assert.Equal(4, (int)run.Saved()["currency"]["_energies"]);
            }
        }

        [Fact]
        public void DailyQuestsAreDrawnOnTheirPeriodRenewedForDiamondsAndCollected()
        {
            // The last refresh was 25 hours ago, so the quests are drawn again with progress reset
            // to zeros, the refresh time set to now, and a timer of 23 or 24 hours.
            string folder = Save(save => { save["task"]["_taskLastRefresh"] = Now() - 25 * 3600; save["task"]["_taskProgress"] = new JsonArray(7, 1, 2); save["currency"]["_diamonds"] = 5; save["bouns"]["_time"] = Now(); });
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Task", "wait 1");
                JsonNode task = run.Saved()["task"];
                int[] ids = task["_taskId"].AsArray().Select(n => (int)n).ToArray();
                // (id + 1) / 2 pairs the ids: 1 and 2 give 1, 3 and 4 give 2, 5 and 6 give 3. The
                // draw must therefore hold one quest of each pair.
                Assert.Equal(new[] { 1, 2, 3 }, ids.Select(id => (id + 1) / 2).OrderBy(g => g));
                Assert.Equal("[0,0,0]", task["_taskProgress"].ToJsonString());
                Assert.InRange((long)task["_taskLastRefresh"], Now() - 60, Now());
                Assert.Matches("Time text=\"2[34]:\\d\\d:\\d\\d\"", run.Screen());
                // Renew replaces the third quest with an id not in the first draw and costs all 5
                // diamonds.
                run.Do("touch Renew", "wait 1");
                task = run.Saved()["task"];
                int renewed = (int)task["_taskId"][2];
                Assert.DoesNotContain(renewed, ids);
                Assert.Equal(0, (int)run.Saved()["currency"]["_diamonds"]);
            }
            // Ids 1, 3 and 5 with progress 0, 2 and 0 make the second quest, Ad watcher, complete
            // at 2/2.
            GameRun.Edit(folder, save => { save["task"]["_taskId"] = new JsonArray(1, 3, 5); save["task"]["_taskProgress"] = new JsonArray(0, 2, 0); });
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Task", "wait 1");
                Assert.Matches("Name text=\"Ad watcher\"\\n\\s+Progress text=\"2/2\"\\n\\s+Reward text=\"2\"\\n\\s+Collect \\[button\\]", run.Screen());
                // Collecting pays 2 diamonds (from 0), turns the button into Done and sets index 1
                // of _tastReceived.
                run.Do("touch Collect", "wait 1");
                Assert.Matches("Name text=\"Ad watcher\"\\n\\s+Progress text=\"2/2\"\\n\\s+Reward text=\"2\"\\n\\s+Done", run.Screen());
                Assert.Equal(2, (int)run.Saved()["currency"]["_diamonds"]);
                Assert.Equal("[0,1,0]", run.Saved()["task"]["_tastReceived"].ToJsonString());
            }
        }

        [Fact]
        public void AnAchievementShowsItsStepProgressAndPaysItsReward()
        {
            // Achievement 2 sits at step 0 with value 250. Its progress shows capped at 200/200
            // with Collect, and the untouched Rich chef shows 0/1000.
            using (var run = new GameRun(Save(save => { save["achieve"]["_steps"] = new JsonArray(new JsonObject { ["_id"] = 2, ["_step"] = 0, ["_v"] = 250 }); save["bouns"]["_time"] = Now(); })))
            {
                run.ToIsland().Do("touch Task", "wait 1", "touch AchievementTab", "wait 1");
                string list = run.Screen();
                Assert.Matches("Name text=\"Rich chef\"\\n\\s+Progress text=\"0/1000\"(.*\\n)+?\\s+Diamond\\n\\s+m_RewardText text=\"2\"", list);
                Assert.Matches("Name text=\"Generous guests\"\\n\\s+Progress text=\"200/200\"(.*\\n)+?\\s+Collect \\[button\\]\\n\\s+Coin\\n\\s+m_RewardText text=\"100\"", list);
                // Collecting pays 100 coins and moves to step 1, whose target of 2000 shows the
                // kept 250.
                run.Do("touch Collect", "wait 1");
                Assert.Matches("Name text=\"Generous guests\"\\n\\s+Progress text=\"250/2000\"(.*\\n)+?\\s+Coin\\n\\s+m_RewardText text=\"500\"", run.Screen());
                JsonNode saved = run.Saved();
                Assert.Equal(100, (int)saved["currency"]["_coins"]);
                Assert.Equal(1, (int)saved["achieve"]["_steps"][0]["_step"]);
            }
        }

        [Fact]
        public void TheIntroStoryPlaysOnTheFirstVisitLineByLineAndOnceSkippedIsNotShownAgain()
        {
            string folder;
            // A bare first run, so the intro story is shown on arrival.
            using (var run = new GameRun())
            {
                Assert.Matches("StoryFrame\\(Clone\\)\\n\\s+Next \\[button\\]\\n\\s+Left\\n\\s+boss\\(Clone\\)\\n\\s+Right\\n\\s+DialogLeft\\n\\s+Text text=\"Welcome to the island! I am the boss here.\"", run.ToIsland().Screen());
                run.Do("touch Next", "wait 1");
                // Next moves the speaker to the right with the next line.
                Assert.Matches("Right\\n\\s+boss\\(Clone\\)\\n\\s+DialogRight\\n\\s+Text text=\"Our burger shop needs a chef like you.\"", run.Screen());
                run.Do("touch Skip", "wait 1");
                Assert.DoesNotContain("StoryFrame", run.Screen());
                // Skip ends the story and Skip(Clone) ends the guide that follows; only step 90 is
                // recorded.
                run.Do("touch Skip(Clone)", "wait 1");
                Assert.Equal("[90]", run.Saved()["guide"]["_steps"].ToJsonString());
                folder = run.Persistent;
            }
            // A second run on the same folder must not show the story again.
            using (var run = new GameRun(folder))
                Assert.DoesNotContain("StoryFrame", run.ToIsland().Screen());
        }

        // A line of the level list is pooled: shown again for another restaurant, it still opens that level's gift.
        [Fact]
        public void AGiftInTheSecondRestaurantOpenedOnTheSameVisitIsGivenOnce()
        {
            // One level in each restaurant with its gift unopened: three stars in the first and
            // one star in the second.
            using (var run = new GameRun(Save(save => save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, 1, 3, 0), GameRun.Map(2, 1, 1, 0)))))
            {
                // Restaurant1 is opened twice, with Restaurant2 between, so a pooled list line is
                // reused. The total of 5 diamonds expects each gift to be paid only once.
                run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2", "touch Close", "wait 1", "touch Restaurant2(Clone)", "wait 2", "touch Close", "wait 1",
                    "touch Restaurant1(Clone)", "wait 2");
                Assert.Equal(5, (int)run.Saved()["currency"]["_diamonds"]);
            }
        }

        // New upgrades are those that unlocked since the player last looked at the upgrades.
        [Fact]
        public void TheLevelListCountsUpgradesUnlockedSinceTheUpgradesWereLastSeen()
        {
            // The unedited save has no level passed.
            string folder = Save(save => { });
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2");
                // On the first visit the Upgrade button shows no New marker, and touching it
                // records the upgrades as seen.
                Assert.Matches("Upgrade \\[button\\]\\n\\s+Close", run.Screen());
                run.Do("touch Upgrade", "wait 1");
            }
            // Passing 1-1 with one star, then revisiting, must count 2 new upgrades, the cola
            // machine among them.
            GameRun.Edit(folder, Stars(1));
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2");
                Assert.Matches("Upgrade \\[button\\]\\n\\s+New\\n\\s+Count text=\"2\"", run.Screen());
                run.Do("touch Upgrade", "wait 1");
                Assert.Matches("Label text=\"Cola machine\"\\n(\\s+(Points|Level\\d|m_\\w+Object)\\n)+\\s+m_NewNode", run.Screen());
            }
        }

        // When unlimited energy ends while the energy is full, the top bar shows the count again.
        [Fact]
        public void TheEnergyCountComesBackWhenUnlimitedTimeEndsAtFullEnergy()
        {
            // end is set inside the edit lambda, so the sleep knows when the unlimited time runs
            // out, four seconds after the save is edited.
            long end = 0;
            using (var run = new GameRun(Save(save => save["currency"]["_energyUnlimitTime"] = end = Now() + 4)))
            {
                Assert.Matches("Energy \\[button\\]\\n\\s+Time text=\"00:0\\d\"\\n\\s+Unlimited", run.ToIsland().Screen());
                // Sleeps until a second past end, then two frames let the top bar redraw.
                Thread.Sleep((int)Math.Max(0, (end + 1 - Now()) * 1000));
                run.Do("frames 2");
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"5\"\\n\\s+Time text=\"Full\"\\n", run.Screen());
            }
        }

        // The coins earned in a won level count for the coin quest and achievement, and the win for the level quest.
        [Fact]
        public void CoinsEarnedAndALevelWonCountForTheirQuestsAndTheCoinAchievement()
        {
            // Quests 1, 3 and 5 start at zero progress, and level 1-1 is played and won through
            // LevelTests' helpers.
            using (var run = LevelTests.Play(new GameRun(Save(save => { save["task"]["_taskId"] = new JsonArray(1, 3, 5); save["task"]["_taskProgress"] = new JsonArray(0, 0, 0); })).ToIsland(), 1))
            {
                LevelTests.Win(run);
                // Close the result and wait ten seconds for the island before opening the quests.
                run.Do("touch Close", "wait 10", "touch Task", "wait 1");
                int coins = (int)run.Saved()["currency"]["_coins"];
                // The coin quest and the Rich chef achievement must both read the saved coin total
                // as progress, and Busy day must read one won level.
                Assert.Matches("Name text=\"Coin earner\"\\n\\s+Progress text=\"" + coins + "/500\"", run.Screen());
                Assert.Matches("Name text=\"Busy day\"\\n\\s+Progress text=\"1/3\"", run.Screen());
                run.Do("touch AchievementTab", "wait 1");
                Assert.Matches("Name text=\"Rich chef\"\\n\\s+Progress text=\"" + coins + "/1000\"", run.Screen());
            }
        }

        // The mask under an open window takes the touches meant for the island behind it.
        [Fact]
        public void TheLevelListsMaskKeepsTouchesOffTheIslandBehindIt()
        {
            // Three stars leave restaurant 2 locked. Touching it through the open level list must
            // not open its unlock window.
            using (var run = new GameRun(Save(Stars(3))))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Restaurant2(Clone)", "wait 1");
                Assert.DoesNotContain("Buy_restaurant", run.Screen());
            }
        }
    }
}
