using UnityEngine;
using CalveLor;

/// <summary>
/// The picture of an action's location in its info box: the hero models standing in the action's
/// worker slots.
/// </summary>
public class ActionLocationController : MonoBehaviour
{
	[SerializeField] private Transform[] workerSlots;
	[SerializeField] private Transform spawnPoint;

	/// <summary>
	/// The model replaces whatever stood in the slot.
	/// </summary>
	public void ShowHeroModel(int slot, Transform model)
	{
		workerSlots[slot].DestroyChildren();
		model.SetParent(workerSlots[slot]);
		model.Identity();
	}

	/// <summary>
	/// A newly assigned hero runs in from the spawn point.
	/// </summary>
	public void ShowHeroModelRunIn(int slot, Transform model)
	{
		ShowHeroModel(slot, model);
		model.position = spawnPoint.position;

		WorkerController worker = model.GetComponentInChildren<WorkerController>();
		worker.enabled = true;
		worker.MoveToZero(workerSlots[slot], true);
	}
}
