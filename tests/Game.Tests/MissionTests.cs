// Explore missions (the explore-mission variant, which the stand-in server runs for a data folder
// whose server setting sets config explore_mission_version): a mission won from the map to its
// rewards, then quitting, the lost outcome, and the energy it spends and that refills buy.
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class MissionTests
    {
        /// <summary>A game of the explore variant whose new account starts with these items.</summary>
        static GameSession ExploreGame(string startItems)
        {
            return GameSession.WithServerData("{ \"config_data\": { \"explore_mission_version\": 1 }, \"new_account\": { \"save\": { \"items\": " + startItems + " } } }");
        }

        /// <summary>Explores the chosen mission with the chosen heroes; back once its countdown is over.</summary>
        static void StartMission(GameSession game)
        {
            game.Run("tap ExploreMissionsPopup OnTapExplore");
            game.WaitFor(() => game.Show().Contains("3... 2... 1..."));
            game.WaitFor(() => !game.Show().Contains("3... 2... 1..."));
        }

        static void ChooseMissionAndHeroes(GameSession game)
        {
            game.Run("tap ExploreMissionsPopup OnTapMission Mission(Clone)");
            game.Run("tap ExploreMissionsPopup OnTapAutoAssign");
        }

        /// <summary>Closes the outcome once it lets go, back to the missions popup.</summary>
        static void CloseOutcome(GameSession game)
        {
            game.Run("wait 2.5");
            game.Run("tap MissionOutcomePopup OnClickExit");
            game.WaitFor(() => game.Show().Contains("popups: ExploreMissionsPopup"));
        }

        [Fact]
        public void AMissionIsWonFromTheMapToItsRewards()
        {
            string dataPath;
            using (var game = ExploreGame("{}"))
            {
                dataPath = game.DataPath;
                game.Run("tap MainHUDController OnTapNavMap");
                ChooseMissionAndHeroes(game);
                Assert.Contains("Portrait1: [gus_portrait]", game.Show());
                game.Run("tap ExploreMissionsPopup OnTapExplore");

                // The heroes' hits fill Mara's super; its burst stops the clock.
                game.WaitFor(() => game.Show().Contains("Skill0: [super_on] (button)"));
                game.Run("tap MissionHUDController OnTapUseSuper 0");
                game.Run("wait 0.5");
                string timer = Line(game.Show(), "Timer:");
                game.Run("wait 0.5");
                Assert.Equal(timer, Line(game.Show(), "Timer:"));

                // Taps finish the nodes.
                game.WaitFor(() =>
                {
                    game.Run("tap MissionHUDController OnTapEarnMana");
                    return game.Show().Contains("popups: MissionOutcomePopup");
                });
                game.WaitFor(() => game.Show().Contains("Tap to continue"));
                string outcome = game.Show();
                Assert.Contains("Completed(Clone): \"Mission complete!\"", outcome);
                Assert.Contains("Icon: [driftwood_icon]", outcome);
                Assert.Contains("Icon: [gem_icon]", outcome);
                CloseOutcome(game);

                // The win unlocks the next mission, and the filter finds it by its stone.
                game.WaitFor(() => game.Show().Contains("Done: \"Done\""));
                game.Run("tap ExploreMissionsPopup OnTapShowFilters");
                game.Run("tap ExploreMissionsPopup OnTapApplyFilter Filter(Clone):3");
                Assert.Contains("nameLabel: \"Stone Hunt\"", game.Show());
                Assert.DoesNotContain("Beach Clean-up", game.Show());
                Assert.Equal(5, Managers.Item.GetNumUserItem(11));
                Assert.Equal(22, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS));
                game.AssertNoErrors();
                Close(game, "ExploreMissionsPopup");
            }

            JsonNode user = GameSession.SavedUser(dataPath);
            Assert.Equal(1, (int)user["missions"]["1"]);
            Assert.Equal(5, (double)user["save"]["items"]["11"]);
            Assert.Equal(22, (double)user["save"]["items"]["2"]);
            Assert.Equal(2, (double)user["units"]["2"]["energy"]);
        }

        [Fact]
        public void AQuitMissionIsLostAndItsEnergyIsRefilledForGemsUntilTheyRunOut()
        {
            using (var game = ExploreGame("{ \"2\": 5, \"5\": 1 }"))
            {
                // The back key asks first; asked again, it quits and the mission is lost.
                game.Run("tap MainHUDController OnTapNavMap");
                ChooseMissionAndHeroes(game);
                StartMission(game);
                game.Run("key Escape");
                Assert.Contains("Quit this mission?", game.Show());
                game.Run("key Escape");
                game.WaitFor(() => game.Show().Contains("TimeUp(Clone): \"Time's up!\""));
                Assert.DoesNotContain("Reward(Clone)", game.Show());
                CloseOutcome(game);
                Assert.DoesNotContain("Done: \"Done\"", game.Show());

                // The start spent 3 of each hero's 5: the canister refills one, 5 gems the other.
                ChooseMissionAndHeroes(game);
                Assert.Contains("energyLabel: \"2 / 5\"", game.Show());
                game.Run("tap ExploreMissionsPopup OnTapRefillEnergy");
                Assert.Contains("gemLabel: \"5\"", game.Show());
                game.Run("tap EnergyConfirmPopup OnOK");
                game.Run("wait 0.5");
                game.WaitFor(() => Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS) == 0);
                Assert.Equal(0, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_ENERGY_REFILL));
                Assert.Equal(5, Managers.Hero.GetHero(1).Energy);
                Assert.Equal(5, (double)game.SavedUser()["units"]["2"]["energy"]);
                Assert.Null(game.SavedUser()["missions"]?["1"]);
                game.AssertNoErrors();

                // Spent again and left by the debug cheat (back on the map, no outcome), with neither
                // gems nor canisters left: the refill sends to the store.
                ChooseMissionAndHeroes(game);
                StartMission(game);
                game.Run("tap MissionHUDController CheatCompleteMission");
                game.WaitFor(() => !Managers.Missions.IsMissionActive() && game.Show().Contains("popups: ExploreMissionsPopup"));
                ChooseMissionAndHeroes(game);
                game.Run("tap ExploreMissionsPopup OnTapRefillEnergy");
                game.Run("tap EnergyConfirmPopup OnOK");
                game.Run("wait 0.5");
                Assert.Contains("StorePopup", Line(game.Show(), "popups:"));
                Assert.Equal(2, Managers.Hero.GetHero(1).Energy);
                Assert.Equal(2, (double)game.SavedUser()["units"]["2"]["energy"]);
                Close(game, "StorePopup", "EnergyConfirmPopup", "ExploreMissionsPopup", "ExploreMissionsPopup");
            }
        }

        /// <summary>
        /// The popups close while the HUD they report to is up (the next boot in this process
        /// keeps the game's Messenger listeners of a popup that could not close).
        /// </summary>
        static void Close(GameSession game, params string[] popups)
        {
            foreach (string popup in popups)
            {
                game.Run("tap " + popup + " OnClickExit");
                game.Run("wait 0.5");
            }
            Assert.Equal("popups: ", Line(game.Show(), "popups:"));
        }

        static string Line(string shown, string start)
        {
            foreach (string line in shown.Split('\n'))
            {
                if (line.Trim().StartsWith(start))
                {
                    return line;
                }
            }
            return null;
        }
    }
}
