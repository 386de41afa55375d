/*
 * Drives the game through its tutorials with scripted touches and waits, then checks both the
 * screen dump and the guide steps written to the save. Each test first builds a save from a short
 * first start and rewrites which burger-shop levels are passed and which guide steps are done. It
 * then boots a new run on that folder, so the tutorial under test is the one whose step is
 * missing. Screens are matched with regular expressions, and the saved step list is compared as
 * exact JSON text, which also pins the order in which steps are appended.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // The tutorials (the first level's, the burnt food's, the menu's, the boosters' and the dress-up's),
    // their skip and abort, the failed-target spotlight and the floating hint.
    public class GuideTests
    {
        // A first start's save with the burger shop's levels up to the one given passed and these guides done.
        static string Save(int passed, params int[] guides)
        {
            string folder;
            // The folder outlives the run: Dispose only restores the console and unloads the
            // context, so the edited save is what the next run reads.
            using (var run = new GameRun()) { run.Do("wait 5", "quit"); folder = run.Persistent; }
            return GameRun.Edit(folder, save =>
            {
                // The given steps replace whatever the first start saved, so the next run starts
                // with exactly these steps recorded.
                save["guide"]["_steps"] = new JsonArray(guides.Select(g => (JsonNode)g).ToArray());
                // passed is a level id. For example, 100 gives Map(1, 0), with no level passed,
                // and 102 gives two passed levels with ids 101 and 102 at three stars. Math.Max
                // keeps a value below 100 from giving a negative count.
                save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, Math.Max(0, passed - 100)));
            });
        }

        /// <summary>
        /// The raw JSON text lets an assert compare the whole list, order included, as in
        /// "[90,91]".
        /// </summary>
        static string Guides(GameRun run) { return run.Saved()["guide"]["_steps"].ToJsonString(); }

        /// <summary>
        /// Regex.Escape makes the dialog's "." and "!" literal. The Text line must sit directly
        /// under beginner_frame, so the pattern matches only the tutorial frame showing that text.
        /// </summary>
        static string Dialog(string text) { return "beginner_frame\\n\\s+Text text=\"" + Regex.Escape(text) + "\""; }

        /// <summary>
        /// Only step 90 is done and no level is passed, so the level 1-1 tutorial runs. The steps
        /// check that touches away from the highlighted target change nothing.
        /// </summary>
        [Fact]
        public void TheFirstLevelsTutorialHoldsInputThenLeadsStepByStepOnTouchesInItsCircleAndIsSavedOnce()
        {
            using (var run = new GameRun(Save(100, 90)))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                // The guide mask is already present while the goal banner shows, so input is held
                // from the level's first moment.
                Assert.Contains("Story/Prefabs/GuideMask", run.Until("goal\\(Clone\\)"));
                // The grill is touched before any dialog; the next assert expects no main_slider
                // afterwards.
                run.Do("touch grill(Clone)", "wait 1");
                Assert.DoesNotContain("main_slider", run.Screen());
                // The first order must be food_4 while the first dialog offers Next.
                Assert.Matches("OrderFrame[^\\n]*\\n\\s+Food1\\n\\s+food_4", run.Until(Dialog("He wants a burger.") + "\\n\\s+Next"));
                Assert.Matches("Customers\\n\\s+Text text=\"3\"", run.Screen());
                run.Do("touch beginner_frame");
                Assert.Matches(Dialog("Tap the grill to cook a patty.") + "\\n\\s+Story/Prefabs/arrow", run.Screen());
                // The board is not the highlighted target, so the grill dialog must stay.
                run.Do("touch burger_board(Clone)", "wait 1");
                Assert.Contains("Tap the grill", run.Screen());
                run.Do("touch grill(Clone)", "wait 1");
                Assert.Matches(Dialog("The patty goes on to the board and becomes a burger."), run.Screen());
                run.Until(Dialog("Tap the burger to pick it up."));
                run.Do("touch burger_board(Clone)");
                run.Until(Dialog("Tap the customer to serve it."));
                Assert.Matches(LevelTests.WaiterHolds, run.Screen());
                run.Do("touch boy(Clone)");
                run.Until(Dialog("He pays when he has eaten."));
                run.Until(Dialog("Tap the bill to collect your coins."));
                run.Do("touch PayFrame(Clone)(Clone)", "wait 1");
                // After the bill is collected, the last dialog shows and the score is positive.
                // The save still lists only 90, so the step is not written while the dialogs
                // advance.
                Assert.Matches(Dialog("Serve every customer before they lose patience!") + "\\n\\s+Next", run.Screen());
                Assert.Matches("Score slider=[\\d.]+\\n(\\s+\\w+\\n)+?\\s+Text text=\"[1-9]\\d*\"", run.Screen());
                Assert.Equal("[90]", Guides(run));
                // Closing the last dialog appends 91, once.
                run.Do("touch beginner_frame", "wait 1");
                Assert.DoesNotContain("beginner_frame", run.Screen());
                Assert.Equal("[90,91]", Guides(run));
                run.Until("Customers\\n\\s+Text text=\"2\"");
                // A restart and new start, with 91 saved, must not bring the tutorial back.
                run.Do("touch Pause", "wait 1", "touch Restart", "wait 2", "touch Start");
                run.Until("OrderFrame");
                Assert.DoesNotContain("beginner_frame", run.Screen());
            }
        }

        /// <summary>
        /// Steps 90 and 91 are done, so level 1-1 plays without its main tutorial. The grill is
        /// touched once and nothing is served, so the patty is left to burn.
        /// </summary>
        [Fact]
        public void TheFirstBurntFoodStartsItsTutorialToTheBinOnce()
        {
            using (var run = new GameRun(Save(100, 90, 91)))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                run.Until("OrderFrame");
                run.Do("touch grill(Clone)");
                run.Until(Dialog("Oh no, the food burnt! Tap it to take it off.") + "\\n\\s+Story/Prefabs/arrow");
                // The bin is touched before the food is picked up, so the waiter must stay empty.
                run.Do("touch bin(Clone)", "wait 2");
                Assert.Matches(LevelTests.WaiterEmpty, run.Screen());
                run.Do("touch burger_board(Clone)");
                // Picking the burnt food off the board leads to the bin dialog, with the waiter
                // holding it.
                Assert.Matches(LevelTests.WaiterHolds, run.Until(Dialog("Throw it into the bin.")));
                run.Do("touch bin(Clone)");
                run.Until(LevelTests.WaiterEmpty);
                Assert.DoesNotContain("beginner_frame", run.Screen());
                // 96 follows 90 and 91, so this tutorial is recorded once.
                Assert.Equal("[90,91,96]", Guides(run));
            }
        }

        [Fact]
        public void SkipEndsTheTutorialSavedButLeavingTheLevelEndsItUnsaved()
        {
            // Both runs share one folder, so the second run starts from whatever the first one
            // saved.
            string folder = Save(100, 90);
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                run.Until(Dialog("He wants a burger."));
                // Escape opens the pause dialog and Button0 leaves the level; the ten seconds
                // cover the island loading back.
                run.Do("key Escape", "wait 1", "touch Button0", "wait 10");
                Assert.Contains("island_scene(Clone)", run.Screen());
                // Leaving records nothing, which is why the second run meets the tutorial again.
                Assert.Equal("[90]", Guides(run));
            }
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                run.Until(Dialog("Here comes your first customer!"));
                // The skip button ends the tutorial from its first dialog, records 91, and removes
                // the mask with the frame.
                run.Do("touch Story/Prefabs/skip", "wait 1");
                Assert.DoesNotContain("beginner_frame", run.Screen());
                Assert.DoesNotContain("Story/Prefabs/GuideMask", run.Screen());
                Assert.Equal("[90,91]", Guides(run));
                // The level goes on after the skip: the counter reaching 2 shows play continues.
                run.Until("Customers\\n\\s+Text text=\"2\"");
            }
        }

        // Level 1-3 (keep every customer happy): the burnt-food tutorial waits while the guests lose patience.
        [Fact]
        public void AFailedTargetEndsTheTutorialUnsavedAndSpotlightsTheAngryCustomer()
        {
            // With 102, levels 1-1 and 1-2 are passed and 1-3 is played. Steps 90 to 95 are done
            // but 96 is not, so the first burn starts the burnt-food tutorial.
            using (var run = new GameRun(Save(102, 90, 91, 92, 93, 94, 95)))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item3", "wait 2", "touch Start");
                run.Until("OrderFrame");
                run.Do("touch grill(Clone)");
                run.Until(Dialog("Oh no, the food burnt! Tap it to take it off."));
                // Up to 90 seconds are allowed for a customer to leave angry while the tutorial
                // waits. The spotlight replaces the tutorial frame.
                string mask = run.Until("TargetMask", 90);
                Assert.Matches("TargetMask\\(Clone\\)\\n\\s+Text text=\"Do not let any customer leave angry!\"", mask);
                Assert.DoesNotContain("beginner_frame", mask);
                // The spotlight must still show two seconds later, then give way to level_fail
                // within ten seconds.
                run.Do("wait 2");
                Assert.Contains("TargetMask", run.Screen());
                Assert.Matches("Target\\n\\s+Text text=\"Keep every customer happy\"", run.Until("level_fail", 10));
                Assert.DoesNotContain("TargetMask", run.Screen());
                // No 96 is added: a tutorial ended by a failed target stays unrecorded.
                Assert.Equal("[90,91,92,93,94,95]", Guides(run));
            }
        }

        // After the intro story the hand leads to the burger shop, its first level and the start; taps off the circle do nothing.
        [Fact]
        public void TheMenuTutorialLeadsFromTheIslandToTheFirstLevelsStart()
        {
            // No save is prepared, so the intro story and then the menu tutorial run as on a real
            // first start.
            using (var run = new GameRun())
            {
                run.ToIsland().Do("touch Skip", "wait 1");
                // After the story's Skip, the guide's layers must sit in this order under Guide.
                Assert.Matches("Guide\\n\\s+UIGuider\\(Clone\\)\\n\\s+Mask\\(Clone\\)\\n\\s+Arrow\\(Clone\\)\\n\\s+Skip\\(Clone\\)", run.Screen());
                // Restaurant2 and Task are off the circle, so neither the unlock window nor a
                // popup mask may open.
                run.Do("touch Restaurant2(Clone)", "wait 1", "touch Task", "wait 1");
                Assert.DoesNotContain("Buy_restaurant", run.Screen());
                Assert.DoesNotContain("Pop\n    Mask", run.Screen());
                run.Do("touch Restaurant1(Clone)", "wait 0.5");
                // The level list opens under the guide's mask and skip, but the arrow appears only
                // about a second later.
                Assert.Matches("choose_level(.|\\n)+Guide\\n\\s+UIGuider\\(Clone\\)\\n\\s+Mask\\(Clone\\)\\n\\s+Skip", run.Screen());
                run.Do("wait 1");
                Assert.Contains("Arrow(Clone)", run.Screen());
                // Item2 is off the circle, so no level window may open.
                run.Do("touch Item2", "wait 1");
                Assert.DoesNotContain("Level 1-1", run.Screen());
                run.Do("touch Item1", "wait 1");
                Assert.Matches("Title text=\"Level 1-1\"", run.Screen());
                // Two frames after Start the loading scene shows, and 90 is already saved before
                // the level's own tutorial begins.
                run.Do("wait 1", "touch Start", "frames 2");
                Assert.Contains("MapUpdatingScene", run.Screen());
                Assert.Equal("[90]", Guides(run));
                run.Until(Dialog("Here comes your first customer!"));
            }
        }

        // Level 1-2 passed: the dress-up opens with its story and hand, then the tip jar's guide on a level's start.
        [Fact]
        public void TheDressUpAndBoosterTutorialsRunWhenTheyUnlock()
        {
            // Levels 1-1 and 1-2 are passed with only 90 and 91 done, so the dress-up story greets
            // the first island screen.
            using (var run = new GameRun(Save(102, 90, 91)))
            {
                Assert.Contains("Text text=\"Well done! You can dress up now.\"", run.ToIsland().Screen());
                run.Do("touch Skip", "wait 1");
                Assert.Contains("Arrow(Clone)", run.Screen());
                run.Do("touch Avatar", "wait 1");
                Assert.Matches("dress_up(.|\\n)+Dialog\\(Clone\\)\\n\\s+Text text=\"Here you dress up your waitress.\"", run.Screen());
                run.Do("touch Dialog(Clone)", "wait 1");
                Assert.Contains("Text text=\"Pick an outfit you like!\"", run.Screen());
                run.Do("touch Dialog(Clone)", "wait 1");
                Assert.DoesNotContain("Dialog(Clone)", run.Screen());
                // 92 is appended once both dress-up dialogs are closed.
                Assert.Equal("[90,91,92]", Guides(run));
                run.Do("touch dress_up/Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item3", "wait 1");
                Assert.Contains("Text text=\"A new booster: the tip jar!\"", run.Screen());
                run.Do("touch Boosters/Tip", "wait 1");
                Assert.Contains("Text text=\"Customers give more tips.\"", run.Screen());
                // The tip jar's start window shows it with a count of 1.
                Assert.Matches("Tip \\[button\\]\\n\\s+Count text=\"1\"", run.Screen());
                run.Do("touch Start", "wait 1");
                Assert.Matches("Dialog\\(Clone\\)\\n\\s+Text text=\"Tap it to use it in this level.\"\\n\\s+Arrow", run.Screen());
                run.Do("touch Boosters/Tip", "wait 1");
                Assert.Matches("Tip \\[button\\]\\n\\s+m_CommonNode\\n\\s+m_ChooseNode", run.Screen());
                // Using the tip jar inside the level appends 95 after 92.
                Assert.Equal("[90,91,92,95]", Guides(run));
            }
        }

        /// <summary>
        /// Only 1-1 is open and steps 90 and 91 are done. Touching the magic shoes' lock shows a
        /// floating hint within two frames, and it is gone two seconds later.
        /// </summary>
        [Fact]
        public void ALockedBoosterShowsAFloatingHintThatGoesAway()
        {
            using (var run = new GameRun(Save(100, 90, 91)))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 1", "touch Boosters/MagicShoes/Lock", "frames 2");
                Assert.Matches("Effect\\n\\s+hint_error_font\\(Clone\\)\\n\\s+Text text=\"Unlocks after level 1-4.\"", run.Screen());
                run.Do("wait 2");
                Assert.DoesNotContain("hint_error_font", run.Screen());
            }
        }
    }
}
