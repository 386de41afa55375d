/*
 * Boots the game offline through GameRun, drives it with touch, key and wait commands, and matches
 * text in the screen dump and the log. Two tests run twice on the same save folder, the first
 * run's run.Persistent feeding the second, to show that what was saved is read back at start.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // The start offline: version lists, tables, the loading and login screens, on to the island.
    public class BootTests
    {
        [Fact]
        public void BootsOfflineToTheLoginScreenThenPlaysToTheIslandTopBar()
        {
            using (var run = new GameRun())
            {
                // Five seconds is the time allowed for the offline login to finish before the
                // screen is read.
                run.Do("wait 5");
                string login = run.Screen();
                Assert.Contains("login(Clone)", login);
                Assert.Contains("Label text=\"Play\"", login);
                Assert.Contains("Login end offline", run.Log);
                run.Do("touch Play", "wait 8");
                string island = run.Screen();
                Assert.Contains("island_scene(Clone)", island);
                Assert.Matches("ChefLevel \\[button\\]\\n\\s+Level text=\"1\"", island);
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"5\"\\n\\s+Time text=\"Full\"", island);
                Assert.Matches("Coin\\n\\s+Count text=\"0\"", island);
                Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"0\"", island);
            }
        }

        [Fact]
        public void TheIslandShowsWhatTheSaveHoldsAfterARestart()
        {
            string folder;
            using (var run = new GameRun())
            {
                run.ToIsland();
                folder = run.Persistent;
            }
            // The save is edited as text after the first run is disposed; each Regex.Replace
            // changes every match, so every "_coins" field in the file becomes 1234, and a value
            // written with a space after the colon would not match at all.
            string save = Path.Combine(folder, "storage.json");
            string json = File.ReadAllText(save);
            json = Regex.Replace(json, "\"_coins\":\\d+", "\"_coins\":1234");
            json = Regex.Replace(json, "\"_diamonds\":\\d+", "\"_diamonds\":56");
            json = Regex.Replace(json, "\"_lv\":\\d+", "\"_lv\":3");
            File.WriteAllText(save, json);
            using (var run = new GameRun(folder))
            {
                string island = run.ToIsland().Screen();
                // Level 3 is looked for anywhere in the dump, not only under ChefLevel.
                Assert.Matches("Level text=\"3\"", island);
                Assert.Matches("Coin\\n\\s+Count text=\"1234\"", island);
                Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"56\"", island);
            }
        }

        [Fact]
        public void SettingsSwitchSoundAndMusicKeptAfterARestartAndShowVersionAndUser()
        {
            string folder;
            using (var run = new GameRun())
            {
                run.ToIsland().Do("touch Setting", "wait 1");
                string setting = run.Screen();
                Assert.Contains("m_VersionText text=\"RV: 1.0.0\"", setting);
                Assert.Matches("m_UserIdText text=\"User ID: \\w+\"", setting);
                // Before any touch the Audio button shows its open state; after one touch each on
                // Audio and Music the second run shows both closed.
                Assert.Matches("Audio \\[button\\]\\n\\s+m_OpenObject", setting);
                run.Do("touch Audio", "touch Music", "touch RateUs", "touch Fanpage");
                // RateUs and Fanpage are checked only by the URL prefixes the log records.
                Assert.Contains("OpenURL: market://", run.Log);
                Assert.Contains("OpenURL: https://www.facebook.com/", run.Log);
                folder = run.Persistent;
            }
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Setting", "wait 1");
                string setting = run.Screen();
                Assert.Matches("Audio \\[button\\]\\n\\s+m_CloseObject", setting);
                Assert.Matches("Music \\[button\\]\\n\\s+m_CloseObject", setting);
            }
        }

        [Fact]
        public void ChoosingALanguageRelabelsTheScreens()
        {
            using (var run = new GameRun())
            {
                run.ToIsland().Do("touch Setting", "wait 1", "touch Language", "wait 1", "touch Chinese", "wait 1");
                // The energy Time label, "Full" in English at boot, is the text checked for the
                // new language.
                Assert.Contains("Time text=\"已满\"", run.Screen());
            }
        }

        [Fact]
        public void TheBackKeyAsksBeforeQuitting()
        {
            using (var run = new GameRun())
            {
                run.ToIsland().Do("key Escape", "wait 1");
                Assert.Contains("common_notice(Clone)", run.Screen());
                // Button1 dismisses the quit notice without quitting; Button0 after a second
                // Escape quits.
                run.Do("touch Button1", "wait 1");
                Assert.False(run.Quit);
                Assert.DoesNotContain("common_notice(Clone)", run.Screen());
                run.Do("key Escape", "wait 1", "touch Button0", "wait 1");
                Assert.True(run.Quit);
            }
        }
    }
}
