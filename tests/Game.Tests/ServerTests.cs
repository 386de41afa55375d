/*
 * Runs the game against a TestServer and checks login, profile creation and recovery, and the
 * choice between device and server saves when they differ. It also covers periodic and on-return
 * uploads, the heartbeat, token expiry, the offline fallback, CDN bundle updates, reward letters
 * and launch-URL reward keys. Each test reads the game through the run's log and screen dump, and
 * the server through its Player, Store, Records and Admin members. Save and EditSave read or
 * rewrite storage.json in a run's persistent folder, so a later run on that folder starts from a
 * changed save. Count tallies literal occurrences of a part for request-count checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Online against the game-server stand-in: login, save sync, hot update, reward letters, fan-page key.
    public class ServerTests
    {
        /// <summary>
        /// Escaping makes characters such as / and ( match literally. Matches are counted without
        /// overlap.
        /// </summary>
        static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }
        static string Save(GameRun run) { return File.ReadAllText(Path.Combine(run.Persistent, "storage.json")); }
        static void EditSave(string folder, params (string pattern, string value)[] edits)
        {
            string file = Path.Combine(folder, "storage.json");
            string json = File.ReadAllText(file);
            // Edits apply in order to the raw text. A pattern that matches nothing leaves the text
            // as it was, and one that matches in several places replaces all of them.
            foreach (var e in edits) json = Regex.Replace(json, e.pattern, e.value);
            File.WriteAllText(file, json);
        }

        [Fact]
        public void ANewDeviceCreatesItsProfileOnTheServerAndASecondStartGetsItBack()
        {
            using (var server = new TestServer())
            {
                string folder;
                using (var run = new GameRun(settings: server.Settings()))
                {
                    // Five seconds covers start-up and login without going on to the island.
                    run.Do("wait 5");
                    Assert.Contains("create new storage", run.Log);
                    Assert.Contains("Login end online", run.Log);
                    Assert.Contains("login(Clone)", run.Screen());
                    folder = run.Persistent;
                }
                JsonNode player = server.Player;
                // The device id the server stored appears in the device's PlayerPrefs.json,
                // linking the profile to this device.
                Assert.Contains((string)player["deviceId"], File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
                long created = (long)player["storage"]["global"]["_createTime"];
                Assert.True(created > 0);

                // The same device without its save: the server's profile comes back.
                File.Delete(Path.Combine(folder, "storage.json"));
                // storage.json is deleted but PlayerPrefs.json is kept, so the same device starts
                // with no save. No new storage is created, and the save that comes back carries
                // the server's _createTime.
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.Do("wait 5");
                    Assert.DoesNotContain("create new storage", run.Log);
                    Assert.Contains("Login end online", run.Log);
                    Assert.Contains("\"_createTime\":" + created, Save(run));
                }
                // The server still has exactly one player, so the second start made no new
                // profile.
                Assert.Single(server.Store["players"].AsObject());
            }
        }

        [Fact]
        public void WhenTheDeviceAndServerSavesWentApartTheChooseProfileWindowShowsBothAndKeepsTheOneChosen()
        {
            using (var server = new TestServer())
            {
                string folder;
                using (var run = new GameRun(settings: server.Settings()))
                {
                    run.Do("wait 5");
                    folder = run.Persistent;
                }
                // Changing coins and replacing the whole _updatingPath array with [5] makes the
                // device save differ from the server's.
                EditSave(folder, ("\"_coins\":\\d+", "\"_coins\":1234"), ("\"_updatingPath\":\\[[^\\]]*\\]", "\"_updatingPath\":[5]"));
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.Do("wait 5");
                    string screen = run.Screen();
                    Assert.Contains("setting/Prefabs/Select_the_progress", screen);
                    // The lazy group skips any eight-space lines inside the Local entry until its
                    // coin text. Local shows 1234 and Server shows 0.
                    Assert.Matches("Local \\[button\\]\\n( {8}.*\\n)*? {8}m_CoinText text=\"1234\"", screen);
                    Assert.Matches("Server \\[button\\]\\n( {8}.*\\n)*? {8}m_CoinText text=\"0\"", screen);
                    run.Do("touch Local", "wait 3");
                    Assert.DoesNotContain("Select_the_progress", run.Screen());
                    Assert.Contains("login(Clone)", run.Screen());
                }
                // Choosing Local uploads the device save, so the server now holds 1234 coins.
                Assert.Equal(1234, (int)server.Player["storage"]["currency"]["_coins"]);

                // Apart again: this time the server's is chosen, and the device takes it.
                EditSave(folder, ("\"_coins\":\\d+", "\"_coins\":99"), ("\"_updatingPath\":\\[[^\\]]*\\]", "\"_updatingPath\":[7]"));
                // The saves differ again, with coins 99 and path [7]. Choosing Server brings the
                // server's 1234 coins back into the device save.
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.Do("wait 5", "touch Server", "wait 3");
                    Assert.Contains("\"_coins\":1234", Save(run));
                }
            }
        }

        [Fact]
        public void TheSaveGoesUpWholeThenItsChangedPartsOnThePeriodAndOnReturnFromTheBackgroundAndTheHeartbeatRuns()
        {
            using (var server = new TestServer())
            using (var run = new GameRun(settings: server.Settings()))
            {
                run.ToIsland();
                // Reaching the island uploads the whole profile. At that point the server's
                // energies are 0.
                Assert.Contains("POST /game/profile/update 200", run.Log);
                Assert.Equal(0, (int)server.Player["storage"]["currency"]["_energies"]);

                // After 61 seconds exactly one delta upload has gone up, and it carries energies
                // 5.
                run.Do("wait 61");
                Assert.Equal(1, Count(run.Log, "POST /game/profile/update_delta 200"));
                Assert.Equal(5, (int)server.Player["storage"]["currency"]["_energies"]);

                // Rate us sets _liked. A pause and resume then sends a second delta without
                // waiting for the period.
                run.Do("touch Setting", "wait 1", "touch RateUs", "pause", "resume", "wait 1");
                Assert.Equal(2, Count(run.Log, "POST /game/profile/update_delta 200"));
                Assert.Equal(1, (int)server.Player["storage"]["rate"]["_liked"]);

                // Over a 300-second wait the heartbeat count grows by exactly one.
                int beats = Count(run.Log, "GET /game/session/heartBeat 200");
                run.Do("wait 300");
                Assert.Equal(beats + 1, Count(run.Log, "GET /game/session/heartBeat 200"));
            }
        }

        [Fact]
        public void AnExpiredTokenLogsInAgainAndLosingTheServerTurnsTheGameOfflineOnTheWifiIcon()
        {
            using (var server = new TestServer())
            using (var run = new GameRun(settings: server.Settings()))
            {
                run.ToIsland();
                Assert.Matches("Wifi\\n\\s+On\\n", run.Screen());
                // Expiring the player's token through the admin call leads to a second login once
                // the game resumes, and the icon stays On.
                server.Admin("expire", "{\"playerId\":" + server.Player["id"] + "}");
                run.Do("pause", "resume", "wait 1");
                Assert.Equal(2, Count(run.Log, "POST /game/session/login 200"));
                Assert.Matches("Wifi\\n\\s+On\\n", run.Screen());

                // With the server stopped, the upload due 61 seconds later fails and the icon
                // turns Off.
                server.Server.Stop();
                run.Do("touch Setting", "wait 1", "touch RateUs", "wait 61");
                Assert.Matches("Wifi\\n\\s+Off\\n", run.Screen());

                // Back again: the next request turns the game online, and the change kept from the failed upload goes up.
                GameServer.Server again = GameServer.Server.Start(server.Server.Port, server.Data, Path.Combine(server.Data, "cdn"));
                // The server is restarted on the same port and data folder. finally stops this
                // instance even if an assertion fails.
                try
                {
                    // The request made on resume turns the icon On. The next period then uploads
                    // the liked flag kept from the failed upload.
                    run.Do("pause", "resume", "wait 1");
                    Assert.Matches("Wifi\\n\\s+On\\n", run.Screen());
                    run.Do("wait 61");
                    Assert.Equal(1, (int)server.Player["storage"]["rate"]["_liked"]);
                }
                finally { again.Stop(); }
            }
        }

        [Fact]
        public void ANewerBundleOnTheCdnIsDownloadedAtBootWithTheBarMovingCachedAndUsedAndARestaurantsGroupsBeforeALevel()
        {
            using (var server = new TestServer())
            {
                // ui_login is republished as 1.0.1 with a marker line added to its login prefab.
                // map1 is republished unchanged.
                server.Publish("1.0.1", "ui_login", dir => File.AppendAllText(Path.Combine(dir, "login", "Prefabs", "login.prefab"), "  HotUpdated\n"));
                server.Publish("1.0.1", "map1");
                using (var run = new GameRun(settings: server.Settings()))
                {
                    var bar = new List<string>();
                    // Steps one frame at a time, for up to 150 frames or until the login window
                    // shows. A slider value is recorded only when it differs from the last one
                    // seen.
                    for (int i = 0; i < 150 && !run.Screen().Contains("login(Clone)"); i++)
                    {
                        Match m = Regex.Match(run.Screen(), "update\\(Clone\\)\\n\\s+Slider slider=([\\d.]+)");
                        if (m.Success && (bar.Count == 0 || bar[bar.Count - 1] != m.Groups[1].Value)) bar.Add(m.Groups[1].Value);
                        run.Do("frames 1");
                    }
                    // The bar moves through exactly 0, 0.1 and 1.
                    Assert.Equal(new[] { "0", "0.1", "1" }, bar);
                    Assert.Contains("HotUpdated", run.Screen());
                    string cache = Path.Combine(run.Persistent, "vercache");
                    Assert.True(File.Exists(Path.Combine(cache, "ui_login", "ui_login.bdl")));
                    // The login bundle is cached at boot, but map1 is not.
                    Assert.False(File.Exists(Path.Combine(cache, "map1", "map1.bdl")));

                    // Before a level, the restaurant's groups.
                    run.Do("touch Play", "wait 8", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start", "wait 2");
                    // Reaching a level's start downloads map1 from the CDN path under 1.0.0 and
                    // 1.0.1 and caches it.
                    Assert.True(File.Exists(Path.Combine(cache, "map1", "map1.bdl")));
                    Assert.Contains("GET /cdn/android/1.0.0/1.0.1/map1/map1.bdl 200", run.Log);
                }
            }
        }

        [Fact]
        public void RewardLettersShowAfterLoginAndCollectGrantsEachAndShowsTheNext()
        {
            using (var server = new TestServer())
            {
                // The first player the server makes is 100001.
                server.Admin("reward", "{\"playerId\":100001,\"content\":{\"coin\":50},\"info\":{\"title\":\"Sorry\",\"message\":\"For the outage\"}}");
                // The three letters arrive in order: coins with a title and message, then
                // diamonds, then energy. The energy letter's -3600 shows as one hour, 01:00:00, of
                // unlimited energy.
                server.Admin("reward", "{\"playerId\":100001,\"content\":{\"diamond\":7}}");
                server.Admin("reward", "{\"playerId\":100001,\"content\":{\"energy\":-3600}}");
                using (var run = new GameRun(settings: server.Settings()))
                {
                    run.ToIsland();
                    string letter = run.Screen();
                    Assert.Matches("thanks_letter\\n\\s+Title text=\"Sorry\"\\n\\s+Message text=\"For the outage\"\\n\\s+Reward\\n\\s+Coin\\n\\s+Count text=\"50\"", letter);
                    // Each Collect grants the letter shown and brings up the next one.
                    run.Do("touch Collect", "wait 2");
                    Assert.Matches("Coin\\n\\s+Count text=\"50\"", run.Screen());
                    Assert.Matches("Reward\\n\\s+Diamond\\n\\s+Count text=\"7\"", run.Screen());
                    run.Do("touch Collect", "wait 2");
                    Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"7\"", run.Screen());
                    Assert.Matches("Reward\\n\\s+Energy\\n\\s+Unlimited\\n\\s+Count text=\"01:00:00\"", run.Screen());
                    run.Do("touch Collect", "wait 2");
                    // After the third Collect no letter remains, and the energy button shows
                    // Unlimited.
                    Assert.DoesNotContain("thanks_letter", run.Screen());
                    Assert.Matches("Energy \\[button\\]\\n( {8}.*\\n)*? {8}Unlimited\\n", run.Screen());
                }
                // Every letter on the server ends with status 1.
                Assert.All(server.Store["rewards"].AsArray(), l => Assert.Equal(1, (int)l["status"]));
            }
        }

        [Fact]
        public void AFanPageKeyInTheLaunchUrlIsClaimedOnceAndAUsedKeyGetsTheServersMessage()
        {
            using (var server = new TestServer())
            {
                // Key FAN1 is worth 9 diamonds, and the launch URL carries it as the rk parameter.
                server.Admin("rewardkey", "{\"key\":\"FAN1\",\"diamond\":9}");
                // The variable is cleared in finally so later tests start without a launch URL.
                Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "slots3://open?rk=FAN1");
                try
                {
                    string folder;
                    using (var run = new GameRun(settings: server.Settings()))
                    {
                        run.ToIsland();
                        Assert.Matches("thanks_letter\\n\\s+Title text=\"Fan page\"\\n( {6}.*\\n)*? {8}Diamond\\n\\s+Count text=\"9\"", run.Screen());
                        run.Do("touch Collect", "wait 2");
                        Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"9\"", run.Screen());
                        folder = run.Persistent;
                    }
                    // A second start with the same URL grants nothing: no letter appears and
                    // diamonds stay 9.
                    using (var run = new GameRun(folder, settings: server.Settings()))
                    {
                        run.ToIsland();
                        Assert.DoesNotContain("thanks_letter", run.Screen());
                        Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"9\"", run.Screen());
                    }
                    // The code shows nothing for it; the server's answer goes to the log server as an error record.
                    JsonNode error = server.Records.Select(r => r.value).Single(v => (string)v["protocol"] == "/rewardkey/claim");
                    // The Single before this line throws unless exactly one record has the
                    // /rewardkey/claim protocol. That record carries errno 22 and the server's
                    // message.
                    Assert.Equal(22, (int)error["errno"]);
                    Assert.Equal("key already claimed", (string)error["errmsg"]);
                }
                finally { Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", null); }
            }
        }

        [Fact]
        public void ProgressMadeWhileOfflineGoesUpAtTheNextOnlineStartWithoutAsking()
        {
            using (var server = new TestServer())
            {
                string folder;
                using (var run = new GameRun(settings: server.Settings()))
                {
                    run.Do("wait 5");
                    folder = run.Persistent;
                }
                // A run without the server's settings plays on the same folder. The coin edit
                // after it stands for the progress made there.
                using (var run = new GameRun(folder))
                    run.Do("wait 5");
                EditSave(folder, ("\"_coins\":\\d+", "\"_coins\":500"));
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.Do("wait 5");
                    // No choose-profile window appears, and the server ends with the 500 coins.
                    Assert.DoesNotContain("Select_the_progress", run.Screen());
                }
                Assert.Equal(500, (int)server.Player["storage"]["currency"]["_coins"]);
            }
        }

        [Fact]
        public void ABundleNotMatchingItsListedHashIsNotKeptAndTheInstalledOneIsUsed()
        {
            using (var server = new TestServer())
            {
                // The last argument lists a hash the published bundle does not match.
                server.Publish("1.0.1", "ui_login", dir => File.AppendAllText(Path.Combine(dir, "login", "Prefabs", "login.prefab"), "  HotUpdated\n"), "AAAA");
                using (var run = new GameRun(settings: server.Settings()))
                {
                    run.Do("wait 5");
                    // The mismatch is logged, nothing is cached, and the installed login window
                    // shows without the marker.
                    Assert.Contains("hash mismatch", run.Log);
                    Assert.Contains("login(Clone)", run.Screen());
                    Assert.DoesNotContain("HotUpdated", run.Screen());
                    Assert.False(File.Exists(Path.Combine(run.Persistent, "vercache", "ui_login", "ui_login.bdl")));
                }
            }
        }

        [Fact]
        public void ABundleUpdatedAgainOnTheCdnIsDownloadedAgain()
        {
            using (var server = new TestServer())
            {
                // mark builds a publish step that appends a named line to the login prefab, so
                // each version can be told apart on screen.
                Action<string> mark(string name) => dir => File.AppendAllText(Path.Combine(dir, "login", "Prefabs", "login.prefab"), "  " + name + "\n");
                server.Publish("1.0.1", "ui_login", mark("HotUpdated"));
                string folder;
                using (var run = new GameRun(settings: server.Settings()))
                {
                    run.Do("wait 5");
                    Assert.Contains("HotUpdated", run.Screen());
                    folder = run.Persistent;
                }
                // Publishing 1.0.2 after the first run cached 1.0.1 makes the second run download
                // the bundle again and show the newer marker.
                server.Publish("1.0.2", "ui_login", mark("UpdatedAgain"));
                using (var run = new GameRun(folder, settings: server.Settings()))
                {
                    run.Do("wait 5");
                    Assert.Contains("UpdatedAgain", run.Screen());
                }
            }
        }

        [Fact]
        public void WithTheServerUnreachableTheGameStartsOfflineAndTheWifiIconSaysSo()
        {
            var server = new TestServer();
            // The server is disposed before the run starts, so its settings point at a server that
            // no longer answers.
            server.Dispose();
            using (var run = new GameRun(settings: server.Settings()))
            {
                run.ToIsland();
                // Login ends offline and the Wifi icon shows Off.
                Assert.Contains("Login end offline", run.Log);
                Assert.Matches("Wifi\\n\\s+Off\\n", run.Screen());
            }
        }
    }
}
