/*
 * When enabled with an ambient clip set, sets music dimming from the flag and plays the clip;
 * without a clip nothing changes.
 */
using UnityEngine;

public class EnvironmentController : MonoBehaviour {

	[SerializeField]
	private AudioClip amibient;
	[SerializeField]
	private bool dimMusic = false;
	
	private void OnEnable() {
		if (amibient != null) {
			if (dimMusic) {
				Managers.Audio.DimMusic();
			} else {
				Managers.Audio.UnDimMusic();
			}
			
			Managers.Audio.PlayAmbient(amibient);
		}
	}
}
