/*
 * Drives the game through GameRun scripts of touches, waits and frames, then checks the run's log
 * text, its screen dump and its saved JSON. The tests cover start-up of the plug-in layer, the
 * diamond, energy and booster stores, purchases and the rewarded and interstitial ads. The helpers
 * set up the starting state: Save plays a first run to the island and edits the resulting save,
 * Veteran marks guides and early levels as done, and PaidAndUnconsumed adds a paid purchase to a
 * static list that the billing class reads. Online tests wrap the run in a TestServer and pass its
 * settings, and the ad tests pass AdsFill as settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    // The plug-in layer (Drarevex), the stores, purchases and ads.
    public class PluginTests
    {
        /// <summary>
        /// A single settings key set to "1". Only the ad tests hand it to GameRun.
        /// </summary>
        static readonly Dictionary<string, string> AdsFill = new Dictionary<string, string> { { "GAME_ADS_FILL", "1" } };

        // The billing stand-in never takes a payment: a paid purchase the store has not yet consumed is put there by a test.
        static void PaidAndUnconsumed(GameRun run, string paymentId, string productId)
        {
            // Reflection on the run's loaded UnityEngine assembly reaches the static Unconsumed
            // field, which is why GetValue takes null. The cast throws InvalidCastException if the
            // field holds another type.
            var unconsumed = (List<JObject>)run.Assembly("UnityEngine").GetType("UnityEngine.AndroidJavaObject").GetField("Unconsumed").GetValue(null);
            // The receipt and signature are built from the payment id, so GPA.1 gives
            // receipt-GPA.1 and signature-GPA.1. Using a distinct id for each call keeps the
            // entries apart.
            unconsumed.Add(new JObject { ["paymentId"] = paymentId, ["productId"] = productId, ["purchaseReceipt"] = "receipt-" + paymentId, ["purchaseSignature"] = "signature-" + paymentId });
        }

        // A player's save, made by a first run to the island and then changed by edit.
        static string Save(Action<JsonNode> edit)
        {
            string folder;
            // The folder path is read while the run is alive. The edit happens only after the
            // using block has disposed the run.
            using (var run = new GameRun())
            {
                run.ToIsland();
                folder = run.Persistent;
            }
            // Returns whatever GameRun.Edit gives back for the folder. Callers pass that result
            // straight to a new GameRun as its save folder.
            return GameRun.Edit(folder, edit);
        }

        // Levels 101-104 played (gifts taken) and their guides done, so that the ads the adconfig table keeps from new players may show.
        static void Veteran(JsonNode save)
        {
            // Steps 90 to 96 replace the whole array the first run recorded, rather than being
            // added to it.
            save["guide"]["_steps"] = new JsonArray(90, 91, 92, 93, 94, 95, 96);
            // The new array holds only the entry GameRun.Map(1, 4) builds, so any maps from the
            // first run are dropped.
            save["mapProxy"]["_maps"] = new JsonArray(GameRun.Map(1, 4));
        }

        [Fact]
        public void ThePlugInLayerStartsWithTheGameAndInAppPurchaseGetsTheShopProducts()
        {
            using (var run = new GameRun())
            {
                // Five seconds lets start-up finish before the log is read. Each Contains checks
                // one plug-in group, its service count and the id of its first plug-in.
                run.Do("wait 5");
                Assert.Contains("iap plugin contains:[GroupPayChannel services:1 plugins:[[PluginDefine id:googleplay", run.Log);
                Assert.Contains("ads plugin contains:[GroupAdsProvider services:2", run.Log);
                Assert.Contains("data tracking plugin contains:[GroupDataStatProvider services:1 plugins:[[PluginDefine id:adjust", run.Log);
                // The .* lets other products sit between diamond1 and coin2, but the log must
                // still list them in that order.
                Assert.Matches("IAPCenter initialize success with product info:.*com.restaurant.cooking.diamond1.*com.restaurant.cooking.coin2", run.Log);
                Assert.DoesNotContain("failed to initialize", run.Log);
                Assert.DoesNotContain("Exception", run.Log);
                string screen = run.Screen();
                // The two manager objects must appear in the screen dump, so they exist in the
                // running scene.
                Assert.Contains("__Drarevex_AdsManager__", screen);
                Assert.Contains("__Drarevex_IAPCenter__", screen);
            }
        }

        [Fact]
        public void TheStoreListsThePacksAndBuyingOfflineTellsSoAndGrantsNothing()
        {
            using (var run = new GameRun())
            {
                run.ToIsland().Do("touch Diamond", "wait 1", "touch Button0", "wait 1");
                string store = run.Screen();
                Assert.Contains("Title text=\"Diamonds\"", store);
                // The regex fixes the order of one item's children, each on the next indented
                // line: icon, amount 330, price $4.99, a 10% discount label, then the Popular
                // marker.
                Assert.Matches("Item\\(Clone\\) \\[button\\]\\n\\s+Icon sprite=shop_diamond_2\\n\\s+Amount text=\"330\"\\n\\s+Price text=\"\\$4.99\"\\n\\s+Discount text=\"10% more\"\\n\\s+Popular", store);
                // No "2000" anywhere on the screen means that pack is not listed.
                Assert.DoesNotContain("2000", store);
                // With no server settings, touching the first item gives the offline notice. The
                // log must then hold no IAPCenter.Purchase call, and the saved diamonds must stay
                // 0.
                run.Do("touch Content/Item(Clone)", "wait 1");
                Assert.Contains("Content text=\"You are offline. Progress is saved on this device.\"", run.Screen());
                Assert.DoesNotContain("IAPCenter.Purchase", run.Log);
                Assert.Equal(0, (int)run.Saved()["currency"]["_diamonds"]);
            }
        }

        [Fact]
        public void BuyingAPackOnlineReachesTheBillingWhichAnswersUnpaidAndNothingIsGranted()
        {
            using (var server = new TestServer())
            {
                var online = server.Settings();
                using (var run = new GameRun(settings: online))
                {
                    // The first Item(Clone) is the pack the log names as diamond3. The two-second
                    // wait covers the billing round trip.
                    run.ToIsland().Do("touch Diamond", "wait 1", "touch Content/Item(Clone)", "wait 2");
                    Assert.Contains("\"name\":\"PaymentOver\"", run.Log);
                    // The empty purchaseId and the declined reason, followed by the Fin state with
                    // no VAF state, trace the path that grants nothing.
                    Assert.Contains("PurchaseStateBuy event,productId:com.restaurant.cooking.diamond3,purchaseId:,reason:The payment was declined", run.Log);
                    Assert.Contains("PurchaseStateFin enter,productId:com.restaurant.cooking.diamond3", run.Log);
                    Assert.DoesNotContain("PurchaseStateVAF", run.Log);
                    string screen = run.Screen();
                    Assert.Contains("store/Prefabs/store", screen);
                    // The store is still open and the header counter reads 0, matching the saved
                    // _diamonds and _purchase of 0.
                    Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"0\"", screen);
                    JsonNode currency = run.Saved()["currency"];
                    Assert.Equal(0, (int)currency["_diamonds"]);
                    Assert.Equal(0, (int)currency["_purchase"]);
                }
            }
        }

        [Fact]
        public void PaidPurchasesLeftUnfinishedAreVerifiedByTheServerAndGrantedWhenTheIslandOrTheStoreOpens()
        {
            using (var server = new TestServer())
            {
                var online = server.Settings();
                using (var run = new GameRun(settings: online))
                {
                    // The purchase is planted before ToIsland, so it is already waiting when the
                    // island opens. The log line confirms the server verified it.
                    PaidAndUnconsumed(run, "GPA.1", "com.restaurant.cooking.diamond1");
                    run.ToIsland();
                    Assert.Contains("C2SVerifyFulfilled OnFinished.", run.Log);
                    // diamond1 grants 60, announced in a Notice popup with the diamond icon.
                    Assert.Matches("Get_common\\(Clone\\)\\n\\s+Title text=\"Notice\"\\n\\s+Content text=\"Purchase complete! You get 60.\"\\n\\s+Image sprite=icon_diamond", run.Screen());
                    run.Do("touch Button0", "wait 1");
                    Assert.Matches("Diamond \\[button\\]\\n\\s+Count text=\"60\"", run.Screen());
                    Assert.Contains("\"name\":\"ConsumeOver\"", run.Log);
                    // This purchase is planted after the island has opened, so only opening the
                    // store can pick it up. diamond2 grants 330.
                    PaidAndUnconsumed(run, "GPA.2", "com.restaurant.cooking.diamond2");
                    run.Do("touch Diamond", "wait 2");
                    Assert.Contains("Content text=\"Purchase complete! You get 330.\"", run.Screen());
                    run.Do("touch Button0", "wait 1");
                    JsonNode currency = run.Saved()["currency"];
                    // 60 + 330 = 390 diamonds from two purchases, and _purchase counts 2.
                    // _totalPaymentUS sums both prices to 5.98, compared to two decimal places.
                    Assert.Equal(390, (int)currency["_diamonds"]);
                    Assert.Equal(2, (int)currency["_purchase"]);
                    Assert.Equal(5.98, (double)currency["_totalPaymentUS"], 2);
                    // A later payment of a product already granted once is granted too.
                    PaidAndUnconsumed(run, "GPA.3", "com.restaurant.cooking.diamond1");
                    // Close leaves the store before reopening it, so the store's check for
                    // unfinished purchases runs again.
                    run.Do("touch Close", "wait 1", "touch Diamond", "wait 2");
                    Assert.Contains("Content text=\"Purchase complete! You get 60.\"", run.Screen());
                    run.Do("touch Button0", "wait 1");
                    // 390 + 60 = 450 after the third grant. The Unconsumed list then being empty
                    // shows that every planted purchase was consumed.
                    Assert.Equal(450, (int)run.Saved()["currency"]["_diamonds"]);
                    Assert.Empty((List<JObject>)run.Assembly("UnityEngine").GetType("UnityEngine.AndroidJavaObject").GetField("Unconsumed").GetValue(null));
                }
            }
        }

        [Fact]
        public void TheEnergyStoreRefillsForDiamondsAndShortOfThemOpensTheStore()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Energy 1, with its timer starting now, and 15 diamonds. That is why the buy panel's
            // refill time reads 29 minutes and some seconds.
            string folder = Save(s => { s["currency"]["_energies"] = 1; s["currency"]["_energyTime"] = now; s["currency"]["_diamonds"] = 15; });
            using (var run = new GameRun(folder))
            {
                run.ToIsland().Do("touch Energy", "wait 1");
                // The panel offers a refill priced at 10 diamonds.
                Assert.Matches("Buy_life\\n\\s+Close \\[button\\]\\n\\s+Recover\\n\\s+Time text=\"29:\\d\\d\"\\n\\s+Buy\\n\\s+Diamond \\[button\\]\\n\\s+Price text=\"10\"", run.Screen());
                run.Do("touch Buy/Diamond", "wait 1");
                string island = run.Screen();
                // 15 - 10 leaves 5 diamonds, energy reads 5, and the buy panel has closed.
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"5\"", island);
                Assert.DoesNotContain("Buy_life", island);
                Assert.Equal(5, (int)run.Saved()["currency"]["_diamonds"]);
            }
            // The second run reuses the folder with energy set back to 1 but keeps 5 diamonds.
            // That is fewer than the price of 10, so buying opens the Diamonds store, energy stays
            // 1 and diamonds stay 5.
            using (var run = new GameRun(GameRun.Edit(folder, s => s["currency"]["_energies"] = 1)))
            {
                run.ToIsland().Do("touch Energy", "wait 1", "touch Buy/Diamond", "wait 1");
                string screen = run.Screen();
                Assert.Contains("Title text=\"Diamonds\"", screen);
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"1\"", screen);
                Assert.Equal(5, (int)run.Saved()["currency"]["_diamonds"]);
            }
        }

        [Fact]
        public void AVideoInTheEnergyStoreGivesOneEnergy()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The player is made a veteran with 2 energy and a timer that has just started, and
            // AdsFill is passed as settings.
            using (var run = new GameRun(Save(s => { Veteran(s); s["currency"]["_energies"] = 2; s["currency"]["_energyTime"] = now; }), settings: AdsFill))
            {
                run.ToIsland().Do("touch Close", "wait 1", "touch Energy", "wait 1");
                // The buy section lists a Video button between Buy and Social.
                Assert.Matches("Buy\\n\\s+Video \\[button\\]\\n\\s+Social", run.Screen());
                run.Do("touch Buy/Video", "wait 2");
                Assert.Contains("IronSource.Agent.RewardedVideoAdRewardedEvent", run.Log);
                Assert.Matches("Energy \\[button\\]\\n\\s+Count text=\"3\"", run.Screen());
                // The rewarded count for ad id 1 reaches 1. Single throws if that id is missing or
                // appears more than once.
                Assert.Equal(1, (int)run.Saved()["ad"]["_rewardCount"].AsArray().Single(c => (int)c["_id"] == 1)["_time"]);
            }
        }

        [Fact]
        public void TheBoostersStoreOfTheLevelStartSellsAPackAndShortOfCoinsOrDiamondsSaysSo()
        {
            // Boosters 1, 2 and 12 are each set to 0, so any booster used below has to be bought.
            JsonArray none = new JsonArray(new[] { 1, 2, 12 }.Select(id => (JsonNode)new JsonObject { ["_k"] = id, ["_v"] = 0 }).ToArray());
            // 150 coins and 15 diamonds are set below the prices checked later. The bouns time is
            // set to now.
            using (var run = new GameRun(Save(s => { Veteran(s); s["currency"]["_props"] = none; s["currency"]["_coins"] = 150; s["currency"]["_diamonds"] = 15; s["bouns"]["_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(); })))
            {
                run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Boosters/Tip", "wait 1");
                // The Tip booster costs 200 coins, more than the 150 held.
                Assert.Matches("Buy_buff\\n\\s+Title text=\"Booster\"\\n\\s+Close \\[button\\]\\n\\s+Icon sprite=props_tip\\n\\s+Num text=\"X1\"\\n\\s+Desc text=\"Tip jar: customers give more tips.\"\\n\\s+Buy \\[button\\]\\n\\s+Coin\\n\\s+Price text=\"200\"", run.Screen());
                run.Do("touch Buy_buff/Buy", "wait 1");
                // Buying with too few coins shows a notice instead of charging.
                Assert.Contains("Content text=\"Not enough coins.\"", run.Screen());
                // Button0 dismisses the notice and Close shuts the panel before the Super cooker
                // is bought.
                run.Do("touch Button0", "touch Buy_buff/Close", "wait 1", "touch Boosters/SuperCooker", "wait 1", "touch Buy_buff/Buy", "wait 1");
                Assert.Matches("Get_common\\(Clone\\)\\n\\s+Title text=\"Notice\"\\n\\s+Content text=\"Super cooker: food cooks at once.\"\\n\\s+Image sprite=props_super_cooker\\n\\s+Num text=\"X1\"", run.Screen());
                JsonNode currency = run.Saved()["currency"];
                // Diamonds fall from 15 to 5, coins stay 150, and booster 1 rises from 0 to 1.
                Assert.Equal(5, (int)currency["_diamonds"]);
                Assert.Equal(150, (int)currency["_coins"]);
                Assert.Equal(1, (int)currency["_props"].AsArray().Single(p => (int)p["_k"] == 1)["_v"]);
                // Buying Magic shoes with only 5 diamonds left opens the Diamonds store, and
                // booster 2 stays 0.
                run.Do("touch Button0", "wait 1", "touch Boosters/MagicShoes", "wait 1", "touch Buy_buff/Buy", "wait 1");
                Assert.Contains("Title text=\"Diamonds\"", run.Screen());
                Assert.Equal(0, (int)run.Saved()["currency"]["_props"].AsArray().Single(p => (int)p["_k"] == 2)["_v"]);
            }
        }

        [Fact]
        public void AfterAWonLevelTheRewardVideoPopupGivesItsReward()
        {
            using (var run = new GameRun(Save(Veteran), settings: AdsFill))
            {
                // Plays level 1 from the island with the LevelTests helpers and wins it.
                LevelTests.Win(LevelTests.Play(run.ToIsland(), 1));
                // Closing the result screen and waiting ten seconds gives the reward-video popup
                // time to appear.
                run.Do("touch Close", "wait 10");
                Assert.Matches("popup/Prefabs/Reward_video\\n\\s+Close \\[button\\]\\n\\s+Watch \\[button\\]", run.Screen());
                run.Do("touch Watch", "wait 2");
                string screen = run.Screen();
                Assert.DoesNotContain("Reward_video", screen);
                // The reward is 1, 2 or 3 diamonds. The captured digit must equal the saved
                // diamond total.
                var reward = System.Text.RegularExpressions.Regex.Match(screen, "Image sprite=icon_diamond\\n\\s+Num text=\"X([123])\"");
                Assert.True(reward.Success, screen);
                JsonNode save = run.Saved();
                Assert.Equal(int.Parse(reward.Groups[1].Value), (int)save["currency"]["_diamonds"]);
                // The rewarded count for ad id 0 reaches 1.
                Assert.Equal(1, (int)save["ad"]["_rewardCount"].AsArray().Single(c => (int)c["_id"] == 0)["_time"]);
            }
        }

        [Fact]
        public void AnInterstitialShowsOnReturnFromTheBackgroundAsOftenAsTheTableAllows()
        {
            // The enter-game interstitial is used up for today, so that the island's entry shows none.
            long tomorrow = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
            // Placement 1 has already shown twice, with the reset an hour away, so entering the
            // island shows no interstitial.
            using (var run = new GameRun(Save(s => { Veteran(s); s["ad"]["_adCount"] = new JsonArray(new JsonObject { ["_id"] = 1, ["_time"] = 2 }); s["ad"]["_adResetTime"] = tomorrow; }), settings: AdsFill))
            {
                // Pausing then resuming stands for a return from the background.
                run.ToIsland().Do("pause", "resume", "wait 1");
                Assert.Contains("IronSource.Agent.InterstitialAdShowSucceededEvent", run.Log);
                // Placement 0's count entry is created at 1.
                Assert.Equal(1, (int)run.Saved()["ad"]["_adCount"].AsArray().Single(c => (int)c["_id"] == 0)["_time"]);
                // A second return 20 seconds later shows nothing: the log still holds exactly one
                // show event and the count stays 1.
                run.Do("wait 20", "pause", "resume", "wait 1");
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Log, "InterstitialAdShowSucceededEvent"));
                Assert.Equal(1, (int)run.Saved()["ad"]["_adCount"].AsArray().Single(c => (int)c["_id"] == 0)["_time"]);
            }
        }

        [Fact]
        public void TheDaysInterstitialsStopAtThePlacesLimitAndCountAgainTheNextDay()
        {
            long tomorrow = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
            // Placement 0 is at 3 and placement 1 at 2, with the reset an hour ahead, so the day's
            // limit is already reached.
            string folder = Save(s => { Veteran(s); s["ad"]["_adCount"] = new JsonArray(new JsonObject { ["_id"] = 0, ["_time"] = 3 }, new JsonObject { ["_id"] = 1, ["_time"] = 2 }); s["ad"]["_adResetTime"] = tomorrow; });
            using (var run = new GameRun(folder, settings: AdsFill))
            {
                run.ToIsland().Do("pause", "resume", "wait 1");
                Assert.DoesNotContain("InterstitialAdShowSucceededEvent", run.Log);
                // Index 0 is placement 0, still at 3.
                Assert.Equal(3, (int)run.Saved()["ad"]["_adCount"][0]["_time"]);
            }
            // Moving the reset to tomorrow - 86400 puts it 23 hours in the past (now + 3600 -
            // 86400). The counts are cleared and the return shows an ad. The single remaining
            // entry is 1, and the reset time moves forward.
            using (var run = new GameRun(GameRun.Edit(folder, s => s["ad"]["_adResetTime"] = tomorrow - 86400), settings: AdsFill))
            {
                run.ToIsland().Do("pause", "resume", "wait 1");
                Assert.Contains("InterstitialAdShowSucceededEvent", run.Log);
                JsonNode ad = run.Saved()["ad"];
                Assert.Equal(1, (int)ad["_adCount"].AsArray().Single()["_time"]);
                Assert.True((long)ad["_adResetTime"] > tomorrow - 86400);
            }
        }

        [Fact]
        public void NoInterstitialsForPayersOrNewPlayers()
        {
            // Two cases in one loop: a veteran who has paid once, and a null folder, where the run
            // starts without a save.
            foreach (string folder in new[] { Save(s => { Veteran(s); s["currency"]["_purchase"] = 1; }), null })
                using (var run = new GameRun(folder, settings: AdsFill))
                {
                    run.ToIsland().Do("pause", "resume", "wait 1");
                    // The log shows that the return was handled. No show event follows and no
                    // count is recorded.
                    Assert.Contains("from background_back to show interstitial ads", run.Log);
                    Assert.DoesNotContain("InterstitialAdShowSucceededEvent", run.Log);
                    Assert.Empty(run.Saved()["ad"]["_adCount"].AsArray());
                }
        }
    }
}
