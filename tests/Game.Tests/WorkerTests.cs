// Survivors work the village's actions (picked for a slot or auto-assigned), produce items
// that pop out as bubbles, need a tool or an unlock; the hero roster; the inventory. Then the rules
// they rest on: production over time, slot limits, refusing what the player cannot pay.
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class WorkerTests
    {
        /// <summary>
        /// Beach and Quarry are action IDs, compared with WorkerActionID and used as keys of the
        /// saved action_data; Driftwood and Pickaxe are item IDs, counted through Managers.Item and
        /// used as keys of the saved items.
        /// </summary>
        const int Driftwood = 11, Pickaxe = 13, Beach = 1, Quarry = 2;

        /// <summary>The worker figure standing in that slot of an action node, or null.</summary>
        static WorkerController WorkerAt(string node, string slot)
        {
            // First throws if no active ActionController has that name. Transform.Find returns
            // null for a missing slot child, and GetComponentInChildren returns null when no
            // worker figure has spawned yet, which lets WaitFor poll this.
            ActionController action = Object.FindObjectsOfType<ActionController>().First(a => a.name == node);
            return action.transform.Find(slot).GetComponentInChildren<WorkerController>();
        }

        /// <summary>
        /// Sand dollars the player has saved up; they are not earned now, so they bring no XP.
        /// </summary>
        static void SaveUpGold(double amount)
        {
            // Adds to the gold entry's Number in place, on every entry with the gold ID. If the
            // user holds no gold entry, nothing is added.
            var items = Managers.Item.GetUserItemEnumerator();
            while (items.MoveNext())
            {
                if (items.Current.ID == ServiceItemData.ITEM_GOLD)
                {
                    items.Current.Number += amount;
                }
            }
        }

        /// <summary>The save the server holds for the session's user (after the session quit).</summary>
        static JsonNode SavedState(string dataPath)
        {
            // Reads the user record the session wrote under dataPath and returns only its "save"
            // member, the object that holds action_data, items and unit_data.
            return GameSession.SavedUser(dataPath)["save"];
        }

        [Fact]
        public void APickedSurvivorWorksTheSlotAndStillDoesAfterARestart()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                // The slot child's name carries the index that the tapped hero gets as
                // WorkerActionSlot, so "Slot 1" gives 1 below.
                game.Run("tap ActionController@Beach OnSelectWorkerSlot \"Slot 1\"");
                Assert.Contains("title: \"Gather Driftwood\"", game.Show());
                game.Run("tap WorkerInfoBox@Mara OnTapWorker");

                // Hero 2 is the hero tapped as Mara. Her assignment is recorded on the hero data,
                // not only on the figure.
                ServiceHeroData mara = Managers.Hero.GetHero(2);
                Assert.Equal(Beach, mara.WorkerActionID);
                Assert.Equal(1, mara.WorkerActionSlot);
                // The figure appears after the tap rather than at once, so the test waits for it
                // instead of asserting.
                game.WaitFor(() => WorkerAt("Beach", "Slot 1") != null);
                game.AssertNoErrors();
            }

            // A second session opened on the first one's dataPath loads that save. Both the
            // assignment and the figure in Slot 1 must come back from it.
            using (var game = new GameSession(dataPath))
            {
                Assert.Equal(Beach, Managers.Hero.GetHero(2).WorkerActionID);
                game.WaitFor(() => WorkerAt("Beach", "Slot 1") != null);
            }
        }

        [Fact]
        public void AutoAssignFromTheRosterPutsTheIdleSurvivorsToWork()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavSurvivors");
                // The auto-assign toggle is stored as 1 in PlayerPrefs under
                // cc_auto_assign_survivors, and the roster's checkmark shows it.
                game.Run("tap HeroWallPopup OnTapAutoAssignSurvivors");
                game.Run("wait 0.2");

                Assert.Contains("Checkmark: \"on\"", game.Show());
                Assert.Equal(1, PlayerPrefs.GetInt("cc_auto_assign_survivors", 0));
                // Every unlocked hero ends up at the Beach. The two starting heroes fill its Slot
                // 0 and Slot 1.
                Assert.All(Managers.Hero.GetUnlockedHeroes(), hero => Assert.Equal(Beach, hero.WorkerActionID));
                Assert.NotNull(WorkerAt("Beach", "Slot 0"));
                Assert.NotNull(WorkerAt("Beach", "Slot 1"));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void AWorkersItemsPopOutAsABubbleThatTheSignCountsOncePopped()
        {
            using (var game = new GameSession())
            {
                game.Run("tap ActionController@Beach OnSelectWorkerSlot \"Slot 0\"");
                game.Run("tap WorkerInfoBox@Gus OnTapWorker");
                // Gus has all but finished his minute of beachcombing.
                Managers.Hero.GetHero(1).CheckForWorkerProduction(59.5f);

                // Production is advanced to 59.5 seconds by hand. The remaining half second passes
                // in the running game, and the wait allows up to 3 seconds for the reward bubble
                // to appear.
                game.WaitFor(() => Object.FindObjectOfType<LevelUpRewardItem>() != null, 3f);
                // The driftwood is already in the inventory before the bubble is popped. Only the
                // sign's count waits for the tap.
                Assert.Equal(1, Managers.Item.GetNumUserItem(Driftwood));
                Assert.DoesNotContain("signPostText: \"1\"", game.Show());

                game.Run("tap LevelUpRewardItem OnTap");
                Assert.Contains("signPostText: \"1\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheQuarrysToolIsBoughtForGoldThenTheQuarryIsUnlockedAndSaved()
        {
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                // The extra 1000 gold covers the 250 pickaxe and the 500 unlock. The ranges below
                // allow gold earned while the game runs: up to 10 after one purchase, up to 20
                // after both.
                SaveUpGold(1000);
                double gold = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD);

                game.Run("tap ActionController@Quarry OnSelectWorkerSlot \"Slot 0\"");
                Assert.Contains("description: \"You require Pickaxe for that.\"", game.Show());
                // Tapping a slot of the locked quarry opened BuyItemPopup for the missing tool,
                // and this tap buys it.
                game.Run("tap BuyItemPopup OnBuyItem");
                Assert.Equal(1, Managers.Item.GetNumUserItem(Pickaxe));
                Assert.InRange(Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD), gold - 250, gold - 240);

                // A second after the purchase the worker selection opens on the Quarry, still locked.
                game.WaitFor(() => game.Show().Contains("Cost: \"500\""), 3f);
                Assert.Contains("title: \"Quarry Stone\"", game.Show());
                game.Run("tap ActionInfoBox OnTapUnlockAction");
                // Level 1 marks the quarry as unlocked. A locked action stays at level 0, as the
                // last test checks.
                Assert.Equal(1, Managers.Action.GetActionByID(Quarry).Level);
                Assert.InRange(Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD), gold - 750, gold - 730);

                game.Run("tap WorkerInfoBox@Gus OnTapWorker");
                game.WaitFor(() => WorkerAt("Quarry", "Slot 0") != null);
                // Opening the quarry's other slot shows no 500 cost, so the unlock held.
                game.Run("tap ActionController@Quarry OnSelectWorkerSlot \"Slot 1\"");
                Assert.DoesNotContain("Cost: \"500\"", game.Show());
                game.AssertNoErrors();
            }

            // The session has been disposed, so the save on disk is what is read. Its keys are IDs
            // as strings, and unit_data "1" is hero 1, Gus.
            JsonNode save = SavedState(dataPath);
            Assert.Equal(1, (int)save["action_data"][Quarry.ToString()]);
            Assert.Equal(1, (double)save["items"][Pickaxe.ToString()]);
            Assert.Equal(Quarry, (int)save["unit_data"]["1"]["action_id"]);
        }

        [Fact]
        public void TheRosterShowsTheSavesHeroesFromTheHudAndTheMenu()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavSurvivors");
                string roster = game.Show();
                Assert.Contains("popups: HeroWallPopup", roster);
                Assert.Contains("nameLabel: \"Gus, the Fisherman\"", roster);
                Assert.Contains("nameLabel: \"Rare\"", roster);
                Assert.Contains("label: \"Instant 10% bonus damage.\"", roster);
                // Level 1, and 5 fragments to level 2 (hero_evolution_config).
                Assert.Matches("nameLabel: \"Mara, the Diver\"[^$]*?levelExpLabel: \"0/5\"\\s+levelLabel: \"1\"", roster);

                // Escape closes the roster, and the check runs half a second later, once it is
                // gone.
                game.Run("key Escape");
                game.Run("wait 0.5");
                Assert.DoesNotContain("popups: HeroWallPopup", game.Show());
                game.Run("tap MenuPopup OnTapHeroes");
                Assert.Contains("popups: HeroWallPopup", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void GetMoreSurvivorsOpensTheStoresSurvivorsAndABoughtSurvivorJoinsTheRoster()
        {
            using (var game = new GameSession())
            {
                game.Run("tap MainHUDController OnTapNavSurvivors");
                game.Run("tap HeroWallPopup OnTapGetMoreSurvivors");
                string store = game.Show();
                Assert.Contains("popups: StorePopup", store);
                // The store opens on its Survivors section, whose listing includes the Survivor
                // Crate.
                Assert.Matches("Survivors\\s+nameLabel: \"Survivors\"[^$]*?nameLabel: \"Survivor Crate\"", store);

                // The crate lists its survivor's fragments; bought, its chest reveals the new survivor.
                game.Run("tap StoreListItem@Survivors OnTap");
                Assert.Contains("title: \"Captain Reed\"", game.Show());
                game.Run("tap BundlePopup OnTap");
                // The bundle purchase ends in a RewardsPopup on top. A pointer down followed by a
                // pointer up then opens its chest.
                game.WaitFor(() => Managers.Canvas.TopMostPopup is RewardsPopup);
                game.Run("tap RewardsPopup OnPointerDown");
                game.Run("tap RewardsPopup OnPointerUp");
                game.Run("wait 1");
                Assert.Matches("Hero\\(Clone\\)\\s+Unlocked: \"New!\"[^$]*?title: \"Captain Reed\"", game.Show());
                // Closing the reward leaves the store, the bought bundle's popup closed.
                game.Run("tap RewardsPopup OnClickExit");
                game.Run("wait 1");
                // The trailing newline requires StorePopup to end the popups line, so no
                // BundlePopup is listed after it.
                Assert.Contains("popups: StorePopup\n", game.Show());
                game.Run("tap MenuPopup OnTapHeroes");
                // The bought hero joins the roster at level 1 with 0 of 5 fragments, like the
                // starting heroes.
                Assert.Matches("nameLabel: \"Captain Reed, the Navigator\"[^$]*?levelExpLabel: \"0/5\"\\s+levelLabel: \"1\"", game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void TheInventoryListsTheItemsHeldWithTheirCountsAndRates()
        {
            using (var game = new GameSession())
            {
                game.Run("tap ActionController@Beach OnSelectWorkerSlot \"Slot 0\"");
                game.Run("tap WorkerInfoBox@Gus OnTapWorker");
                // Advancing production by 120 seconds at one driftwood a minute gives two
                // driftwood, matching the 60/hr rate.
                Managers.Hero.GetHero(1).CheckForWorkerProduction(120f);

                game.Run("tap TownController OnViewInventory");
                // The regex requires name, count and rate in this order, with only whitespace
                // between them, so all three belong to the same row.
                Regex driftwood = new Regex("itemName: \"Driftwood\"\\s+itemCount: \"2\"\\s+itemRateOfChange: \"60/hr\"");
                Assert.Matches(driftwood, game.Show());
                Assert.Contains("itemName: \"Gems\"", game.Show());

                game.Run("key Escape");
                // The menu opens the same inventory with the same row.
                game.Run("tap MenuPopup OnTapInventory");
                Assert.Matches(driftwood, game.Show());
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void WorkersProduceForEachFinishedCycleAndKeepTheRestAsProgress()
        {
            using (var game = new GameSession())
            {
                ServiceHeroData gus = Managers.Hero.GetHero(1), mara = Managers.Hero.GetHero(2);
                // Gus is sent to the Beach by setting the ID directly, with no slot tap. Mara has
                // no action.
                gus.WorkerActionID = Beach;
                mara.CheckForWorkerProduction(600f);
                gus.CheckForWorkerProduction(150f);

                // The beach gives one driftwood a minute: two and a half minutes make two, and half.
                Assert.Equal(2, Managers.Item.GetNumUserItem(Driftwood));
                // 150 seconds / 60 = 2.5 cycles, which gives 2 driftwood with 0.5 left over as
                // progress. The range allows for float error.
                Assert.InRange(gus.actionProgress, 0.49f, 0.6f);
                // An idle survivor makes nothing, however long it waits.
                Assert.Equal(0f, mara.actionProgress);
            }
        }

        [Fact]
        public void SlotsLimitTheWorkersOfAnActionAndDefaultToWorkerSlotCount()
        {
            using (var game = new GameSession())
            {
                int slots = Managers.App.GetConfigInt("worker_slot_count", 0);
                // An action whose JSON has no slot count takes the worker_slot_count config value,
                // which is 0 if the config lacks it.
                Assert.Equal(slots, new ServiceActionData(new DorvaDex.Data.JSONObject("{\"id\":9,\"base_time\":10}")).slotCount);

                game.Run("tap MainHUDController OnTapNavSurvivors");
                game.Run("tap HeroWallPopup OnTapAutoAssignSurvivors");
                // Heroes 3 and 4 are unlocked at level 1 after auto-assign is turned on, and the
                // wait lets auto-assign place them. That makes four unlocked heroes.
                Managers.Hero.AddHeroLevel(3, 1);
                Managers.Hero.AddHeroLevel(4, 1);
                game.Run("wait 0.2");

                // The beach has two slots, and the quarry wants a pickaxe: two of four work.
                Assert.Equal(2, Managers.Hero.GetUnlockedHeroes().Count(hero => hero.WorkerActionID == Beach));
                Assert.Equal(2, Managers.Hero.GetUnlockedHeroes().Count(hero => hero.WorkerActionID == 0));
                // Each working hero sits in slot 0 or 1, never past the action's two slots.
                Assert.All(Managers.Hero.GetUnlockedHeroes().Where(hero => hero.WorkerActionID > 0), hero => Assert.InRange(hero.WorkerActionSlot, 0, 1));

                // With the pickaxe the other two go to the quarry's two slots.
                SaveUpGold(1000);
                // Tapping the quarry's sign opens the pickaxe offer directly, and the bought tool
                // lets auto-assign move the two idle heroes there.
                game.Run("tap ActionController@Quarry OnTapSign");
                game.Run("tap BuyItemPopup OnBuyItem");
                game.Run("wait 0.2");
                Assert.Equal(2, Managers.Hero.GetUnlockedHeroes().Count(hero => hero.WorkerActionID == Quarry));
                game.AssertNoErrors();
            }
        }

        [Fact]
        public void ToolsAndUnlocksThePlayerCannotPayAreRefused()
        {
            using (var game = new GameSession())
            {
                double gold = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD);
                // The test needs less gold than the pickaxe's 250 price.
                Assert.True(gold < 250);

                game.Run("tap ActionController@Quarry OnTapSign");
                Assert.Contains("buyButton: (button, off)", game.Show());
                game.Run("tap BuyItemPopup OnBuyItem");
                game.Run("wait 0.5");
                Assert.Equal(0, Managers.Item.GetNumUserItem(Pickaxe));
                // Buying is refused: no pickaxe arrives and the popup still closes.
                Assert.DoesNotContain("popups: BuyItemPopup", game.Show());

                // The pickaxe is granted directly, so only the 500 unlock cost remains unpaid.
                Managers.Item.AddUserItem(Pickaxe, 1);
                game.Run("tap ActionController@Quarry OnSelectWorkerSlot \"Slot 0\"");
                game.Run("tap ActionInfoBox OnTapUnlockAction");
                Assert.Equal(0, Managers.Action.GetActionByID(Quarry).Level);
                // Gold may grow while the game runs, so the check only requires that none was
                // spent.
                Assert.True(Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD) >= gold);
                Assert.Contains("Cost: \"500\"", game.Show());
                // Nor does a survivor picked for the locked quarry go to work there.
                game.Run("tap WorkerInfoBox@Gus OnTapWorker");
                // No unlocked hero has the quarry's action ID, so picking Gus for the locked
                // quarry did not assign him there.
                Assert.DoesNotContain(Managers.Hero.GetUnlockedHeroes(), hero => hero.WorkerActionID == Quarry);
                game.AssertNoErrors();
            }
        }
    }
}
