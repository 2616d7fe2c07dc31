/*
 * UI button for one worker slot. Populate shows a filled slot, either empty or with the worker's
 * portrait. Each frame after that, the worker's action progress drives a fill image.
 */
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class WorkerButton : MonoBehaviour {

	[SerializeField]
	private GameObject lockedSlot;
	[SerializeField]
	private GameObject filledSlot;
	[SerializeField]
	private Image portrait;
	[SerializeField]
	private Image progress;
	private int? slotIndex = null;
	private ServiceHeroData workerData;

	public int SlotIndex {
		// Reading SlotIndex before it is assigned throws, since the nullable has no value.
		get { return slotIndex.Value; }
		set { slotIndex = value; }
	}

	public void Populate(ServiceHeroData worker) {

		this.workerData = worker;

		gameObject.SetActive(true);
		lockedSlot.SetActive(false);

		filledSlot.SetActive(true);

		// A null worker shows an empty filled slot with portrait and progress hidden.
		if (worker == null) {
			portrait.enabled = false;
			progress.enabled = false;
		} else {
			// Loaded asynchronously by sprite name plus "_portrait"; both images appear only once
			// the callback delivers the sprite.
			SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitPortrait(worker.Sprite + "_portrait", (Sprite sprite) => {
				portrait.enabled = true;
				progress.enabled = true;
				portrait.sprite = sprite;
			}, 1000);
		}
	}
	
	#region MonoBehaviour
	
	private void Update() {
		if (workerData == null) {
			return;
		}
		// Copies the worker's progress into the fill amount every frame.
		progress.fillAmount = workerData.actionProgress;
	}
	
	#endregion
}
