using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sound and music on or off; AudioManager keeps both in PlayerPrefs.
/// </summary>
public class SettingsPopup : GenericPopup
{
	public static string ResourcePath { get { return "Popups/SettingsPopup"; } }

	[SerializeField] private Toggle soundToggle;
	[SerializeField] private Toggle musicToggle;

	protected override void OnEnable()
	{
		base.OnEnable();
		MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
		soundToggle.isOn = !Managers.Audio.SoundMuted;
		musicToggle.isOn = !Managers.Audio.MusicMuted;
	}

	// Called by the sound toggle
	public void OnSoundToggled(bool isOn)
	{
		Managers.Audio.SoundMuted = !isOn;
	}

	// Called by the music toggle
	public void OnMusicToggled(bool isOn)
	{
		Managers.Audio.MusicMuted = !isOn;
	}
}
