// Navigation and the menu's screens: the nav bar, the popup stack, the map buttons and
// their level gate, the back key; settings, stats and audio; rating the game.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the tests of one named collection one at a time, which these need because they
    /// share static state such as Managers, PlayerPrefs and Application.
    /// </summary>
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
                // A new game starts at level 1, so the first map button, the village, can be
                // entered and becomes the current location (ID 1).
                Assert.Equal(1, WorldMapController.Instance.CurrentLocationData.ID);
                // Buttons without a location are skipped; Single fails the test unless exactly one
                // button leads to location 3.
                MapNavButton skullRock = Object.FindObjectsOfType<MapNavButton>().Single(b => b.location != null && b.location.ID == 3);
                skullRock.OnTap();
                game.Run("wait 0.1");
                // Below level 5 the tap only shows the requirement on the map, and the current
                // location stays the village.
                Assert.Contains("activeMesh: \"Skull Rock\nLevel 5 Required\"", game.Show());
                Assert.Equal(1, WorldMapController.Instance.CurrentLocationData.ID);

                // The popup stack: back closes the top one, the nav bar's close button the next.
                game.Run("tap MainHUDController OnTapNavMenu");
                Assert.Contains("Tab 5: [navButtonOn] (button)", game.Show());
                game.Run("tap MenuPopup OnTapSettings");
                game.Run("tap MenuPopup OnTapStats");
                // Settings was opened first and Stats on top of it, so Stats is the top-most
                // popup.
                Assert.IsType<StatsPopup>(Managers.Canvas.TopMostPopup);
                game.Run("key Escape");
                game.Run("wait 0.5");
                // Escape closes only the top popup, which leaves Settings on top.
                Assert.IsType<SettingsPopup>(Managers.Canvas.TopMostPopup);
                game.Run("tap MainHUDController OnTapClosePopups");
                game.Run("wait 0.5");
                // The close button clears the whole stack, not only its top popup.
                Assert.False(Managers.Canvas.IsAnyPopupOpen());

                // With nothing open, back asks whether to quit; back again only closes the question.
                game.Run("key Escape");
                Assert.Contains("descriptionLabel: \"Do you want to quit?\"", game.Show());
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.False(Managers.Canvas.IsAnyPopupOpen());
                // The second Escape only dismisses the question; quitting is requested only after
                // OK on the confirmation below.
                Assert.False(Application.QuitRequested);
                game.Run("key Escape");
                game.Run("tap ConfirmationPopup OnOK");
                Assert.True(Application.QuitRequested);
                game.AssertNoErrors();
            }
        }
    

        /// <summary>
        /// Only playing sources with the game-play clip are returned; the tests call Single on the
        /// result, so exactly one must be playing.
        /// </summary>
        static AudioSource[] Music()
        {
            return Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip.name == "castaway_game_play").ToArray();
        }

        [Fact]
        public void MenuMutesSoundAndMusicSettingsAndStatsShowThemAndMutingLastsToTheNextStart()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                Assert.False(Music().Single().mute);
                game.Run("tap MenuPopup ToggleMusic");
                game.Run("tap MenuPopup ToggleSound");
                string show = game.Show();
                Assert.Contains("soundLabel: \"Sound Off\"", show);
                Assert.Contains("musicLabel: \"Music Off\"", show);
                // The menu's music toggle mutes the source itself, not only its label.
                Assert.True(Music().Single().mute);

                game.Run("tap MenuPopup OnTapSettings");
                show = game.Show();
                Assert.Contains("soundToggle: (toggle, off)", show);
                Assert.Contains("musicToggle: (toggle, off)", show);
                // The argument True turns sound back on, so only music stays muted for the next
                // start.
                game.Run("tap SettingsPopup OnSoundToggled True");
                Assert.False(Managers.Audio.SoundMuted);
                game.Run("key Escape");

                game.Run("tap MenuPopup OnTapStats");
                show = game.Show();
                // A new game reports level 1 and no sailings.
                Assert.Contains("statTemplate(Clone): \"Highest level: 1\"", show);
                Assert.Contains("statTemplate(Clone): \"Times sailed away: 0\"", show);
                game.AssertNoErrors();
            }

            // A new session on the same data folder must read both settings back: music muted,
            // sound not.
            using (var game = new GameSession(dataPath))
            {
                Assert.True(Managers.Audio.MusicMuted);
                Assert.False(Managers.Audio.SoundMuted);
                Assert.True(Music().Single().mute);
                Assert.Contains("musicLabel: \"Music Off\"", game.Show());
            }
        }
    

        [Fact]
        public void RatingOffersTheStoreForFourStarsAndFeedbackBelow()
        {
            using (var game = new GameSession())
            {
                game.Run("tap GenericPopupButton@RateButton OnTap");
                Assert.Matches("description: \"How would you rate .+ so far\\?\"", game.Show());
                // A rating of 3 offers feedback instead of the store and records skipReview as 1.
                game.Run("tap ReviewPopup OnRate3");
                Assert.Contains("feedbackButton: \"Send feedback\" (button)", game.Show());
                Assert.Equal(1, PlayerPrefs.GetInt("skipReview"));
                game.Run("tap ReviewPopup OnLeaveFeedbackTapped");
                // OpenedURLs keeps each opened address in order, so Last is the one the feedback
                // button just opened.
                Assert.Equal("https://support.example/feedback", Application.OpenedURLs.Last());
                game.Run("wait 0.5");
                // After its half-second slide the review popup is gone, with nothing else left
                // open.
                Assert.False(Managers.Canvas.IsAnyPopupOpen());

                game.Run("tap GenericPopupButton@RateButton OnTap");
                // A rating of 4 offers a store review instead of feedback.
                game.Run("tap ReviewPopup OnRate4");
                Assert.Contains("reviewButton: \"Rate on Google Play\" (button)", game.Show());
                game.Run("tap ReviewPopup OnReviewOnPlatformTapped");
                Assert.Equal("https://play.google.com/store/apps/details?id=com.example.islandgame", Application.OpenedURLs.Last());
                game.AssertNoErrors();
            }
        }
    }
}
