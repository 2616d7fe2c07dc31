/*
 * Drives the main game HUD: it shows or hides HUD parts from an EElement bit mask, keeps the
 * bottom nav bar selection in step with the top popup, and runs the event button, the scroll
 * indicator and the soft currency display. Tap handlers call SetNavState to select a nav button
 * and close the menu or map, then open a popup or show a preset mask. Update polls each frame and
 * re-derives the nav selection only when dirtyNavBar is set or the top popup has changed. Start
 * must run before the map buttons, event button and floating-coin pool exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

public class MainHUDController : SynapseBehaviourSingleton<MainHUDController> {
	/// <summary>
	/// Location ID treated as the home village when choosing the town nav button and when
	/// transitioning from OnTapNavVillage.
	/// </summary>
	const int kVillageLocationID = 1;

	// Top bar
	[SerializeField] MapNavButton mapNavButtonTemplate;
	[SerializeField] GameObject topBarRoot;
	[SerializeField] GameObject adButtonRoot;
	[SerializeField] GameObject hardCurrencyRoot;
	[SerializeField] GoldLabel softCurrencyLabel;
	[SerializeField] Transform softCurrencyTarget;
	[SerializeField] GameObject playerLevelRoot;
	[SerializeField] PlayerLevelIndicator castawayLevelBar;
	[SerializeField] GameObject homeButtonRoot;
	[SerializeField] GameObject backButtonRoot;
	[SerializeField] GameObject questButtonRoot;
	[SerializeField] GameObject mainNavRoot;
	[SerializeField] GameObject mainNavBackground;
	[SerializeField] NavBar navBar;
	[SerializeField] Image storeIcon;
	[SerializeField] Sprite storeEventSprite;
	[SerializeField] Sprite storeSprite;
	// Event 'thing'
	[SerializeField] private GameObject eventBoostButton;
	[SerializeField] private GameObject eventButtonRoot;
	/// <summary>
	/// Instance cloned from the active event's icon asset, parented under eventButtonRoot; replaced
	/// whenever the active event ID changes.
	/// </summary>
	private GameObject eventButton;
	[SerializeField] private GameObject eventButtonLabelRoot;
	[SerializeField] private TextMeshProUGUI eventButtonLabel;
	[SerializeField] Animator animator;
	[SerializeField] Animator animatorBG;
	[SerializeField] GameObject eventUI;
	[SerializeField] Animator menuAnimator;
	[SerializeField] Animator mapAnimator;
	[SerializeField] RectTransform scrollIndicator;

	/// <summary>
	/// Set by handlers that change navigation, and consumed by UpdateNavBarBasedOnPopup on the next
	/// frame.
	/// </summary>
	private bool dirtyNavBar;

	string navState = string.Empty;
	[SerializeField] FloatingTextGenericIcon tapRewardPrefab;
	public float floatingCoins;
	/// <summary>
	/// Mask kept by ShowHUDElements when save is true, and reapplied by RestoreSavedHUD.
	/// </summary>
	private EElement storedHUDSetup;
	/// <summary>
	/// ID of the event whose icon is loaded, so repeated EVENT_DATA_UPDATED messages for the same
	/// event do not reload it.
	/// </summary>
	private int eventID;

	/// <summary>
	/// Tracks whether the dark background was last requested shown; ToggleBG plays its in and out
	/// transitions only when this changes.
	/// </summary>
	bool backgroundVisible;

	/// <summary>
	/// Pool of map nav buttons reused across PopulateMapNavBar calls; it grows but never shrinks.
	/// </summary>
	List<MapNavButton> mapButtons = new List<MapNavButton>();

	void OnEnable() {
		// The subscribe-and-call variants also invoke the handler at once, so the animators match
		// the current canvas state on enable.
		Managers.Canvas.SubscribeToBGToggleAndCall(ToggleBG);
		Managers.Canvas.SubscribeToHUDToggleAndCall(ToggleHUD);
		Messenger<int>.AddListener("VIEWING_BUILDING", HandleViewingBuilding);
		Messenger.AddListener("EVENT_DATA_UPDATED", PopulateEventButton);
		Messenger.AddListener("ITEM_DATA_UPDATED", OnItemDataUpdated);
		
		if (eventBoostButton) { eventBoostButton.SetActive(true); }
	}

	void OnDisable() {
		Managers.Canvas.UnsubscribeFromBGToggle(ToggleBG);
		Managers.Canvas.UnsubscribeFromHUDToggle(ToggleHUD);
		Messenger<int>.RemoveListener("VIEWING_BUILDING", HandleViewingBuilding);
		Messenger.RemoveListener("EVENT_DATA_UPDATED", PopulateEventButton);
		Messenger.RemoveListener("ITEM_DATA_UPDATED", OnItemDataUpdated);
	}

	public void ToggleHUD(bool isVisible) {
		animator.SetBool("hide", !isVisible);
	}

	private void ToggleBG(bool isVisible) {
		// The in trigger fires only on a hidden-to-shown change and only when the animator is not
		// already in HudBackground_In, which avoids restarting the animation.
		if (!animatorBG.GetCurrentAnimatorStateInfo(0).IsName("HudBackground_In") && isVisible && !backgroundVisible) {
			animatorBG.SetTrigger("in");
		} else if (!isVisible && backgroundVisible) {
			Messenger.Broadcast("ALL_POPUPS_CLOSED");
			// The out trigger is delayed until the world map is active, so the background does not
			// fade before the scene behind it is ready.
			StartCoroutine(CheckSceneLoaded());
		}

		backgroundVisible = isVisible;
		
		// The map panel slides in only when the background is hidden and navState is "map".
		mapAnimator.SetBool("In", !isVisible && navState == "map");
		
	}

	IEnumerator CheckSceneLoaded() {
		if (!Managers.App.IsDashboardVersion) {
			// Polls once per frame; the dashboard build skips the wait entirely.
			while (!SynapseBehaviourSingleton<WorldMapController>.Instance.ScrollRect.gameObject.activeSelf) {
				yield return null;
			}
		}

		animatorBG.SetTrigger("out");
	}

	void Start() {
		navBar.Init();
		navBar.SelectNavButton(NavBar.kTownButtonType);

		// A background left in its shown state at startup is dismissed here, because nothing else
		// would remove it.
		if (animatorBG.GetCurrentAnimatorStateInfo(0).IsName("HudBackground_In")) {
			ToggleBG(false);
		}
		
		dirtyNavBar = true;
		
		if (scrollIndicator != null) {
			scrollIndicator.gameObject.SetActive(!Managers.App.IsDashboardVersion);
		}

		// Currency shown starts as the current location's currency item; SetCurrencyItem turns 0
		// into item 1.
		SetCurrencyItem(SynapseBehaviourSingleton<WorldMapController>.Instance.CurrentLocationData.currencyItemID);
		PopulateEventButton();
		// Passing 0 (None) hides every HUD part until a handler shows a preset.
		ShowHUDElements(0);
		PopulateMapNavBar();

		// Six floating reward icons are preallocated for FloatSoftCurrency.
		ObjectPool.InitializePool(tapRewardPrefab, 6);
	}

	private void PopulateEventButton() {
		var activeEvent = Managers.Events.ActiveEvent;

		if (activeEvent != null && eventID != activeEvent.id) {
			eventID = activeEvent.id;

			// The previous event's button is destroyed before the new one loads, so at most one
			// event button exists under eventButtonRoot.
			if (eventButton) { Destroy(eventButton); }

			// Loading is asynchronous; the callback parents the clone as the first child of
			// eventButtonRoot and resets its transform.
			SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>(activeEvent.eventIcon.assetName, activeEvent.eventIcon.assetBundleID, x => {
				eventButton = Instantiate(x);
				eventButtonRoot.SetActive(true);
				eventButton.transform.SetParent(eventButtonRoot.transform);
				eventButton.transform.SetSiblingIndex(0);
				eventButton.transform.Identity();
			});
		}
	}

	public void SetQuestIconComplete(bool b) {
		// Passing true also finds inactive children, but the flag is set only when the animator's
		// object is active in the hierarchy.
		Animator status = questButtonRoot.GetComponentInChildren<Animator>(true);

		if (status.gameObject.activeInHierarchy) {
			status.SetBool("active", b);
		}
	}

	void PopulateMapNavBar() {
		// The template is activated while cloning so the copies start active, then deactivated at
		// the end so only the clones show.
		mapNavButtonTemplate.gameObject.SetActive(true);

		// Populate available location buttons
		int numButtons = 0;
		for (int i = 0; i < Managers.World.Locations.Count; ++i) {
			ServiceWorldLocationData loc = Managers.World.Locations[i];
			// Locations that have their own currency item are skipped; only locations with
			// currencyItemID 0 or less get a button.
			if (loc.currencyItemID > 0) { continue; } // only add hub cities, not events
			MapNavButton button = null;
			// Existing buttons are reused before new ones are cloned. With 3 eligible locations
			// and 5 pooled buttons, buttons 0 to 2 are repopulated and 3 and 4 are hidden below.
			if (numButtons >= mapButtons.Count) {
				button = Instantiate(mapNavButtonTemplate);
				button.transform.SetParent(mapNavButtonTemplate.transform.parent);
				button.transform.Identity();
				mapButtons.Add(button);
			} else {
				button = mapButtons[numButtons];
				button.gameObject.SetActive(true);
			}

			button.Populate(Managers.World.Locations[i]);
			numButtons++;
		}

		// Disable all other buttons
		for (; numButtons < mapButtons.Count; ++numButtons) {
			mapButtons[numButtons].gameObject.SetActive(false);
		}

		mapNavButtonTemplate.gameObject.SetActive(false);
	}

	public void ShowHUDElements(EElement showElements, bool save = false) {
		if (save) {
			storedHUDSetup = showElements;
		}

		// Each part is shown when its bit is set. For example, Popup sets TopBar, AdButton,
		// MainNav, HardCurrency and HomeButton, so the map and menu animators get In false and the
		// quest and level roots are hidden.
		topBarRoot.SetActive((showElements & EElement.TopBar) != 0);
		adButtonRoot.SetActive((showElements & EElement.AdButton) != 0);
		mapAnimator.SetBool("In", (showElements & EElement.MapNav) != 0);
		menuAnimator.SetBool("In", (showElements & EElement.MenuNav) != 0);
		mainNavRoot.SetActive((showElements & EElement.MainNav) != 0);
		mainNavBackground.SetActive((showElements & EElement.MainNav) != 0);
		playerLevelRoot.SetActive((showElements & EElement.SurvivorLevel) != 0);
		hardCurrencyRoot.SetActive((showElements & EElement.HardCurrency) != 0);
		homeButtonRoot.SetActive((showElements & EElement.HomeButton) != 0);
		backButtonRoot.SetActive((showElements & EElement.BackButton) != 0);
		questButtonRoot.SetActive((showElements & EElement.QuestButton) != 0);
		// The event button also needs an active event and no world reset in progress, whatever the
		// mask says.
		eventButtonRoot.SetActive(Managers.Events.ActiveEvent != null 
		                          && !Managers.World.IsResetting 
		                          && (showElements & MainHUDController.EElement.EventButton) != 0);
		eventUI.SetActive((showElements & EElement.EventUI) != 0);
	}

	public void RestoreSavedHUD() {
		ShowHUDElements(storedHUDSetup);
	}

	void OnItemDataUpdated() {
		Instance.CheckForUpgrades();
	}

	public void SetCurrencyItem(int itemID) {
		// itemID sometimes needs to be corrected to itemID 1 because of how currency is handled.
		
		itemID = Mathf.Max(itemID, 1);
		this.currentCurrencyItem = itemID;
		softCurrencyLabel.SetItem(itemID);
		castawayLevelBar.SetItem(itemID);
	}

	int currentCurrencyItem;
	Stack<int> currencyItemStack = new Stack<int>();

	/// <summary>
	/// Saves the current item so PopCurrencyItem can restore it; every pop needs an earlier push,
	/// since Stack.Pop throws when empty.
	/// </summary>
	public void PushCurrencyItem(int itemID) {
		currencyItemStack.Push(currentCurrencyItem);
		SetCurrencyItem(itemID);
	}

	public void PopCurrencyItem() {
		SetCurrencyItem(currencyItemStack.Pop());
	}

	public void HandleViewingBuilding(int buildingID) {
	}

	#region nav button handling
	/// <summary>
	/// Returns the result of SelectNavButton. Only on true does it close the menu unless allowMenu
	/// is set, and close the map unless allowMap is set.
	/// </summary>
	bool SetNavState(Type buttonType, bool allowMenu = false, bool allowMap = false) {
		if (navBar.SelectNavButton(buttonType)) {
			if (!allowMenu) {
				ToggleMenu();
			}
			
			if (!allowMap) {
				ToggleMap();
			}

			return true;
		}	
		
		return false;
	}

	public void OnTapNavSurvivors() {
		if (SetNavState(NavBar.kSurvivorButtonType)) {
			// Clearing the flag first means a later hide request through ToggleBG skips the
			// ALL_POPUPS_CLOSED broadcast and the out trigger.
			backgroundVisible = false;
			Managers.Canvas.OnHomePressed();
			HeroWallPopup HeroWallPopup = ResourcePopup.StaticLoadAndOpenPopup<HeroWallPopup>();
		} else {
			Managers.Canvas.OnHomePressed();
			ResetHUDElements();
			SetNavState(null);
		}
	}

	public void OnTapNavStore() {
		if (SetNavState(NavBar.kStoreButtonType)) {
			backgroundVisible = false;
			Managers.Canvas.OnHomePressed();
			StorePopup storePopup = ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
		} else {
			Managers.Canvas.OnHomePressed();
			ResetHUDElements();
			SetNavState(null);
		}
	}

	public void OnTapNavVillage() {
		if (SetNavState(NavBar.kTownButtonType)) {
			// Remove the black background since this won't ever naturally get removed like for everything else.
			if (animatorBG.GetCurrentAnimatorStateInfo(0).IsName("HudBackground_In")) {
				ToggleBG(false);	
			}
			Managers.Canvas.OnHomePressed();
			// Shows the Village preset and saves it, so RestoreSavedHUD returns to it after
			// popups.
			ShowHUDElements(EElement.Village, true);
			SynapseBehaviourSingleton<WorldMapController>.Instance.TransitionToScene(Managers.World.GetLocationByID(kVillageLocationID));
		}
	}

	/// <summary>
	/// Does what OnTapNavVillage does, without starting a scene transition, and marks the nav bar
	/// for a refresh.
	/// </summary>
	void OnVillageLoaded() {
		if (SetNavState(NavBar.kTownButtonType)) {
			// Remove the black background since this won't ever naturally get removed like for everything else.
			if (animatorBG.GetCurrentAnimatorStateInfo(0).IsName("HudBackground_In")) {
				ToggleBG(false);	
			}
			Managers.Canvas.OnHomePressed();
			ShowHUDElements(EElement.Village, true);
			dirtyNavBar = true;
		}
	}
	
	public void OnTapNavMap() {
		// In the explore-mission build, the map button opens the missions popup instead of the map
		// panel.
		if (Managers.App.IsExploreMissionVersion) {
			if (SetNavState(NavBar.kExploreButtonType)) {
				backgroundVisible = false;
				Managers.Canvas.OnHomePressed();
				var popup = ResourcePopup.StaticLoadAndOpenPopup<ExploreMissionsPopup>();
			} else {
				Managers.Canvas.OnHomePressed();
				ResetHUDElements();
				SetNavState(null);
			}
		}
		else if (SetNavState(NavBar.kWorldButtonType, false, true)) {
			Managers.Audio.PlaySound("SFX/ui_explore_reveal");

			Managers.Canvas.OnHomePressed();
			// Event scenes show the event UI in place of the event button; the two masks differ
			// only in that bit.
			if (SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene) {
				ShowHUDElements(EElement.TopBar | EElement.AdButton | EElement.MapNav | EElement.MainNav | EElement.SurvivorLevel | EElement.HardCurrency | EElement.QuestButton | EElement.EventUI);
			} else {
				ShowHUDElements(EElement.TopBar | EElement.AdButton | EElement.MapNav | EElement.MainNav | EElement.SurvivorLevel | EElement.HardCurrency | EElement.QuestButton | EElement.EventButton);
			}
			
			PopulateMapNavBar();
		} else if (!Managers.Quests.IsSpeechShowing) {
			ToggleMap();
		}

		dirtyNavBar = true;
	}

	public void OnTapNavMenu() {
		// allowMenu keeps the menu open, because the mask below sets MenuNav.
		if (SetNavState(NavBar.kMenuButtonType, true)) {
			Managers.Canvas.OnHomePressed();
			if (SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene) {
				ShowHUDElements(EElement.TopBar | EElement.AdButton | EElement.MainNav | EElement.SurvivorLevel | EElement.HardCurrency | EElement.QuestButton | EElement.EventUI | EElement.MenuNav);
			} else {
				ShowHUDElements(EElement.TopBar | EElement.AdButton | EElement.MainNav | EElement.SurvivorLevel | EElement.HardCurrency | EElement.QuestButton | EElement.EventButton | EElement.MenuNav);
			}
		} else {
			ToggleMenu();
		}
		
		dirtyNavBar = true;
	}

	public void ResetHUDElements() {
		if (SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene) {
			ShowHUDElements(EElement.Event, true);
		} else {
			ShowHUDElements(EElement.Village, true);
		}
	}

	/// <summary>
	/// Both Toggle methods only close their panel; opening happens through the MapNav or MenuNav
	/// bits in ShowHUDElements.
	/// </summary>
	public void ToggleMenu() {
		menuAnimator.SetBool("In", false);
	}

	public void ToggleMap() {
		mapAnimator.SetBool("In", false);
	}
	#endregion


	public void OnTapQuests() {
		var openStatus = questButtonRoot.GetComponentInChildren<Animator>();
		openStatus.SetBool("active", false);

		var popup = ResourcePopup.StaticLoadAndOpenPopup<QuestPopup>();
	}

	public void OnTapEventLocation() {
		// Uses the current event ID, which may differ from the ActiveEvent that drives the event
		// button.
		var activeEvent = Managers.Events.GetEventByID(Managers.Events.CurrentEventID);

		if (activeEvent != null) {
			// A tracking event jumps to its location with the Event preset; otherwise the overview
			// popup opens instead.
			if (activeEvent.IsEventTracking) {
				Managers.Canvas.OnHomePressed();
				SynapseBehaviourSingleton<WorldMapController>.Instance.TransitionToScene(activeEvent.location);
				ShowHUDElements(EElement.Event, true);
			} else {
				var popup = ResourcePopup.StaticLoadAndOpenPopup<EventOverviewPopup>();
			}

			dirtyNavBar = true;
		}
	}

	public void OnTapNavUpgrades() {
		if (SetNavState(NavBar.kUpgradesButtonType)) {
			backgroundVisible = false;
			Managers.Canvas.OnHomePressed();
			ShowHUDElements(EElement.Popup);

			// Event scenes show the current event's upgrades; otherwise the village generators
			// event ID is used.
			int currentEvent = SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ? Managers.Events.CurrentEventID : EventManager.VILLAGE_GENERATORS_EVENT_ID; 

			var popup = ResourcePopup.StaticLoadAndOpenPopup<EventUpgradesPopup>();
			popup.Populate(currentEvent);
		} else {
			Managers.Canvas.OnHomePressed();
			ResetHUDElements();
			SetNavState(null);
		}
	}

	public void OnTapEventBoosts() {
		var popup = ResourcePopup.StaticLoadAndOpenPopup<EventUpgradesPopup>();
		popup.Populate(Managers.Events.CurrentEventID);
	}

	public void OnTapEventOverview() {
		var popup = ResourcePopup.StaticLoadAndOpenPopup<EventOverviewPopup>();
	}

	public void OnTapClosePopups() {
		SetNavState(null);
		Managers.Canvas.OnBackButtonPressed();
	}

	public void OnTapBackPopup() {
		if (Managers.Canvas.TopMostPopup is ExploreMissionsPopup) {
			(Managers.Canvas.TopMostPopup as ExploreMissionsPopup).OnTapBack();
		}
	}

	GenericPopup mostRecentPopup;
	void UpdateNavBarBasedOnPopup () {
		// Runs every frame from Update, but only does work after a handler set the dirty flag or
		// the top popup changed.
		if (dirtyNavBar || mostRecentPopup != Managers.Canvas.TopMostPopup) {
			dirtyNavBar = false;

			var popup = Managers.Canvas.TopMostPopup;
			// With no popup, the selection follows this priority: open menu, then open map, then
			// the village location, else none.
			if (popup == null) {
				if (menuAnimator.GetBool("In")) {
					navBar.SelectNavButton(NavBar.kMenuButtonType);
				} else if (mapAnimator.GetBool("In")) {
					navBar.SelectNavButton(NavBar.kWorldButtonType);
				} else if (SynapseBehaviourSingleton<WorldMapController>.Instance.CurrentLocationData.ID == kVillageLocationID) {
					navBar.SelectNavButton(NavBar.kTownButtonType);	
				} else {
					navBar.SelectNavButton(null);
				}
			} else {
				// An open popup selects the nav button registered for its runtime type.
				navBar.SelectNavButton(popup.GetType());
			}

			mostRecentPopup = popup;
			// MapNavButton listens for this message to refresh its lock state and notifications.
			Messenger.Broadcast("LOCATION_CHANGED");

			if (storeIcon) {
				storeIcon.sprite = SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ? storeEventSprite : storeSprite;
			}
		}
	}

	public void ForceUpdate() {
		dirtyNavBar = true;
	}

	public void CheckForUpgrades() {
		var currentEvent = SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ? Managers.Events.CurrentEventID : EventManager.VILLAGE_GENERATORS_EVENT_ID;

		// An ID of -1 or the village generators ID falls straight through and clears the
		// notification.
		if (currentEvent == -1) {
		} else if (currentEvent == EventManager.VILLAGE_GENERATORS_EVENT_ID) {
		} else {
			var evt = Managers.Events.GetEventByID(currentEvent);
			foreach (var upgrade in evt.upgrades) {
				// Auto Salvage doesn't have a generator
				if (upgrade.level > 0 && upgrade.costGrowth == 0) {
					continue;
				}

				var generator = Managers.Generator.GetGenerator(upgrade.boostID);
				// Upgrades whose generator has not been unlocked (level 0 or below) are ignored.
				if (generator.Level <= 0) { continue; }

				// In this branch the ID is never the village one, so the count of the event's
				// generatorItem is compared with the leveled cost.
				if (Managers.Item.GetNumUserItem(currentEvent == EventManager.VILLAGE_GENERATORS_EVENT_ID ? 1 : evt.generatorItem) >= upgrade.LeveledCost) {
					if (evt != null && (currentEvent == EventManager.VILLAGE_GENERATORS_EVENT_ID || evt.IsEventTracking)) {
						// The first affordable upgrade in a tracking event sets the badge and
						// returns early, which skips the clear below.
						Managers.Notification.SetNotification("village_upgrades", true);
						return;
					}
				}
			}
		}
		
		Managers.Notification.ClearNotification("village_upgrades");
	}

	public void CheckExploreNotification() {
		if (Managers.App.IsExploreMissionVersion) {
			Managers.Notification.SetNotification("explore", Managers.Missions.HaveEnergyForAny());
			return;
		}
		
		bool foundUnvisitedLocation = false;
		// Only unlocked buttons count, so a location that is unvisited but still locked does not
		// light the explore badge.
		foreach (var button in mapButtons) {
			if (!button.IsLocked && !SynapseBehaviourSingleton<WorldMapController>.Instance.HasVisitedLocation(button.location.ID)) {
				foundUnvisitedLocation = true;
			}
		}
		
		Managers.Notification.SetNotification("explore", foundUnvisitedLocation);
	}

	void Update() {
		UpdateNavBarBasedOnPopup();

		if (scrollIndicator != null) {
			// Maps the scroll position 0 to 1 onto the parent width. For a parent 800 wide at
			// position 0.25, the indicator sits at x = 200.
			float scrollParentWidth = ((RectTransform)scrollIndicator.parent).rect.width;
			scrollIndicator.anchoredPosition = new Vector2(scrollParentWidth * SynapseBehaviourSingleton<WorldMapController>.Instance.ScrollRect.horizontalNormalizedPosition, scrollIndicator.anchoredPosition.y);
		}

		// During a world reset the event button is hidden every frame, even if ShowHUDElements
		// turned it on.
		if (Managers.World.IsResetting) {
			eventButtonRoot.SetActive(false);
		} else {
			var activeEvent = Managers.Events.ActiveEvent;

			if (activeEvent != null && activeEvent.IsEventActive) {
				if (eventButton != null) {
					eventButton.SetActive(true);
				}

				eventButtonLabelRoot.SetActive(true);

				// A tracking event shows its remaining time; once tracking ends, the label invites
				// the player to claim rewards.
				if (activeEvent.IsEventTracking) {
					eventButtonLabel.text = FormatUtils.TimeConcise(activeEvent.TrackingTimeRemaining);
				}
				else {
					eventButtonLabel.text = "Claim Rewards";
				}
			} else {
				if (eventButton != null) {
					eventButton.SetActive(false);
				}

				eventButtonLabelRoot.SetActive(false);
			}
		}
	}

	public void FloatSoftCurrency(Vector3 t, float amount, Sprite s) {
		// Draws from the pool set up in Start; the amount is added to floatingCoins only when an
		// icon was obtained.
		var icon = ObjectPool.Spawn(tapRewardPrefab);

		if (icon != null) {
			floatingCoins += amount;
			icon.SetSprite(s);
			// The icon is parented without keeping its world position, then moved to t, so its
			// local position is the offset from softCurrencyTarget.
			icon.transform.SetParent(softCurrencyTarget, false);
			icon.gameObject.SetActive(true);
			icon.Initialize(false);
			icon.TallytEffect(amount);

			icon.transform.position = t;

			// Tweens the icon to the target's local origin over 1 second after a 0.3 second delay,
			// then calls FinishedAnimating on the icon.
			iTween.MoveTo(icon.gameObject,
				iTween.Hash("position", new Vector3(0, 0)
					, "time", 1f
					, "islocal", true
					, "delay", 0.3f
					, "easetype", iTween.EaseType.easeInCirc
					, "oncompletetarget", icon.gameObject
					, "oncomplete", "FinishedAnimating"
				));
		}
	}

	public void PunchSoftIcon() {
		softCurrencyLabel.PunchIcon();
	}

	#region enum
	[Flags]
	public enum EElement {
		None = 0,
		TopBar = 1 << 0,
		AdButton = 1 << 2,
		MapNav = 1 << 3,
		MainNav = 1 << 4,
		SurvivorLevel = 1 << 5,
		HardCurrency = 1 << 6,
		HomeButton = 1 << 7,
		BackButton = 1 << 8,
		QuestButton = 1 << 9,
		EventButton = 1 << 10,
		EventUI = 1 << 11,
		MenuNav = 1 << 12,
		Village =  TopBar | AdButton | MapNav | MainNav | SurvivorLevel | HardCurrency | QuestButton | EventButton,
		Popup = TopBar | AdButton | MainNav | HardCurrency | HomeButton,
		PopupBack = TopBar | AdButton | MainNav | HardCurrency | BackButton,
		PopupNoHome = TopBar | AdButton | MainNav | HardCurrency | EventButton,
		EventPopup = TopBar | AdButton | MainNav | HardCurrency,
		Event = TopBar | AdButton | MainNav | SurvivorLevel | HardCurrency | QuestButton | EventUI,
	}
	#endregion
}
