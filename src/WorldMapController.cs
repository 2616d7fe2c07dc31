using System;
using System.Collections.Generic;
using DorvaDex;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

/// <summary>
/// The scrolling world map of the WorldMap scene. It shows one location at a time (the village, the
/// event location or another hub location; the level gate is MapNavButton's), populates the action
/// nodes of that location, and holds the worker selection that assigns survivors to action and
/// event generator slots.
/// </summary>
public class WorldMapController : SynapseBehaviourSingleton<WorldMapController>
{
	const int kVillageLocationID = 1;
	const float kTranslateTime = 1f;
	const string kVisitedLocationKey = "visited_location:";

	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private GameObject workerSelectionRoot;
	[SerializeField] private WorkerInfoBox workerInfoTemplate;
	[SerializeField] private ActionInfoBox actionInfoBox;

	/// <summary>
	/// True while the event location is shown.
	/// </summary>
	public bool isEventScene;

	private ServiceWorldLocationData currentLocationData;
	private WorldMapLocation[] locations;
	private List<WorkerInfoBox> workerInfoBoxes = new List<WorkerInfoBox>();

	public ScrollRect ScrollRect { get { return scrollRect; } }
	public ServiceWorldLocationData CurrentLocationData { get { return currentLocationData; } }

	/// <summary>
	/// Survivors work generators here rather than actions, as they do in the event location.
	/// </summary>
	public bool IsGeneratorScene { get { return isEventScene; } }

	/// <summary>
	/// The map opens on the village.
	/// </summary>
	protected override void OnAwake()
	{
		locations = FindObjectsOfType<WorldMapLocation>();
		workerSelectionRoot.SetActive(false);
		workerInfoTemplate.gameObject.SetActive(false);
		ShowLocation(Managers.World.GetLocationByID(kVillageLocationID));
	}

	/// <summary>
	/// Action nodes are populated before their first Update, which reads their action. The town's
	/// ascension statue is put up once the map is in place.
	/// </summary>
	void Start()
	{
		RefreshNodes();
		if (TownController.HasInstance)
		{
			TownController.Instance.CheckAscendUnlock();
		}
	}

	#region Locations
	/// <summary>
	/// Shows the location and its nodes; the HUD takes the location's currency and nav state. The
	/// callback runs once the location is shown.
	/// </summary>
	public void TransitionToScene(ServiceWorldLocationData location, Action callback = null)
	{
		ShowLocation(location);
		RefreshNodes();

		// The HUD's refresh also tells everything that the location changed.
		if (MainHUDController.HasInstance)
		{
			MainHUDController.Instance.ForceUpdate();
			MainHUDController.Instance.SetCurrencyItem(location.currencyItemID);
		}

		if (callback != null)
		{
			callback();
		}
	}

	private void ShowLocation(ServiceWorldLocationData location)
	{
		currentLocationData = location;
		isEventScene = location.IsEventLocation;
		foreach (WorldMapLocation mapLocation in locations)
		{
			mapLocation.gameObject.SetActive(mapLocation.LocationID == location.ID);
		}

		PlayerPrefs.SetInt(kVisitedLocationKey + location.ID, 1);
	}

	/// <summary>
	/// Null when the map has no such location.
	/// </summary>
	public WorldMapLocation GetLocation(int locationID)
	{
		return Array.Find(locations, location => location.LocationID == locationID);
	}

	/// <summary>
	/// A location counts as visited on this device once it has been shown.
	/// </summary>
	public bool HasVisitedLocation(int locationID)
	{
		return PlayerPrefs.GetInt(kVisitedLocationKey + locationID, 0) == 1;
	}

	/// <summary>
	/// Each action node of the shown location is populated with the action whose location node is
	/// named like it; newWorker, if one of its workers, runs in to its slot.
	/// </summary>
	public void RefreshNodes(ServiceHeroData newWorker = null)
	{
		List<ServiceActionData> actions = Managers.Action.GetActionsForLocation(currentLocationData.ID);
		foreach (ActionController node in FindObjectsOfType<ActionController>())
		{
			ServiceActionData action = actions.Find(a => a.locationNode == node.name);
			if (action != null)
			{
				node.Populate(action, newWorker);
			}
		}
	}
	#endregion

