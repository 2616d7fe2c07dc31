/*
 * Shows one map location as a button: its thumbnail, its title and whether the player's level has
 * unlocked it. It refreshes on player data and LOCATION_CHANGED messages. A lock-to-unlock change
 * is held in playUnlock until the HUD is visible, then the unlock animation plays. Tapping an
 * unlocked button transitions to the location and shows the Village HUD preset; tapping a locked
 * one shows the required level.
 */
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapNavButton : MonoBehaviour {
	[SerializeField] TextMeshProUGUI title;
	[SerializeField] GameObject lockedIndicator;
	[SerializeField] NotificationIndicator notificationIndicator;
	[SerializeField] Image image;
	[SerializeField] Animator animator;
	[SerializeField] FloatingTextGeneric floatingText;

	public ServiceWorldLocationData location;

	private bool wasLocked;
	private bool playUnlock;
	private bool isPopupOpen;
	
	/// <summary>
	/// True when no location is assigned yet, or when the player's level is below the location's
	/// required level.
	/// </summary>
	public bool IsLocked {
		get {
			if (location == null) { return true; }
			return Managers.Player.Level < location.requiredPlayerLevel;
		}
	}

	void OnEnable() {
		Messenger.AddListener("PLAYER_DATA_UPDATED", OnPlayerDataUpdated);
		Messenger.AddListener("LOCATION_CHANGED", OnPlayerDataUpdated);
		// The HUD-visibility callback decides when a pending unlock animation may play.
		Managers.Canvas.SubscribeToHUDToggleAndCall(IsVisable);
	}

	void OnDisable() {
		Messenger.RemoveListener("PLAYER_DATA_UPDATED", OnPlayerDataUpdated);
		Messenger.RemoveListener("LOCATION_CHANGED", OnPlayerDataUpdated);
		Managers.Canvas.UnsubscribeFromHUDToggle(IsVisable);
	}

	void OnPlayerDataUpdated() {
		// On unlock, wasLocked stays true until the animation actually plays, so repeated updates
		// keep the pending state.
		if (wasLocked && !IsLocked) {
			playUnlock = true;
		} else {
			if (lockedIndicator != null) {
				lockedIndicator.SetActive(false);
			}

			wasLocked = IsLocked;
		}

		if (image != null) {
			image.color = IsLocked ? Color.black : Color.white;
		}

		if (title != null) {
			title.gameObject.SetActive(!IsLocked);
		}

		// Required because this is no longer on the main game scene it cannot request notifications on status change.

		IsVisable(!isPopupOpen);
		SynapseBehaviourSingleton<MainHUDController>.Instance.CheckExploreNotification();
		// The badge key matches the one Populate sets on the indicator; it is on for unlocked
		// locations not yet visited.
		Managers.Notification.SetNotification("mapnav:" + location.ID, !IsLocked && !SynapseBehaviourSingleton<WorldMapController>.Instance.HasVisitedLocation(location.ID));
	}

	private void IsVisable(bool isVisible) {
		isPopupOpen = !isVisible;
		
		if (playUnlock && !isPopupOpen) {
			playUnlock = false;
			wasLocked = false;
			animator.SetTrigger("unlock");
		}
	}

	public void Populate(ServiceWorldLocationData location) {
		this.location = location;
		// Replaces "Clone" in the instantiated object's name with the location name, for example
		// "MapNavButton(Clone)" becomes "MapNavButton(Harbor)".
		gameObject.name = gameObject.name.Replace("Clone", location.name);
		notificationIndicator.SetNotificationKey("mapnav:" + location.ID);
		
		// The thumbnail is replaced only when a sprite with the location's name exists under
		// UI/Thumbnails.
		if (Resources.Load<Sprite>("UI/Thumbnails/" + location.name) != null) {
			image.sprite = Resources.Load<Sprite>("UI/Thumbnails/" + location.name);
		}
		
		title.text = location.name;
		OnPlayerDataUpdated();
	}

	public void OnTap() {
		if (IsLocked) {
			animator.SetTrigger("locked");
			var requiredLevelFloatText = Instantiate(floatingText);
			// The floating text is parented three levels up and placed 200 units above the button,
			// so it is not clipped by the button's own container.
			requiredLevelFloatText.transform.SetParent(gameObject.transform.parent.parent.parent);
			requiredLevelFloatText.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 200, gameObject.transform.position.z);
			requiredLevelFloatText.Initialize(gameObject.transform, location.name + "\nLevel " + location.requiredPlayerLevel + " Required", 0f, 1f, 1f, 0);
		} else {
			SynapseBehaviourSingleton<WorldMapController>.Instance.TransitionToScene(location);
			SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Village, true);
		}
	}
}
