/*
 * Checks the social features and phone services by running the game headless against an in-process
 * TestServer, with a Facebook user and friend list given through settings. Helpers build the
 * pieces a test needs: online settings for a user (As), a save already bound to Facebook
 * (Connected), a phone region and privacy answer set through environment variables (WithPhone),
 * and gifts on the server (Gifts). Tests then check the screen dump, the log, the save and the
 * server store. Some tests read static fields of loaded assemblies by reflection to see what the
 * plugin and Android layers recorded. One test points the game at a cut-down copy of the assets
 * through GAME_ROOT and deletes the copy afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    // Facebook (bind, invite, share), the gift box, and the phone's services (GDPR, notifications, Adjust).
    public class SocialTests
    {
        // The settings that play online against the server stand-in as the Facebook user given.
        static Dictionary<string, string> As(TestServer server, string user, string friends = "")
        {
            Dictionary<string, string> settings = server.Settings();
            // Each call gets a fresh dictionary from Settings, so the user set here stays in this
            // run's settings only. The user is given as id:name, as in fb1:Alice, and friends as a
            // comma-separated list of the same form.
            settings["GAME_FB_USER"] = user;
            settings["GAME_FB_FRIENDS"] = friends;
            return settings;
        }

        // A first start that connects Facebook from the login screen, then the save changed by edit (intro guide seen,
        // the bind reward taken).
        static string Connected(Dictionary<string, string> settings, Action<JsonNode> edit = null)
        {
            string folder;
            using (var run = new GameRun(settings: settings))
            {
                // Touching Facebook on the login screen binds the account; the 8 s wait lets that
                // finish before the run is disposed.
                run.Do("wait 5", "touch Facebook", "wait 8");
                folder = run.Persistent;
            }
            // Edit returns the folder. edit runs after the fixed changes, so a caller can override
            // them, as the finish-window test does with the guide steps.
            return GameRun.Edit(folder, s => { s["guide"]["_steps"] = new JsonArray(90, 92); s["fbbind"]["_reward"] = 1; edit?.Invoke(s); });
        }

        static object Field(GameRun run, string assembly, string type, string field)
        {
            // Reads a static field by reflection from the named assembly loaded in the run; an
            // unknown type name makes GetType return null, so the next call throws.
            return run.Assembly(assembly).GetType(type).GetField(field).GetValue(null);
        }

        // Settings read by the OS stand-in, for the runs inside.
        static void WithPhone(string region, string gdpr, Action body)
        {
            // The variables are process-wide; the finally clears both even when an assertion in
            // body fails, so later runs start with no region set.
            Environment.SetEnvironmentVariable("GAME_REGION", region);
            Environment.SetEnvironmentVariable("GAME_GDPR", gdpr);
            try { body(); }
            finally { Environment.SetEnvironmentVariable("GAME_REGION", null); Environment.SetEnvironmentVariable("GAME_GDPR", null); }
        }

        // An energy gift from Bob and a help request from Carol, both to Alice.
        static void Gifts(TestServer server)
        {
            // Both entries are addressed to fb1. They differ in status and in ask, which marks the
            // second as a request rather than a gift.
            server.Admin("gift", "{\"from\":\"fb2\",\"to\":\"fb1\",\"type\":0,\"status\":0,\"name\":\"Bob\"}");
            server.Admin("gift", "{\"from\":\"fb3\",\"to\":\"fb1\",\"type\":0,\"status\":2,\"ask\":true,\"name\":\"Carol\"}");
        }

        /// <summary>
        /// In seconds, for the save's _energyTime; the day-limit test uses milliseconds for _recDt
        /// instead.
        /// </summary>
        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        [Fact]
        public void FacebookConnectsFromTheLoginScreenAndFromTheSettingsThroughTheServersBindAndTheFriendButtonInvites()
        {
            using (var server = new TestServer())
            {
                using (var run = new GameRun(settings: As(server, "fb1:Alice")))
                {
                    run.Do("wait 5", "touch Facebook", "wait 8");
                    // The first run connects from the login screen, reaches the island HUD
                    // (top_ui), and saves the Facebook id and name.
                    Assert.Contains("Social Bind: success, begin login.", run.Log);
                    Assert.Contains("top_ui(Clone)", run.Screen());
                    Assert.Equal(("fb1", "Alice"), ((string)run.Saved()["basic"]["_fbId"], (string)run.Saved()["basic"]["_fbName"]));
                    run.Do("touch Friend", "wait 1");
                    Assert.Matches("Facebook/Prefabs/invite_friends\\n\\s+Close \\[button\\]", run.Screen());
                    run.Do("touch invite_friends/Close", "wait 1");
                    Assert.DoesNotContain("invite_friends", run.Screen());
                }
                using (var run = new GameRun(settings: As(server, "fb2:Bob")))
                {
                    // The second player starts unbound and connects later through the Facebook
                    // button in the settings; after that the settings show Connected in place of
                    // the button.
                    run.ToIsland().Do("touch Setting", "wait 1");
                    Assert.Matches("ContactUs \\[button\\]\\n\\s+Facebook \\[button\\]", run.Screen());
                    run.Do("touch Native/Facebook", "wait 10");
                    Assert.Contains("Social Bind: success, begin login.", run.Log);
                    Assert.Equal("fb2", (string)run.Saved()["basic"]["_fbId"]);
                    run.Do("touch Setting", "wait 1");
                    Assert.Matches("ContactUs \\[button\\]\\n\\s+Connected", run.Screen());
                }
                // The server made one player per run, in run order, each bound to its Facebook id.
                Assert.Equal(new[] { "fb1", "fb2" }, server.Store["players"].AsObject().Select(p => (string)p.Value["fbId"]));
            }
        }

        [Fact]
        public void TheFriendButtonInvitesTheTickedInvitableFriendAndTheEnergyStoreAsksTheTickedGameFriend()
        {
            using (var server = new TestServer())
            using (var run = new GameRun(settings: As(server, "fb1:Alice", "fb2:Bob,fb3:Carol")))
            {
                run.Do("wait 5", "touch Facebook", "wait 8", "touch Friend", "wait 1");
                // Both friends from the settings are listed as invitable, each unticked.
                Assert.Matches("Friend\\(Clone\\) toggle=off\\n\\s+Name text=\"Bob\"\\n\\s+Friend\\(Clone\\) toggle=off\\n\\s+Name text=\"Carol\"", run.Screen());
                // The touch ticks a single entry; the logged request shows that the invite went to
                // fb3.
                run.Do("touch Friend(Clone)", "touch Invite", "wait 2");
                Assert.Contains("SendMessageToFriends ----> finish, error:, errorcode:0, result:{\"request\":\"request-1\",\"to\":\"fb3\"}", run.Log);
                // Asking for energy uses the same invite list. Afterwards the store holds only
                // that ask from fb1 to fb3, so the earlier invite left no gift record.
                run.Do("touch Energy", "wait 1", "touch Ask", "wait 1", "touch Friend(Clone)", "touch Invite", "wait 2");
                Assert.DoesNotContain("invite_friends", run.Screen());
                var gifts = server.Store["gifts"].AsArray().Select(g => ((string)g["from"], (string)g["to"], (int)g["status"], (bool)g["ask"]));
                Assert.Equal(new[] { ("fb1", "fb3", 2, true) }, gifts);
            }
        }

        [Fact]
        public void AfterAChefLevelUpTheTickedShareBoxPostsToFacebook()
        {
            using (var server = new TestServer())
            {
                var online = As(server, "fb1:Alice");
                string folder = Connected(online, s =>
                {
                    // The save is set so that collecting the first task, whose progress is filled,
                    // brings the chef to level 2. Three passed levels open sharing here; with two,
                    // the later share-box test shows no Share.
                    s["currency"]["_exp"] = 45;
                    s["task"]["_taskId"] = new JsonArray(1, 3, 5);
                    s["task"]["_taskProgress"] = new JsonArray(500, 0, 0);
                    s["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, 3));
                });
                using (var run = new GameRun(folder, settings: online))
                {
                    run.ToIsland().Do("touch Close", "wait 1", "touch Task", "wait 1", "touch Collect", "wait 1");
                    // A Check node under Share means the box is ticked.
                    Assert.Matches("level_up\\n\\s+Level text=\"2\"(\\n.*)+\\n\\s+Share \\[button\\]\\n\\s+Check", run.Screen());
                    run.Do("touch Ok", "wait 2");
                    // Ok with the box ticked posts to the feed; the link names one of five share
                    // pages.
                    Assert.Matches("Facebook: POST /me/feed message=[^\\n]+ link=https://\\S+/share0[1-5].html", run.Log);
                }
            }
        }

        [Fact]
        public void WinningARestaurantsLastLevelOpensTheFinishWindowWhoseTickedShareBoxPostsOnTheWayToTheIsland()
        {
            // A copy of the data whose burger shop has one level, sharing open from it: the real last level (1-5, 150 coins
            // of burgers and colas in 90 s, with a target) is too long a play to win reliably in a test.
            string root = Directory.CreateTempSubdirectory("game-root-").FullName;
            // Only Assets is copied. The level file keeps just its first entry, and shareOpenLevel
            // goes from 103 to 101 by a plain text replace, which matches only that exact spelling
            // in globals.json.
            TestServer.CopyDir(Path.Combine(TestServer.Root, "Assets"), Path.Combine(root, "Assets"));
            string levels = Path.Combine(root, "Assets", "StreamingAssets", "data_map1", "data_map1.bdl", "level.json");
            File.WriteAllText(levels, new JArray(JArray.Parse(File.ReadAllText(levels)).First()).ToString());
            string globals = Path.Combine(root, "Assets", "StreamingAssets", "data_common", "data_common.bdl", "globals.json");
            File.WriteAllText(globals, File.ReadAllText(globals).Replace("\"shareOpenLevel\":103", "\"shareOpenLevel\":101"));
            // GAME_ROOT points the runs at the copy; the finally clears it and deletes the copy
            // even when the test fails.
            Environment.SetEnvironmentVariable("GAME_ROOT", root);
            try
            {
                using (var server = new TestServer())
                {
                    var online = As(server, "fb1:Alice");
                    // With no level passed and the guides done, level 101 is the first level and,
                    // in the cut data, also the last.
                    string folder = Connected(online, s => { s["guide"]["_steps"] = new JsonArray(90, 91, 92, 93, 94, 95, 96); s["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, 0)); });
                    // Play and Win come from LevelTests; the run built inside the call is disposed
                    // by this using.
                    using (var run = LevelTests.Play(new GameRun(folder, settings: online).ToIsland(), 1))
                    {
                        LevelTests.Win(run);
                        run.Do("touch Close", "wait 1");
                        Assert.Matches("map_finish\\n(.*\\n)*\\s+Share \\[button\\]\\n\\s+Check", run.Screen());
                        // The 10 s wait covers both the post and the change back to the island
                        // scene.
                        run.Do("touch Ok", "wait 10");
                        Assert.Matches("Facebook: POST /me/feed message=[^\\n]+ link=https://\\S+/share0[1-5].html", run.Log);
                        Assert.Contains("island_scene(Clone)", run.Screen());
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_ROOT", null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TheGiftBoxListsFriendsGiftsAndHelpRequestsAcceptsThemAndSendsEnergyBackOnClose()
        {
            using (var server = new TestServer())
            {
                var online = As(server, "fb1:Alice", "fb2:Bob,fb3:Carol");
                // Energy is set to 3 with its timer at now, so accepting one gift shows exactly 4.
                string folder = Connected(online, s => { s["currency"]["_energies"] = 3; s["currency"]["_energyTime"] = Now; });
                // The gifts are added after Connected, so the server holds them when this run
                // opens the mailbox.
                Gifts(server);
                using (var run = new GameRun(folder, settings: online))
                {
                    run.ToIsland().Do("touch Close", "wait 1", "touch MailBox", "wait 2");
                    Assert.Matches("items\\(Clone\\)\\n\\s+Head\\n\\s+Name text=\"Bob\"\\n\\s+Lv text=\"\"\\n\\s+Desc text=\"A friend sent you energy.\"\\n\\s+Energy\\n\\s+Reward text=\"1\"\\n\\s+Accept \\[button\\]\\n\\s+Label text=\"Accept and send\"\\n"
                        + "\\s+items\\(Clone\\)\\n\\s+Head\\n\\s+Name text=\"Carol\"\\n\\s+Lv text=\"\"\\n\\s+Desc text=\"A friend needs your help.\"\\n\\s+Accept \\[button\\]\\n\\s+Label text=\"Help\"", run.Screen());
                    run.Do("touch Accept", "wait 2");
                    // Accepting Bob's gift raises energy from 3 to 4.
                    Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"4\"", run.Screen());
                    // The second Accept helps Carol; closing the inbox then sends energy back to
                    // Bob, seen as the logged request to fb2.
                    run.Do("touch Accept", "wait 2", "touch inbox/Close", "wait 3");
                    Assert.DoesNotContain("inbox", run.Screen());
                    Assert.Contains("SendMessageToFriends ----> finish, error:, errorcode:0, result:{\"request\":\"request-1\",\"to\":\"fb2\"}", run.Log);
                    // _recC is 1 after one gift taken and one help given.
                    Assert.Equal(1, (int)run.Saved()["gift"]["_recC"]);
                }
                var gifts = server.Store["gifts"].AsArray().Select(g => ((string)g["from"], (string)g["to"], (int)g["status"], (bool)g["ask"]));
                // Both incoming entries turned to status 1. Two new entries from fb1 were added:
                // the help for Carol first, then the energy returned to Bob when the box closed.
                Assert.Equal(new[] { ("fb2", "fb1", 1, false), ("fb3", "fb1", 1, true), ("fb1", "fb3", 0, true), ("fb1", "fb2", 0, false) }, gifts);
            }
        }

        [Fact]
        public void ThePrivacyDialogShowsAtTheLoginScreenWhereTheRegionAsksOnceAgreedAndTheEnergyNoticeIsSetOnPauseAndClearedOnReturn()
        {
            WithPhone("DE", "agree", () =>
            {
                string folder;
                using (var run = new GameRun())
                {
                    run.Do("wait 5");
                    Assert.Contains("[OS] GDPR dialog: Privacy: We use your data to run the game and show ads. Please read our privacy policy. [Privacy policy: https://www.example.com/privacy] [Agree]", run.Log);
                    // Agreeing stores 1 under the gdpr key in PlayerPrefs.
                    Assert.Equal(1, (int)run.Saved("PlayerPrefs.json")["uidUID_key_gdpr"]);
                    // Adjust's tracked events are read by reflection; the social-login event
                    // carries the region as a callback parameter.
                    var tracked = ((IEnumerable)Field(run, "Plugins", "com.adjust.sdk.Adjust", "TrackedEvents")).Cast<object>().ToList();
                    var social = tracked.Single(e => (string)e.GetType().GetField("eventToken").GetValue(e) == "adjust-social-login");
                    Assert.Equal("DE", ((Dictionary<string, string>)social.GetType().GetField("callbackParameters").GetValue(social))["Region"]);
                    // Pausing schedules one energy-full notice 300 seconds ahead.
                    run.Do("pause");
                    var notices = (List<JObject>)Field(run, "UnityEngine", "UnityEngine.AndroidJavaObject", "Notifications");
                    Assert.Equal(("Your energy is full! Come back and cook!", 300), ((string)notices.Single()["text"], (int)notices.Single()["timeFromNowInSeconds"]));
                    run.Do("resume");
                    // The list read before resume is checked again after it and must be empty.
                    Assert.Empty(notices);
                    folder = run.Persistent;
                }
                // A second run on the same folder, still in DE, shows no dialog, because the
                // agreement is stored.
                using (var run = new GameRun(folder))
                {
                    run.Do("wait 5");
                    Assert.DoesNotContain("GDPR dialog", run.Log);
                }
            });
        }

        [Fact]
        public void AFacebookAccountWithItsOwnProgressIsUsedOnlyWhenChosenAndACancelLeavesTheSaveUnbound()
        {
            using (var server = new TestServer())
            {
                // A first connection gives fb1 progress on the server; the run below starts a new
                // save as the same user.
                Connected(As(server, "fb1:Alice"));
                using (var run = new GameRun(settings: As(server, "fb1:Alice")))
                {
                    run.Do("wait 5", "touch Facebook", "wait 3");
                    Assert.Contains("Content text=\"This Facebook account already has progress. Use the Facebook progress?\"", run.Screen());
                    // Button1 declines, which cancels the connection and leaves the save unbound.
                    run.Do("touch Button1", "wait 1");
                    Assert.Contains("Content text=\"Facebook connection was cancelled.\"", run.Screen());
                    Assert.Null(run.Saved()["basic"]["_fbId"]);
                    // Button0 dismisses the notice; on the second attempt, Button0 takes the
                    // Facebook progress.
                    run.Do("touch Button0", "touch Facebook", "wait 3", "touch Button0", "wait 8");
                    Assert.Contains("top_ui(Clone)", run.Screen());
                    Assert.Equal("fb1", (string)run.Saved()["basic"]["_fbId"]);
                    // The last login is as the existing player 100001, not as a newly made one.
                    Assert.EndsWith("Login: id=100001", Regex.Matches(run.Log, "Login: id=\\d+").Last().Value);
                }
            }
        }

        [Fact]
        public void TheShareBoxWaitsForItsOpeningLevelAndUntickedPostsNothingAndStaysUnticked()
        {
            using (var server = new TestServer())
            {
                var online = As(server, "fb1:Alice");
                // Rewrites the save to a level-1 chef one task away from levelling up, with the
                // tasks unclaimed and the passed levels as given, so each run can level up again.
                Action<JsonNode, int> levelUpAfter = (s, passed) =>
                {
                    s["currency"]["_exp"] = 45;
                    s["currency"]["_lv"] = 1;
                    s["task"]["_taskId"] = new JsonArray(1, 3, 5);
                    s["task"]["_taskProgress"] = new JsonArray(500, 0, 0);
                    s["task"]["_tastReceived"] = new JsonArray(0, 0, 0);
                    s["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, passed));
                };
                // Two passed levels: the level-up window shows Ok and then Guide, with no Share.
                string folder = Connected(online, s => levelUpAfter(s, 2));
                using (var run = new GameRun(folder, settings: online))
                {
                    run.ToIsland().Do("touch Close", "wait 1", "touch Task", "wait 1", "touch Collect", "wait 1");
                    Assert.Matches("level_up\\n\\s+Level text=\"2\"(\\n.*)+\\n\\s+Ok \\[button\\]\\n\\s+Guide", run.Screen());
                }
                // With three passed levels, Share appears ticked.
                using (var run = new GameRun(GameRun.Edit(folder, s => levelUpAfter(s, 3)), settings: online))
                {
                    run.ToIsland().Do("touch Task", "wait 1", "touch Collect", "wait 1");
                    Assert.Matches("Share \\[button\\]\\n\\s+Check", run.Screen());
                    // Touching Share unticks the box before Ok, so nothing is posted and shareKey
                    // stores 0.
                    run.Do("touch level_up/Share", "touch Ok", "wait 2");
                    Assert.DoesNotContain("me/feed", run.Log);
                    Assert.Equal("0", (string)run.Saved("PlayerPrefs.json")["shareKey"]);
                }
                using (var run = new GameRun(GameRun.Edit(folder, s => levelUpAfter(s, 3)), settings: online))
                {
                    run.ToIsland().Do("touch Task", "wait 1", "touch Collect", "wait 1");
                    // A later level-up keeps the box unticked: Guide follows Share, with no Check.
                    Assert.Matches("Share \\[button\\]\\n\\s+Guide", run.Screen());
                }
            }
        }

        [Fact]
        public void AFriendsEnergyIsRefusedWhenEnergyIsFullOrTheDaysLimitIsReachedAndTakenAgainTheNextDay()
        {
            using (var server = new TestServer())
            {
                var online = As(server, "fb1:Alice", "fb2:Bob,fb3:Carol");
                string folder = Connected(online);
                Gifts(server);
                // In milliseconds, the unit of _recDt.
                long today = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Three cases: full energy is refused; five already received today is refused;
                // five received a day earlier is accepted, and the count restarts at 1.
                foreach (var (energies, received, at, message) in new[] { (5, 0, today, "Your energy is full."), (3, 5, today, "You can get 5 energy from friends a day."), (3, 5, today - 86400000L, null) })
                    using (var run = new GameRun(GameRun.Edit(folder, s => { s["currency"]["_energies"] = energies; s["currency"]["_energyTime"] = Now; s["gift"]["_recC"] = received; s["gift"]["_recDt"] = at; }), settings: online))
                    {
                        run.ToIsland().Do("touch Close", "wait 1", "touch MailBox", "wait 2", "touch Accept", "wait 2");
                        string screen = run.Screen();
                        // Energy rises by one only in the accepted case.
                        Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"" + (message == null ? energies + 1 : energies) + "\"", screen);
                        if (message != null) Assert.Contains("Content text=\"" + message + "\"", screen);
                        // A refused gift leaves _recC unchanged.
                        Assert.Equal(message == null ? 1 : received, (int)run.Saved()["gift"]["_recC"]);
                    }
            }
        }

        [Fact]
        public void ThePrivacyDialogIsNotAskedOutsideEuropeAndAskedAgainWhenClosedUnanswered()
        {
            // With no region set, no dialog is shown.
            using (var run = new GameRun())
            {
                run.Do("wait 5");
                Assert.DoesNotContain("GDPR dialog", run.Log);
            }
            WithPhone("FR", "close", () =>
            {
                string folder;
                // Closing the dialog unanswered stores no answer, so the next run on the same
                // folder asks again.
                using (var run = new GameRun()) { run.Do("wait 5"); folder = run.Persistent; }
                using (var run = new GameRun(folder))
                {
                    run.Do("wait 5");
                    Assert.Contains("[OS] GDPR dialog", run.Log);
                    Assert.Null(run.Saved("PlayerPrefs.json")["uidUID_key_gdpr"]);
                }
            });
        }
    }
}
