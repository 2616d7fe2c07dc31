// Issue 12, account and connection: forced update and restart, lost connection, profile sync,
// Google Play Games, notifications, analytics and experiments, the debug cheats.
using System;
using System.IO;
using System.Linq;
using Kongregate;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class AccountTests
    {
        /// <summary>Waits until the game restarted: the object of the old scenes is gone and Home is back.</summary>
        static void WaitForRestart(GameSession game, UnityEngine.Object fromBefore)
        {
            game.WaitFor(() => fromBefore == null);
            game.WaitFor(() => DorvaDex.AbstractManagers.IsReady && Managers.ScreenMgr.CurrentScreen == TScreen.Home && MainHUDController.HasInstance);
        }

        [Fact]
        public void ForcedUpdateOpensTheNewVersionPopupWhoseOkOpensTheStoreAndRestarts()
        {
            using (var game = new GameSession())
            {
                // The server takes this client (client_version 1): no prompt.
                Assert.DoesNotContain("New Version", game.Show());

                GameServer.Deploy("1", 2);
                TownController town = TownController.Instance;
                // A Kongregate sign-in restarts the game, whose init reply now asks for version 2.
                KongregateAPI.GetAPI().SimulateUserChange(7, "kong_player", "token");
                WaitForRestart(game, town);
                game.WaitFor(() => Managers.Canvas.TopMostPopup is ConfirmationPopup);
                string show = game.Show();
                Assert.Contains("titleLabel: \"New Version\"", show);
                Assert.DoesNotContain("cancelLabel", show);

                town = TownController.Instance;
                game.Run("tap ConfirmationPopup OnOK");
                Assert.Contains("https://play.google.com/store/apps/details?id=com.example.castaway", Application.OpenedURLs);
                WaitForRestart(game, town);
                // Still too old: the prompt is back.
                game.WaitFor(() => Managers.Canvas.TopMostPopup is ConfirmationPopup);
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
                Managers.Initialization.CheckVersion("1");
                game.Run("wait 0.5");
                Assert.True(town != null);

                Managers.Initialization.CheckVersion("2");
                WaitForRestart(game, town);
                Assert.True(TownController.HasInstance);
                Assert.Equal("1", Managers.Initialization.Version);
                Assert.Contains("uidLabel: \"User ID: " + Managers.Authentication.UserID + "\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void LostConnectionOpensTheReconnectPopupAndRetryRestartsOnceTheServerIsBack()
        {
            using (var game = new GameSession())
            {
                GameServer.Stop();
                // Switching apps saves; the save finds no server.
                EngineLoop.SendApplicationPause(true);
                EngineLoop.SendApplicationPause(false);
                game.WaitFor(() => Managers.Canvas.TopMostPopup is LostConnectionController);
                game.Run("wait 0.1");
                Assert.Contains("MessageText: \"The cove has fallen off the grid.", game.Show());

                game.Run("tap LostConnectionController OnRetry");
                game.WaitFor(() => game.Show().Contains("RetryButton: (button)"));
                Assert.True(Managers.Canvas.TopMostPopup is LostConnectionController);

                GameServer.Start(new Uri(AppInfo.SynapseServerUrl).Port, Path.Combine(game.DataPath, "server"));
                TownController town = TownController.Instance;
                game.Run("tap LostConnectionController OnRetry");
                WaitForRestart(game, town);
                Assert.False(Managers.Canvas.IsAnyPopupOpen());
                game.AssertNoErrors();
            }
        }
    }
}