	#region Scrolling
	/// <summary>
	/// Missions hide the map; the HUD waits for it to be on again.
	/// </summary>
	public void TurnOn()
	{
		scrollRect.gameObject.SetActive(true);
	}

	public void TurnOff()
	{
		scrollRect.gameObject.SetActive(false);
	}

	public void EnableScrollingInput(bool isEnabled)
	{
		scrollRect.enabled = isEnabled;
	}

	/// <summary>
	/// Scrolls the map until the target is in the middle of the view.
	/// </summary>
	public void OnTranslateToTransform(Transform target)
	{
		scrollRect.ScrollToTransform(target, kTranslateTime, iTween.EaseType.easeInOutQuad);
	}
	#endregion

	#region Worker selection
	/// <summary>
	/// The action's info box (its rewards, its workers or its unlock price, and its location with
	/// the workers in their slots) heads the cards. The picked survivor takes the action's slot,
	/// moving out of any other, and runs in; while the info box asks for the unlock (its price or an
	/// upgrade), a pick places no one.
	/// </summary>
	public void ShowWorkerSelection(ActionController actionController, int slot)
	{
		ServiceActionData action = actionController.ActionData;
		WorkerInfoBox.ActionModifier = true;
		ShowWorkerSelection(null, worker =>
		{
			if ((action.unlockCost > 0 && action.Level == 0) || Managers.Action.IsLockedByUpgrade(action))
			{
				return;
			}
			Managers.Action.RemoveWorker(action.ID, slot);
			worker.WorkerActionID = action.ID;
			worker.WorkerActionSlot = slot;
			RefreshNodes(worker);
		});
		actionInfoBox.Populate(action, actionInfoBox.GetComponentInChildren<ActionLocationController>());
	}

	/// <summary>
	/// The picked survivor takes the event generator's slot (WorkerSlotsBox); the cards show the
	/// generator each one works.
	/// </summary>
	public void ShowWorkerSelection(int generatorID, int slot)
	{
		ServiceEventData eventData = Managers.Events.GetEventByID(Managers.Generator.GetGenerator(generatorID).EventID);
		WorkerInfoBox.ActionModifier = false;
		actionInfoBox.gameObject.SetActive(false);
		ShowWorkerSelection(eventData, worker =>
		{
			eventData.RemoveWorker(generatorID, slot);
			eventData.PlaceWorker(worker.ID, generatorID, slot);
			Messenger.Broadcast("GENERATOR_DATA_UPDATED");
		});
	}

	/// <summary>
	/// One card per unlocked survivor, named after it; cards are reused across openings.
	/// </summary>
	private void ShowWorkerSelection(ServiceEventData eventData, Action<ServiceHeroData> onSelect)
	{
		workerSelectionRoot.SetActive(true);
		workerInfoTemplate.gameObject.SetActive(true);

		List<ServiceHeroData> workers = Managers.Hero.GetUnlockedHeroes();
		int i = 0;
		for (; i < workers.Count; i++)
		{
			if (i >= workerInfoBoxes.Count)
			{
				WorkerInfoBox box = Instantiate(workerInfoTemplate);
				box.transform.SetParent(workerSelectionRoot.transform);
				box.transform.Identity();
				workerInfoBoxes.Add(box);
			}

			workerInfoBoxes[i].name = workers[i].Name;
			workerInfoBoxes[i].Populate(workers[i]);
			if (eventData != null)
			{
				workerInfoBoxes[i].SetGeneratorInfo(eventData.GetAssignedGenerator(workers[i].ID));
			}
		}

		for (; i < workerInfoBoxes.Count; i++)
		{
			workerInfoBoxes[i].gameObject.SetActive(false);
		}

		workerInfoTemplate.gameObject.SetActive(false);

		WorkerInfoBox.OnSelectWorkerCallback = worker =>
		{
			CloseWorkerSelection();
			Managers.Save.MarkDirty();
			onSelect(worker);
		};
	}

	public void CloseWorkerSelection()
	{
		workerSelectionRoot.SetActive(false);
		WorkerInfoBox.OnSelectWorkerCallback = null;
	}
	#endregion
}
