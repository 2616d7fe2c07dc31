using System.Collections.Generic;
using UnityEngine;
using CalveLor;

/// <summary>
/// The worker slots of an event generator in its indicator popup: one portrait per slot with the
/// survivor placed there. A tapped slot opens the worker selection for it.
/// </summary>
public class WorkerSlotsBox : MonoBehaviour
{
	[SerializeField] private WorkerButton slotTemplate;
	[SerializeField] private GameObject slotsRoot;
	[SerializeField] private GameObject lockedRoot;

	private int generatorID;
	private List<WorkerButton> slots = new List<WorkerButton>();

	void OnEnable()
	{
		Messenger.AddListener("GENERATOR_DATA_UPDATED", Refresh);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("GENERATOR_DATA_UPDATED", Refresh);
	}

	/// <summary>
	/// A generator not built yet shows the locked note instead of its slots.
	/// </summary>
	public void Show(bool isVisible, bool isBuilt)
	{
		gameObject.SetActive(isVisible);
		slotsRoot.SetActive(isBuilt);
		lockedRoot.SetActive(!isBuilt);
	}

	/// <summary>
	/// The slot count is the worker slot count of the config; slots are reused across generators.
	/// </summary>
	public void Populate(int generatorID)
	{
		this.generatorID = generatorID;
		ServiceEventData eventData = Managers.Events.GetEventByID(Managers.Generator.GetGenerator(generatorID).EventID);
		List<ServiceEventWorkerPlacementData> placements = eventData.GetWorkersForGenerator(generatorID);

		slotTemplate.gameObject.SetActive(true);
		int i = 0;
		for (; i < ActionManager.DefaultWorkerSlotCount; i++)
		{
			if (i >= slots.Count)
			{
				WorkerButton slot = Instantiate(slotTemplate);
				slot.transform.SetParent(slotTemplate.transform.parent);
				slot.transform.Identity();
				slot.SlotIndex = i;
				slots.Add(slot);
			}

			ServiceEventWorkerPlacementData placement = placements.Find(p => p.slotID == slots[i].SlotIndex);
			slots[i].Populate(placement != null ? Managers.Hero.GetHero(placement.heroID) : null);
		}

		for (; i < slots.Count; i++)
		{
			slots[i].gameObject.SetActive(false);
		}

		slotTemplate.gameObject.SetActive(false);
	}

	private void Refresh()
	{
		if (generatorID > 0)
		{
			Populate(generatorID);
		}
	}

	/// <summary>
	/// Called by a slot's button.
	/// </summary>
	public void OnTapWorkerSlot(WorkerButton slot)
	{
		WorldMapController.Instance.ShowWorkerSelection(generatorID, slot.SlotIndex);
	}
}
