/*
 * Drives the game through GameRun to check a restaurant level from start to finish: entry from the
 * island, boosters, customers and their patience, cooking and burning, serving and paying,
 * winning, failing, the pause window and diamond purchases. Each test builds a save with SaveAt,
 * sometimes reshaped through GameRun.Edit, starts a run on it, and most reach the first order
 * through Play. Serve calls Deliver, and Win calls Serve for each customer, so these helpers chain
 * into one another. Every check matches regular expressions against text returned by Screen, Until
 * and Log, so the node names and nesting in the patterns must follow the game's printed tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // A level played from the island: customers, cooking, serving, the end, the pause window.
    public class LevelTests
    {
        // From the island, its daily bonus closed, to level N of the burger shop through its begin window, until the goal has gone.
        internal static GameRun Play(GameRun run, int level)
        {
            // The begin window is reached by touching Item plus the level number, so level 3
            // touches Item3. The waits give each window time to open before the next touch is
            // sent.
            run.Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item" + level, "wait 2", "touch Start");
            // The goal window comes before any order. Waiting for it first keeps the OrderFrame
            // wait below from matching a screen left over from an earlier level.
            run.Until("goal\\(Clone\\)");
            // When Play returns, at least one customer has ordered, so callers can start cooking
            // right away.
            run.Until("OrderFrame", 20);
            return run;
        }

        /// <summary>
        /// Reads the score text beneath the in-level score slider and its stars. A screen with
        /// Fill, then Star1 and Star2, then Text text="27" gives 27. If the pattern finds nothing,
        /// Groups[1] is empty and int.Parse throws, which fails the test.
        /// </summary>
        static int Score(GameRun run) { return int.Parse(Regex.Match(run.Screen(), "Score slider=[\\d.]+\\n(?:\\s+Fill\\n)(?:\\s+Star\\d\\n)+\\s+Text text=\"(\\d+)\"").Groups[1].Value); }

        /// <summary>
        /// Matches a board holding a finished burger (food1 with food_4 at level 1). Tests use it
        /// to tell when the grill has handed its patty on.
        /// </summary>
        const string BurgerOnBoard = "burger_board\\(Clone\\)\\n\\s+level1\\n\\s+food1\\n\\s+food_4";
        /// <summary>
        /// The waiter's left hand followed by a food node means she carries a dish. WaiterEmpty is
        /// the other state, where the left hand is followed by the right hand.
        /// </summary>
        internal const string WaiterHolds = "waitress\\(Clone\\)[^\\n]*\\n\\s+left\\n\\s+food_";
        internal const string WaiterEmpty = "waitress\\(Clone\\)[^\\n]*\\n\\s+left\\n\\s+right";

        // A burger from the grill through the board into the waiter's hands, then to the customer.
        static void Serve(GameRun run, string customer)
        {
            // A single touch of the grill is enough. Waiting for BurgerOnBoard makes sure there is
            // food before Deliver begins touching the board.
            run.Do("touch grill(Clone)");
            run.Until(BurgerOnBoard);
            Deliver(run, customer);
        }

        // Level 1's three customers served, until the success window (past the offer of more customers).
        internal static string Win(GameRun run)
        {
            // Customers are served in a fixed order, one burger each. This assumes level 1's three
            // customers are boy, girl and grandpa.
            foreach (string c in new[] { "boy", "girl", "grandpa" }) Serve(run, c);
            // Until matches either pattern, so the returned text decides the branch. The offer of
            // more customers is closed only if it appeared, and otherwise the success window is
            // already on its way.
            if (run.Until("more_quest|level_successful", 40).Contains("more_quest")) run.Do("touch Close");
            return run.Until("level_successful", 20);
        }

        // The burger on the board taken by the waiter (touched again, as a player would, when she came too early) to the
        // customer (once it sits).
        static void Deliver(GameRun run, string customer)
        {
            // Touches are repeated because one touch can come too early. The loop ends without
            // error after ten tries, so the Until call that follows is the check that the waiter
            // really holds the food.
            for (int i = 0; i < 10 && !Regex.IsMatch(run.Screen(), WaiterHolds); i++) run.Do("touch burger_board(Clone)", "wait 3");
            run.Until(WaiterHolds, 1);
            // This loop works the same way for handing over: the customer is touched until the
            // waiter's hands show empty, with at most ten touches three seconds apart.
            for (int i = 0; i < 10 && !Regex.IsMatch(run.Screen(), WaiterEmpty); i++) run.Do("touch " + customer + "(Clone)", "wait 3");
            run.Until(WaiterEmpty, 1);
        }

        // A save that has passed the burger shop's levels up to the one given (and seen their guides), with the diamonds given.
        static string SaveAt(int passed, int diamonds)
        {
            string folder;
            // A fresh run is taken to the island once only to create a persistent folder. The
            // using block disposes it before that folder's save is edited.
            using (var run = new GameRun()) { run.ToIsland(); folder = run.Persistent; }
            return GameRun.Edit(folder, save =>
            {
                // The map list is replaced by one entry built from passed minus 100. Tests pass
                // 100 plus the number of levels already passed, so SaveAt(100) sends 0 and
                // SaveAt(104) fits playing Item5.
                save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, passed - 100, 3, 0));
                save["currency"]["_diamonds"] = diamonds;
                // Guide steps are written into the save so that guides do not appear during the
                // tests.
                save["guide"]["_steps"] = new JsonArray(90, 91, 92, 93, 94, 95, 96);
            });
        }

        [Fact]
        public void EnteringALevelSpendsEnergyLaysOutTheKitchenShowsTheGoalThenCustomersCome()
        {
            using (var run = new GameRun(SaveAt(100, 0)))
            {
                // Written out instead of calling Play, because the goal window is needed here
                // before customers come, while Play waits past it.
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                string goal = run.Until("goal\\(Clone\\)");
                // The goal window shows the level's target: 3 customers and 37 coins to earn.
                Assert.Matches("Customers\\n\\s+Value text=\"3\"\\n\\s+Coins\\n\\s+Value text=\"Earn 37 coins\"", goal);
                Assert.Matches("CookPanel\\n\\s+grill\\(Clone\\)\\n\\s+level1", goal);
                Assert.Matches("cola_machine\\(Clone\\)\\n\\s+locked", goal);
                Assert.Matches("diamond_counter\\(Clone\\)\\n\\s+locked", goal);
                Assert.Contains("waitress(Clone)", goal);
                string play = run.Until("OrderFrame");
                // Entering the level must log an Energy change of -1 with reason play_level. The
                // test looks for a log line that has all three fields.
                Assert.Contains(run.Log.Split('\n'), l => l.Contains("\"itemChangeReason\":\"play_level\"") && l.Contains("\"delta\":-1") && l.Contains("\"item\":\"Energy\""));
                Assert.DoesNotContain("goal(Clone)", play);
                // The customer counter shows 0 to 2 once play starts. Any one of those values
                // passes, since it depends on how many customers have already come.
                Assert.Matches("main_left\\(Clone\\)\\(Clone\\)\\n\\s+Customers\\n\\s+Text text=\"[0-2]\"", play);
            }
        }

        [Fact]
        public void ChosenBoostersPlayTheirEffectsThenSpeedTheWaiterKeepFoodFromBurningAndRaiseTips()
        {
            using (var run = new GameRun(SaveAt(104, 0)))
            {
                // The three boosters are chosen in the begin window before Start, so their effects
                // play as the level opens.
                run.ToIsland().Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item5", "wait 2",
                    "touch Boosters/SuperCooker", "touch Boosters/MagicShoes", "touch Boosters/Tip", "touch Start");
                string effects = run.Until("buff_move_effect");
                Assert.Contains("buff_notburn_effect(Clone)", effects);
                // The screen that shows the move effect must also hold exactly four tip effects.
                Assert.Equal(4, Regex.Matches(effects, "buff_tip_effect\\(Clone\\)").Count);
                Assert.Contains("waiter's speed = 5.2", run.Log);
                run.Until("OrderFrame");
                Assert.DoesNotContain("buff_", run.Screen());
                run.Do("touch grill(Clone)");
                run.Until(BurgerOnBoard);
                // Twelve seconds is longer than the nine it takes a burger to burn in the grill
                // test. The missing main_slider then shows that the not-burn booster stopped the
                // burn countdown.
                run.Do("wait 12");
                Assert.DoesNotContain("main_slider", run.Screen());
                Deliver(run, "grandpa");
                run.Until("PayFrame", 20);
                // The tip booster shows up in the bill's log entry as props:0.2.
                Assert.Contains("props:0.2]", run.Log);
                Assert.DoesNotContain("TargetMask", run.Screen());
            }
        }

        [Fact]
        public void CustomersComeOneByOneToTheirSeatsOrderAndLosePatience()
        {
            using (var run = Play(new GameRun(SaveAt(100, 0)).ToIsland(), 1))
            {
                // The first order must be for a burger (Food1 with food_4). Its patience is stored
                // to compare with a later reading.
                string first = run.Until("OrderFrame[^\\n]*\\n\\s+Food1\\n\\s+food_4\\n\\s+burger_order");
                double before = double.Parse(Regex.Match(first, "Patience slider=([\\d.]+)").Groups[1].Value);
                // Three OrderFrame blocks anywhere in the text mean all three customers are seated
                // and have ordered.
                string all = run.Until("(OrderFrame(.|\\n)*){3}");
                // This check is a literal string, so the eight spaces of indentation must match
                // exactly, unlike the \s+ used in the patterns.
                Assert.Contains("Customers\n        Text text=\"0\"", all);
                foreach (string c in new[] { "boy", "girl", "grandpa" }) Assert.Contains(c + "(Clone)", all);
                // Waits until a patience bar is marked Upset, then requires the first bar's
                // reading to be below the stored one, e.g. 0.6 after 1.
                string later = run.Until("Patience slider=[\\d.]+\\n\\s+Upset");
                Assert.True(double.Parse(Regex.Match(later, "Patience slider=([\\d.]+)").Groups[1].Value) < before);
            }
        }

        [Fact]
        public void TheGrillHandsItsPattyToTheBoardTheBurgerBurnsIfLeftAndTheBinTakesIt()
        {
            using (var run = Play(new GameRun(SaveAt(100, 0)).ToIsland(), 1))
            {
                run.Do("touch grill(Clone)");
                // Right after the touch the cooking slider has started but not finished, so its
                // value is 0 followed by decimals.
                Assert.Matches("main_slider\\(Clone\\) slider=0\\.\\d+", run.Until("main_slider"));
                string done = run.Until(BurgerOnBoard);
                // Once the patty is on the board, the grill shows progress again.
                Assert.Matches("grill\\(Clone\\)\\n\\s+level1\\n\\s+food1\\n\\s+progress", done);
                // The burger is left on the board for nine seconds, and the burnt sound must then
                // appear.
                run.Do("wait 9");
                Assert.Contains("snd_CookBurnt", run.Screen());
                run.Do("touch burger_board(Clone)");
                run.Until(WaiterHolds);
                run.Do("touch boy(Clone)", "wait 6");
                string refused = run.Screen();
                // After the boy is touched, the waiter still holds the burnt burger and his order
                // is still open, which shows the burnt food was refused.
                Assert.Matches(WaiterHolds, refused);
                Assert.Matches("OrderFrame[^\\n]*\\n\\s+Food1\\n\\s+food_4", refused);
                // The bin takes what the waiter carries, and her hands go back to empty.
                run.Do("touch bin(Clone)");
                run.Until(WaiterEmpty, 10);
            }
        }

        [Fact]
        public void AServedCustomerEatsPaysTheBillWithATipAndLeavesHappy()
        {
            using (var run = Play(new GameRun(SaveAt(100, 0)).ToIsland(), 1))
            {
                Serve(run, "boy");
                // Right after the handover the boy holds food_4, which shows he is eating.
                Assert.Matches("boy\\(Clone\\)\\n\\s+left\\n\\s+right\\n\\s+food_4", run.Screen());
                string bill = run.Until("PayFrame");
                Assert.Matches("PayFrame\\(Clone\\)\\(Clone\\) \\[button\\]\\n\\s+Little\\n\\s+Tip", bill);
                run.Until("guest_disappear_succesfull");
                run.Do("wait 4");
                // The four second wait lets the score text finish updating before it is read.
                int first = Score(run);
                Assert.InRange(first, 21, 40);
                // The log puts the dish at 20 and the total at the score, so the range 21 to 40
                // allows a tip of 1 to 20. A score of 27, for example, is 20 for the dish plus 7
                // tip.
                Assert.Contains("per_ordercoin:[total:" + first + " dish:20", run.Log);
            }
        }

        [Fact]
        public void AWonLevelSavesItsStarsCoinsAndExpAndTheIslandShowsThemWithTheNextLevelOpen()
        {
            // The save's bouns time is set to the current Unix time before the run starts.
            using (var run = Play(new GameRun(GameRun.Edit(SaveAt(100, 0), save => save["bouns"]["_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds())).ToIsland(), 1))
            {
                string end = Win(run);
                // Takes the Stars node and the Star lines below it, indented by eight spaces or
                // more, and counts them. Stars followed by Star1 and Star2 gives 2.
                int stars = Regex.Matches(Regex.Match(end, "Stars(\\n\\s{8,}Star\\d)*").Value, "Star\\d").Count;
                Assert.InRange(stars, 1, 3);
                int score = int.Parse(Regex.Match(end, "Score text=\"(\\d+)\"").Groups[1].Value);
                int coins = int.Parse(Regex.Match(end, "Coins text=\"(\\d+)\"").Groups[1].Value);
                // Coins are the score plus a bonus that grows with the stars: 20, 60 or 120. With
                // 2 stars and a score of 45, coins must be 105.
                Assert.Equal(score + new[] { 20, 60, 120 }[stars - 1], coins);
                run.Do("touch Close", "wait 10");
                Assert.Matches("Coin\\n\\s+Count text=\"" + coins + "\"", run.Screen());
                run.Do("touch Restaurant1(Clone)", "wait 2");
                string list = run.Screen();
                // Level 1 is marked Complete with as many Star nodes as were earned, and level 2
                // now shows Unlock.
                Assert.Matches("Item1 \\[button\\]\\n\\s+Complete\\n(\\s+Star\\d\\n){" + stars + "}", list);
                Assert.Matches("Item2 \\[button\\]\\n\\s+Unlock", list);
                JsonNode save = run.Saved();
                // The save must agree with the screen: the first level of the first map keeps the
                // stars, and the coin total keeps the coins.
                Assert.Equal(stars, (int)save["mapProxy"]["_maps"][0]["_levs"][0]["_star"]);
                Assert.Equal(coins, (int)save["currency"]["_coins"]);
                Assert.True((int)save["currency"]["_exp"] > 0);
            }
        }

        [Fact]
        public void ALevelLostByUnhappyCustomersShowsTheFailWindowAndRetryPlaysItAgain()
        {
            using (var run = Play(new GameRun(SaveAt(100, 0)).ToIsland(), 1))
            {
                // Nothing is served, so customers leave unhappy and the level is lost.
                run.Until("guest_disappear_fail", 60);
                string fail = run.Until("level_fail", 60);
                Assert.Contains("Title text=\"Level 1-1\"", fail);
                Assert.Matches("Score text=\"0\"\\n\\s+Target\\n\\s+Text text=\"Earn 37 coins\"", fail);
                run.Do("touch Retry");
                run.Until("goal\\(Clone\\)");
                run.Until("OrderFrame", 20);
            }
        }

        // The sushi bar's customers level 2-3, lost with its all-happy target missed: the failed goal shows the missed target.
        [Fact]
        public void ACustomersLevelLostOnItsTargetShowsTheMissedTargetOnTheFailedGoal()
        {
            // A second map entry is appended, so the save has two maps, and the test opens
            // Restaurant2 Item3.
            string folder = GameRun.Edit(SaveAt(105, 0), save => save["mapProxy"]["_maps"].AsArray().Add(GameRun.Map(2, 2, 3, 0)));
            using (var run = new GameRun(folder).ToIsland())
            {
                run.Do("touch Close", "wait 1", "touch Restaurant2(Clone)", "wait 2", "touch Item3", "wait 2", "touch Start");
                run.Until("OrderFrame", 30);
                // The limit here is long because the test waits for customers to run out of
                // patience with no action at all.
                string fail = run.Until("\\n\\s+Fail\\n", 150);
                // The failed goal lists the coin target, then a Goal whose target is keeping every
                // customer happy, marked Failed.
                Assert.Matches("Fail\\n\\s+Coins\\n\\s+Value text=\"Earn 160 coins\"\\n\\s+X\\n\\s+Goal\\n\\s+Target\\n\\s+Text text=\"Keep every customer happy\"\\n\\s+Failed", fail);
            }
        }

        [Fact]
        public void ThePauseWindowStopsTheLevelResumesItRestartsItAfreshAndLeavesIt()
        {
            using (var run = Play(new GameRun(SaveAt(100, 0)).ToIsland(), 1))
            {
                run.Do("touch Pause", "wait 1");
                string paused = run.Screen();
                Assert.Contains("PausedFrame_stop(Clone)", paused);
                // The patience text read while paused must still be on screen five seconds later,
                // so customers do not lose patience during the pause.
                string patience = Regex.Match(paused, "Patience slider=[\\d.]+").Value;
                run.Do("wait 5");
                Assert.Contains(patience, run.Screen());
                run.Do("touch Resume", "wait 2");
                Assert.DoesNotContain("PausedFrame_stop", run.Screen());
                // After resuming, the same text must be gone, which shows that patience is falling
                // again.
                Assert.DoesNotContain(patience, run.Screen());
                run.Do("touch grill(Clone)");
                run.Until(BurgerOnBoard);
                // Restart is used while a burger sits on the board, so the check can tell whether
                // the kitchen was reset.
                run.Do("touch Pause", "wait 1", "touch Restart", "wait 2", "touch Start");
                string again = run.Until("goal\\(Clone\\)");
                Assert.Matches("Customers\\n\\s+Text text=\"3\"", again);
                // The restarted level is back at its goal window with 3 customers, no burger on
                // the board and no orders yet.
                Assert.DoesNotMatch(BurgerOnBoard, again);
                Assert.DoesNotContain("OrderFrame", again);
                run.Until("OrderFrame", 20);
                run.Do("touch Pause", "wait 1", "touch Leave", "wait 1", "touch Button0", "wait 10");
                // After leaving through Button0, the island's energy count must read 3.
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"3\"", run.Screen());
                Assert.Contains("island_scene(Clone)", run.Screen());
            }
        }
        [Fact]
        public void NearAStarAtTheEndMoreCustomersCanBeBoughtForDiamonds()
        {
            using (var run = Play(new GameRun(SaveAt(100, 20)).ToIsland(), 1))
            {
                // One burger, held until the patient grandpa (the last to order, the most patient) is down to 0.8, so that his bill comes
                // to just under the first star wherever he sits.
                run.Do("touch grill(Clone)");
                run.Until(BurgerOnBoard);
                run.Do("touch burger_board(Clone)");
                run.Until(WaiterHolds);
                // Waits for all three orders. The loop below then waits half a second at a time
                // until the highest patience is at most 0.8: readings 0.9, 0.7 and 0.5 keep it
                // waiting, while 0.8, 0.6 and 0.4 let it go on.
                run.Until("(OrderFrame(.|\\n)*){3}");
                while (Regex.Matches(run.Screen(), "Patience slider=([\\d.]+)").Max(m => double.Parse(m.Groups[1].Value)) > 0.8) run.Do("wait 0.5");
                Deliver(run, "grandpa");
                string extra = run.Until("more_quest", 90);
                // The offer adds 3 customers for 8 diamonds.
                Assert.Matches("Tip text=\"\\+ 3 customers\"", extra);
                Assert.Matches("Buy \\[button\\]\\n\\s+Cost text=\"8\"", extra);
                run.Do("touch Buy");
                // Buying closes the offer and customers start coming again.
                string more = run.Until("Customers\\n\\s+Text text=\"[0-2]\"", 20);
                Assert.DoesNotContain("more_quest", more);
                run.Until("OrderFrame", 20);
                run.Do("touch Pause", "wait 1", "touch Leave", "wait 1", "touch Button0", "wait 10");
                // Starting from 20 diamonds in the save, the purchase of 8 leaves 12.
                Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"12\"", run.Screen());
            }
        }
    
        [Fact]
        public void DiamondFoodFillsEveryCustomersPatienceAndOneMoreCanBeBoughtMidLevel()
        {
            using (var run = Play(new GameRun(SaveAt(102, 20)).ToIsland(), 3))
            {
                // Waits for two orders so the diamond food has more than one customer whose
                // patience it can fill.
                run.Until("(OrderFrame(.|\\n)*){2}");
                run.Do("touch diamond_counter(Clone)");
                string full = run.Until("happy_effect");
                // After one use the counter's number reads 1, and patience sits at full (slider=1)
                // with the customer Happy.
                Assert.Matches("main_number\\(Clone\\)\\n\\s+Text text=\"1\"", full);
                Assert.Matches("Patience slider=1\\n\\s+Happy", full);
                // Two more touches with a pause between them open the window that offers another
                // one for 5 diamonds.
                run.Do("touch diamond_counter(Clone)", "wait 5", "touch diamond_counter(Clone)");
                string buy = run.Until("store/Prefabs/Buy_buff", 10);
                Assert.Matches("Buy \\[button\\]\\n\\s+Diamond\\n\\s+Price text=\"5\"", buy);
                // The level clock's reading is stored. It must be the same after three seconds
                // with the buy window open, and different two seconds after the purchase.
                string time = Regex.Match(buy, "Time slider=[\\d.]+").Value;
                run.Do("wait 3");
                Assert.Contains(time, run.Screen());
                run.Do("touch Buy", "wait 1", "touch Button0", "wait 1");
                Assert.Matches("main_number\\(Clone\\)\\n\\s+Text text=\"1\"", run.Screen());
                run.Do("wait 2");
                Assert.DoesNotContain(time, run.Screen());
            }
        }

        [Fact]
        public void ATimeLevelEndsWhenItsClockRunsOutRedInTheLastSeconds()
        {
            using (var run = Play(new GameRun(SaveAt(101, 0)).ToIsland(), 2))
            {
                // At the start the clock shows somewhere between 00:50 and 00:59.
                Assert.Matches("Time slider=[\\d.]+\\n\\s+Text text=\"00:5\\d\"", run.Screen());
                // In the last ten seconds the clock shows in RedText as 00:0 followed by a digit.
                run.Until("RedText text=\"00:0\\d\"", 60);
                string end = run.Until("level_fail", 40);
                Assert.Contains("Title text=\"Level 1-2\"", end);
            }
        }

        // A grill upgraded to level 3 in the save is drawn as its level 3, whose done animation still hands the patty on.
        [Fact]
        public void AnUpgradedGrillIsDrawnAtItsLevelAndCooksThere()
        {
            // The first map's contents hold a single item with _id 1 and _lv 3. That is enough for
            // the grill to be drawn as level3.
            string folder = GameRun.Edit(SaveAt(100, 0), save => save["mapProxy"]["_maps"][0]["_contents"] = new JsonArray(new JsonObject { ["_id"] = 1, ["_lv"] = 3 }));
            using (var run = Play(new GameRun(folder).ToIsland(), 1))
            {
                Assert.Matches("grill\\(Clone\\)\\n\\s+level3\\n", run.Screen());
                run.Do("touch grill(Clone)");
                run.Until(BurgerOnBoard);
            }
        }

        // Level 1-1 replayed once 1-2 is the newest: the cola machine of 1-2 stays locked and idle, and the level is won.
        [Fact]
        public void APassedLevelReplayedOnceTheNextIsOpenLogsNoExceptionAndIsWon()
        {
            using (var run = Play(new GameRun(SaveAt(101, 0)).ToIsland(), 1))
            {
                // The cola machine stays locked on a replay of level 1, even though level 2 is
                // already open in the save.
                Assert.Matches("cola_machine\\(Clone\\)\\n\\s+locked", run.Screen());
                Win(run);
                // The log must not hold any line that begins with Exception: during the replay and
                // win.
                Assert.DoesNotContain("\nException: ", run.Log);
            }
        }

        // A booster bought in the begin window for diamonds shows its count there, and a touch then chooses it.
        [Fact]
        public void ABoosterBoughtInTheBeginWindowShowsItsCountAndIsChosenWithATouch()
        {
            // The save gives 10 diamonds and a props entry with _k 1 and _v 0 before the begin
            // window opens.
            string folder = GameRun.Edit(SaveAt(103, 10), save => save["currency"]["_props"] = new JsonArray(new JsonObject { ["_k"] = 1, ["_v"] = 0 }));
            using (var run = new GameRun(folder).ToIsland())
            {
                // Touching SuperCooker opens its buy window, and Buy with Button0 completes the
                // purchase.
                run.Do("touch Close", "wait 1", "touch Restaurant1(Clone)", "wait 2", "touch Item4", "wait 2", "touch Boosters/SuperCooker", "wait 1", "touch Buy", "wait 1", "touch Button0", "wait 1");
                Assert.Matches("SuperCooker \\[button\\]\\n\\s+Count text=\"1\"", run.Screen());
                run.Do("touch Boosters/SuperCooker", "wait 1");
                // The second touch brings up m_ChooseNode under the booster, which shows it is
                // chosen, and the buy window does not open again.
                Assert.Matches("SuperCooker \\[button\\]\\n\\s+m_CommonNode\\n\\s+m_ChooseNode", run.Screen());
                Assert.DoesNotContain("Buy_buff", run.Screen());
            }
        }
    }
}
