using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Step 6, jobs 9-10: the popups chained after the island's top bar shows, the daily bonus and the VIP customer.
    public class IslandPopupTests
    {
        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        // The settings that play online against the server stand-in, with ads to show.
        static Dictionary<string, string> Online(TestServer server)
        {
            Dictionary<string, string> online = server.Settings();
            online["GAME_ADS_FILL"] = "1";
            return online;
        }

        // A save from a first start (online with these settings, else offline) whose intro story is done, changed by
        // edit before the next start.
        static string Save(Action<JsonNode> edit = null, Dictionary<string, string> settings = null)
        {
            string folder;
            using (var run = new GameRun(settings: settings)) { run.Do("wait 5", "quit"); folder = run.Persistent; }
            GameRun.Edit(folder, save => { save["guide"]["_steps"] = new JsonArray(90, 92); edit?.Invoke(save); });
            return folder;
        }

        // A restaurant's save with its first levels passed.
        static JsonObject Map(int id, int passed, int stars = 3)
        {
            return new JsonObject { ["_mapId"] = id, ["_owned"] = 1, ["_newId"] = new JsonArray(), ["_foods"] = new JsonArray(), ["_contents"] = new JsonArray(),
                ["_levs"] = new JsonArray(Enumerable.Range(id * 100 + 1, passed).Select(l => (JsonNode)new JsonObject { ["_id"] = l, ["_star"] = stars, ["_gift"] = 1, ["_scores"] = 100, ["_times"] = 1 }).ToArray()) };
        }

        // A level's play is the level's own part (step 8): this stands in for a player who has served the VIP customer
        // and earned the first star, as the customers' bills record them in the level's result.
        static void VipServedAndFirstStar(GameRun run)
        {
            var context = (AssemblyLoadContext)typeof(GameRun).GetField("m_Context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run);
            Type manager = context.Assemblies.First(a => a.GetName().Name == "Game").GetType("LevelManager");
            object behaviour = manager.GetMethod("GetGameBehaviour").Invoke(manager.GetProperty("Instance").GetValue(null), null);
            object result = behaviour.GetType().GetMethod("GetLevelResult").Invoke(behaviour, null);
            result.GetType().GetField("IsVipServed").SetValue(result, true);
            result.GetType().GetProperty("TotalPoint").SetValue(result, result.GetType().GetProperty("Star1Point").GetValue(result));
        }

        [Fact]
        public void AfterTheTopBarShowsItsPopupsOpenOneAfterAnotherInTheCodesOrder()
        {
            var server = new TestServer();
            var online = Online(server);
            Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "slots3://open?rk=FAN1");
            try
            {
                string folder = Save(save => save["mapProxy"]["_maps"] = new JsonArray(Map(1, 4)), online);
                server.Admin("reward", "{\"playerId\":100001,\"content\":{\"diamond\":7},\"info\":{\"title\":\"Sorry\",\"message\":\"For the outage\"}}");
                server.Admin("rewardkey", "{\"key\":\"FAN1\",\"coin\":30}");
                using (var run = new GameRun(folder, settings: online))
                {
                    run.ToIsland();
                    // The enter-game interstitial, asked for as the bar has shown, once the ads have started.
                    Assert.Contains("show interstitial ads at enter game", run.Log);
                    Assert.Contains("IronSource.Agent.InterstitialAdShowSucceededEvent", run.Log);
                    Assert.Equal(1, (int)run.Saved()["ad"]["_adCount"].AsArray().Single(c => (int)c["_id"] == 1)["_time"]);
                    string first = run.Screen();
                    Assert.Matches("thanks_letter\\n\\s+Title text=\"Sorry\"", first);
                    Assert.DoesNotContain("daily_bonus", first);
                    run.Do("touch Collect", "wait 2");
                    Assert.Matches("thanks_letter\\n\\s+Title text=\"Fan page\"", run.Screen());
                    Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"7\"", run.Screen());
                    run.Do("touch Collect", "wait 2");
                    string bonus = run.Screen();
                    Assert.DoesNotContain("thanks_letter", bonus);
                    Assert.Contains("daily_bonus/Prefabs/daily_bonus", bonus);
                    // The fan page's 30 coins and the daily bonus's day 1: 5, 6 or 7.
                    Assert.Matches("Coin\\n\\s+Count text=\"3[567]\"", bonus);
                    Assert.DoesNotContain("DealUnfinishedSession", run.Log);
                    run.Do("touch Close", "wait 1");
                    Assert.DoesNotContain("daily_bonus", run.Screen());
                    Assert.Contains("DealUnfinishedSession", run.Log);
                }
            }
            finally { Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", null); server.Dispose(); }
        }

        [Fact]
        public void TheDailyBonusShowsOnTheDaysFirstVisitOnceTheIntroStoryIsOver()
        {
            using (var run = new GameRun())
            {
                string story = run.ToIsland().Screen();
                Assert.Contains("StoryFrame", story);
                Assert.DoesNotContain("daily_bonus", story);
                Assert.Equal(0, (long)run.Saved()["bouns"]["_time"]);
            }
            string folder = Save();
            using (var run = new GameRun(folder))
            {
                Assert.Contains("daily_bonus/Prefabs/daily_bonus", run.ToIsland().Screen());
                run.Do("touch Close", "wait 1");
                Assert.DoesNotContain("daily_bonus", run.Screen());
                JsonNode bonus = run.Saved()["bouns"];
                Assert.InRange((long)bonus["_time"], Now() - 60, Now());
                Assert.Equal(1, (int)bonus["_day"]);
            }
            using (var run = new GameRun(folder))
                Assert.DoesNotContain("daily_bonus", run.ToIsland().Screen());
        }

        // The login streak: one more on the next day, back to 1 after a missed day or after the table's last day.
        [Fact]
        public void TheLoginStreakGrowsDayByDayAndStartsAgainAfterAMissedDayOrTheTablesLastDay()
        {
            string folder = Save();
            foreach (var (daysAgo, day, then, max) in new[] { (1, 1, 2, 2), (2, 2, 1, 2), (1, 3, 1, 3) })
            {
                GameRun.Edit(folder, save => { save["bouns"]["_time"] = Now() - daysAgo * 86400; save["bouns"]["_day"] = day; save["bouns"]["_maxDay"] = day; });
                using (var run = new GameRun(folder))
                {
                    Assert.Contains("daily_bonus/Prefabs/daily_bonus", run.ToIsland().Screen());
                    Assert.Equal((then, max), ((int)run.Saved()["bouns"]["_day"], (int)run.Saved()["bouns"]["_maxDay"]));
                }
            }
        }

        // The streak's third day pays one of the gem rewards of the dailybonus table's day 3 (5, 1 or 2, drawn by
        // weight): shown, kept and logged.
        [Fact]
        public void TheDailyBonusGivesOneOfTheStreakDaysRewardsFromTheTable()
        {
            string folder = Save(save => { save["bouns"]["_time"] = Now() - 86400; save["bouns"]["_day"] = 2; });
            using (var run = new GameRun(folder))
            {
                string screen = run.ToIsland().Screen();
                JsonNode currency = run.Saved()["currency"];
                int gems = (int)currency["_diamonds"];
                Assert.Contains(gems, new[] { 5, 1, 2 });
                Assert.Equal((0, 5), ((int)currency["_coins"], (int)currency["_energies"]));
                Assert.Matches("m_Image sprite=icon_diamond\\n\\s+m_Text text=\"X" + gems + "\"", screen);
                run.Do("touch Close", "wait 1", "tap IslandTopController.OnRewardVideo");
                Assert.Contains("\"items\":[{\"itemId\":5,\"count\":" + gems + "}],\"days\":3", run.Log);
            }
        }

        // The server's login config turns the VIP customer on: the restaurant of the player's newest level shows the
        // VIP, one of its levels near that one has the VIP customer, and once it is served, the won level's goal
        // shows the VIP pack, which is given; one VIP a day.
        [Fact]
        public void TheVipCustomerFromTheLoginConfigIsServedForItsRewardInTheLevelGoalOnceADay()
        {
            using (var server = new TestServer())
            {
                var online = Online(server);
                server.Admin("config", "{\"vipCustomer\":1}");
                // Burger-shop levels passed up to the VIP's unlock (1-3) and their guides seen, and the first of the sushi bar,
                // the newest.
                string folder = Save(save => { save["mapProxy"]["_maps"] = new JsonArray(Map(1, 3), Map(2, 1, 1)); save["guide"]["_steps"] = new JsonArray(90, 92, 93, 94, 95); }, online);
                using (var run = new GameRun(folder, settings: online))
                {
                    run.ToIsland().Do("touch Close", "wait 1");
                    Assert.Matches("Restaurant1\\(Clone\\) \\[button\\]\\n\\s+Normal\\n\\s+m_VipExcludeObject", run.Screen());
                    Assert.Matches("Restaurant2\\(Clone\\) \\[button\\]\\n\\s+Normal\\n\\s+m_VipObject", run.Screen());
                    run.Do("touch Restaurant2(Clone)", "wait 2");
                    string item = Regex.Match(run.Screen(), "(Item\\d) \\[button\\]\\n(\\s+\\w+\\n)*?\\s+m_VipNode").Groups[1].Value;
                    Assert.Contains(item, new[] { "Item1", "Item2" });
                    run.Do("touch " + item, "wait 2", "touch Start");
                    run.Until("OrderFrame", 30);
                    Assert.Contains("QA-DEBUG: VIP index", run.Log);
                    VipServedAndFirstStar(run);
                    if (run.Until("goal\\(Clone\\)|more_quest", 100).Contains("more_quest")) run.Do("touch Close");
                    string goal = run.Until("goal\\(Clone\\)", 5);
                    // The VIP pack: coins, and the diamond food of the level's restaurant.
                    Match coins = Regex.Match(goal, "Complete\\n\\s+Reward1\\n\\s+Count text=\"X(\\d+)\"\\n\\s+m_Image sprite=icon_coin\\n\\s+Reward2\\n\\s+Count text=\"X1\"\\n\\s+m_Image sprite=props_diamond_food_2");
                    Assert.True(coins.Success, goal);
                    JsonNode saved = run.Saved();
                    Assert.Equal(1, (int)saved["vipc"]["_num"]);
                    Assert.InRange((int)saved["currency"]["_coins"], int.Parse(coins.Groups[1].Value), 100000);
                    Assert.Contains("\"itemChangeReason\":\"vip_customer\"", run.Log);
                    run.Until("level_successful", 20);
                    run.Do("touch Close", "wait 10");
                    Assert.Matches("Restaurant2\\(Clone\\) \\[button\\]\\n\\s+Normal\\n\\s+m_VipExcludeObject", run.Screen());
                }
            }
        }
    }
}
