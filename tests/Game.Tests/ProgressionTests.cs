// Level-ups, quests, tiered achievements, the tutorial and the intro, driven as the player's typed
// commands drive them; then the rules they rest on.
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class ProgressionTests
    {
        /// <summary>The user's save as the stand-in server keeps it.</summary>
        static JsonNode SavedState(string dataPath)
        {
            return GameSession.SavedUser(dataPath)["save"];
        }

        /// <summary>The save the game sends, as JSON.</summary>
        static string SaveData()
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(Managers.Save.GetSaveDataString()));
        }

        /// <summary>Taps the speech on to its next line, which the screen then shows.</summary>
        static void TapToLine(GameSession game, string line)
        {
            game.Run("tap TutorialPopup OnTap");
            game.Run("wait 1");
            Assert.Contains("textLabel: \"" + line, game.Show());
        }

        [Fact]
        public void GoldEarnedFillsTheBarAndTheLevelUpPaysItsRewardsAndIsSaved()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 150);
                game.Run("wait 1.5");
                Assert.Contains("playerXPLabel: \"Level Up!!!\"", game.Show());
                double gold = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD);

                game.Run("tap LevelUpRewards OnTap");
                game.Run("wait 0.5");

                Assert.Equal(2, Managers.Player.Level);
                Assert.Equal(300, Managers.Progression.NextLevelXP);
                Assert.Contains("playerLevelLabel: \"2\"", game.Show());
                // 10% of the level's 100 XP, and an hour of each unlocked action's item.
                Assert.True(Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD) >= gold + 10);
                Assert.Equal(1, Managers.Item.GetNumUserItem(11));
                Assert.Equal(1, Managers.Item.GetNumUserItem(12));
                game.AssertNoErrors();
            }

            using (var game = new GameSession(dataPath))
            {
                Assert.Equal(2, Managers.Player.Level);
            }
        }

        [Fact]
        public void TheQuestBoardSpeaksClaimsACompletedQuestAndLeadsToTheNextStep()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                // The opening unlocks the generator features.
                game.WaitFor(() => !Managers.Quests.IsFeatureLocked("generator_ui"));

                // A popup closed with the back key gives the HUD back, with its quest button.
                game.Run("tap GenericPopupButton@AchievementsButton OnTap");
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.Contains("QuestButton: (button)", game.Show());
                game.Run("tap MainHUDController OnTapQuests");
                game.Run("wait 1");
                Assert.Contains("textLabel: \"Sand dollars buy everything on this island.\"", game.Show());
                TapToLine(game, "Hold 500 of them");
                game.Run("tap TutorialPopup OnTap");
                game.Run("wait 1");
                Assert.DoesNotContain("textLabel", game.Show());

                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 500);
                game.WaitFor(() => Managers.Quests.IsQuestCompleted(2));
                game.Run("tap QuestPopup OnTapClaim Quest(Clone):1");
                game.WaitFor(() => Managers.Item.GetNumUserItem(5) == 2);
                Assert.True(Managers.Quests.IsQuestCompleted(2));
                game.Run("wait 1");
                game.Run("tap RewardsPopup OnClickExit");
                game.Run("wait 1");
                string board = game.Show();
                Assert.Contains("Name: \"Island Life\"", board);
                Assert.DoesNotContain("Pocket Money", board);

                // An unfinished quest is not claimed: its next step opens, and View leads there.
                game.Run("tap QuestPopup OnTapClaim Quest(Clone):0");
                game.Run("wait 1");
                Assert.Contains("nextTask: \"Next Step:\nRaise the Fishing Hut to level 5\"", game.Show());
                Assert.False(Managers.Quests.IsQuestClaimed(1));
                game.Run("tap QuestDetailsPopup OnTapView");
                game.Run("wait 1");
                Assert.Contains("popups: \n", game.Show());
                game.AssertNoErrors();
            }

            JsonNode save = SavedState(dataPath);
            Assert.Equal(1, (int)save["achievement_data"]["2"] & 1);
            Assert.Equal(0, (int)save["achievement_data"]["1"] & 1);
            Assert.NotNull(save["user_tutorial_data"]["generator_ui"]);
        }

        [Fact]
        public void AReachedAchievementTierIsClaimedAndSaved()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                Managers.Player.UserData.LevelGained++;
                Messenger.Broadcast("PLAYER_DATA_UPDATED");

                game.Run("tap GenericPopupButton@AchievementsButton OnTap");
                game.Run("wait 0.5");
                Assert.Contains("Achievement(Clone): [backgroundAvailable]", game.Show());
                double gems = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS);
                game.Run("tap AchievementListItem OnTapClaim");
                game.Run("wait 0.5");

                Assert.Equal(gems + 5, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS));
                string popup = game.Show();
                Assert.Contains("Star(Clone): [starOn]", popup);
                Assert.Contains("descLabel: \"Reach Player Level 5\"", popup);
                // The next tier is not reached: a second claim pays nothing.
                game.Run("tap AchievementListItem OnTapClaim");
                Assert.Equal(gems + 5, Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS));
                game.AssertNoErrors();
            }

            using (var game = new GameSession(dataPath))
            {
                Assert.Equal(1, Managers.Achievement.GetAchievement(1).Level);
            }
        }

        [Fact]
        public void TheBoatDetailsTutorialStepsClosesAndIsNotShownAgain()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                game.Run("tap TownController OnTapBoat");
                game.Run("tap BoatPopup OnTapMoreInfo");
                game.Run("wait 1");
                Assert.Contains("textLabel: \"This old boat is our way off the island.\"", game.Show());
                // The line for an unrepaired boat is shown.
                TapToLine(game, "Repair it with driftwood");
                TapToLine(game, "Then sail away.");
                // The last line points at the boat, the only target input may reach.
                Assert.Same(GameObject.Find("/Boat"), Object.FindObjectOfType<TutorialPopup>().PointTo);
                game.Run("wait 0.5");
                game.Run("tap TutorialPopup OnExit");
                game.Run("wait 0.5");
                Assert.False(Managers.Tutorial.IsTutorialPopupOpen());
                // The completed tutorial and the quests' feature unlocks share one save key.
                JsonNode tutorialData = JsonNode.Parse(SaveData(), null, new System.Text.Json.JsonDocumentOptions { AllowDuplicateProperties = false })["user_tutorial_data"];
                Assert.NotNull(tutorialData["boat_details"]);
                Assert.NotNull(tutorialData["tap_for_sanddollars"]);
                game.AssertNoErrors();
            }

            using (var game = new GameSession(dataPath))
            {
                Assert.False(Managers.Quests.IsFeatureLocked("tap_for_sanddollars"));
                game.Run("tap TownController OnTapBoat");
                game.Run("tap BoatPopup OnTapMoreInfo");
                game.Run("wait 1");
                Assert.False(Managers.Tutorial.IsTutorialPopupOpen());
            }
        }

        [Fact]
        public void TheTestIntroLightsTheFire()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MenuPopup OnTapTestIntro");
                game.WaitFor(() => Managers.ScreenMgr.CurrentScreen == TScreen.Intro);
                game.Run("tap IntroController OnTap");
                game.Run("tap IntroController OnTap");
                game.Run("wait 0.5");

                Assert.Contains("screen: Intro", game.Show());
                Animator fire = (Animator)typeof(IntroController).GetField("fireAnimator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(IntroController.Instance);
                Assert.Equal(2, fire.GetInteger("taps"));

                // The back key asks whether a mission runs, then navigates back: there is no screen
                // before the intro, so it asks to quit.
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.Contains("descriptionLabel: \"Do you want to quit?\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void SandDollarsPastATierShowTheTierHintOnce()
        {
            using (var game = new GameSession())
            {
                // Above 10^10 the sand dollars count in their second tier icon, and the hint shows the
                // old tier turning into the new one, then hides.
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 2e10);
                game.Run("wait 1");
                string show = game.Show();
                Assert.Contains("goldIcon: [sand_dollar_icon_2]", show);
                Assert.Contains("displayObject\n      oldCurrency: [sand_dollar_icon]\n      newCurrency: [sand_dollar_icon_2]", show);
                game.Run("wait 6");
                Assert.DoesNotContain("displayObject", game.Show());
                Assert.Equal(1, PlayerPrefs.GetInt("currencyTutorial:1"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void LevelQuestAndTutorialRules()
        {
            using (var game = new GameSession())
            {
                // The requirement is level_req_base * level_req_growth^(level - 1); below it no level
                // is gained and no reward given.
                Assert.Equal(100, Managers.Progression.NextLevelXP);
                bool rewarded = false;
                Managers.Progression.LevelUp(rewards => rewarded = true);
                Assert.False(rewarded);
                Assert.Equal(1, Managers.Player.Level);

                // A task's live requirement counts; a quest completes when every task bit is set,
                // and quest 101 completed opens every feature.
                var gathering = Managers.Quests.GetQuestByID(2).tasks[0];
                Assert.False(gathering.MeetsCompletionRequirements());
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 500);
                Assert.True(gathering.MeetsCompletionRequirements());
                Assert.False(Managers.Quests.IsQuestCompleted(101));
                Assert.True(Managers.Quests.IsFeatureLocked("some_feature"));
                Managers.Quests.MarkTaskCompleted(101, 0);
                Assert.True(Managers.Quests.IsQuestCompleted(101));
                Assert.False(Managers.Quests.IsFeatureLocked("some_feature"));

                // A completed quest is not claimed while the quests wait for the last claim's rewards.
                game.WaitFor(() => Managers.Quests.IsQuestCompleted(2));
                Managers.Quests.WaitForRewards(true);
                game.Run("tap TownController OnTapQuestBoard");
                game.Run("tap QuestPopup OnTapClaim Quest(Clone):0");
                Assert.False(Managers.Quests.IsQuestClaimed(2));
                Managers.Quests.WaitForRewards(false);
                game.Run("tap QuestPopup OnTapClaim Quest(Clone):0");
                Assert.True(Managers.Quests.IsQuestClaimed(2));
                game.Run("wait 1");

                // A triggered tutorial waits for its begin requirement (the boat screen open), and
                // its skip requirement (doubloons held) records it completed without showing it.
                game.Run("tap RewardsPopup OnClickExit");
                game.Run("wait 0.5");
                game.Run("tap QuestPopup OnClickExit");
                Managers.Tutorial.ManuallyTriggerTutorial("boat_details");
                game.Run("wait 0.5");
                Assert.False(Managers.Tutorial.IsTutorialPopupOpen());
                Managers.Item.AddUserItem(3, 1);
                game.Run("tap TownController OnTapBoat");
                game.Run("wait 0.5");
                Assert.False(Managers.Tutorial.IsTutorialPopupOpen());
                Assert.Contains("\"boat_details\":1", SaveData());
                game.AssertNoErrors();
            }
        }
    }
}
