/*
 * Plays music, ambient loops and sound effects from clips under Resources/Audio. Music and
 * ambience each use a pair of sources: a new clip starts on the inactive one, an iTween value
 * tween crossfades the two, and the completion handler stops the old source and swaps the active
 * and inactive references. Short effects go to soundfxSource, or to a one-shot clip when it is
 * busy, and loaded effect clips are cached in SoundBank. Mute flags are stored in PlayerPrefs and
 * reapplied on the PLAYER_SETTING_UPDATED message once Startup has set the status to Started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;

/// <summary>
/// Music names are appended to "Audio/Music/" by PlayMusic and PlayAmbient, and SFX names to
/// "Audio/" by GetSound, so MAIN_THEME loads "Audio/Music/castaway_game_play" and BUBBLE_POP loads
/// "Audio/SFX/bubble_pop". Some constants share a path, such as CLOSE_POPUP and
/// CLOSE_GENERIC_POPUP.
/// </summary>
public class AudioConsts
{
    public const string INTRO_THEME = "castaway_intro_theme";
    public const string MAIN_THEME = "castaway_game_play";
    public const string SAIL_AWAY_MUSIC = "sail_away_music";
    public const string MISSION_MUSIC = "cc_explore_v2";

    public const string BUBBLE_POP = "SFX/bubble_pop";
    public const string BUILD_1 = "SFX/build_1";
    public const string BUILD_2 = "SFX/build_2";
	public const string CLOSE_POPUP = "SFX/close_menu";
    public const string EXPLORE_MAP = "SFX/ui_explore_reveal";
    public const string FOLIAGE_TRANSITION = "SFX/foliage_transition";
	public const string UI_BG_IN = "SFX/ui_slide_in";
	public const string UI_BG_OUT = "SFX/ui_slide_out";

	public const string BUY_MULTIPLIER = "SFX/buy_multiplier";
    public const string SHOW_LEVEL_UP = "SFX/show_level_up";
    public const string UI_GENERAL    = "SFX/ui_general";

    public const string OPEN_CHEST = "SFX/open_chest";
    public const string HERO_REWARD = "SFX/hero_reward";
    public const string DROP_CHEST = "SFX/drop_chest";
    public const string OTHER_REWARD = "SFX/other_reward";
	
	public const string TAP_FIRE = "SFX/fire_click";
	public const string TAP_FIRE_INTRO = "SFX/fire_click_intro";
	public const string TAP_FIRE_IGNITE = "SFX/fire_light_intro";

    public const string UPGRADE_GENERATOR = "SFX/upgrade_generator";

    public const string RANK_UP_GENERATOR = "SFX/rank_up_generator";
    public const string GENERIC_DROP    = "SFX/generic_drop";
    public const string SQWAK           = "SFX/squawk";
    public const string INTRO_SWEEP     = "SFX/intro_title_sweep";
    public const string BUILD_BOAT      = "SFX/build_boat";
    public const string SAIL_AWAY       = "SFX/sail_away_sfx";
    public const string OPEN_COIN_CHEST = "SFX/open_doubloon";
    public const string FOOTSTEPS       = "SFX/sand_footsteps";

    public const string GENERAL_LEVEL_UP        = "SFX/Spellstone/level_up";
    public const string OPEN_GENERIC_POPUP      = "SFX/Spellstone/ui_on";
    public const string CLOSE_GENERIC_POPUP     = "SFX/close_menu";
    public const string ACTIVATE_NAV_BUTTON     = "SFX/Spellstone/ui_on";
    public const string UPGRADE_BUILDING        = "SFX/Spellstone/card_drop";
    public const string BLDG_LEVEL_UP           = "SFX/Spellstone/siphon";
    public const string SELECT_BUILDING         = "SFX/Spellstone/ui_general_2";
    public const string POP_GOLD_BAG            = "SFX/Spellstone/empower";
    public const string TOGGLE_ACTION_UI        = "SFX/ui_general_2";
    public const string ASSIGN_HERO             = "SFX/Spellstone/add_to_deck";
    public const string SHOW_REWARD_ITEM        = "SFX/Spellstone/reward_card";

    public const string EXPLORE_WIN             = "SFX/explore_win";
    public const string TEAMWORK                = "SFX/team_work";
    public const string TAPSWIPE                = "SFX/tap_swipe";
    public const string SURVOVALIST             = "SFX/swift_moves";
    public const string EXPLORE_LOSS            = "SFX/lose_match";
    public const string PROSPECTOR              = "SFX/power_lightning";
    public const string BURST                   = "SFX/freeze_time";
    public const string COUNTDOWN               = "SFX/countdown";
}

public class AudioManager : GameManager {
	[SerializeField] private AudioSource musicSource;
	[SerializeField] private AudioSource musicSource2;
	[SerializeField] private AudioSource soundfxSource;
	[SerializeField] private AudioSource AmbientSource;
	[SerializeField] private AudioSource AmbientSource2;
	
	public string DefaultSound;
	
	private string BGMusic = AudioConsts.MAIN_THEME;
	public float MusicCrossFadeTime = 1.5f;
	
	/// <summary>
	/// Effect cache keyed by clip name; it stays null until Startup, and until then GetSound
	/// returns null for every name.
	/// </summary>
	private Dictionary<string, AudioClip> SoundBank;
	private bool _soundMuted;
	
	/// <summary>
	/// Sources registered through AudioSceneSource; they follow the sound mute flag, not the music
	/// one.
	/// </summary>
	private List<AudioSource> sceneSound = new List<AudioSource>();
	
	protected AudioSource _activeMusicSource;
	protected AudioSource _inactiveMusicSource;
	
	protected AudioSource _activeAmbientSource;
	protected AudioSource _inactiveAmbientSource;
	
	//app resuming from background.  don't do cross-fade
	protected bool _appResuming = false;
	
	/// <summary>
	/// Copies the current effects volume and mute state onto the new source so it matches what is
	/// already playing.
	/// </summary>
	public void AddSceneSource(AudioSource source)
	{
		sceneSound.Add(source);	
		source.volume = soundfxSource.volume;
		source.mute = SoundMuted;
	}
	
	public void RemoveSceneSource(AudioSource source)
	{
		sceneSound.Remove(source);
	}
	
	public bool MusicMuted {
		get {
			return musicSource.mute && musicSource2.mute;
		}
		set {
			PlayerPrefs.SetInt("music_muted", value ? 1 : 0);
			musicSource.mute = value;
			musicSource2.mute = value;
		}
	}
	
	/// <summary>
	/// Sound muting also silences both ambient sources and every registered scene source; writing
	/// the property stores it as 1 or 0 under "sound_muted".
	/// </summary>
	public bool SoundMuted {
		get {
			return _soundMuted;	
		}
		set {
			PlayerPrefs.SetInt("sound_muted", value ? 1 : 0);
			_soundMuted = value;
			soundfxSource.mute = value;
			AmbientSource.mute = value;
			AmbientSource2.mute = value;
			foreach (AudioSource source in sceneSound) {
				source.mute = value;
			}
		}
	}
	
	/// <summary>
	/// Order matters: the source pairs must be assigned before anything plays, and the status must
	/// be Started before OnPlayerSettingUpdated, which otherwise returns early and leaves the saved
	/// mute flags unapplied.
	/// </summary>
	public override void Startup()
	{
		_activeMusicSource = musicSource;
		_inactiveMusicSource = musicSource2;
		
		_activeAmbientSource = AmbientSource;
		_inactiveAmbientSource = AmbientSource2;
		
		SoundBank = new Dictionary<string, AudioClip>();
		_status = TManagerStatus.Started;
		
		OnPlayerSettingUpdated();
		
		PlayDefaultMusic();
	}
	
	void OnEnable()
	{
		Messenger.AddListener("PLAYER_SETTING_UPDATED", OnPlayerSettingUpdated);		
	}
	
	
	void OnDisable()
	{
		Messenger.RemoveListener("PLAYER_SETTING_UPDATED", OnPlayerSettingUpdated);
	}
	
	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}
	
	void OnPlayerSettingUpdated ()
	{
		// The message can arrive before Startup or after Shutdown; the saved flags are applied
		// only while started.
		if (_status != TManagerStatus.Started) {
			return;
		}
		
		SoundMuted = PlayerPrefs.GetInt("sound_muted", 0) == 1;       
		MusicMuted = PlayerPrefs.GetInt("music_muted", 0) == 1;	
	}
	
	void OnApplicationPause(bool paused)
	{
		// While a resume fade is running, further pause and resume events are ignored; a pause
		// silences only the active music and ambient sources.
		if (_appResuming) {
			return;
		}
		if (_activeMusicSource == null) {
			return;
		}
		
		if (paused) {
			_activeAmbientSource.volume = 0;
			_activeMusicSource.volume = 0;
		} else {
			_appResuming = true;
			DoResumeFade();
		}		
	}
	
	void DoResumeFade ()
	{
		if (_activeMusicSource == null) {
			_appResuming = false;
			return;
		}
		
		_activeAmbientSource.volume = 0;
		_activeMusicSource.volume = 0;
		
		// iTween calls the onupdate and oncomplete handlers by method name, so renaming either
		// handler stops it being called. After a 0.1 second delay both active sources rise
		// together from 0.1 to 1 over MusicCrossFadeTime.
		Hashtable args = new Hashtable();
		args.Add("from", 0.1f);
		args.Add("to", 1f);
		args.Add("delay", 0.1f);
		args.Add("time", MusicCrossFadeTime);
		args.Add("onupdate", "FadeResumeCallBack");
		args.Add("oncomplete", "FadeResumeComplete");
		iTween.ValueTo(gameObject, args);	
	}
	
	void FadeResumeCallBack(float newValue)
	{
		_activeMusicSource.volume = newValue;	
		_activeAmbientSource.volume = newValue;	
	}
	
	void FadeResumeComplete()
	{
		_appResuming = false;
	}
	
	public void MuteAll()
	{
		MusicMuted = true;
		SoundMuted = true;
	}
	
	public void PlayDefaultMusic()
	{
		PlayMusic(BGMusic);	
	}
	
	/// <summary>
	/// Sets only the active music source; the next crossfade or resume fade overwrites it, and
	/// UnDimMusic restores 0.9, not full volume.
	/// </summary>
	public void DimMusic()
	{
		_activeMusicSource.volume = 0.4f;
	}
	
	public void UnDimMusic()
	{
		_activeMusicSource.volume = 0.9f;
	}
	
	/// <summary>
	/// This is a coroutine and runs only through StartCoroutine. Stopping the active source first
	/// makes PlayMusic skip the crossfade and start the theme at full volume, and it lets the same
	/// theme restart, because a stopped source fails the already-playing check.
	/// </summary>
	public IEnumerator PlayDefaultMusicWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);	
		
		StopMusic();
		
		PlayDefaultMusic();
	}
	
	public void PlayMusic(string clipname)
	{			
		PlayMusic(Resources.Load("Audio/Music/" + clipname) as AudioClip);		
	}
	
	public void PlayMusic(AudioClip clip)
	{
		if (musicSource == null) {
			Debug.LogError("music source not set");
			return;	
		}
		
		// don't play music if it is already playing
		if ((_activeMusicSource.clip == clip && _activeMusicSource.isPlaying)
			|| (_inactiveMusicSource.clip == clip && _inactiveMusicSource.isPlaying)) {
			Debug.Log("Cannot play music " + clip.name + " because it is already playing.");
			return;	
		}
		
		_inactiveMusicSource.clip = clip;
		_inactiveMusicSource.Play();
		
		// With the active source silent there is nothing to fade from, so calling the tween
		// handlers directly with 1 puts the new source at full volume, stops the old one and swaps
		// the pair at once.
		if(_activeMusicSource.isPlaying){
			DoFade();
		}else{
			FadeAudioCallBack(1);
			FadeAudioComplete();
		}	

	}
	
	public bool IsAlreadyPlayingAmbient(string clipname)
	{
		AudioClip clip = Resources.Load("Audio/Music/" + clipname) as AudioClip;
		return (_activeAmbientSource.clip == clip && _activeAmbientSource.isPlaying)
			|| (_inactiveAmbientSource.clip == clip && _inactiveAmbientSource.isPlaying);
	}
	
	//only supports single-track ambient sounds for now (use music if that's not the case)
	public void PlayAmbient(string clipname)
	{	
		PlayAmbient(Resources.Load("Audio/Music/" + clipname) as AudioClip);		
	}
	
	public void PlayAmbient(AudioClip clip)
	{				
		if (AmbientSource == null) {
			Debug.LogError("Ambient source not set");
			return;	
		}
		
		// don't play ambient audio if it is already playing
		if ((_activeAmbientSource.clip == clip && _activeAmbientSource.isPlaying)
			|| (_inactiveAmbientSource.clip == clip && _inactiveAmbientSource.isPlaying)) {
			Debug.Log("Cannot play Ambient " + clip.name + " because it is already playing.");
			return;	
		}
		
		_inactiveAmbientSource.clip = clip;
		_inactiveAmbientSource.Play();
		
		if(_activeAmbientSource.isPlaying){
			DoAmbientFade();
		}else{
			FadeAmbientCallBack(1);
			FadeAmbientComplete();
		}
	}
	public void DoAmbientFade()
	{
		Debug.Log("Fading ambient out");		
		// The incoming source starts silent; the first tween update raises it to 0.1 and lowers
		// the outgoing one to 0.9.
		_inactiveAmbientSource.volume = 0;
		
		Hashtable args = new Hashtable();
		args.Add("from", 0.1f);
		args.Add("to", 1f);
		args.Add("time", MusicCrossFadeTime);
		args.Add("onupdate", "FadeAmbientCallBack");
		args.Add("oncomplete", "FadeAmbientComplete");
		iTween.ValueTo(gameObject, args);			
	}
	
	/// <summary>
	/// Each crossfade step gives the incoming source v and the outgoing one 1 - v, so at v = 0.6
	/// they sit at 0.6 and 0.4 and the total stays 1.
	/// </summary>
	void FadeAmbientCallBack(float newValue)
	{
		_inactiveAmbientSource.volume = newValue;
		_activeAmbientSource.volume = 1 - newValue;		
	}
	
	void FadeAmbientComplete()
	{
		// The faded-out source is stopped before the swap, so the source that becomes inactive is
		// idle and ready for the next clip.
		_activeAmbientSource.Stop();
		
		AudioSource temp = _inactiveAmbientSource;
		_inactiveAmbientSource = _activeAmbientSource;
		_activeAmbientSource = temp;
		Debug.Log("Music fade complete");		
	}
	public void DoFade()
	{
		Debug.Log("Fading music out");		
		_inactiveMusicSource.volume = 0;
		
		Hashtable args = new Hashtable();
		args.Add("from", 0.1f);
		args.Add("to", 1f);
		args.Add("time", MusicCrossFadeTime);
		args.Add("onupdate", "FadeAudioCallBack");
		args.Add("oncomplete", "FadeAudioComplete");
		iTween.ValueTo(gameObject, args);		
	}
	
	void FadeAudioCallBack(float newValue)
	{
		_inactiveMusicSource.volume = newValue;
		_activeMusicSource.volume = 1 - newValue;		
	}
	
	void FadeAudioComplete()
	{
		_activeMusicSource.Stop();
		
		AudioSource temp = _inactiveMusicSource;
		_inactiveMusicSource = _activeMusicSource;
		_activeMusicSource = temp;
		Debug.Log("Music fade complete");		
	}
	
	public void StopMusic()
	{
		_activeMusicSource.Stop ();	
	}
	
	public IEnumerator StopMusicAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);		
		
		_activeMusicSource.Stop ();	
	}
	
	public void PauseMusic()
	{
		_activeAmbientSource.Pause();
		_activeMusicSource.Pause ();	
	}
	
	public void ResumeMusic()
	{
		_activeAmbientSource.Play();
		_activeMusicSource.Play ();	
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
	/// clips.Count - 1.
	/// </summary>
	public void PlayRandomSound(List<string> clips, Vector3 position)
    {
		PlayClipAt (GetSound (clips [UnityEngine.Random.Range(0, clips.Count)]), position, soundfxSource.volume);		
    }
	
	public void PlayClipAt(AudioClip clip, Vector3 pos, float volume)
	{
		if (SoundMuted)
			return;
		
		// A temporary, fully 3D source (spatialBlend 1) with linear rolloff out to 1450 units,
		// destroyed after the clip's length. It is not registered as a scene source, so muting
		// after it starts does not stop it.
		GameObject tempGO = new GameObject("TempAudio");
		tempGO.transform.position = pos;
		AudioSource audioSource = tempGO.AddComponent<AudioSource>();
		audioSource.clip = clip;
		audioSource.volume = volume;

		audioSource.maxDistance = 1450f;
		audioSource.spatialBlend = 1;
		audioSource.spread = 180;
		audioSource.rolloffMode = AudioRolloffMode.Linear;

		
		audioSource.Play();
		Destroy(tempGO, clip.length);	
	}
    
	public void PlaySound(AudioClip clip)
	{
		PlaySound(clip, true);	
	}
	
	public void PlaySound(AudioClip clip, bool playDefault)
    {
		if (SoundMuted)
			return;
		
		// For a null clip, the default sound plays through the string overload and takes
		// soundfxSource if it is idle. Back here that source is now busy and clip is null, so
		// neither branch below plays anything.
		if (clip == null && playDefault) {
            PlaySoundDefault();
        }

        // An idle effects source takes the clip; a busy one is left alone, and the clip plays as a
        // one-shot at its position and volume, so overlapping sounds don't cut each other off.
        if (soundfxSource != null && !soundfxSource.isPlaying)
        {
			soundfxSource.clip = clip;
            soundfxSource.Play();
        }
        else if (clip != null)
        {
            AudioSource.PlayClipAtPoint(clip, soundfxSource.transform.position, soundfxSource.volume);
        }		
    }
	
	public void PlaySound(string clipName)
	{
		PlaySound(clipName, true);	
	}
    
	public void PlaySound(string clipName, bool playDefault)
	{	
		// A name that resolves to no clip plays nothing, not even the default sound.
		AudioClip clip = GetSound(clipName);
		if (clip != null) {
			PlaySound(clip);
		}
	}
	
	public void PlayClip(AudioClip clip)
	{	
		if (clip != null) {
			PlaySound(clip);
		}
	}
	
	public IEnumerator PlaySoundWithDelay(string clipName, bool playDefault, float delay)
	{
		yield return new WaitForSeconds (delay);
		PlaySound(clipName, playDefault);
	}
	
	public AudioClip GetSound(string clipName)
    {
		// Empty names and calls made before Startup return null.
		if(clipName == string.Empty || SoundBank == null){
			return null;	
		}
		
		AudioClip clip = null;
        if (SoundBank.ContainsKey(clipName))
        {
            clip = SoundBank[clipName];
        }
        else if(clipName != null)
        {
			// On a cache miss, "SFX/countdown" loads "Audio/SFX/countdown". A missing clip is not
			// cached, so each later request loads and logs again, and the cached entry is an
			// instantiated copy of the Resources asset.
			var sound = Resources.Load<AudioClip>("Audio/"+clipName);
			
			if(sound == null){
				Debug.Log("Missing sound: " + clipName);	
				return null;
			}
			
			clip = Instantiate<AudioClip>(sound);
            SoundBank[clipName] = clip;
        }
		return clip;
	}
	
	public void PlaySoundDefault()
	{
		if(DefaultSound == null) return;
		PlaySound(DefaultSound);
	}
	
	/// <summary>
	/// Stops only when soundfxSource is playing the cached clip for that name; copies started
	/// through PlayClipAtPoint or PlayClipAt keep playing.
	/// </summary>
	public void StopSound (string clipName)
	{
		if (!soundfxSource.isPlaying)
			return;
		if (SoundBank.ContainsKey(clipName) 
			&& soundfxSource.clip == SoundBank[clipName])
			soundfxSource.Stop ();
	}
	
	/// <summary>
	/// Random.Range excludes the upper bound, so range 4 gives a suffix from 1 to 3, e.g.
	/// "SFX/build" becomes "SFX/build_2". A null name yields an empty string, which GetSound treats
	/// as no clip.
	/// </summary>
	public string RandomizeClip(string clipName, int range)
	{	
		string randomName = string.Empty;
		
		if(clipName != null){
			randomName = clipName + "_" + UnityEngine.Random.Range(1, range);
		}
		
		return randomName;
	}
}
