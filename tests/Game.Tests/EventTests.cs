// The timed event (data.json's "Reef Rush"), driven as the player's taps do. The event ends
// by moving its start on the stopped server (server-state.json "event_starts", which the server sets
// the first time it shows the event) before the next start.
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class EventTests
    {
        const int kEvent = 1, kGear = 4, kKey = 6;
        const long kTracking = 604800, kDuration = 691200;

        /// <summary>On the stopped server, the event began that many seconds ago.</summary>
        static void StartEventAgo(string dataPath, long seconds)
        {
            string path = Path.Combine(dataPath, "server", "server-state.json");
            JsonNode state = JsonNode.Parse(File.ReadAllText(path));
            state["event_starts"][kEvent.ToString()] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - seconds;
            File.WriteAllText(path, state.ToJsonString());
        }

        static double Gems()
        {
            return Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS);
        }

        [Fact]
        public void TheEventRunsFromTheReefToClaimedRewards()
        {
            var game = new GameSession();
            using (game)
            {
                game.Run("tap MainHUDController OnTapEventLocation");
                Assert.Equal(100, WorldMapController.Instance.CurrentLocationData.ID);
                double gear = Managers.Item.GetNumUserItem(kGear);
                game.WaitFor(() => Managers.Item.GetNumUserItem(kGear) > gear, 5f);

                // A minute of diving fills the first event level (50 XP): the level bar offers the
                // level-up, whose tap sends it and pays a chest key.
                Managers.Item.AddUserItem(kGear, 60);
                LevelUpRewards levelUp = UnityEngine.Object.FindObjectOfType<LevelUpRewards>();
                game.WaitFor(() => levelUp.transform.Find("Root").gameObject.activeSelf);
                game.Run("wait 1.1");
                game.Run("tap LevelUpRewards OnTap");
                ServiceEventData reef = Managers.Events.GetEventByID(kEvent);
                Assert.Equal(2, reef.Level);
                Assert.Equal(1, Managers.Item.GetNumUserItem(kKey));

                game.Run("tap MainHUDController OnTapEventOverview");
                Assert.Contains("Total: \"1\"", game.Show());
                game.Run("tap EventOverviewPopup OnTapChestInfo");
                Assert.Contains("nameLabel: \"Captain Reed, the Navigator\"", game.Show());
                game.Run("key Escape");
                game.Run("wait 0.5");
                // A chest is opened with the last key, and its reward display revealed and closed.
                void OpenTheChest()
                {
                    game.Run("tap EventOverviewPopup OnTapOpen");
                    Assert.Equal(0, Managers.Item.GetNumUserItem(kKey));
                    game.WaitFor(() => Managers.Canvas.TopMostPopup is RewardsPopup);
                    game.Run("tap RewardsPopup OnPointerDown");
                    game.Run("tap RewardsPopup OnPointerUp");
                    game.Run("wait 1");
                    game.Run("key Escape");
                    game.Run("wait 1");
                }
                double gems = Gems();
                OpenTheChest();
                // The first chest of event_reward holds a gem.
                game.WaitFor(() => Gems() == gems + 1);
                // Once its reward display is closed, the next key opens the next chest.
                Managers.Item.AddUserItem(kKey, 1);
                OpenTheChest();

                game.Run("tap EventOverviewPopup ToggleCategory 1");
                game.WaitFor(() => Managers.Events.currentPlayerRank != null && Managers.Events.currentPlayerRank[0].level == 2);
                game.Run("tap EventOverviewPopup ToggleCategory 1");
                Assert.Contains("Name: \"3. " + Managers.Player.UserData.Name + "\"", game.Show());
                // Rank 1 pays a hero's fragments, shown with the hero's level bar.
                game.Run("tap EventOverviewPopup ToggleCategory 2");
                Assert.Matches("LevelBar\\s+Label: \"0/1\"\\s+portrait: \\[coral_portrait\\]", game.Show());

                // An event generator's popup holds its worker slots: the survivor picked for one works there.
                game.Run("key Escape");
                game.Run("wait 0.5");
                game.Run("tap VillageGenerator@\"Generator 51\" OnTapGenerator");
                game.Run("tap WorkerSlotsBox OnTapWorkerSlot slot(Clone)");
                game.Run("tap WorkerInfoBox@Gus OnTapWorker");
                Assert.Single(reef.GetWorkersForGenerator(51));
                Assert.Contains("portrait: [gus_portrait]", game.Show());
                game.AssertNoErrors();
            }
            Assert.Equal(2, (int)game.SavedUser()["events"]["1"]["level"]);
            Assert.Equal(2, (int)game.SavedUser()["events"]["1"]["opened"]);

            // The tracking ended a minute ago: the rewards of rank 3 ("Rank 2 to 10", 20 gems) are
            // claimed once the overview opens.
            StartEventAgo(game.DataPath, kTracking + 60);
            game = new GameSession(game.DataPath);
            using (game)
            {
                Assert.Contains("eventButtonLabel: \"Claim Rewards\"", game.Show());
                double gems = Gems();
                game.Run("tap MainHUDController OnTapEventOverview");
                game.WaitFor(() => Managers.Events.GetEventByID(kEvent).rewardClaimed);
                Assert.Equal(gems + 20, Gems());
                Assert.Contains("Time: \"Claim Rewards\"", game.Show());
                game.AssertNoErrors();
            }
            Assert.Equal(1, (int)game.SavedUser()["events"]["1"]["status"]);
        }

        /// <summary>
        /// An upgrade costs its leveled cost (cost * growth^level) in event currency, or in gems
        /// 5 * ceil(base * cost^growth / 5); gem buys go to the server in one batch when the popup is
        /// closed, once, and a save that already counts them is not charged again.
        /// </summary>
        [Fact]
        public void UpgradesCostEventCurrencyOrGemsAndTheGemBuysAreSentOnce()
        {
            var game = new GameSession();
            using (game)
            {
                game.Run("tap MainHUDController OnTapEventLocation");
                Managers.Item.AddUserItem(kGear, 100);
                game.Run("tap MainHUDController OnTapEventBoosts");
                ServiceEventUpgradeData fins = Managers.Events.GetEventByID(kEvent).upgrades[0];
                double gear = Managers.Item.GetNumUserItem(kGear);
                game.Run("tap EventUpgradeBox OnTapItem");
                Assert.Equal(1, fins.level);
                // The divers may have brought a little gear in the frame.
                Assert.InRange(Managers.Item.GetNumUserItem(kGear), gear - 100, gear - 95);
                Assert.Equal(150, fins.LeveledCost);

                // 10 * 150^0.05 = 12.8 gems, rounded up to 15.
                game.Run("tap EventUpgradesPopup SetHCMode True");
                Assert.Contains("goldLabel: \"15\"", game.Show());
                double gems = Gems();
                game.Run("tap EventUpgradeBox OnTapItem");
                Assert.Equal(2, fins.level);
                Assert.Equal(gems - 15, Gems());
                Assert.Equal(15, Managers.Events.GetUpgradeGemCost(1000, EventManager.VILLAGE_GENERATORS_EVENT_ID));

                // Closed with the back key, the batch pays the server; quitting does not send it again.
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.Null(Managers.Canvas.TopMostPopup);
                Assert.Equal(5, (double)game.SavedUser()["save"]["items"]["2"]);

                // Quitting with the popup open sends the save, which already counts the next buy,
                // before its batch: the batch takes nothing more.
                game.Run("tap MainHUDController OnTapEventBoosts");
                game.Run("tap EventUpgradesPopup SetHCMode True");
                Managers.Item.AddUserItem(ServiceItemData.ITEM_GEMS, 20);
                game.Run("tap EventUpgradeBox OnTapItem");
                Assert.Equal(10, Gems());
                game.AssertNoErrors();
            }
            JsonNode user = game.SavedUser();
            Assert.Equal(3, (int)user["save"]["event_data"]["1"]["upgrade_data"][0]["level"]);
            using (game = new GameSession(game.DataPath))
            {
                Assert.Equal(10, Gems());
            }
        }

        /// <summary>
        /// While tracking, the event's location opens; after the tracking, until the event's end,
        /// the overview opens instead, upgrades are closed and rewards are claimed only from event
        /// level 2; after the end the event is over.
        /// </summary>
        [Fact]
        public void TheEventsTimeWindowsGateItsLocationUpgradesAndClaim()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                Assert.Equal(kEvent, Managers.Events.CurrentEventID);
                Assert.True(Managers.Events.ActiveEvent.IsEventTracking);
            }

            StartEventAgo(dataPath, kTracking + 60);
            using (var game = new GameSession(dataPath))
            {
                ServiceEventData reef = Managers.Events.ActiveEvent;
                Assert.False(reef.IsEventTracking);
                Assert.True(reef.IsEventActive);
                game.Run("tap MainHUDController OnTapEventLocation");
                Assert.Equal(1, WorldMapController.Instance.CurrentLocationData.ID);
                Assert.IsType<EventOverviewPopup>(Managers.Canvas.TopMostPopup);
                game.Run("wait 0.5");
                Assert.False(Managers.Events.GetEventByID(kEvent).rewardClaimed);
                game.Run("key Escape");

                game.Run("tap MainHUDController OnTapEventBoosts");
                Assert.Contains("TrackingEnded: \"The event is over\"", game.Show());
                game.AssertNoErrors();
            }

            StartEventAgo(dataPath, kDuration + 60);
            using (var game = new GameSession(dataPath))
            {
                Assert.Equal(-1, Managers.Events.CurrentEventID);
                Assert.False(Managers.Events.ActiveEvent.IsEventActive);
                Assert.DoesNotContain("eventButtonLabel", game.Show());
                game.AssertNoErrors();
            }
        }
    }
}
