/*
 * Runs the game headless through GameRun against an in-process TestServer and checks the online
 * features: the contact-us conversation, the rate-us and like-us windows with the bind prompt, and
 * the analytics records the server logs. A test starts a TestServer, builds a save with Veteran
 * when it needs progress, and runs the game with the server's settings. It then checks the result
 * in three places: the text dump from Screen, the game log, and the server's store or log records.
 * Some tests reuse one save folder across runs and move stored timestamps in PlayerPrefs.json back
 * between runs to make a run count as the next day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Online against the game-server stand-in: contact us; rate us, like us and the Facebook-bind
    // prompt; the analytics records on the log server.
    public class ServiceTests
    {
        // A player's save from a first start offline, past the guides, with the burger shop's first levels played.
        static string Veteran(int levels, string platform = null)
        {
            // The folder path is kept after the first run is disposed, so the save can be edited
            // afterwards and handed to later runs.
            string folder;
            var settings = new Dictionary<string, string> { { "GAME_PLATFORM", platform } };
            // The first run gets only the platform setting, so it plays offline; it waits and
            // quits so that the game writes a fresh save into its persistent folder.
            using (var run = new GameRun(settings: settings)) { run.Do("wait 5", "quit"); folder = run.Persistent; }
            GameRun.Edit(folder, save =>
            {
                // The step list replaces whatever the first run stored; it is not added to it.
                save["guide"]["_steps"] = new JsonArray(90, 91, 92, 93, 94, 95, 96);
                // levels is the count handed to GameRun.Map for map 1: the tests expect the
                // rate-us or like-us window with 5, expect neither with 4, and use 0 for a player
                // who has played nothing.
                save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, levels));
            });
            return folder;
        }

        /// <summary>
        /// Cuts the screen dump down to the text between the two-space-indented Pop and Effect
        /// nodes, so pop-up checks ignore the rest of the scene. The lazy match stops at the first
        /// Effect after Pop. When either node is absent the match value is an empty string, which
        /// makes every DoesNotContain check on it pass.
        /// </summary>
        static string Pop(GameRun run) { return Regex.Match(run.Screen(), "\\n  Pop\\n[\\s\\S]*?\\n  Effect\\n").Value; }

        [Fact]
        public void ContactUsListsTheConversationSendsAMessageWithTheDeviceDetailsAndReadingClearsTheUnreadDot()
        {
            // Before the run starts, the server already holds a reply that the player has not
            // read.
            using (var server = new TestServer())
            {
                // The first player the server makes is 100001.
                server.Admin("reply", "{\"playerId\":100001,\"reply_message\":\"How can we help?\"}");
                using (var run = new GameRun(settings: server.Settings()))
                {
                    run.ToIsland().Do("touch Setting", "wait 1");
                    // The settings screen shows the unread dot right after the user id while that
                    // reply is unread.
                    Assert.Matches("m_UserIdText text=.*\\n\\s+m_ContactUsReadPoint\\n", run.Screen());
                    run.Do("touch ContactUs", "wait 2");
                    string window = run.Screen();
                    Assert.Contains("UserId text=\"User ID: 100001\"", window);
                    Assert.Matches("items_left\\(Clone\\)\\n\\s+Time text=\"\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d\"\\n\\s+Text text=\"How can we help\\?\"", window);
                    // Opening the window fetches the conversation, and the server marks the reply
                    // read; the store is checked while the game is still running.
                    Assert.True((bool)server.Store["complaints"][0]["read"]);

                    run.Do("touch Send", "wait 1");
                    // Sending with an empty message is refused with a dialog, which Button0 then
                    // dismisses.
                    Assert.Contains("Content text=\"Please write your message.\"", run.Screen());
                    run.Do("touch Button0", "wait 1", "type Email ann@example", "wait 1");
                    // An address with no domain suffix is refused, and the field is cleared, so
                    // the next attempt types the full address again.
                    Assert.Contains("Content text=\"Please enter a valid email address.\"", run.Screen());
                    Assert.Contains("Email input=\"\"", run.Screen());
                    run.Do("touch Button0", "wait 1", "type Email ann@example.com", "type Message The grill is slow");
                    // The counter shows the message length against the limit of 2000: "The grill
                    // is slow" has 17 characters.
                    Assert.Contains("Size text=\"17/2000\"", run.Screen());
                    run.Do("touch Send", "wait 2");
                    // After sending, the player's message appears as a right-side item below the
                    // server's left-side reply, and both the message field and its counter reset.
                    Assert.Matches("items_left\\(Clone\\)\\n.*\\n.*How can we help\\?\"\\n\\s+items_right\\(Clone\\)\\n\\s+Icon\\n.*\\n\\s+Text text=\"The grill is slow\"", run.Screen());
                    Assert.Matches("Message input=\"\"\\n\\s+Size text=\"0/2000\"", run.Screen());

                    run.Do("touch contact_us/Close", "wait 1");
                    Assert.Contains("setting/Prefabs/setting", run.Screen());
                    // Closing the window returns to the settings screen, where the unread dot is
                    // gone.
                    Assert.DoesNotContain("m_ContactUsReadPoint", run.Screen());
                }
                // Index 1 is the player's message, after the admin reply at index 0. Most device
                // fields are only checked for being filled; the platform and model are checked
                // exactly. With no platform set, the run reports android.
                JsonNode sent = server.Store["complaints"][1];
                Assert.Equal("The grill is slow", (string)sent["user_message"]);
                Assert.Equal("ann@example.com", (string)sent["email"]);
                Assert.Equal("android", (string)sent["PT"]);
                Assert.Equal("Headless", (string)sent["DeviceModule"]);
                Assert.NotEqual("", (string)sent["OSVersion"]);
                Assert.NotEqual("", (string)sent["CPU"]);
                Assert.True(long.Parse((string)sent["MemorySize"]) > 0);
            }
        }

        [Fact]
        public void OnAPhoneRateUsOpensOnceADayPastLevel105ThenTheFacebookBindPromptAndFewStarsOfferContactUs()
        {
            using (var server = new TestServer())
            {
                // One save folder serves all three runs, so the stored time of the last rate-us
                // showing carries over from run to run.
                string folder = Veteran(5);
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    // Rate us is expected only after this Close touch has dismissed the window
                    // shown on arrival.
                    run.ToIsland().Do("touch Close", "wait 2");
                    Assert.Contains("popup/Prefabs/rate_us", Pop(run));
                    run.Do("touch rate_us/Close", "wait 2");
                    Assert.DoesNotContain("rate_us", Pop(run));
                }
                // The same day: not again; the Facebook-bind prompt in its place, with its diamonds.
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.ToIsland();
                    // Still on the same stored day, so the check is for rate us being absent.
                    Assert.DoesNotContain("rate_us", Pop(run));
                    Assert.Matches("facebook_login\\n\\s+Close \\[button\\]\\n\\s+Text text=\"Connect to Facebook and get 20 diamonds!\"\\n\\s+Reward\\n\\s+Count text=\"\\+20\"", Pop(run));
                    run.Do("touch facebook_login/Close", "wait 2");
                    Assert.DoesNotContain("facebook_login", Pop(run));
                }
                // The next day: rate us again; four stars go to the store and offer Contact us.
                GameRun.Edit(folder, prefs => prefs["RateUsDt"] = (int)prefs["RateUsDt"] - 86400, "PlayerPrefs.json");
                // The edit above moves RateUsDt back by 86400 seconds, one day. The stored showing
                // now looks a day old, so this run may show rate us again, and the bind prompt
                // stays away.
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.ToIsland();
                    Assert.Contains("popup/Prefabs/rate_us", Pop(run));
                    Assert.DoesNotContain("facebook_login", Pop(run));
                    run.Do("touch FourStars", "wait 1");
                    // Four stars still open the store page in the log; a sorry dialog follows, and
                    // its Button0 leads to contact us.
                    Assert.Contains("OpenURL: market://details?id=com.restaurant.cooking", run.Log);
                    Assert.Contains("Content text=\"Sorry to hear that. Would you tell us what we could do better?\"", Pop(run));
                    run.Do("touch Button0", "wait 2");
                    Assert.Contains("Contact_us/Prefabs/contact_us", Pop(run));
                    // The save records _liked as 2 after this path.
                    Assert.Equal(2, (int)run.Saved()["rate"]["_liked"]);
                }
            }
        }

        [Fact]
        public void OnTheWebLikeUsOpensTheFanPageMarksTheLikeOnTheServerAndBringsTheRewardLetter()
        {
            // Both the save's first run and this run use the WebGLPlayer platform, under which the
            // window expected after Close is like us.
            using (var server = new TestServer())
            using (var run = new GameRun(Veteran(5, "WebGLPlayer"), settings: server.Settings("WebGLPlayer")))
            {
                run.ToIsland().Do("touch Close", "wait 2");
                Assert.Contains("Facebook/Prefabs/facebook_like", Pop(run));
                run.Do("touch Like", "wait 2");
                Assert.Contains("OpenURL: https://www.facebook.com/restaurant.cooking", run.Log);
                // The server's player record already has liked set before the reward letter is
                // collected.
                Assert.True((bool)server.Player["liked"]);
                Assert.Matches("thanks_letter\\n\\s+Title text=\"Reward\"\\n\\s+Message text=\"Thanks for your support! Here is your reward.\"\\n\\s+Reward\\n\\s+Energy\\n\\s+Unlimited\\n\\s+Count text=\"01:00:00\"", Pop(run));
                run.Do("touch Collect", "wait 2");
                Assert.DoesNotContain("thanks_letter", Pop(run));
                Assert.Equal(1, (int)run.Saved()["like"]["_liked"]);
                // The letter promises one hour, 3600 seconds; checking only for more than 3500
                // leaves 100 seconds of slack for the time the run takes.
                Assert.True((long)run.Saved()["currency"]["_energyUnlimitTime"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3500);
                // The server's reward record turns to status 1 once the reward is collected.
                Assert.Equal(1, (int)server.Store["rewards"][0]["status"]);
            }
        }

        [Fact]
        public void LikeUsClosesWhenTheServerHasTheLikeAlreadyAndBringsNoLetter()
        {
            using (var server = new TestServer())
            {
                string folder = Veteran(5, "WebGLPlayer");
                using (var run = new GameRun(folder, settings: server.Settings("WebGLPlayer")))
                {
                    // One full like cycle, so the server's player ends with liked set.
                    run.ToIsland().Do("touch Close", "wait 2", "touch Like", "wait 2", "touch Collect", "wait 2");
                    Assert.True((bool)server.Player["liked"]);
                }
                // The save loses its like (as on another device): the window asks again the next day, and the like the
                // server already has brings no letter.
                GameRun.Edit(folder, save => save["like"]["_liked"] = 0);
                // With _liked cleared in the save and LikeUsDt moved back a day, the window opens
                // again, so the missing letter can only come from the server's own record.
                GameRun.Edit(folder, prefs => prefs["LikeUsDt"] = (int)prefs["LikeUsDt"] - 86400, "PlayerPrefs.json");
                using (var run = new GameRun(folder, settings: server.Settings("WebGLPlayer")))
                {
                    run.ToIsland();
                    Assert.Contains("Facebook/Prefabs/facebook_like", Pop(run));
                    run.Do("touch Like", "wait 2");
                    Assert.DoesNotContain("facebook_like", Pop(run));
                    Assert.DoesNotContain("thanks_letter", Pop(run));
                }
            }
        }

        [Fact]
        public void BelowLevel105NoneOfThemOpens()
        {
            using (var server = new TestServer())
            using (var run = new GameRun(Veteran(4), settings: server.Settings()))
            {
                run.ToIsland().Do("touch Close", "wait 2");
                // The log line is checked first, so the empty pop-up check is made on a run that
                // reached that point; the pattern facebook_l covers both facebook_like and
                // facebook_login.
                Assert.Contains("DealUnfinishedSession", run.Log);
                Assert.DoesNotMatch("rate_us|facebook_l", Pop(run));
            }
        }

        [Fact]
        public void AppLaunchLoginLevelEnterAndEndItemsClicksAndUserStepsReachTheLogServer()
        {
            using (var server = new TestServer())
            {
                using (var run = new GameRun(Veteran(0), settings: server.Settings()))
                {
                    // One session touches each tracked action: RateUs in the settings, the first
                    // restaurant, an item, starting the level, then pausing and leaving it.
                    // Button0 answers the dialog after Leave, and the final 10 s wait gives the
                    // batched sender time to deliver.
                    run.ToIsland().Do("touch Close", "wait 1", "touch Setting", "wait 1", "touch RateUs", "touch setting/Close", "wait 1",
                        "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start", "wait 10",
                        "touch Pause", "wait 1", "touch Leave", "wait 1", "touch Button0", "wait 10");
                }
                var records = server.Records;
                // Sent one batch a second, each on its own request: the server may take them in another order.
                int[] steps = records.Where(r => r.type == "userStep").Select(r => (int)r.value["step"]).ToArray();
                // The four listed steps must all appear among the logged ones; extra steps are
                // allowed.
                Assert.Subset(new HashSet<int>(steps), new HashSet<int> { 0, 13, 17, 21 }); // AppLaunch, StartGame, ClickFirstLevel, LevelGoal
                Assert.Contains(records, r => r.type == "LoginRecord");
                Assert.Contains(records, r => r.type == "uiClick" && (int)r.value["eventId"] == 3);
                // Single fails if either record was sent twice or not at all.
                JsonNode enter = records.Single(r => r.type == "EnterLevel").value, end = records.Single(r => r.type == "LevelInfo").value;
                Assert.Equal(101, (int)enter["levelId"]);
                // The end record for the level left early carries its id and stars of -1.
                Assert.Equal("101 -1", end["levelId"] + " " + end["stars"]);
                // Filtering by reason lets other ItemChange records exist; entering the level
                // costs one Energy.
                JsonNode item = records.Single(r => r.type == "ItemChange" && (string)r.value["itemChangeReason"] == "play_level").value;
                Assert.Equal("Energy play_level -1", item["item"] + " " + item["itemChangeReason"] + " " + item["delta"]);
                // The end record also carries the player id and the device model.
                Assert.Equal("100001 Headless", end["PID"] + " " + end["Model"]);
            }
        }

        [Fact]
        public void EachLevelEnteredReportsWhetherEnergyIsUnlimitedThen()
        {
            using (var server = new TestServer())
            {
                // Unlimited energy for 3 s of the clock (game time runs faster): the first level is entered within them.
                server.Admin("reward", "{\"playerId\":100001,\"content\":{\"energy\":-3}}");
                using (var run = new GameRun(Veteran(0), settings: server.Settings()))
                {
                    // Collect takes the reward before Close.
                    run.ToIsland().Do("touch Collect", "wait 1", "touch Close", "wait 1");
                    for (int i = 0; i < 2; i++)
                    {
                        // The second pass first sleeps 3 s of real time, so the unlimited energy
                        // has run out by the time that level is entered.
                        if (i == 1) System.Threading.Thread.Sleep(3000);
                        run.Do("touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start", "wait 5",
                            "touch Pause", "wait 1", "touch Leave", "wait 1", "touch Button0", "wait 10");
                    }
                }
                // Compared in order: the first level entered had unlimited energy, the second did
                // not.
                Assert.Equal(new[] { true, false }, server.Records.Where(r => r.type == "EnterLevel").Select(r => (bool)r.value["isInfiniteEnergy"]));
            }
        }
    }
}
