using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // The popups chained after the island's top bar shows, the daily bonus and the VIP customer.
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

        // A sushi-bar level (2-1, or 2-2 with its tea pot open) played until it ends: the waiter carries a sushi (rolled of the
        // rice cooker's rice) and, where open, a tea, and serves the VIP customer when it waits for her, else the newest order.
        static void ServeTheVipFirst(GameRun run)
        {
            const string End = "goal\\(Clone\\)|more_quest", Waiter = "waitress_kimono\\(Clone\\)(?>[^\\n]*)", Holds = "(?=(\\n {6,}.+)*\\n {8}food_";
            for (string screen; !Regex.IsMatch(screen = run.Screen(), End);)
            {
                string hands = Regex.Match(screen, Waiter + "(\\n {6,}.+)*").Value, holds = Holds + "3)";
                if (!hands.Contains("food_3"))
                {
                    run.Do("touch rice_cooker(Clone)");
                    run.Until("sushi_board\\(Clone\\)\\n\\s+level1\\n\\s+food1\\n\\s+food_3|" + End);
                }
                if (screen.Contains("tea_pot(Clone)\n      level1")) holds += Holds + "4)";
                // Touched again, as a player would, when she came before the sushi was rolled or the tea brewed.
                for (int i = 0; i < 10 && !Regex.IsMatch(screen = run.Screen(), Waiter + holds + "|" + End); i++)
                    run.Do(Regex.IsMatch(screen, Waiter + Holds + "3)") ? "touch tea_pot(Clone)" : "touch sushi_board(Clone)", "wait 1");
                run.Until("OrderFrame|" + End);
                run.Do("touch vip(Clone)");
                if (!Regex.IsMatch(run.Screen(), "vip\\(Clone\\)(\\n {6,}.+)*\\n {6,}Green")) run.Do("touch OrderFrame(Clone)(Clone)");
                for (int i = 0; i < 20 && !Regex.IsMatch(run.Screen(), Waiter + "(?!" + holds + ")|" + End); i++) run.Do("wait 0.5");
            }
        }

        [Fact]
        public void AfterTheTopBarShowsItsPopupsOpenOneAfterAnotherInTheCodesOrder()
        {
            var server = new TestServer();
            var online = Online(server);
            Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "slots3://open?rk=FAN1");
            try
            {
                string folder = Save(save => save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, 4)), online);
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
                string folder = Save(save => { save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, 3), GameRun.Map(2, 1, 1)); save["guide"]["_steps"] = new JsonArray(90, 92, 93, 94, 95); }, online);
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
                    ServeTheVipFirst(run);
                    if (run.Until("goal\\(Clone\\)|more_quest", 100).Contains("more_quest")) run.Do("touch Close");
                    string goal = run.Until("goal\\(Clone\\)", 5);
                    // The VIP pack: coins, and the diamond food of the level's restaurant.
                    Match coins = Regex.Match(goal, "Complete\\n\\s+Reward1\\n\\s+Count text=\"X(\\d+)\"\\n\\s+m_Image sprite=icon_coin\\n\\s+Reward2\\n\\s+Count text=\"X1\"\\n\\s+m_Image sprite=props_diamond_food_2");
                    Assert.True(coins.Success, goal);
                    run.Do("frames 1"); // the save is written the frame after the pack is given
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
