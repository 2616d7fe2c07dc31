// The store, real-money purchases, the ads and the offline earnings (issue 9), driven as the
// player's taps. The store's sections list: Specials: Castaway Bundle (50 gems); Boosts: Energy
// Drink (500 sand dollars), Sand Dollar Booster (20 gems); Gems: Daily Gems (free each day), Pile of
// Gems (real money), Free Offers (offerwall). A new account holds 50 sand dollars, 20 gems, 1 refill.
// Time passing is set up by moving the stand-in server's saved times back (EditServerState).
using System;
using System.IO;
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
        const int Refill = 5, Booster = 101;

        static double Count(int itemID)
        {
            return Managers.Item.GetNumUserItem(itemID);
        }

        static double SandDollars { get { return Count(ServiceItemData.ITEM_GOLD); } }

        static double Gems { get { return Count(ServiceItemData.ITEM_GEMS); } }

        static bool IsOpen<T>() where T : GenericPopup
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Any(p => Managers.Canvas.IsPopupOpen(p));
        }

        static JsonObject SavedItems(string dataPath, string userID)
        {
            var state = JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "server", "server-state.json")));
            return state["users"][userID]["save"]["items"].AsObject();
        }

        /// <summary>
        /// Test setup: edits the player's record in the stand-in server's saved state, with the
        /// server stopped, and starts it again on it.
        /// </summary>
        static void EditServerState(string dataPath, string userID, Action<JsonObject> edit)
        {
            string folder = Path.Combine(dataPath, "server"), path = Path.Combine(folder, "server-state.json");
            Server.GameServer.Stop();
            var state = JsonNode.Parse(File.ReadAllText(path));
            edit(state["users"][userID].AsObject());
            File.WriteAllText(path, state.ToJsonString());
            Server.GameServer.Start(new Uri(AppInfo.SynapseServerUrl).Port, folder);
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        [Fact]
        public void TheStoreOpensFromItsEntriesAndSellsForSandDollarsAndGems()
        {
            string dataPath, userID;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                userID = Managers.Authentication.UserID;
                foreach (string entry in new[] { "GoldLabel OnTap", "TownController OnViewStore", "MainHUDController OnTapNavStore" })
                {
                    game.Run("tap " + entry);
                    Assert.True(IsOpen<StorePopup>(), entry);
                    game.Run("tap StorePopup OnClickExit");
                }
                game.Run("tap MainHUDController OnTapNavStore");
                Assert.Contains("nameLabel: \"Energy Drink\"", game.Show());

                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 1000);
                double sandDollars = SandDollars;
                game.Run("tap StoreListItem@Boosts OnTap");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                Assert.Equal(2, Count(Refill));
                Assert.InRange(SandDollars, sandDollars - 500, sandDollars - 480);

                game.Run("tap RewardsPopup OnBuyAgainTapped");
                game.WaitFor(() => Count(Refill) == 3);
                Assert.InRange(SandDollars, sandDollars - 1000, sandDollars - 960);
                game.Run("wait 1");
                game.Run("tap RewardsPopup OnClickExit");

                game.Run("wait 1");
                game.Run("tap StoreListItem@Boosts:1 OnTap");
                Assert.Contains("titleLabel: \"Sand Dollar Booster\"", game.Show());
                game.Run("tap PurchaseConfirmationPopup OnOK");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                Assert.Equal(1, Count(Booster));
                Assert.Equal(0, Gems);
                game.AssertNoErrors();
            }

            JsonObject saved = SavedItems(dataPath, userID);
            Assert.Equal(3, (double)saved["5"]);
            Assert.Equal(1, (double)saved["101"]);
            Assert.Equal(0, (double)saved["2"]);
            Assert.InRange((double)saved["1"], 50, 120);
        }

        [Fact]
        public void WhatThePlayerCannotAffordIsRefusedWithTheGamesMessage()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavStore");
                game.Run("tap StoreListItem@Boosts OnTap");
                game.WaitFor(() => IsOpen<MessagePopup>());
                Assert.Contains("\"Not enough sand dollars!\"", game.Show());
                game.Run("tap MessagePopup OnClickExit");

                game.Run("tap StoreListItem@Specials OnTap");
                game.Run("tap BundlePopup OnTap");
                Assert.Contains("\"You need some more gems before you can afford that item.\"", game.Show());
                Assert.Equal(1, Count(Refill));
                Assert.Equal(20, Gems);
                Assert.InRange(SandDollars, 50, 80);
                game.Run("tap MessagePopup OnClickExit");

                // With the gems for it the bundle goes through.
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GEMS, 30);
                game.Run("tap StoreListItem@Specials OnTap");
                game.Run("tap BundlePopup OnTap");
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
                Assert.Contains("iapCostLabel: \"Open\"", game.Show());
                game.Run("tap StoreListItem@Gems OnTap");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                Assert.Equal(25, Gems);
                game.Run("tap RewardsPopup OnClickExit");
                Assert.DoesNotContain("iapCostLabel: \"Open\"", game.Show());

                game.Run("tap StoreListItem@Gems OnTap");
                game.WaitFor(() => IsOpen<MessagePopup>());
                Assert.Contains("\"Come back later for this one!\"", game.Show());
                Assert.Equal(25, Gems);
                game.Run("tap MessagePopup OnClickExit");

                EditServerState(game.DataPath, Managers.Authentication.UserID, user => user["claims"]["4"] = Now() - 86400);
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
                game.Run("tap StoreListItem@Gems:1 OnTap");
                game.WaitFor(() => IsOpen<ConfirmationPopup>());
                Assert.Contains("titleLabel: \"Purchase failed\"", game.Show());
                game.Run("wait 1");
                Assert.Equal(20, Gems);
                game.Run("tap ConfirmationPopup OnOK");

                StandInBilling.PayNextPurchase();
                game.Run("tap StoreListItem@Gems:1 OnTap");
                game.WaitFor(() => IsOpen<RewardsPopup>());
                Assert.Equal(120, Gems);
                game.Run("tap RewardsPopup OnClickExit");

                // A second tap in the same frame, before the store answers the first, is too soon.
                StandInBilling.PayNextPurchase();
                PlayerHost.Tap("StoreListItem@Gems:1", "OnTap");
                StandInBilling.PayNextPurchase();
                PlayerHost.Tap("StoreListItem@Gems:1", "OnTap");
                game.WaitFor(() => Gems == 220);
                game.Run("wait 1");
                Assert.Equal(220, Gems);
                game.AssertNoErrors();
            }
        }
    }
}
