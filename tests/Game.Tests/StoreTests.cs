// The store, real-money purchases, the ads and the offline earnings, driven as the
// player's taps. The store's sections list: Specials: Island Bundle (50 gems); Boosts: Energy
// Drink (500 sand dollars), Sand Dollar Booster (20 gems); Gems: Daily Gems (free each day), Pile of
// Gems (real money), Free Offers (offerwall). A new account holds 50 sand dollars, 20 gems, 1 refill.
// Time passing is set up by moving the stand-in server's saved times back (GameServer.EditUser).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Player;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StoreTests
    {
        /// <summary>
        /// Item IDs, which are also the "5" and "101" keys of the saved items.
        /// </summary>
        const int Refill = 5, Booster = 101;

        static double Count(int itemID)
        {
            return Managers.Item.GetNumUserItem(itemID);
        }

        static double SandDollars { get { return Count(ServiceItemData.ITEM_GOLD); } }

        static double Gems { get { return Count(ServiceItemData.ITEM_GEMS); } }

        /// <summary>
        /// Counts only popups that the canvas reports as open; a popup object of type T can exist
        /// while closed.
        /// </summary>
        static bool IsOpen<T>() where T : GenericPopup
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Any(p => Managers.Canvas.IsPopupOpen(p));
        }

        /// <summary>
        /// Reads the items the session saved, so it works after the session has been disposed.
        /// </summary>
        static JsonObject SavedItems(string dataPath, string userID)
        {
            return GameSession.SavedUser(dataPath, userID)["save"]["items"].AsObject();
        }

        /// <summary>What the fishing hut makes in a cycle, with the ad boost or without.</summary>
        static double HutReward(bool boosted)
        {
            // Forces the boost on or off, then puts BoostOverride back to null so later rewards
            // follow the real boost again.
            Managers.Boost.BoostOverride = boosted ? 1 : 0;
            double reward = Hut.GetReward();
            Managers.Boost.BoostOverride = null;
            return reward;
        }

        /// <summary>
        /// Looks up generator 1 on every use; Find returns null if it is missing.
        /// </summary>
        static ServiceGeneratorData Hut { get { return Managers.Generator.GeneratorList.Find(g => g.ID == 1); } }

        static long Now()
        {
            // Unix seconds, the form the saved times edited through GameServer.EditUser take here.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        [Fact]
        public void TheStoreOpensFromItsEntriesAndSellsForSandDollarsAndGems()
        {
            // Captured inside the session so the saved items can be read after it is disposed.
            string dataPath, userID;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                userID = Managers.Authentication.UserID;
                // Each of the three entries must open the store. It is closed again, with a pause,
                // before the next entry.
                foreach (string entry in new[] { "GoldLabel OnTap", "TownController OnViewStore", "MainHUDController OnTapNavStore" })
                {
                    game.Run("tap " + entry);
                    Assert.True(IsOpen<StorePopup>(), entry);
                    game.Run("tap StorePopup OnClickExit");
                    game.Run("wait 0.5");
                }
                game.Run("tap MainHUDController OnTapNavStore");
                Assert.Contains("nameLabel: \"Energy Drink\"", game.Show());

                // The new account's 50 sand dollars plus 1000 cover the 500-sand-dollar Energy
                // Drink twice.
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 1000);
                double sandDollars = SandDollars;
                game.Run("tap StoreListItem@Boosts OnTap");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                // The new account's 1 refill plus 1 bought makes 2.
                Assert.Equal(2, Count(Refill));
                // The 480 to 500 window allows up to 20 sand dollars earned while the purchase
                // runs.
                Assert.InRange(SandDollars, sandDollars - 500, sandDollars - 480);
                // A tap on the chest reveals the reward, then the buttons to close or buy again.
                game.Run("tap RewardsPopup OnPointerDown");
                game.Run("tap RewardsPopup OnPointerUp");
                game.Run("wait 1");
                Assert.Matches("Reward\\(Clone\\)\\s+Item\\(Clone\\)\\s+itemIcon: \\[energy_refill_icon\\]", game.Show());
                Assert.Contains("BuyAgain: (button)", game.Show());

                // Buying again spends another 500 and brings the refills to 3.
                game.Run("tap RewardsPopup OnBuyAgainTapped");
                game.WaitFor(() => Count(Refill) == 3);
                Assert.InRange(SandDollars, sandDollars - 1000, sandDollars - 960);
                game.Run("wait 1");
                // Bought again, the chest opened over the first one: each closes in turn.
                game.Run("tap RewardsPopup OnClickExit");
                game.Run("wait 0.5");
                game.Run("tap RewardsPopup OnClickExit");

                game.Run("wait 1");
                // The second Boosts entry, the gem-priced booster, asks for confirmation before it
                // buys.
                game.Run("tap StoreListItem@Boosts:1 OnTap");
                Assert.Contains("titleLabel: \"Sand Dollar Booster\"", game.Show());
                game.Run("tap PurchaseConfirmationPopup OnOK");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                Assert.Equal(1, Count(Booster));
                // The 20 gems held pay the 20-gem booster exactly.
                Assert.Equal(0, Gems);
                game.AssertNoErrors();
            }

            JsonObject saved = SavedItems(dataPath, userID);
            Assert.Equal(3, (double)saved["5"]);
            Assert.Equal(1, (double)saved["101"]);
            Assert.Equal(0, (double)saved["2"]);
            // 50 + 1000 - 1000 = 50 sand dollars, with up to 70 more earned while playing.
            Assert.InRange((double)saved["1"], 50, 120);
        }

        [Fact]
        public void WhatThePlayerCannotAffordIsRefusedWithTheGamesMessage()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavStore");
                // 50 sand dollars cannot pay the 500 of the Energy Drink.
                game.Run("tap StoreListItem@Boosts OnTap");
                game.WaitFor(() => IsOpen<MessagePopup>());
                Assert.Contains("\"Not enough sand dollars!\"", game.Show());
                game.Run("tap MessagePopup OnClickExit");
                game.Run("wait 0.5");

                // The Island Bundle costs 50 gems and only 20 are held.
                game.Run("tap StoreListItem@Specials OnTap");
                game.Run("tap BundlePopup OnTap");
                Assert.Contains("\"You need some more gems before you can afford that item.\"", game.Show());
                // A refused buy leaves the refills, gems and sand dollars as they were.
                Assert.Equal(1, Count(Refill));
                Assert.Equal(20, Gems);
                Assert.InRange(SandDollars, 50, 80);
                game.Run("tap MessagePopup OnClickExit");
                game.Run("wait 0.5");

                // With the gems for it the bundle goes through.
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GEMS, 30);
                game.Run("tap StoreListItem@Specials OnTap");
                game.Run("tap BundlePopup OnTap");
                // 20 + 30 = 50 gems pay the bundle. It brings the refills from 1 to 4 and adds one
                // booster.
                game.WaitFor(() => Count(Refill) == 4);
                Assert.Equal(1, Count(Booster));
                Assert.Equal(0, Gems);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ATimedFreeItemIsClaimedOncePerPeriod()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavStore");
                // "Open" marks the free Daily Gems as claimable.
                Assert.Contains("iapCostLabel: \"Open\"", game.Show());
                game.Run("tap StoreListItem@Gems OnTap");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                // 20 + 5 free gems.
                Assert.Equal(25, Gems);
                game.Run("tap RewardsPopup OnClickExit");
                game.Run("wait 0.5");
                Assert.DoesNotContain("iapCostLabel: \"Open\"", game.Show());

                game.Run("tap StoreListItem@Gems OnTap");
                game.WaitFor(() => IsOpen<MessagePopup>());
                Assert.Contains("\"Come back later for this one!\"", game.Show());
                Assert.Equal(25, Gems);
                game.Run("tap MessagePopup OnClickExit");
                game.Run("wait 0.5");

                // Backdating the claim time of item "4" by a day makes it claimable again, giving
                // 5 more gems: 30.
                Server.GameServer.EditUser(Managers.Authentication.UserID, user => user["claims"]["4"] = Now() - 86400);
                game.Run("tap StoreListItem@Gems OnTap");
                game.WaitFor(() => Gems == 30);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ARealMoneyPurchaseIsGrantedOnlyWhenPaidAndNotTwiceWithinFiveSeconds()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavStore");
                // The real-money pile fails unless StandInBilling was told to pay, and the gems
                // stay at 20 even a second later.
                game.Run("tap StoreListItem@Gems:1 OnTap");
                game.WaitFor(() => IsOpen<ConfirmationPopup>());
                Assert.Contains("titleLabel: \"Purchase failed\"", game.Show());
                game.Run("wait 1");
                Assert.Equal(20, Gems);
                game.Run("tap ConfirmationPopup OnOK");
                game.Run("wait 0.5");

                // Pays only the next purchase: 20 + 100 = 120 gems.
                StandInBilling.PayNextPurchase();
                game.Run("tap StoreListItem@Gems:1 OnTap");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                Assert.Equal(120, Gems);
                game.Run("tap RewardsPopup OnClickExit");
                game.Run("wait 0.5");

                // A second tap in the same frame, before the store answers the first, is too soon.
                StandInBilling.PayNextPurchase();
                // PlayerHost.Tap runs at once, without advancing frames, so both taps land before
                // the store answers.
                PlayerHost.Tap("StoreListItem@Gems:1", "OnTap");
                StandInBilling.PayNextPurchase();
                PlayerHost.Tap("StoreListItem@Gems:1", "OnTap");
                // Only one grant arrives: 120 + 100 = 220. The extra second shows that no second
                // grant follows.
                game.WaitFor(() => Gems == 220);
                game.Run("wait 1");
                Assert.Equal(220, Gems);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheAdBoostDoublesProductionUntilItEndsAndForEverWithTheSubscription()
        {
            using (var game = new GameSession())
            {
                // Both rewards are measured before any real boost; the boosted one must be larger.
                double reward = HutReward(false), boosted = HutReward(true);
                Assert.True(boosted > reward);
                // The HUD shows the Coconut TV button beside a popup; a quest's watch-ad task asks
                // for it by message.
                game.Run("tap MainHUDController OnTapNavStore");
                Messenger.Broadcast("SHOW_AD_POPUP");
                Assert.Contains("\"Watch the Coconut TV and gain 2X Sand Dollars and item production for 4 hours?\"", game.Show());
                // Cancels the popup raised by the broadcast, then reaches the same popup from
                // AdsButton and accepts it.
                game.Run("tap AdConfirmPopup OnCancel");
                game.Run("tap AdsButton OnTapAd");
                game.Run("tap AdConfirmPopup OnOK");
                game.WaitFor(() => Managers.Boost.GetBoostValue(Boosts.CASH_HEIST) == 1);
                Assert.Equal(boosted, Hut.GetReward());
                game.Run("wait 0.1");
                // Four hours remain, or 3h 59m if a minute passed before the label was read.
                Assert.Matches("timeLeftLabel: \"(4h|3h 59m)", game.Show());

                // Moves the server's boost end into the past. The save exchange that follows is
                // what lets the client see the boost has ended.
                Server.GameServer.EditUser(Managers.Authentication.UserID, user => user["boost_end"] = Now() - 1);
                Managers.Save.SaveState();
                game.WaitFor(() => Managers.Boost.GetBoostValue(Boosts.CASH_HEIST) == 0);
                Assert.Equal(reward, Hut.GetReward());

                // Item 102 is the subscription named in the later message. After a save it makes
                // the boost permanent.
                Managers.Item.AddUserItem(102, 1);
                Managers.Save.SaveState();
                game.WaitFor(() => Managers.Boost.GetBoostValue(Boosts.CASH_HEIST) == 1);
                Assert.Equal(boosted, Hut.GetReward());
                game.Run("tap AdsButton OnTapAd");
                Assert.Contains("\"You have a Cable Coconut Subscription and your 2X Boost is permanently active!\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheAdChestGrantsTheServersReward()
        {
            string dataPath, userID;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                userID = Managers.Authentication.UserID;
                game.Run("tap TownController OnTapAd");
                Assert.Contains("titleLabel: \"Ad Chest\"", game.Show());
                game.Run("tap AdConfirmPopup OnOK");
                // The ad chest adds 3 gems to the 20 held, and the total is saved.
                game.WaitFor(() => Gems == 23);
                Assert.Contains("Rewarded video ad_chest", IronSource.Shown);
                game.AssertNoErrors();
            }
            Assert.Equal(23, (double)SavedItems(dataPath, userID)["2"]);
        }

        [Fact]
        public void TheOfferwallOpensFromItsStoreItem()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavStore");
                game.Run("tap StoreListItem@Gems:2 OnTap");
                // Shown holds only "Offerwall": the item opens the offerwall and nothing else.
                Assert.Equal(new[] { "Offerwall" }, IronSource.Shown);
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void OfflineEarningsAreSplitByTheAdBoostAndDoubledAfterAnAd()
        {
            string dataPath, userID;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                userID = Managers.Authentication.UserID;
            }
            // The sand dollars saved by the first session are the baseline for the offline
            // earnings.
            double saved = (double)SavedItems(dataPath, userID)["1"], expected;
            // Two hours away, the first under the ad boost.
            Server.GameServer.EditUser(userID, user =>
            {
                user["last_seen"] = Now() - 7200;
                user["boost_end"] = Now() - 3600;
            });

            using (var game = new GameSession(dataPath))
            {
                game.WaitFor(() => IsOpen<DoubleUpPopup>());
                Assert.Contains("descript: \"Your island has been busy while you were gone!\"", game.Show());
                // Cycles in an hour = 3600 / the hut's cycle time. The expected total is one
                // boosted hour plus one plain hour.
                double hour = 3600 / Hut.GetTime();
                expected = hour * HutReward(true) + hour * HutReward(false);
                double earned = SandDollars - saved;
                // Allows up to 1% above the expected amount.
                Assert.InRange(earned, expected, expected * 1.01);

                // Watching the ad and then thanking leaves twice the offline amount.
                game.Run("tap DoubleUpPopup StartAd");
                game.Run("wait 0.5");
                Assert.Contains("descript: \"You got double the rewards!\"", game.Show());
                game.Run("tap DoubleUpPopup OnThanks");
                Assert.InRange(SandDollars - saved, 2 * earned, 2 * earned * 1.01);
                game.Run("wait 0.5");
                Assert.False(IsOpen<DoubleUpPopup>());
                game.AssertNoErrors();
            }
            // Checks the save after dispose: at least the saved amount plus twice the expected
            // earnings.
            Assert.True((double)SavedItems(dataPath, userID)["1"] >= saved + 2 * expected);
        }

        [Fact]
        public void OfflineEarningsUnderFifteenMinutesAreTakenWithOk()
        {
            string dataPath, userID;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                userID = Managers.Authentication.UserID;
            }
            double saved = (double)SavedItems(dataPath, userID)["1"];
            // 600 seconds is ten minutes away, so the popup shows an OK button.
            Server.GameServer.EditUser(userID, user => user["last_seen"] = Now() - 600);

            using (var game = new GameSession(dataPath))
            {
                game.WaitFor(() => IsOpen<DoubleUpPopup>());
                double earned = SandDollars - saved;
                Assert.Contains("okButton: (button)", game.Show());
                game.Run("tap DoubleUpPopup OnThanks");
                // After OK, the total gained is still twice the amount first seen when the popup
                // opened.
                Assert.InRange(SandDollars - saved, 2 * earned, 2 * earned * 1.01);
                game.AssertNoErrors();
            }
        }
    }
}
