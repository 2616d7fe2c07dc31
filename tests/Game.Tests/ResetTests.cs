// Boat repair, the sail-away reset and the ascension statue, driven as the player's taps do.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class ResetTests
    {
        /// <summary>
        /// The boat's building-upgrade ID: it is passed to GetBuildingLevel and is also the "10"
        /// key under building_upgrades_data in the saved user.
        /// </summary>
        const int kBoat = 10;

        /// <summary>The player reaches the boat's level (5 in the data) and holds its repair cost.</summary>
        static void ReadyToRepair()
        {
            // Adds the gap between the boat's required player level and the current level to
            // LevelGained, which moves the level onto the requirement. The last test relies on one
            // level fewer than this being refused.
            Managers.Player.UserData.LevelGained += (int)Managers.BuildingUpgrade.BoatPlayerLevelReq - Managers.Player.Level;
            // These two item counts are exactly the repair cost: after the repair the first test
            // finds both at zero.
            Managers.Item.AddUserItem(11, 20);
            Managers.Item.AddUserItem(12, 10);
        }

        [Fact]
        public void RepairingTheBoatPaysItsCostAndOpensTheWayToSail()
        {
            var game = new GameSession();
            using (game)
            {
                ReadyToRepair();
                // Opens the boat popup, which must be on screen for the following BoatPopup tap to
                // reach it.
                game.Run("tap TownController OnTapBoat");
                game.Run("tap BoatPopup OnTapRepair");

                // A boat level of 1 means repaired; the last test shows it stays at 0 when the
                // repair is refused.
                Assert.Equal(1, Managers.BuildingUpgrade.GetBuildingLevel(kBoat));
                Assert.Equal(0, Managers.Item.GetNumUserItem(11));
                Assert.Equal(0, Managers.Item.GetNumUserItem(12));
                // GameServicesManager's "repaired the boat" achievement (reported once signed in).
                Assert.Contains("Attempting to record progress id=CgkIt8SPytwCEAIQEw progress=100", File.ReadAllLines(Path.Combine(game.DataPath, "Player.log")));
                // Show returns the screen as text. After the repair, the sail button has replaced
                // the repair button.
                string screen = game.Show();
                Assert.Contains("SailButton: (button)", screen);
                Assert.DoesNotContain("RepairButton", screen);
                game.AssertNoErrors();
            }
            // This is read after the session is disposed, so it checks that the repair reached the
            // saved user and not only memory.
            Assert.Equal(1, (int)game.SavedUser()["save"]["building_upgrades_data"]["10"]);
        }

        [Fact]
        public void SailingAwayStartsTheTownOverWithAChestOfDoubloonsThatUnlocksTheStatue()
        {
            var game = new GameSession();
            using (game)
            {
                // Marks the boat as repaired directly, so the test skips paying the repair cost
                // and starts at sailing.
                Managers.BuildingUpgrade.GetBuildingUpgrade(kBoat).Level = 1;
                game.Run("tap TownController OnTapBoat");
                // A billion sand dollars earned: floor(1 * sqrt(1e9 / 1000)) = 1000 doubloons.
                Managers.Stats.IncrementStatistic("sc_earned", 1e9);
                ServiceGeneratorData hut = Managers.Generator.GetGenerator(1);
                // The reward is taken before any doubloons are held. It is the baseline for the
                // boost checked later.
                double rewardWithoutDoubloons = hut.GetReward();
                // Lifts the hut by 19 levels, so the later check that it is back at level 1 shows
                // the reset cleared generator levels.
                Managers.Generator.AddGeneratorLevel(1, 19);

                // Opens the ResetPopup, which previews the 1K doubloons. The second tap confirms
                // the reset.
                game.Run("tap BoatPopup OnTapReset");
                Assert.Contains("Doubloons: \"1K\"", game.Show());
                game.Run("tap ResetPopup OnTapReset");
                // Straight after the confirm, while the sail is still under way, sand dollars are
                // already zero and total_resets has been counted.
                Assert.True(Managers.World.IsResetting);
                Assert.Equal(0, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD));
                Assert.Equal(1, Managers.Stats.GetStatistic("total_resets"));

                // The boat sails with the survivors and lands on the new island with the chest.
                game.WaitFor(() => !Managers.World.IsResetting, 20f);
                Assert.Contains("chestText: \"1K\"", game.Show());
                Assert.NotNull(TownController.Instance.transform.Find("ascendPlacement/AlmocUnlock(Clone)"));
                // The doubloons are granted only by this tap. Waiting for the chest object to go
                // inactive lets its collect finish before counting.
                game.Run("tap TownController OnCoinChestTap");
                game.WaitFor(() => !TownController.Instance.coinChest.gameObject.activeSelf, 5f);

                Assert.Equal(1000, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_RESET));
                Assert.Contains("doubloonsPostText: \"1K\"", game.Show());
                hut = Managers.Generator.GetGenerator(1);
                Assert.Equal(1, hut.Level);
                // Each doubloon adds 1% output: 11 times as much, rounded at level 1.
                Assert.True(hut.GetReward() > 5 * rewardWithoutDoubloons, hut.GetReward() + " vs " + rewardWithoutDoubloons);
                game.AssertNoErrors();
            }

            var user = game.SavedUser();
            // Items key "3" holds the 1000 doubloons. The boat level and the hut's level of 1 are
            // also checked in the saved user, so both survive into the save.
            Assert.Equal(1000, (double)user["save"]["items"]["3"]);
            Assert.Equal(1, (double)user["save"]["statistics"]["total_resets"]);
            Assert.Equal(1, (int)user["save"]["building_upgrades_data"]["10"]);
            Assert.Equal(1, (int)user["save"]["generators"]["1"]["level"]);
        }

        [Fact]
        public void TheInstantSailBuysTheDoubloonsWithGemsWithoutAReset()
        {
            using (var game = new GameSession())
            {
                Managers.BuildingUpgrade.GetBuildingUpgrade(kBoat).Level = 1;
                game.Run("tap TownController OnTapBoat");
                // Adds a million sand dollars earned: floor(sqrt(1e6 / 1000)) = floor(31.6) = 31
                // doubloons.
                Managers.Stats.IncrementStatistic("sc_earned", 1e6);
                // With the 20 gems a new account holds this makes 120. The purchase leaves 20, so
                // the instant sail costs 100 gems here.
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GEMS, 100);

                game.Run("tap BoatPopup OnTapReset");
                // The buy path opens a PurchaseConfirmationPopup instead of resetting; the gems
                // are spent only on its OK.
                game.Run("tap ResetPopup OnTapBuy");
                Assert.Contains("doubloonsLabel: \"31 Doubloons\"", game.Show());
                game.Run("tap PurchaseConfirmationPopup OnOK");
                // The doubloons arrive later than the tap, so the test waits for the count.
                game.WaitFor(() => Managers.Item.GetNumUserItem(ServiceItemData.ITEM_RESET) == 31);

                Assert.Equal(20, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS));
                // There was no reset: the world is not resetting and total_resets stays 0.
                Assert.False(Managers.World.IsResetting);
                Assert.Equal(0, Managers.Stats.GetStatistic("total_resets"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheStatueStandsInTheTownAndAnswersItsTap()
        {
            using (var game = new GameSession())
            {
                Assert.Contains("Almoc(Clone): (button)", game.Show());
                Button statue = TownController.Instance.transform.Find("ascendPlacement/Almoc(Clone)").GetComponent<Button>();
                // Invokes the Button's onClick directly instead of a named tap, which tests the
                // listener attached to the spawned statue.
                statue.onClick.Invoke();
                // The statue's response is seen as a "POPUP" line in the player log.
                Assert.Contains("POPUP", File.ReadAllLines(Path.Combine(game.DataPath, "Player.log")));
                game.AssertNoErrors();
            }
        }

        /// <summary>
        /// Reset coins are floor(coefficient * sqrt(earned / threshold)) minus those held (config 1 and
        /// 1000); the boat waits for the player level; a reset that would earn nothing is refused.
        /// </summary>
        [Fact]
        public void ResetCoinsRepairLevelAndTheRefusedReset()
        {
            using (var game = new GameSession())
            {
                // Sets sc_earned to exactly 1e6 by adding the difference from its current value.
                Managers.Stats.IncrementStatistic("sc_earned", 1e6 - Managers.Stats.GetStatistic("sc_earned"));
                // floor(1 * sqrt(1e6 / 1000)) = 31, minus 0 held.
                Assert.Equal(31, Managers.Progression.GetNewResetCurrencyAmount());
                Managers.Item.AddUserItem(ServiceItemData.ITEM_RESET, 30);
                // With 30 held: 31 - 30 = 1.
                Assert.Equal(1, Managers.Progression.GetNewResetCurrencyAmount());
                Managers.Item.AddUserItem(ServiceItemData.ITEM_RESET, 5);
                // With 35 held, 31 - 35 would be -4, but the amount reported is 0.
                Assert.Equal(0, Managers.Progression.GetNewResetCurrencyAmount());

                game.Run("tap TownController OnTapBoat");
                game.Run("tap BoatPopup OnTapReset");
                // With nothing to earn, the reset tap shows NoCoinsPopup instead of ResetPopup and
                // starts nothing.
                Assert.IsType<NoCoinsPopup>(Managers.Canvas.TopMostPopup);
                Assert.False(Managers.World.IsResetting);
                Assert.Equal(0, Managers.Stats.GetStatistic("total_resets"));
                game.Run("tap NoCoinsPopup OnOK");
                // Gives the closing popup half a second before the next tap.
                game.Run("wait 0.5");

                ReadyToRepair();
                // One level short of the requirement: the repair is refused and the button shows
                // cantBuy.
                Managers.Player.UserData.LevelGained--;
                game.Run("tap BoatPopup OnTapRepair");
                Assert.Equal(0, Managers.BuildingUpgrade.GetBuildingLevel(kBoat));
                Assert.Contains("RepairButton: [cantBuy]", game.Show());
                Managers.Player.UserData.LevelGained++;
                game.Run("tap BoatPopup OnTapRepair");
                Assert.Equal(1, Managers.BuildingUpgrade.GetBuildingLevel(kBoat));
                game.AssertNoErrors();
            }
        }
    }
}
