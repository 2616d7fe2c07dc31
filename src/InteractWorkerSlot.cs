/*
 * Worker slot interaction target; its item anchor falls back to the animator's transform, and
 * workers face the animator.
 */
using UnityEngine;

public class InteractWorkerSlot : InteractSpriteRenderer {
	
	public Animator activeObject;
	[SerializeField]
	private ActionController controller;
	public Transform itemSlot;

	private void Awake() {
		if (itemSlot == null && activeObject != null) itemSlot = activeObject.transform;
	}

	public bool WorkerShouldFaceRight {
		// Defaults to right when no animator is set.
		get { return activeObject == null ? true : activeObject.transform.position.x > transform.position.x; }
	}

	public void TriggerAnimation(string trigger) {
		// Asks parent objects to play action audio, then fires the animator's "hit" trigger if one
		// exists.
		SendMessageUpwards("PlayActionAudio");
		if(activeObject != null) {
			activeObject.SetTrigger("hit");
		}
	}
}
