// Issue 12, navigation and the menu's screens: the nav bar, the popup stack, the map buttons and
// their level gate, the back key; settings, stats and audio; rating the game.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class NavigationTests
    {
        [Fact]
        public void NavBarMapButtonsAndTheBackKey()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavMap");
                Assert.Contains("Tab 3: [navButtonOn] (button)", game.Show());
                // The first map button is the village, open from level 1; Skull Rock needs level 5.
                game.Run("tap MapNavButton OnTap");
                Assert.Equal(1, WorldMapController.Instance.CurrentLocationData.ID);
                MapNavButton skullRock = Object.FindObjectsOfType<MapNavButton>().Single(b => b.location != null && b.location.ID == 3);
                skullRock.OnTap();
                game.Run("wait 0.1");
                Assert.Contains("activeMesh: \"Skull Rock\nLevel 5 Required\"", game.Show());
                Assert.Equal(1, WorldMapController.Instance.CurrentLocationData.ID);

                // The popup stack: back closes the top one, the nav bar's close button the next.
                game.Run("tap MainHUDController OnTapNavMenu");
                Assert.Contains("Tab 5: [navButtonOn] (button)", game.Show());
                game.Run("tap MenuPopup OnTapSettings");
                game.Run("tap MenuPopup OnTapStats");
                Assert.IsType<StatsPopup>(Managers.Canvas.TopMostPopup);
                game.Run("key Escape");
                Assert.IsType<SettingsPopup>(Managers.Canvas.TopMostPopup);
                game.Run("tap MainHUDController OnTapClosePopups");
                game.Run("wait 0.5");
                Assert.False(Managers.Canvas.IsAnyPopupOpen());

                // With nothing open, back asks whether to quit; back again only closes the question.
                game.Run("key Escape");
                Assert.Contains("descriptionLabel: \"Do you want to quit?\"", game.Show());
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.False(Managers.Canvas.IsAnyPopupOpen());
                Assert.False(Application.QuitRequested);
                game.Run("key Escape");
                game.Run("tap ConfirmationPopup OnOK");
                Assert.True(Application.QuitRequested);
                game.AssertNoErrors();
            }
        }
    }
}
