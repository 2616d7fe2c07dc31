/*
 * Menu popup buttons open other popups or the intro screen, and the audio toggles flip the sound
 * and music mute flags. Refresh rewrites the user ID and on/off labels from the audio manager's
 * state each time the popup is enabled and after every toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuPopup : MonoBehaviour {
	[SerializeField] NavButton menuButtonPrefab;
	[SerializeField] Transform menuRoot;

	[SerializeField] TextMeshProUGUI uidLabel;
	[SerializeField] Image soundMark;
	[SerializeField] TextMeshProUGUI soundLabel;
	[SerializeField] Image musicMark;
	[SerializeField] TextMeshProUGUI musicLabel;

	void OnEnable() {
		Refresh();
	}

	public void OnTapSettings() {
		SettingsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<SettingsPopup>();
	}

	public void OnTapInventory() {
		InventoryPopup popup = ResourcePopup.StaticLoadAndOpenPopup<InventoryPopup>();
	}

	public void OnTapForge() {
		GeneratorUpgradesPopup popup = ResourcePopup.StaticLoadAndOpenPopup<GeneratorUpgradesPopup>();
	}

	public void OnTapReset() {
		ResetPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ResetPopup>();
	}

	public void OnTapHeroes() {
		HeroWallPopup heroPopup = ResourcePopup.StaticLoadAndOpenPopup<HeroWallPopup>();
	}

	public void OnTapStats() {
		StatsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<StatsPopup>();
	}

	public void OnTapTestIntro() {
		Managers.ScreenMgr.NavigateTo(TScreen.Intro, new ScreenManager.ScreenLoadOptions { ShowHUD = false });
	}

	public void OnTapAccount() {
		KongregateGameObject.OnButtonSelected();
	}

	public void ToggleSound() {
		// Flips the mute flag, plays the default sound, then refreshes the labels so they match
		// the new state.
		Managers.Audio.SoundMuted = !Managers.Audio.SoundMuted;
		Managers.Audio.PlaySoundDefault();
		Refresh();
	}

	public void ToggleMusic() {
		Managers.Audio.MusicMuted = !Managers.Audio.MusicMuted;
		Managers.Audio.PlaySoundDefault();
		Refresh();
	}

	/// <summary>
	/// The check marks are shown while the channel is not muted, for example "Sound On" with the
	/// mark visible.
	/// </summary>
	void Refresh() {
		uidLabel.text = "User ID: " + Managers.Player.UserID;
		soundMark.gameObject.SetActive(!Managers.Audio.SoundMuted);
		soundLabel.text = "Sound " + (Managers.Audio.SoundMuted ? "Off" : "On");
		musicMark.gameObject.SetActive(!Managers.Audio.MusicMuted);
		musicLabel.text = "Music " + (Managers.Audio.MusicMuted ? "Off" : "On");
	}
}
