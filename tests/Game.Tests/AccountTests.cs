// Account and connection: forced update and restart, lost connection, profile sync,
// Google Play Games, notifications, analytics and experiments, the debug cheats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Kongregate;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these need: they share
    /// static state such as Managers, GameServer, PlayerPrefs, Social and AndroidJavaClass.Calls.
    /// </summary>
    [Collection("Game")]
    public class AccountTests
    {
        /// <summary>Waits until the game restarted: the object of the old scenes is gone and Home is back.</summary>
        static void WaitForRestart(GameSession game, UnityEngine.Object fromBefore)
        {
            // Callers pass the TownController taken before the restart; this wait comes first so
            // the next one can't pass on the old scene's Home and HUD before the restart has
            // begun.
            game.WaitFor(() => fromBefore == null);
            // All three must hold at once: the managers ready, Home as the current screen and a
            // MainHUDController instance.
            game.WaitFor(() => DorvaDex.AbstractManagers.IsReady && Managers.ScreenMgr.CurrentScreen == TScreen.Home && MainHUDController.HasInstance);
        }

        /// <summary>
        /// The same Google Play player starts the game on another phone: the server makes an account
        /// linked to that player.
        /// </summary>
        static string AccountOnAnotherPhone(string googlePlayID)
        {
            // Posted straight to the test server with its own HttpClient, outside the running
            // game, and blocked on with .Result.
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "gc_id", googlePlayID } });
                var reply = http.PostAsync(AppInfo.SynapseServerUrl + "api.php?message=get_user_account", form).Result;
                // The reply body's new_user field is taken as the other account's id; the test
                // later expects it among the offered profiles and as the one switched to.
                return (string)JsonNode.Parse(reply.Content.ReadAsStringAsync().Result)["new_user"];
            }
        }

        [Fact]
        public void ForcedUpdateOpensTheNewVersionPopupWhoseOkOpensTheStoreAndRestarts()
        {
            using (var game = new GameSession())
            {
                // The server takes this client (client_version 1): no prompt.
                Assert.DoesNotContain("New Version", game.Show());

                // Changes only what the server answers from now on: the running session is already
                // past its start, so no prompt shows until the next one.
                GameServer.Deploy("1", 2);
                // Taken before the restart so WaitForRestart can tell when the old scene is gone.
                TownController town = TownController.Instance;
                // A Kongregate sign-in restarts the game, whose init reply now asks for version 2.
                KongregateAPI.GetAPI().SimulateUserChange(7, "kong_player", "token");
                WaitForRestart(game, town);
                // The popup comes after the restarted game's start-up, so waiting for the restart
                // alone isn't enough.
                game.WaitFor(() => Managers.Canvas.TopMostPopup is ConfirmationPopup);
                string show = game.Show();
                Assert.Contains("titleLabel: \"New Version\"", show);
                // With no cancel label, OK is the only way past the prompt.
                Assert.DoesNotContain("cancelLabel", show);

                // A fresh reference from the restarted scene, needed for the second restart.
                town = TownController.Instance;
                game.Run("tap ConfirmationPopup OnOK");
                // The store page must already be among Application.OpenedURLs before the restart
                // is awaited, so opening the store happens before the restart completes.
                Assert.Contains("https://play.google.com/store/apps/details?id=com.example.islandgame", Application.OpenedURLs);
                WaitForRestart(game, town);
                // Still too old: the prompt is back.
                game.WaitFor(() => Managers.Canvas.TopMostPopup is ConfirmationPopup);
                // Placed last, after both restarts, so anything logged during either is covered.
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ApiVersionChangeRestartsTheGameBackOnHome()
        {
            using (var game = new GameSession())
            {
                Assert.Equal("1", Managers.Initialization.Version);
                TownController town = TownController.Instance;
                // Passing the version the client already has must not restart: half a second later
                // the old TownController is still alive.
                Managers.Initialization.CheckVersion("1");
                game.Run("wait 0.5");
                Assert.True(town != null);

                // A different version starts the restart that WaitForRestart waits for.
                Managers.Initialization.CheckVersion("2");
                WaitForRestart(game, town);
                Assert.True(TownController.HasInstance);
                // Version is "1" again after the restart, so the "2" passed to CheckVersion isn't
                // kept as the client's version.
                Assert.Equal("1", Managers.Initialization.Version);
                // The restarted HUD's user id label must match the current UserID.
                Assert.Contains("uidLabel: \"User ID: " + Managers.Authentication.UserID + "\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void LostConnectionOpensTheReconnectPopupAndRetryRestartsOnceTheServerIsBack()
        {
            using (var game = new GameSession())
            {
                // Stopped before the pause, so the save that the pause starts can't reach the
                // server.
                GameServer.Stop();
                // Switching apps saves; the save finds no server.
                EngineLoop.SendApplicationPause(true);
                // Pause then resume, as when switching away and back; the popup is awaited only
                // after both.
                EngineLoop.SendApplicationPause(false);
                game.WaitFor(() => Managers.Canvas.TopMostPopup is LostConnectionController);
                game.Run("wait 0.1");
                // The message for a connection lost mid-session; a first start that never reaches
                // the server gets another one, as the next test checks.
                Assert.Contains("MessageText: \"The cove has fallen off the grid.", game.Show());

                // A retry while the server is still down brings the RetryButton back and leaves
                // the same popup on top: a failed retry neither closes it nor restarts.
                game.Run("tap LostConnectionController OnRetry");
                game.WaitFor(() => game.Show().Contains("RetryButton: (button)"));
                Assert.True(Managers.Canvas.TopMostPopup is LostConnectionController);

                // Back on the same port the client uses, read from AppInfo.SynapseServerUrl, and
                // with the same server folder under game.DataPath that holds server-state.json.
                GameServer.Start(new Uri(AppInfo.SynapseServerUrl).Port, Path.Combine(game.DataPath, "server"));
                TownController town = TownController.Instance;
                // With the server back, retry leads to a full restart rather than just closing the
                // popup.
                game.Run("tap LostConnectionController OnRetry");
                WaitForRestart(game, town);
                Assert.False(Managers.Canvas.IsAnyPopupOpen());
                game.AssertNoErrors();
            }
        }
    

        [Fact]
        public void RetryAfterAFirstStartThatNeverReachedTheServerStartsTheGame()
        {
            // The session is made with toHome: false and the server is stopped at once, so the
            // game's start-up requests find no server.
            using (var game = new GameSession(toHome: false))
            {
                GameServer.Stop();
                game.WaitFor(() => Managers.Canvas.TopMostPopup is LostConnectionController);
                game.Run("wait 0.1");
                Assert.Contains("MessageText: \"We were unable to locate the cove.", game.Show());

                GameServer.Start(new Uri(AppInfo.SynapseServerUrl).Port, Path.Combine(game.DataPath, "server"));
                // No TownController exists yet to hand to WaitForRestart, so readiness and the
                // Home screen are waited for directly.
                game.Run("tap LostConnectionController OnRetry");
                game.WaitFor(() => DorvaDex.AbstractManagers.IsReady && Managers.ScreenMgr.CurrentScreen == TScreen.Home);
                Assert.False(Managers.Canvas.IsAnyPopupOpen());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheServersMessageAndMakesNoAccount()
        {
            // The first session only creates the account and its data folder; its path is kept for
            // the second session.
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
            }
            // Set after the first session is disposed and before the second starts, so only the
            // second start is affected.
            PlayerPrefs.SetString("passwordFalse", "wrong");

            // Reuses the first session's data folder, so the second start runs on the same saved
            // server state.
            using (var game = new GameSession(dataPath, false))
            {
                game.WaitFor(() => Managers.Canvas.TopMostPopup is MessagePopup);
                game.Run("wait 0.1");
                Assert.Contains("descriptionLabel: \"Unknown user or wrong password.\"", game.Show());
                // server-state.json still holds exactly one user, the first session's: the refused
                // sign-in made no second account.
                Assert.Single(JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "server", "server-state.json")))["users"].AsObject());
                // The refusal is the only error the game logs.
                Assert.Equal("API error: Unknown user or wrong password.", Assert.Single(Debug.LoggedErrors));
            }
        }

        [Fact]
        public void GooglePlaySignInReportsAchievementsAndProfileSyncKeepsOrSwitchesToTheLinkedAccount()
        {
            using (var game = new GameSession())
            {
                // The current account, expected later as one of the two offered profiles and as
                // the one kept.
                string mine = Managers.Authentication.UserID;
                Assert.Empty(Social.Progress);
                // The first tap signs in to Google Play; the button's onSprite marks that done,
                // and a second tap while signed in opens the achievements UI, counted once.
                game.Run("tap GPGButton onTap");
                game.WaitFor(() => game.Show().Contains("GPGButton: [onSprite]"));
                game.Run("tap GPGButton onTap");
                Assert.Equal(1, Social.AchievementsUIShown);
                // Made after the sign-in, since it needs Social.localUser.id.
                string other = AccountOnAnotherPhone(Social.localUser.id);

                game.Run("tap MenuPopup OnTapAccount");
                // The account menu opens Kongregate's mobile window exactly once.
                Assert.Equal(1, KongregateAPI.GetAPI().Mobile.WindowsOpened);
                // Signing in to Kongregate restarts the game; its account request carries the Google
                // Play id, which the server links to the other phone's account.
                TownController town = TownController.Instance;
                KongregateAPI.GetAPI().SimulateUserChange(7, "kong_player", "token");
                game.WaitFor(() => Managers.Canvas.TopMostPopup is ProfileSyncPopup);
                string show = game.Show();
                // Both profiles are offered by name, built as "Islander " plus the user id.
                Assert.Contains("nameLabel: \"Islander " + mine + "\"", show);
                Assert.Contains("nameLabel: \"Islander " + other + "\"", show);
                // The village level went to Google Play with the account's user data.
                Assert.Equal(20, Social.Progress["CgkIt8SPytwCEAIQDA"]);

                // Keeping the current profile restarts on the same UserID and sets NoSync.
                game.Run("tap ProfileSyncPopup OnSelectCurrentProfile");
                WaitForRestart(game, town);
                Assert.Equal(mine, Managers.Authentication.UserID);
                Assert.True(Managers.Authentication.NoSync);

                // Kept: another Kongregate sign-in restarts without asking.
                town = TownController.Instance;
                // A different Kongregate user id than before, so it counts as a change and
                // restarts.
                KongregateAPI.GetAPI().SimulateUserChange(8, "kong_player_2", "token2");
                WaitForRestart(game, town);
                Assert.False(Managers.Canvas.IsAnyPopupOpen());

                // Back to a Kongregate guest: sync is on again and the restart asks again.
                town = TownController.Instance;
                // User id 0 with a null token is the guest case.
                KongregateAPI.GetAPI().SimulateUserChange(0, "Guest", null);
                game.WaitFor(() => Managers.Canvas.TopMostPopup is ProfileSyncPopup);
                // Checked while the popup is open, before either profile is chosen.
                Assert.False(Managers.Authentication.NoSync);
                game.Run("tap ProfileSyncPopup OnSelectNewProfile");
                WaitForRestart(game, town);
                // Choosing the new profile switches the game to the account made for the other
                // phone.
                Assert.Equal(other, Managers.Authentication.UserID);
                Assert.Contains("uidLabel: \"User ID: " + other + "\"", game.Show());
                game.AssertNoErrors();
            }
        }
    

        [Fact]
        public void NotificationsShowAsBadgesAndToastsAndRemindersAreScheduledOnPauseAndQuit()
        {
            using (var game = new GameSession())
            {
                // The daily free gems can be claimed (the store polls every 2 s): the store tab has a
                // badge; no new place to explore: the map tab has none.
                const string storeBadge = "Tab 0: (button)\n    badge\n      indicator: \"!\"";
                game.WaitFor(() => game.Show().Contains(storeBadge));
                // Tab 3's badge is followed directly by Tab 5, so it has no indicator.
                Assert.Contains("Tab 3: (button)\n    badge\n  Tab 5", game.Show());
                // Clearing removes the store badge at once; the claim is still open, so it must
                // come back, with 3 passed to WaitFor, more than the 2 s poll.
                Managers.Notification.ClearNotification("store");
                Assert.DoesNotContain(storeBadge, game.Show());
                game.WaitFor(() => game.Show().Contains(storeBadge), 3);

                // A level reached: the level bar has a badge until the level is claimed.
                const string levelBadge = "levelStar: [levelUpStarSmall]\n      badge\n        indicator: \"!\"";
                // 150 gold is what reaches a level here, which raises the level badge.
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 150);
                game.WaitFor(() => game.Show().Contains(levelBadge));
                game.Run("wait 1");
                game.Run("tap LevelUpRewards OnTap");
                Assert.DoesNotContain(levelBadge, game.Show());

                // The first test toast is read after 0.1 s and the second after 3 s more, so they
                // show one after another.
                game.Run("tap GameNotifications TestSend");
                game.Run("wait 0.1");
                Assert.Contains("gui: \"Test Title 1 / Test message 1", game.Show());
                game.Run("wait 3");
                Assert.Contains("gui: \"Test Title 2 / Test message 2", game.Show());

                // Pausing alone schedules only day1 and day3.
                EngineLoop.SendApplicationPause(true);
                Assert.Equal(new[] { "day1", "day3" }, Reminders());
                // Cleared between pause and quit so the next list holds only what resuming and
                // quitting scheduled.
                AndroidJavaClass.Calls.Clear();
                EngineLoop.SendApplicationPause(false);
                EngineLoop.SendApplicationQuit();
                // The order is checked too: ad_boost and level_up come before day1 and day3.
                Assert.Equal(new[] { "ad_boost", "level_up", "day1", "day3" }, Reminders());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AnalyticsEventsReachKongregateAndExperimentsReadTheServerVariables()
        {
            using (var game = new GameSession())
            {
                var events = KongregateAPI.GetAPI().Analytics.Events;
                // Single: exactly one installs event may have been sent.
                var install = events.Single(e => e.Key == "installs").Value;
                Assert.Equal(Managers.Authentication.UserID, install["player_id"]);
                Assert.Equal(AppInfo.CLIENT_VERSION, install["client_version"]);
                // The account request shows up as a nav_action named GetUserAccount.
                Assert.Contains(events, e => e.Key == "nav_action" && (string)e.Value["name"] == "GetUserAccount");

                EngineLoop.SendApplicationPause(true);
                // Last: the session_end sent by this pause, even if earlier ones exist.
                var sessionEnd = events.Last(e => e.Key == "session_end").Value;
                Assert.Equal(Managers.Analytics.SessionID, sessionEnd["session_id"]);
                Assert.False(string.IsNullOrEmpty(Managers.Analytics.SessionID));
                EngineLoop.SendApplicationPause(false);

                // welcome_offer comes back as 1; an unknown name gives the default passed in, 7.
                Assert.Equal(1, Managers.Experiments.getVariableInt("welcome_offer"));
                Assert.Equal(7, Managers.Experiments.getVariableInt("no_such_variable", 7));
                game.AssertNoErrors();
            }
        }

        /// <summary>The cheats panel's toggle for the cheat of that name.</summary>
        static Toggle Cheat(string name)
        {
            // Single throws when no toggle or more than one has that label, so a renamed or
            // doubled cheat fails the test; the Text is checked for null first since a toggle may
            // have no label.
            return UnityEngine.Object.FindObjectsOfType<Toggle>().Single(t => t.GetComponentInChildren<Text>() != null && t.GetComponentInChildren<Text>().text == name);
        }

        [Fact]
        public void CheatsFreeResetTutorialsFrameRateFreeBoatRepairAndWipingThePrefs()
        {
            string dataPath, first;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                first = Managers.Authentication.UserID;
                // All cheats start off; each toggle is found by its label text.
                Assert.Contains("Toggle(Clone): (toggle, off)\n    Label: \"AllowFreeReset\"", game.Show());

                Cheat("AllowFreeReset").isOn = true;
                game.Run("tap TownController OnTapBoat");
                // With the cheat on, the no-cost repair raises building 10 to level 1 and shows
                // 100 new doubloons.
                game.Run("tap BoatPopup OnTapRepairNoCost");
                Assert.Equal(1, Managers.BuildingUpgrade.GetBuildingUpgrade(10).Level);
                Assert.Contains("NewDoubloons\n      Amount: \"100\"", game.Show());

                Cheat("DisableTutorials").isOn = true;
                Assert.True(TutorialManager.disableTutorials);

                Cheat("SimulatePoorFramerate").isOn = true;
                int frame = Time.frameCount;
                game.Run("wait 1");
                // With poor framerate simulated, only 2 to 5 frames run in a second of waiting.
                Assert.InRange(Time.frameCount - frame, 2, 5);
                Cheat("SimulatePoorFramerate").isOn = false;
                // Turning it off sets targetFrameRate back to -1, Unity's value for the platform's
                // default rate.
                Assert.Equal(-1, Application.targetFrameRate);
                // Checked before the prefs wipe, which ends the session by quitting.
                game.AssertNoErrors();

                // The app quits with no PlayerPrefs left: its next start is a new player.
                game.Run("tap GameCheats DeletePlayerPrefsAndRestart");
                Assert.True(Application.QuitRequested);
                // Besides requesting a quit, the wipe drops the credentials and turns
                // allowFreeReset back off.
                Assert.False(Managers.Authentication.HasCredentials);
                Assert.False(ResetBoatController.allowFreeReset);
            }

            // The quit saved the free repair.
            var save = GameSession.SavedUser(dataPath, first)["save"];
            // Read with the first session's UserID, since the wipe cleared the credentials it came
            // from; building 10 must be saved at level 1.
            Assert.Equal(1, (int)save["building_upgrades_data"]["10"]);
        }

        /// <summary>
        /// Keeps each recorded schedule call and returns its first argument: splitting on '(' and
        /// ',' makes element 1 the text between the parenthesis and the first comma, so
        /// "schedule(day1,x)" gives "day1".
        /// </summary>
        static string[] Reminders()
        {
            return AndroidJavaClass.Calls.Where(c => c.StartsWith("com.castaway.LocalNotifications.schedule(")).Select(c => c.Split('(', ',')[1]).ToArray();
        }
    }
}
