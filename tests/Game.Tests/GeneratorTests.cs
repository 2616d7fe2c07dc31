// Generators, forge and town buildings: each job through the player's code on the stand-in
// server's data, its result on the screen and in the next save; then the rules they rest on.
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class GeneratorTests
    {
        /// <summary>A player who has been told about tapping and the generator popup (quest speech).</summary>
        const string Unlocked = "\"user_tutorial_data\": { \"tap_for_sanddollars\": 1, \"generator_ui\": 1 }";

        static double Gold { get { return Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD); } }

        /// <summary>A game on a new data folder whose server setting (data.json) gives the new account's save.</summary>
        static GameSession Start(string save, string config = "")
        {
            return GameSession.WithServerData("{ \"new_account\": { \"save\": { " + save + " } }, \"config_data\": { " + config + " } }");
        }

        /// <summary>The save the server holds for the game's account, after the game quit.</summary>
        static JsonNode SavedState(GameSession game)
        {
            return game.SavedUser()["save"];
        }

        static T Named<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
        }

        [Fact]
        public void GeneratorsPayIdleAndForEveryTap()
        {
            using (var game = Start(Unlocked))
            {
                double gold = Gold;
                game.Run("wait 2");
                Assert.True(Gold >= gold + 2);
                Assert.Contains("goldLabel: \"" + Gold + "\"", game.Show());

                // The hut pays 2 a second: a tap pays a second's output and one more, the town
                // building's tap moves its clock 2 seconds on.
                foreach (string tap in new[] { "VillageGenerator OnTapGenerator", "GeneratorListItem OnTapForSandDollars", "TownBuilding OnTapBuilding" })
                {
                    gold = Gold;
                    game.Run("tap " + tap);
                    Assert.True(Gold >= gold + 3, tap);
                }
                Assert.True(Managers.Canvas.IsPopupOpen(GeneratorIndicatorPopup.GenPopup));

                // Quick taps, more than the HUD keeps ready, each fly their coin to the total.
                for (int i = 0; i < 8; i++)
                {
                    game.Run("tap VillageGenerator OnTapGenerator");
                }
                Assert.InRange(Regex.Matches(game.Show(), "TapReward\\(Clone\\)").Count, 8, 10);

                // The back key slides the popup away.
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.False(Managers.Canvas.IsPopupOpen(GeneratorIndicatorPopup.GenPopup));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void BuyingLevelsPaysTheCostRanksUpAndTheMultiplierIsKept()
        {
            GameSession game;
            // The hut's output at level 28 would soon bring a village level-up: that one stays far.
            using (game = Start(Unlocked + ", \"items\": { \"1\": 1000 }", "\"level_req_base\": 1000000"))
            {
                game.Run("tap VillageGenerator OnTapGenerator");
                game.Run("tap GeneratorListItem OnBeginBuyLevel");
                game.Run("tap GeneratorListItem OnEndBuyLevel");
                game.Run("tap TownBuilding OnTapUpgrade");
                Named<VillageGenerator>("Generator 2").OnTapUpgrade();
                Assert.Equal(3, Managers.Generator.GetGeneratorLevel(1));
                Assert.Equal(1, Managers.Generator.GetGeneratorLevel(2));

                game.Run("tap GeneratorListItem ToggleMultiplier");
                double count, cost, gold = Gold;
                Managers.Generator.GetMultiBuyCountAndCost(Managers.Generator.GetGenerator(1), out count, out cost);
                PlayerHost.Tap("GeneratorListItem", "OnBeginBuyLevel");
                Assert.Equal(25, count);
                Assert.Equal(gold - cost, Gold);
                game.Run("tap GeneratorListItem OnEndBuyLevel");
                string screen = game.Show();
                Assert.Contains("level: \"lv 28\"", screen);
                Assert.Contains("rank: \"3\"", screen);

                // x100 costs more than the player holds: nothing is bought.
                game.Run("tap GeneratorListItem ToggleMultiplier");
                gold = Gold;
                game.Run("tap GeneratorListItem OnBeginBuyLevel");
                Assert.Equal(28, Managers.Generator.GetGeneratorLevel(1));
                Assert.True(Gold >= gold);

                game.Run("tap GeneratorModeHUD OnTapBuyMode");
                Assert.Contains("buyModeButton: [buttonOn]", game.Show());
                game.AssertNoErrors();
            }

            JsonNode save = SavedState(game);
            Assert.Equal(28, (int)save["generators"]["1"]["level"]);
            Assert.Equal(2, (int)save["generator_buy_multiplier"]);

            // On a device without the local copy the multiplier comes back from the save.
            PlayerPrefs.DeleteKey("generator_multiplier");
            using (game = new GameSession(game.DataPath))
            {
                Assert.Equal(100, Managers.Generator.MultiBuyCount);
                Assert.Equal(28, Managers.Generator.GetGeneratorLevel(1));
            }
        }

        [Fact]
        public void ForgeUpgradeSpendsItemsAndTheGeneratorProducesMore()
        {
            GameSession game;
            using (game = Start("\"items\": { \"1\": 1000, \"11\": 20 }"))
            {
                double reward = Managers.Generator.GetGenerator(1).GetReward();
                game.Run("tap MenuPopup OnTapForge");
                game.Run("tap UpgradeListItem OnTapUpgrade");
                Assert.Equal(1, Managers.GeneratorUpgrade.GetGeneratorUpgrade(1).Level);
                Assert.Equal(15, Managers.Item.GetNumUserItem(11));
                Assert.True(Managers.Generator.GetGenerator(1).GetReward() > reward);

                // A generator built while the forge is open brings its upgrade's row (G.2).
                var popup = UnityEngine.Object.FindObjectOfType<GeneratorUpgradesPopup>();
                Assert.Single(popup.GetComponentsInChildren<UpgradeListItem>());
                Named<VillageGenerator>("Generator 2").OnTapUpgrade();
                Assert.Equal(2, popup.GetComponentsInChildren<UpgradeListItem>().Length);
                game.AssertNoErrors();
            }
            Assert.Equal(1, (int)SavedState(game)["generator_upgrades_data"]["1"]);
        }

        [Fact]
        public void TownBuildingUpgradesPayAGrowingCostAndAreSaved()
        {
            GameSession game;
            using (game = Start("\"items\": { \"1\": 1000 }"))
            {
                Assert.Contains("nameLabel: \"Hut\"", game.Show());

                // The hut's first level costs 100 sand dollars, each next one twice as much.
                game.Run("tap BuildingMenu@Hut OnUpgradeTapped");
                double gold = Gold;
                PlayerHost.Tap("BuildingUpgradePopup", "OnTapUpgrade");
                Assert.Equal(1, Managers.BuildingUpgrade.GetBuildingLevel(2));
                Assert.Equal(gold - 100, Gold);

                gold = Gold;
                PlayerHost.Tap("BuildingController@Hut", "Upgrade");
                Assert.Equal(2, Managers.BuildingUpgrade.GetBuildingLevel(2));
                Assert.Equal(gold - 200, Gold);
                game.Run("wait 0.1");
                game.AssertNoErrors();
            }
            Assert.Equal(2, (int)SavedState(game)["building_upgrades_data"]["2"]);
        }

        [Fact]
        public void DashboardListsTheGeneratorLevels()
        {
            using (var game = Start("", "\"dashboard_version\": 1"))
            {
                string screen = game.Show();
                Assert.Contains("title: \"Fishing Hut Lv. 1\"", screen);
                Assert.Contains("title: \"Coconut Stand Lv. 0\"", screen);

                game.Run("tap GeneratorListItem OnBeginBuyLevel");
                Assert.Contains("title: \"Fishing Hut Lv. 2\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void CostsGrowRanksFollowThresholdsAndTheMultiplierCyclesItsModes()
        {
            using (var game = new GameSession())
            {
                GeneratorManager generators = Managers.Generator;

                // Tiki Bar: base cost 720, exponent 1.09.
                ServiceGeneratorData bar = generators.GetGenerator(3);
                Assert.Equal(new double[] { 720, 785, 855 }, new[] { 0, 1, 2 }.Select(bar.GetCostAtLevel));
                Assert.Equal(2360, bar.GetMultiBuyCost(3));
                Assert.Equal(2, bar.GetMaxBuyable(2359));
                Assert.Equal(3, bar.GetMaxBuyable(2400));

                // Ranks start at levels 0, 10, 25, 50 and 100; each rank past the first halves the cycle.
                Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 4 }, new[] { 0, 1, 9, 10, 24, 25, 50 }.Select(generators.GetRankForLevel));
                generators.AddGeneratorLevel(3, 1);
                Assert.Equal(6f, bar.GetTime());
                generators.AddGeneratorLevel(3, 9);
                Assert.Equal(3f, bar.GetTime());

                // Boat Yard costs 8640: a player with less cannot build it.
                double gold = Gold;
                Named<VillageGenerator>("Generator 4").OnTapUpgrade();
                Assert.Equal(0, generators.GetGeneratorLevel(4));
                Assert.Equal(gold, Gold);

                // Fishing Hut at level 1: x1, x25, x100, as many as affordable, up to rank 2 (level 10).
                ServiceGeneratorData hut = generators.GetGenerator(1);
                double count, cost;
                foreach (int mode in new[] { 1, 25, 100 })
                {
                    Assert.Equal(mode, generators.MultiBuyCount);
                    generators.GetMultiBuyCountAndCost(hut, out count, out cost);
                    Assert.Equal((mode, hut.GetMultiBuyCost(mode)), (count, cost));
                    generators.MultiBuyCountToggle();
                }
                generators.GetMultiBuyCountAndCost(hut, out count, out cost);
                Assert.True(cost <= Gold && hut.GetMultiBuyCost(count + 1) > Gold);
                generators.MultiBuyCountToggle();
                generators.GetMultiBuyCountAndCost(hut, out count, out cost);
                Assert.Equal(9, count);
                generators.MultiBuyCountToggle();
                Assert.Equal(1, generators.MultiBuyCount);

                // Past level 100 the ranks go on, up to the last level whose cost is a number: the
                // hut there keeps its rank and Rank Up buys levels towards the next one.
                int top = Enumerable.Range(100, 20000).Last(level => !double.IsInfinity(hut.GetCostAtLevel(level)));
                generators.AddGeneratorLevel(1, top - hut.Level);
                Assert.Equal(generators.GetRankForLevel(100), generators.GetRankForLevel(199));
                Assert.True(generators.GetRankForLevel(top) > generators.GetRankForLevel(100));
                // Past the last threshold (rank 12 at level 12800) the rank stays the last one and its
                // bar is full.
                Assert.Equal(12, generators.GetRankForLevel(20000));
                int levels;
                float progress;
                generators.GetProgressTowardsNextRank(20000, out levels, out progress);
                Assert.Equal((7200, 1f), (levels, progress));
                while (generators.MultiBuyCount != -1)
                {
                    generators.MultiBuyCountToggle();
                }
                generators.GetMultiBuyCountAndCost(hut, out count, out cost);
                Assert.True(count > 0);
            }
        }
    }
}
