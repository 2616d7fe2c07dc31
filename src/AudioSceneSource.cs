/*
 * Registers its AudioSource with the audio manager while enabled, so it takes the effects volume
 * on registration and follows the sound mute flag.
 */
using UnityEngine;

public class AudioSceneSource : MonoBehaviour {
	public void OnEnable()
	{
		Managers.Audio.AddSceneSource(this.GetComponent<AudioSource>());
	}
	
	public void OnDisable()
	{
		Managers.Audio.RemoveSceneSource(this.GetComponent<AudioSource>());
	}
}
