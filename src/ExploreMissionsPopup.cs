/*
 * A popup with two views: view 0 lists unlocked missions, optionally filtered to those giving one
 * reward item, and view 1 shows one mission with the hero roster and the chosen party. Every
 * change of state goes through Refresh, which picks the visible root from _curView and rebuilds
 * the rows by reusing pooled copies of a template. The set of selected heroes lives in
 * Managers.Missions, not here, so card, portrait and auto-assign taps change that set and then
 * call Refresh. The set is cleared on enable and on back, and the MISSION_DATA_UPDATED and
 * HERO_DATA_UPDATED messages trigger Refresh while the popup is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;
using CalveLor;

[NavigationID(ID = "MissionsPopup")]
public class ExploreMissionsPopup : GenericPopup
{
    public static string ResourcePath { get { return "Popups/MissionsPopup"; } }

    [SerializeField] GameObject claimEffects;

    [SerializeField] GameObject mainViewRoot;
    [SerializeField] GameObject heroSelectRoot;

    [SerializeField] RectTransform missionScroll;
    [SerializeField] MissionListItem missionItemTemplate;

    [SerializeField] MissionFilterItem filterItemTemplate;
    [SerializeField] RectTransform filtersScroll;
    [SerializeField] GameObject filtersBar;
    [SerializeField] GameObject filterButton;
    [SerializeField] Image filterIcon;

    [SerializeField] MissionListItem selectedMissionItem;
    [SerializeField] SelectHeroItem selectHeroTemplate;
    [SerializeField] RectTransform selectHeroScroll;

    [SerializeField] Image[] portraits;
    [SerializeField] Button refillButton;
    [SerializeField] Button exploreButton;

    [SerializeField] Sprite buttonRed;
    [SerializeField] Sprite buttonGreen;
    [SerializeField] Sprite buttonOff;

    [SerializeField] ResourcePopup ConfirmationPopup;

    List<GameObject> effects = new List<GameObject>();

    List<MissionFilterItem> missionFilterItems = new List<MissionFilterItem>();

    List<MissionListItem> missionListItems = new List<MissionListItem>();
    List<SelectHeroItem> selectHeroItems = new List<SelectHeroItem>();

    /// <summary>
    /// Maps each party slot image to the ID of the hero last drawn in it, so OnTapHeroPortrait
    /// knows whom to remove; entries for slots hidden later are left in place.
    /// </summary>
    Dictionary<Image, int> portraitIDs = new Dictionary<Image, int>();

    /// <summary>
    /// 0 is the mission list and 1 is hero select; Refresh shows neither root for any other value.
    /// </summary>
    int _curView = 0;
    int _curMission = 0;
    int _energyCost = 0;
    /// <summary>
    /// 0 means no filter; any other value is an item ID passed to GetUnlockedMissions and drawn as
    /// the filter icon.
    /// </summary>
    int _filterReward = 0;

    /// <summary>
    /// State is reset before base.OnEnable and the first Refresh, so a reopened popup starts on the
    /// unfiltered list with no heroes chosen and its scrolls at the start.
    /// </summary>
    protected override void OnEnable()
    {
        _curView = 0;
        _filterReward = 0;

        Managers.Missions.ClearSelectedHeroes();
        filtersBar.SetActive(false);
        ResetMissionScroll();
        ResetHeroScroll();

        base.OnEnable();
        Refresh();

        // These listeners pair with the RemoveListener calls in OnDisable, so each enable adds one
        // subscription per message and each disable takes it away.
        Messenger.AddListener("MISSION_DATA_UPDATED", Refresh);
        Messenger.AddListener("HERO_DATA_UPDATED", Refresh);
    }

    protected override void OnDisable()
    {
        foreach (GameObject eff in effects)
        {
            Destroy(eff);
        }

        // Releases assets that nothing references any more once the popup closes.
        Resources.UnloadUnusedAssets();

        base.OnDisable();
        
        // Lets the main HUD update its explore notification once the popup has closed.
        SynapseBehaviourSingleton<MainHUDController>.Instance.CheckExploreNotification();

        Messenger.RemoveListener("MISSION_DATA_UPDATED", Refresh);
        Messenger.RemoveListener("HERO_DATA_UPDATED", Refresh);
    }

    void Refresh()
    {
        switch (_curView)
        {
            //Mission List View
            case 0:
                filterButton.SetActive(true);
                mainViewRoot.SetActive(true);
                heroSelectRoot.SetActive(false);
                RefreshMainView();
                SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
                break;
            //Select Heroes View
            case 1:
                filtersBar.SetActive(false);
                filterButton.SetActive(false);
                mainViewRoot.SetActive(false);
                heroSelectRoot.SetActive(true);
                RefreshHeroSelect();
                SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.PopupBack, false);
                break;
        }

        //Filter Icon
        filterIcon.gameObject.SetActive(false);
        if (_filterReward > 0)
        {
            var filterItem = Managers.Item.GetItemData(_filterReward);
            SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(filterItem.ImageAsset.assetName, 3000, (sprite) => 
            {
                filterIcon.gameObject.SetActive(true);
                if (sprite != null)
                {
                    filterIcon.sprite = sprite;
                    filterIcon.enabled = true;
                }
                else
                {
                    filterIcon.enabled = false;
                }
            });
        }
    }

    void RefreshMainView()
    {
        var unlockedMissions = Managers.Missions.GetUnlockedMissions(_filterReward);
        // Sorts by ID in descending order, so missions with IDs 3, 7 and 5 are listed as 7, 5, 3.
        unlockedMissions.Sort((a, b) => { return b.ID.CompareTo(a.ID); } );
        // The template is switched on so that Instantiate makes active copies, and it is switched
        // off at the end so the template never shows as a row of its own.
        missionItemTemplate.gameObject.SetActive(true);
        for (var i = 0; i < unlockedMissions.Count; i++)
        {
            MissionListItem item = null;
            // The pool only grows: rows are reused by index, and a new one is cloned only when the
            // list is longer than any earlier one.
            if (i >= missionListItems.Count)
            {
                item = Instantiate(missionItemTemplate, missionItemTemplate.transform.parent) as MissionListItem;
                item.transform.Identity();
                missionListItems.Add(item);
            }
            else
            {
                item = missionListItems[i];
                item.gameObject.SetActive(true);
            }

            var tmpMission = unlockedMissions[i];
            item.Populate(tmpMission);
        }

        // Rows left over from an earlier, longer list are hidden rather than destroyed.
        for (var i = unlockedMissions.Count; i < missionListItems.Count; i++)
        {
            missionListItems[i].gameObject.SetActive(false);
        }

        missionItemTemplate.gameObject.SetActive(false);
    }

    void RefreshHeroSelect()
    {
        var mission = Managers.Missions.GetMission(_curMission);

        // With an unknown mission ID the method logs and returns before the slots, cards or
        // buttons are touched, so they keep their earlier state.
        if (mission == null)
        {
            Debug.LogError("Missing mission " + _curMission);
            return;
        }

        selectedMissionItem.Populate(mission);

        // Heroes
        var heroList = Managers.Hero.GetUnlockedHeroes();
        // The roster is sorted by rarity in descending order.
        heroList.Sort((a, b) => { return b.Rarity.CompareTo(a.Rarity); } );

        var selectedHeroList = Managers.Missions.GetSelectedHeroes();

        // Puts the party in roster order so the slots match the order of the cards; a selected
        // hero missing from heroList gets IndexOf -1 and sorts first.
        selectedHeroList.Sort((a, b) => 
            { 
                return heroList.IndexOf(a).CompareTo(heroList.IndexOf(b)); 
            } );

        // Selected slots
        for (var i = 0; i < portraits.Length; i++)
        {
            // Copied into a local inside the loop so that each load callback writes to its own
            // slot and not to the last one the loop reached.
            var tmpPortrait = portraits[i];
            if (i >= selectedHeroList.Count)
            {
                tmpPortrait.gameObject.SetActive(false);
            }
            else
            {
                tmpPortrait.gameObject.SetActive(true);
                // If the portrait fails to load, the slot keeps whatever sprite it had before.
                SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitPortrait(selectedHeroList[i].Sprite + "_portrait", (sprite) => 
                {
                    if (sprite != null)
                    {
                        tmpPortrait.sprite = sprite;
                    }
                }, 1000);
                portraitIDs[tmpPortrait] = selectedHeroList[i].ID;
            }
        }

        selectHeroTemplate.gameObject.SetActive(true);
        for (var i = 0; i < heroList.Count; i++)
        {
            SelectHeroItem item = null;
            if (i >= selectHeroItems.Count)
            {
                item = Instantiate(selectHeroTemplate, selectHeroTemplate.transform.parent) as SelectHeroItem;
                item.name = "HeroCard" + i;
                item.transform.Identity();
                selectHeroItems.Add(item);
            }
            else
            {
                item = selectHeroItems[i];
                item.gameObject.SetActive(true);
            }

            var tmpHero = heroList[i];
            var selected = selectedHeroList.Contains(tmpHero);
            // Only selected cards are given the mission's energy cost; the others get 0.
            item.Populate(tmpHero, selected, selected ? mission.EnergyCost : 0);
        }

        for (var i = heroList.Count; i < selectHeroItems.Count; i++)
        {
            selectHeroItems[i].gameObject.SetActive(false);
        }

        selectHeroTemplate.gameObject.SetActive(false);

        // Cached for the refill popup and for BuyRefills, which read it later.
        _energyCost = mission.EnergyCost;

        // Energy Refill Button
        if (selectedHeroList.Count > 0)
        {
            var ready = true;
            for (var i = 0; i < selectedHeroList.Count; i++)
            {
                if (selectedHeroList[i].Energy < _energyCost) ready = false;
            }

            if (ready)
            {
                refillButton.gameObject.SetActive(false);
                exploreButton.gameObject.SetActive(true);
                exploreButton.enabled = true;
                exploreButton.image.sprite = buttonGreen;
            }
            else
            {
                refillButton.gameObject.SetActive(true);
                exploreButton.gameObject.SetActive(false);
            }
        }
        else // Heroes not selected yet
        {
            refillButton.gameObject.SetActive(false);
            exploreButton.gameObject.SetActive(true);
            exploreButton.enabled = false;
            exploreButton.image.sprite = buttonOff;
        }
    }

    void ResetMissionScroll()
    {
        // Zeroes y only, which puts the mission list back at its start; ResetHeroScroll below
        // zeroes x instead.
        var pos = new Vector2(missionScroll.anchoredPosition.x, 0f);
        missionScroll.anchoredPosition = pos;
    }

    void ResetHeroScroll()
    {
        var pos = new Vector2(0f, selectHeroScroll.anchoredPosition.y);
        selectHeroScroll.anchoredPosition = pos;
    }

    #region UI Callbacks

    /// <summary>
    /// Toggles the bar; closing it returns at once without rebuilding the entries.
    /// </summary>
    public void OnTapShowFilters()
    {
        filtersBar.SetActive(!filtersBar.activeSelf);
        if (!filtersBar.activeSelf)
        {
            return;
        }

        var missionRewards = Managers.Missions.GetAvailableItems();
        // Puts ID 0 first as the "no filter" entry, which MissionFilterItem draws with its label
        // and a fixed sprite.
        missionRewards.Insert(0, 0);

        filterItemTemplate.gameObject.SetActive(true);
        for (var i = 0; i < missionRewards.Count; i++)
        {
            MissionFilterItem item = null;
            if (i >= missionFilterItems.Count)
            {
                item = Instantiate(filterItemTemplate, filterItemTemplate.transform.parent) as MissionFilterItem;
                item.transform.Identity();
                missionFilterItems.Add(item);
            }
            else
            {
                item = missionFilterItems[i];
                item.gameObject.SetActive(true);
            }

            // The entry equal to the current filter is drawn checked.
            item.Populate(missionRewards[i], missionRewards[i] == _filterReward);
        }

        for (var i = missionRewards.Count; i < missionFilterItems.Count; i++)
        {
            missionFilterItems[i].gameObject.SetActive(false);
        }

        filterItemTemplate.gameObject.SetActive(false);
    }

    public void OnTapApplyFilter(MissionFilterItem tappedEntry)
    {
        _filterReward = tappedEntry.ItemID;
        filtersBar.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Call this only after the popup is enabled, since OnEnable sets the filter back to 0.
    /// </summary>
    public void SetFilterRewardItem(int id)
    {
        _filterReward = id;
        Refresh();
    }

    public void OnTapHeroCard(SelectHeroItem tappedEntry)
    {
        var heroData = Managers.Hero.GetHero(tappedEntry.HeroID);

        // The card's own Selected flag decides whether the tap adds the hero or removes it.
        if (tappedEntry.Selected)
        {
            Managers.Missions.RemoveSelectedHero(heroData);
        }
        else
        {
            Managers.Missions.AddSelectedHero(heroData);
        }

        Refresh();
    }

    public void OnTapHeroPortrait(Image tappedEntry)
    {
        var heroData = Managers.Hero.GetHero(portraitIDs[tappedEntry]);
        Managers.Missions.RemoveSelectedHero(heroData);
        Refresh();
    }

    public void OnTapAutoAssign()
    {
        var mission = Managers.Missions.GetMission(_curMission);
        Managers.Missions.AutoSelectHeroes(mission);
        Refresh();
    }

    public void OnTapRefillEnergy()
    {
        // BuyRefills becomes the confirm action, and the cost shown is the _energyCost cached by
        // the last RefreshHeroSelect.
        var confirmationPopup = ConfirmationPopup.LoadAndOpenPopup<EnergyConfirmPopup>();
        confirmationPopup.Initialize("Refill Energy", "Refill your heroes' energy?", BuyRefills, null, "Refill", "Cancel"); 
        confirmationPopup.SetCostDisplays(_energyCost);
    }

    /// <summary>
    /// Refills the current party using the cached cost; this method does not call Refresh.
    /// </summary>
    public void BuyRefills()
    {
        var selectedHeroList = Managers.Missions.GetSelectedHeroes();
        Managers.Missions.RefillHeroes(selectedHeroList, _energyCost);        
    }

    public void OnTapExplore()
    {
        // Home navigation runs before the mission starts.
        Managers.Canvas.OnHomePressed();

        var mission = Managers.Missions.GetMission(_curMission);
        SynapseBehaviourSingleton<MissionMapController>.Instance.BeginMission(mission);

    }

    public void OnTapMission(MissionListItem tappedEntry)
    {
        _curView = 1;
        _curMission = tappedEntry.MissionID;
        Refresh();
    }

    /// <summary>
    /// The party is cleared so that the next mission opens with nobody selected; the mission list
    /// keeps its scroll position.
    /// </summary>
    public void OnTapBack()
    {
        _curView = 0;

        ResetHeroScroll();

        Managers.Missions.ClearSelectedHeroes();
        Refresh();
    }

    /// <summary>
    /// In hero select, exit acts as back; only the mission list view closes the popup.
    /// </summary>
    public override void OnClickExit()
    {
        if (_curView == 0)
        {
            base.OnClickExit();
        }
        else
        {
            OnTapBack();
        }
    }

    #endregion
}
