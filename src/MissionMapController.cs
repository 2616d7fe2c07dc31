/*
 * Runs one timed exploration mission from start to exit. BeginMission resets state, builds a
 * MissionHero for each selected hero and calls PopulateScene. PopulateScene broadcasts a location
 * transition, and the callback it passes starts LoadScreen, which loads the node prefabs and the
 * mission scene. Once StartMissionTrigger clears isLoading, Update counts down the mission time,
 * moves to the next node when accumulated damage reaches its Health, and ends the mission on
 * success or timeout. Node prefabs are pooled by name and placed into the scene's ActionSlot
 * transforms as the environment scrolls left. EndMission awards the items and opens the outcome
 * popup, whose callback reports the result and calls ExitMission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CalveLor;

public class MissionMapController : SynapseBehaviourSingleton<MissionMapController> {
	[SerializeField]
	private MissionHUDController missionHUDController;
	[SerializeField]
	private FloatingTextGeneric combatText;
	[SerializeField]
	private GameObject completeNodeVFX;
	/// <summary>
	/// Node-completion effects spawned in NextNode; destroyed in BeginMission and ExitMission.
	/// </summary>
	private List<GameObject> VFXs = new List<GameObject>();
	[SerializeField]
	private LevelUpRewardItem ItemTemplate;

	private Transform environmentRoot;

	[SerializeField]
	private Transform nodesRoot;

	public bool IsActive() {
		return active;
	}

	private GameObject backgroundPrefab;

	/// <summary>
	/// The component starts disabled so Update does not run until BeginMission enables it.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();
		missionHUDController.gameObject.SetActive(false);
		this.enabled = false;
	}

	/// <summary>
	/// Set true in BeginMission and cleared only in ExitMission, so it stays true while the outcome
	/// popup is open.
	/// </summary>
	private bool active = false;
	private ServiceMissionData currentMission;
	private MissionHero[] heroes;

	[SerializeField]
	private GameObject burstProjectile;
	[SerializeField]
	private GameObject burstTarget;
	[SerializeField]
	private GameObject burstBreak;
	[SerializeField]
	private GameObject teamworkTarget;
	[SerializeField]
	private GameObject survivalistTarget;
	[SerializeField]
	private GameObject prospectorTarget;

	private List<GameObject> teamworkTargets = new List<GameObject>();
	private List<GameObject> survivalistTargets = new List<GameObject>();

	/// <summary>
	/// Item ID to the amount earned from the nodes cleared so far; AwardEarnedItems grants it on
	/// both success and failure.
	/// </summary>
	private Dictionary<int, double> earnedItems = new Dictionary<int, double>();

	private int currentNodeIndex;

	/// <summary>
	/// Returns null once every node is cleared; Update treats null as mission success.
	/// </summary>
	private ServiceMissionNodeData CurrentNode {
		get {
			return currentNodeIndex < currentMission.Nodes.Count ? currentMission.Nodes[currentNodeIndex] : null;
		}
	}

	private float currentNodeDamage;
	private float missionTimer;
	public float MissionTime {
		get { return missionTimer; }
	}

	private float missionTimeRemaining;
	/// <summary>
	/// While above zero, elapsed time is taken from this instead of from missionTimeRemaining.
	/// </summary>
	private float timeFreezeTimeRemaining;

	/// <summary>
	/// Slot transforms tagged ActionSlot in the loaded mission scene; SetupNodes sorts them left to
	/// right.
	/// </summary>
	private List<Transform> nodeSlots = new List<Transform>();
	/// <summary>
	/// Parallel to currentMission.Nodes: entry i holds the pooled Transform placed for node i, or
	/// null if it has not been placed yet.
	/// </summary>
	private List<Transform> nodeObjects = new List<Transform>();
	
	/// <summary>
	/// Keyed by node prefab name. Element 0 is the loaded asset, used only as a template, and later
	/// elements are its instances. A null value marks a load that is still pending.
	/// </summary>
	private Dictionary<string, List<Transform>> actionNodePool = new Dictionary<string, List<Transform>>();

	private ActionNode currentAction;

	[SerializeField]
	private UnityEngine.UI.Button earnManaButton;

	private bool isPaused;
	[SerializeField]
	private GameObject PausePrefab;
	[SerializeField]
	private GameObject CountdownPrefab;
	[SerializeField]
	private CanvasGroup PauseGroup;
	/// <summary>
	/// True from BeginMission until StartMissionTrigger; it keeps the timers frozen and makes
	/// RequestQuit do nothing.
	/// </summary>
	private bool isLoading;

	[SerializeField]
	private GameObject quitConfirmation;

	/// <summary>
	/// Scene currently loaded for missions, empty until the first load; a later mission with the
	/// same asset name reuses it.
	/// </summary>
	private string loadedMissionSceneName = string.Empty;

	/// <summary>
	/// The state reset must come before PopulateScene, because LoadScreen reads heroes,
	/// currentMission and nodeObjects.
	/// </summary>
	public void BeginMission(ServiceMissionData mission) {
		isLoading = true;
		isPaused = false;
		CountdownPrefab.SetActive(false);
		PausePrefab.SetActive(false);
		quitConfirmation.SetActive(false);

		earnManaButton.enabled = true;

		earnedItems.Clear();
		
		currentMission = mission;

		foreach (var vfx in VFXs) {
			Destroy(vfx);
		}
		VFXs.Clear();

		List<ServiceHeroData> heroDatas = Managers.Missions.GetSelectedHeroes();
		heroes = new MissionHero[heroDatas.Count];
		for (int i = 0; i < heroDatas.Count; i++) {
			heroes[i] = new MissionHero(heroDatas[i]);
		}
		missionHUDController.SetSkills(heroes);
		Managers.Missions.StartMission(mission.ID, heroDatas);

		missionTimer = 0;
		missionTimeRemaining = Managers.Missions.ExploreMissionDuration;
		timeFreezeTimeRemaining = 0;
		currentNodeIndex = 0;
		currentNodeDamage = 0;

		// Filled with nulls so SetupNodes and ExitMission can index by node number before any node
		// is placed.
		nodeObjects = new List<Transform>(currentMission.Nodes.Count);
		for (int i = 0; i < currentMission.Nodes.Count; i++) {
			nodeObjects.Add(null);
		}

		var location = Managers.World.GetLocationByID(mission.Location);

		// Update runs from here on, but the timers do not advance while isLoading is set.
		this.enabled = true;
		active = true;

		PopulateScene(location);
	}

	/// <summary>
	/// Accumulated damage is compared with the node's Health on the next Update.
	/// </summary>
	public void DoDamageToNode(int damage) {
		currentNodeDamage += damage;
	}

	/// <summary>
	/// Location 1, or any event location, is handed to the world map and the mission HUD is hidden.
	/// Any other location turns the world map off and shows the mission HUD. The callback is
	/// forwarded only in the first case.
	/// </summary>
	private void TransitionToScene(ServiceWorldLocationData location, System.Action callback = null) {
		if (location.ID == 1 || location.IsEventLocation) {
			WorldMapController.Instance.TurnOn();
			WorldMapController.Instance.TransitionToScene(location, callback);
			missionHUDController.gameObject.SetActive(false);
			MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.Village, false);
		} else {
			WorldMapController.Instance.TurnOff();
			missionHUDController.gameObject.SetActive(true);
			MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.None, false);
		}
	}

	/// <summary>
	/// Pauses quests and shows the PauseGroup overlay for the duration of the load. A previously
	/// loaded mission scene is unloaded only when the new mission uses a different scene asset.
	/// </summary>
	private void PopulateScene(ServiceWorldLocationData location) {
		Managers.Quests.Pause(true);

		PauseGroup.gameObject.SetActive(true);

		if (loadedMissionSceneName != location.mission.assetName && !string.IsNullOrEmpty(loadedMissionSceneName)) {
			SceneManager.UnloadScene(loadedMissionSceneName);
		}
		// The listener receives a function taking a callback; calling it starts LoadScreen, which
		// invokes that callback once the scene is set up.
		Messenger<System.Action<System.Action>>.Broadcast("LOCATION_TRANSITION", (shownCallback) =>
		{
			StartCoroutine(LoadScreen(location, shownCallback));
		});
	}

	private IEnumerator LoadScreen(ServiceWorldLocationData location, System.Action sceneTransitionCompleteCallback) {
		AbstractManagers.AssetBundles.loadBundle(4100, false, false);
		while (!AbstractManagers.AssetBundles.isBundleLoaded(4100)) {
			yield return null;
		}

		Managers.Audio.PlayMusic("cc_explore_v2");

		int nodesCount = actionNodePool.Count;
		for (int i = 0; i < currentMission.Nodes.Count; i++ ) {
			var key = currentMission.Nodes[i].NodeName;
			// A null placeholder is added before the asynchronous load so a name used by several
			// nodes loads once, and so the wait loop below sees the entry as pending. The load
			// callback stores the result under the asset's own name, so that name must match the
			// node's NodeName.
			if (!actionNodePool.ContainsKey(key)) {
				nodesCount++;
				actionNodePool.Add(key, null);
				AssetManager.Instance.LoadAsset<GameObject>(key, 4100, n =>
				{
					actionNodePool[n.name] = new List<Transform>() { n.transform };
				});
			}
		}

		// Polls each frame until every pool entry is non-null, yielding at least one frame even
		// when all entries are already loaded.
		bool nodesReady = false;
		while(!nodesReady) {
			nodesReady = true;
			foreach (var pair in actionNodePool)
			{
				if (pair.Value == null) {
					nodesReady = false;
					break;
				}
			}
			yield return null;
		}

		if (loadedMissionSceneName != location.mission.assetName) {
			AbstractManagers.AssetBundles.loadBundle(location.mission.assetBundleID, false, false);
			yield return AbstractManagers.AssetBundles.LoadScene(location.mission.assetName,
				location.mission.assetBundleID, true);

			yield return null; // wait for it to finish

			var sceneToLoad = SceneManager.GetSceneByName(location.mission.assetName);

			if (sceneToLoad.isLoaded) {
				loadedMissionSceneName = location.mission.assetName;
				// nodesRoot is hidden so that node objects parked under it do not render.
				environmentRoot = GameObject.Find("/Environment").transform;
				nodesRoot.gameObject.SetActive(false);
				nodeSlots.Clear();

				GameObject[] slots = GameObject.FindGameObjectsWithTag("ActionSlot");
				foreach (var slot in slots) {
					nodeSlots.Add(slot.transform);
				}
			}
		} else {
			// Same scene as before: re-enable the environment and clear the offset left by earlier
			// scrolling.
			environmentRoot.gameObject.SetActive(true);
			environmentRoot.position = Vector3.zero;
		}

		missionHUDController.ProgressBar.Initialize(currentMission.Nodes.Count, 0);

		TransitionToScene(location);

		if (sceneTransitionCompleteCallback != null) {
			sceneTransitionCompleteCallback();
		}
			
		Managers.Quests.Pause(false);

		// skip first frame to make sure os positions get fixed in the scene game objects after overlays update
		if (!string.IsNullOrEmpty(loadedMissionSceneName)) {
			// Nodes are placed with initialSetup, then the environment is shifted so the first
			// node lines up with the camera. For example, a node at x 500 with the camera at x 0
			// moves the environment left by 500.
			yield return null;

			SetupNodes(true);

			currentAction = nodeObjects[0].GetComponent<ActionNode>();
			environmentRoot.Translate(Vector3.left * (currentAction.transform.position.x - Camera.main.transform.position.x));
		}

		missionHUDController.ProgressBar.Initialize(currentMission.Nodes.Count, 0);

		// Hero i is loaded at index i of the first action node.
		for (int i = 0; i < heroes.Length; i++) {
			heroes[i].LoadUnitModel(currentAction, i);
		}

		// Loading ends with the countdown shown, and the timer stays frozen until
		// StartMissionTrigger runs.
		CountdownPrefab.SetActive(true);
		PausePrefab.SetActive(false);
	}

	/// <summary>
	/// Clearing isLoading here starts the countdown in Update. Hero i uses workerSlots[i], so the
	/// first action node needs at least as many worker slots as there are heroes. An animator that
	/// lacks the action's state plays Hit instead.
	/// </summary>
	public void StartMissionTrigger() {
		PauseGroup.gameObject.SetActive(false);

		CountdownPrefab.SetActive(false);

		isLoading = false;
		for (int i = 0; i < heroes.Length; i++)
		{
			WorkerController controller = currentAction
				.workerSlots[i]
				.GetComponentInChildren<WorkerController>();
			controller.SetAnimationType(currentAction.actionAnimation);
		
			var charAnimator = heroes[i].Obj.GetComponentInChildren<Animator>();
			if (charAnimator.HasState(0, Animator.StringToHash(currentAction.actionAnimation))) {
				charAnimator.CrossFade(currentAction.actionAnimation, 0);
			} else {
				charAnimator.CrossFade("Hit", 0);
			}
		}
	}

	public void CountdownSFX() {
		Managers.Audio.PlaySound("SFX/countdown");
	}

	public void MoveWorker(WorkerController worker, InteractWorkerSlot slot) {
		worker.MoveToZero(slot.transform, slot.WorkerShouldFaceRight);
	}

	/// <summary>
	/// Disabling the component stops Update, which would otherwise call EndMission again on every
	/// frame. Items are granted now, before the popup opens.
	/// </summary>
	public void EndMission(bool wasCompleted) {
		foreach (var t in survivalistTargets) {
			Destroy(t);
		}

		foreach (var t in teamworkTargets) {
			Destroy(t);
		}

		teamworkTargets.Clear();
		survivalistTargets.Clear();

		earnManaButton.enabled = false;
		this.enabled = false;
		for (int i = 0; i < heroes.Length; i++)
		{
			heroes[i].Obj.GetComponentInChildren<Animator>().CrossFade("Idle", 0);
		}

		Managers.Audio.DoAmbientFade();

		if (wasCompleted) {
			Managers.Audio.PlaySound("SFX/explore_win");
		} else {
			Managers.Audio.PlaySound("SFX/lose_match");
		}
			
		missionHUDController.TimerText.text = wasCompleted ? "Complete!" : string.Format("<color=red>{0:F1}s left", 0);

		missionHUDController.MissionEnded();
		
		AwardEarnedItems();

		var popup = ResourcePopup.StaticLoadAndOpenPopup<MissionOutcomePopup>();
		// Sums ItemAmount per item over all nodes, giving the full possible reward. For example,
		// nodes (item 5, 10), (item 5, 4) and (item 7, 2) give {5: 14, 7: 2}.
		Dictionary<int, double> actualRewards = new Dictionary<int, double>();
		for (int i = 0; i < currentMission.Nodes.Count; i++) {
			var node = currentMission.Nodes[i];
			if (actualRewards.ContainsKey(node.ItemID)) {
				actualRewards[node.ItemID] = actualRewards[node.ItemID] + node.ItemAmount;
			} else {
				actualRewards.Add(node.ItemID, node.ItemAmount);
			}
		}
		popup.Populate(wasCompleted, earnedItems, actualRewards, () => {
			var data = new JSONObject();
			// Win is reported from node progress alone, not from wasCompleted: 1 only if every
			// node was cleared.
			data.AddField("win", currentNodeIndex < currentMission.Nodes.Count ? 0 : 1);
			Managers.Missions.EndMission(currentMission.ID, data);
				
			Managers.Audio.PlayMusic("castaway_game_play");
			ExitMission();
		});
	}

	public void Pause() {
		Pause(true);
	}

	/// <summary>
	/// Each hero animator's speed is saved before it is set to 0. The ContainsKey check keeps a
	/// second Pause call from saving 0 over the real speed. Pause(false) freezes play without
	/// showing the pause overlay, as RequestQuit does.
	/// </summary>
	public void Pause(bool showPauseGroup)
	{
		Managers.Audio.PauseMusic();
		isPaused = true;
		PauseGroup.gameObject.SetActive(showPauseGroup);
		CountdownPrefab.SetActive(false);
		PausePrefab.SetActive(showPauseGroup);

		for (int i = 0; i < heroes.Length; i++)
		{
			Animator animator = heroes[i].Obj.GetComponentInChildren<Animator>();
			if (animator != null && !pausedAnimators.ContainsKey(animator))
			{
				pausedAnimators.Add(animator, animator.speed);
				animator.speed = 0.0f;
			}
		}

		iTween.Pause();
	}

	/// <summary>
	/// Music resumes on every call, but animators and iTween are restored only when the game was
	/// paused. Animators destroyed in the meantime are skipped.
	/// </summary>
	public void UnPause()
	{
		Managers.Audio.ResumeMusic();
		if (isPaused)
		{
			isPaused = false;
			this.PauseGroup.gameObject.SetActive(false);
			this.PausePrefab.SetActive(false);

			foreach (KeyValuePair<Animator, float> kvp in pausedAnimators)
			{
				if (kvp.Key != null)
				{
					kvp.Key.speed = kvp.Value;
				}
			}

			pausedAnimators.Clear();
			iTween.Resume();
		}
	}

	private Dictionary<Animator, float> pausedAnimators = new Dictionary<Animator, float>();
	/// <summary>
	/// Builds one "Name: amount" line for each earned item.
	/// </summary>
	private string GetEarnedItemsText() {
		int i = 0;
		string[] strs = new string[earnedItems.Count];
		foreach (var kvp in earnedItems) {
			strs[i++] = string.Format("{0}: {1}", Managers.Item.GetItemData(kvp.Key).Name, kvp.Value);
		}

		return string.Join("\n", strs);
	}

	private void AwardEarnedItems() {
		foreach (var kvp in earnedItems) {
			Managers.Item.AddUserItem(kvp.Key, kvp.Value);
		}
	}

	/// <summary>
	/// Node objects are moved back under nodesRoot so they outlive the disabled environment and can
	/// be reused by the next mission. Hero objects are destroyed, and control returns to location
	/// 1.
	/// </summary>
	public void ExitMission() {
		if (environmentRoot != null) {
			environmentRoot.gameObject.SetActive(false);
		}

		for (int i = 0; i < nodeObjects.Count; i++) {
			if (nodeObjects[i] != null) {
				nodeObjects[i].parent = nodesRoot;
			}
		}

		for (int i = 0; i < heroes.Length; i++)
		{
			Destroy(heroes[i].Obj);
		}

		foreach (var vfx in VFXs) {
			Destroy(vfx);
		}
		VFXs.Clear();

		active = false;

		TransitionToScene(Managers.World.GetLocationByID(1));
	
		MainHUDController.Instance.OnTapNavMap();
	}

	private void Update() {
		if (!isPaused && !isLoading) {
			// While a freeze is active it absorbs the elapsed time, and any overshoot is charged
			// to the countdown. For example, with a freeze of 0.05 and a deltaTime of 0.1 the
			// freeze reaches -0.05, so only 0.05 is removed from missionTimeRemaining.
			// missionTimer always advances.
			if (timeFreezeTimeRemaining > 0) {
				timeFreezeTimeRemaining -= Time.deltaTime;
				if (timeFreezeTimeRemaining < 0) {
					missionTimeRemaining += timeFreezeTimeRemaining;
					timeFreezeTimeRemaining = 0;
				}
				missionTimer += Time.deltaTime;
			} else {
				missionTimeRemaining -= Time.deltaTime;
				missionTimer += Time.deltaTime;
			}
		}

		// At most one node is cleared per frame. NextNode resets the damage to 0, so any excess
		// damage is dropped.
		if (currentNodeDamage >= CurrentNode.Health) {
			NextNode();
		}

		// Success is checked before timeout, so clearing the last node on the same frame the time
		// runs out still wins.
		if (CurrentNode == null) {
			EndMission(true);
		} else if (missionTimeRemaining <= 0) {
			EndMission(false);
		} else {
			missionHUDController.TimerText.text = string.Format("{0:F1}s left", missionTimeRemaining);
			// The fraction of health left: a node with Health 200 and 50 damage gives 0.75. The
			// red fill catches up 0.1 seconds later through a coroutine started on every frame.
			missionHUDController.Fill.fillAmount = (CurrentNode.Health - currentNodeDamage) / CurrentNode.Health;
			StartCoroutine(UpdatedRedFill((CurrentNode.Health - currentNodeDamage) / CurrentNode.Health));
			missionHUDController.NodeHealthText.text = (CurrentNode.Health - currentNodeDamage).ToString("N0") + "/" + CurrentNode.Health;
			missionHUDController.ProgressBar.SetProgressFill(missionHUDController.Fill.fillAmount);
		}
	}

	private IEnumerator UpdatedRedFill(float amount) {
		yield return new WaitForSeconds(0.1f);
		missionHUDController.RedFill.fillAmount = amount;
	}
		
	/// <summary>
	/// Sorts the slots left to right and picks the first slot right of the camera; on initial setup
	/// it picks the one after that. With slots at x -100, 200, 500 and 900 and the camera at 0,
	/// index 1 is found and initial setup uses index 2. Cleared nodes whose slot is off screen are
	/// parked under nodesRoot. From the current node on, nodes fill consecutive slots until the
	/// slots run out or a slot off screen has been filled.
	/// </summary>
	private void SetupNodes(bool initialSetup = false) {
		nodeSlots.Sort((Transform a, Transform b) => {
			return a.position.x.CompareTo(b.position.x);
		});

		int nextSlot = -1;
		for (int i = 0; i < nodeSlots.Count; i++) {
			float distFromCam = nodeSlots[i].position.x - Camera.main.transform.position.x;
			if (distFromCam <= 0) {
				continue;
			}
			if (nextSlot < 0) {
				nextSlot = i;
				if (initialSetup) {
					nextSlot++;
				}
				break;
			}
		}

		for (int i = 0; i < currentNodeIndex; i++) {
			if (nodeObjects[i] == null) {
				continue;
			}
			if (!IsOnScreen(nodeObjects[i].parent)) {
				nodeObjects[i].parent = nodesRoot;
				nodeObjects[i].localPosition = Vector3.zero;
			}
		}

		for (int i = currentNodeIndex; i < nodeObjects.Count; i++) {
			if (nextSlot >= nodeSlots.Count) {
				break;
			}
			// Evicts whatever occupies the slot, parking it under nodesRoot.
			while (nodeSlots[nextSlot].childCount > 0) {
				var child = nodeSlots[nextSlot].GetChild(0);
				child.parent = nodesRoot;
				child.localPosition = Vector3.zero;
			}

			nodeObjects[i] = GetActionNode(currentMission.Nodes[i].NodeName);
			nodeObjects[i].parent = nodeSlots[nextSlot];
			nodeObjects[i].localPosition = Vector3.zero;

			nextSlot++;
			if (!IsOnScreen(nodeObjects[i].parent)) {
				break;
			}
		}
	}

	private void NextNode() {
		// complete node vfx
		var vfxComplete = GameObject.Instantiate(completeNodeVFX);
		VFXs.Add(vfxComplete);
		vfxComplete.transform.SetParent(nodeObjects[currentNodeIndex].transform);
		vfxComplete.transform.Identity();
		vfxComplete.transform.position = new Vector3(vfxComplete.transform.position.x, vfxComplete.transform.position.y + 600, vfxComplete.transform.position.z);

		// Runs before the index advances, because ShootRewardBubble and the reward lines below
		// read CurrentNode.
		ShootRewardBubble();
            
		if (earnedItems.ContainsKey(CurrentNode.ItemID)) {
			earnedItems[CurrentNode.ItemID] = earnedItems[CurrentNode.ItemID] + CurrentNode.ItemAmount;
		} else {
			earnedItems.Add(CurrentNode.ItemID, CurrentNode.ItemAmount);
		}

		currentNodeDamage = 0;
		currentNodeIndex++;
		missionHUDController.ProgressBar.SetCurrentNode(currentNodeIndex);
           
		if (!string.IsNullOrEmpty(loadedMissionSceneName) && CurrentNode != null) {
			// Heroes sit under the previous node's worker slots, which SetupNodes may move under
			// the hidden nodesRoot, so they are detached first.
			for (int oldHeroObjs = 0; oldHeroObjs < heroes.Length; oldHeroObjs++)
			{
				heroes[oldHeroObjs].Obj.transform.parent = null;
			}
			SetupNodes();
			
			// Scrolls the environment until the new node's slot is at the camera.
			StartCoroutine(MoveToNodeSlot(nodeObjects[currentNodeIndex].parent));
			
			var action = nodeObjects[currentNodeIndex].GetComponent<ActionNode>();
			for (int i = 0; i < heroes.Length; i++)
			{
				// Run speed is 0.6 plus twice the animator's offset; an offset of 0.1 gives 0.8.
				heroes[i].Animator.SetFloat("speed", (0.6f + (2 * heroes[i].Animator.GetFloat("offset"))));

				InteractWorkerSlot iws = action.workerSlots[i];
				heroes[i].Obj.transform.SetParent(iws.transform);
				WorkerController controller = heroes[i].Obj.GetComponentInChildren<WorkerController>();

				controller.DesiredSpeed = 1;
				MoveWorker(controller, iws);
				
				var charAnimator = heroes[i].Obj.GetComponentInChildren<Animator>();
				if (charAnimator.HasState(0, Animator.StringToHash(action.actionAnimation))) {
					controller.SetAnimationType(action.actionAnimation);
				} else {
					controller.SetAnimationType("Hit");
				}
				if(currentAction.HandProp != null){
				    controller.itemSlot.sprite = action.HandProp;
				}
			}
		}
	}

	private bool IsNodeObjectInUse(Transform t) {
		for (int i = 0; i < nodeObjects.Count; i++)
		{
			if (nodeObjects[i] == t) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Index 0 is the template and is never handed out. An instance is reused if it is parked under
	/// nodesRoot or its slot is off screen, and no node currently holds it; otherwise the template
	/// is cloned and added to the pool. The pool entry must already be loaded.
	/// </summary>
	private Transform GetActionNode(string name) {
		List<Transform> nodes = actionNodePool[name];
		for (int i = 1; i < nodes.Count; i++) {
			Transform t = nodes[i];
			if (t.parent == nodesRoot || !IsOnScreen(t.parent)) {
				if (!IsNodeObjectInUse(t)) {
					return t;
				}
			}
		}

		var ret = GameObject.Instantiate(nodes[0]);
		nodes.Add(ret);
		return ret;
	}

	/// <summary>
	/// Only the x position is tested, and the right edge is extended by half the width. For a
	/// 1080-pixel rect starting at 0, screen x values from 0 to 1620 count as on screen.
	/// </summary>
	private bool IsOnScreen(Transform t) {
		Rect r = Camera.main.pixelRect;
		r.xMax += r.width / 2;
		Vector2 screenPos = Camera.main.WorldToScreenPoint(t.position);
		return r.xMin <= screenPos.x && screenPos.x <= r.xMax;
	}

	/// <summary>
	/// Scrolls linearly over 0.4 seconds and holds while paused. The distance is measured once at
	/// the start. The loop ends slightly short of it, so the final Translate snaps the slot exactly
	/// to the camera.
	/// </summary>
	private IEnumerator MoveToNodeSlot(Transform slot) {
		float originalPos = environmentRoot.position.x;
		float distance = slot.position.x - Camera.main.transform.position.x;

		float duration = 0.4f;
		float timeElapsed = 0;

		while (timeElapsed < duration) {
			yield return null;
			while (isPaused)
			{
				yield return null;
			}
			environmentRoot.position = new Vector3(originalPos - distance * (timeElapsed / duration), environmentRoot.position.y, environmentRoot.position.z);
			timeElapsed += Time.deltaTime;
		}

		environmentRoot.Translate(Vector3.right * (Camera.main.transform.position.x - slot.position.x));
	}

	/// <summary>
	/// Damage counts only while the hero is not running, and only the first hero with a matching ID
	/// is used. The floating text is larger while any teamwork bonus or this hero's survival bonus
	/// is active.
	/// </summary>
	public void HeroDoDamage(int heroID, Transform t) {
		for (int i = 0; i < heroes.Length; i++) {
			if (heroes[i].data.ID == heroID) {
				if (heroes[i].Animator.GetBool("run")) {
					break;
				}
					
				float damageDone = heroes[i].DoDamage();
				var floatingText = Instantiate(combatText);
				floatingText.gameObject.SetActive(true);
				if (TeamworkBonus > 0 || heroes[i].survivalBonus > 0) {
					floatingText.Initialize(t, Mathf.RoundToInt(damageDone).ToString(), 230, 1.5f, 1, 1);
				} else {
					floatingText.Initialize(t, Mathf.RoundToInt(damageDone).ToString(), 230, 1f, 1, 0);
				}
				currentNodeDamage += damageDone;
				break;
			}
		}
	}

	public void DoImmediateDamage(float damage) {
		currentNodeDamage += damage;
	}

	/// <summary>
	/// Sum of every hero's teamwork bonus.
	/// </summary>
	public float TeamworkBonus {
		get {
			float ret = 0;
			for (int i = 0; i < heroes.Length; i++)
			{
				ret += heroes[i].TeamworkBonus;
			}
			return ret;
		}
	}

	/// <summary>
	/// Freezes add together: two calls of 3 give 6 seconds without countdown.
	/// </summary>
	public void FreezeMissionTimer(float freezeDuration) {
		timeFreezeTimeRemaining += freezeDuration;
	}

	private void ShootRewardBubble(){

		// The bubble flies to a random point (x -400 to 400, y 1000 to 1650) over 0.4 to 0.5
		// seconds, then sends Float to itself.
		LevelUpRewardItem obj = (LevelUpRewardItem) Instantiate(ItemTemplate);
		obj.transform.SetParent(missionHUDController.transform);
		obj.transform.Identity();
		obj.gameObject.SetActive(true);

		ServiceItemData data = Managers.Item.GetItemData(CurrentNode.ItemID);
		// The amount is copied before the asynchronous sprite load, since CurrentNode moves on
		// right after this call.
		var itemAmount = CurrentNode.ItemAmount;

		AssetManager.Instance.LoadSprite(data.ImageAsset.assetName, data.ImageAsset.assetBundleID, s =>
			{
				obj.PopulateAction(s, itemAmount, null);
				iTween.MoveTo(obj.gameObject, iTween.Hash("position", new Vector3(UnityEngine.Random.Range(-400, 400), UnityEngine.Random.Range(1000, 1650), 0), "time", UnityEngine.Random.Range(0.4f, 0.5f), "easetype", iTween.EaseType.linear, "oncomplete", "Float", "oncompletetarget", obj.gameObject));

			});
	}

	/// <summary>
	/// The projectile is parented to the timer text and moves in local space to its origin over 0.5
	/// seconds; iTween then calls BurstTarget with the projectile.
	/// </summary>
	public void StartBurstSkill(int slot)
	{
		var hero = heroes[slot].Obj;
		Animator charAnimator = hero.GetComponentInChildren<Animator>();
		if (charAnimator.HasState(0, Animator.StringToHash("Super1")))
		{
			charAnimator.CrossFade("Super1", 0);
		}

		GameObject burst = Instantiate(burstProjectile);
		burst.transform.SetParent(missionHUDController.TimerText.transform);
		burst.transform.position = new Vector3(heroes[slot].Obj.transform.position.x, heroes[slot].Obj.transform.position.y, 0);
		
		iTween.MoveTo(burst, iTween.Hash(
			"time", .5f,
			"islocal", true,
			"position", new Vector3(0, 0, 0),
			"oncomplete", "BurstTarget",
			"oncompletetarget", this.gameObject,
			"oncompleteparams", burst));
	}

	public void BurstTarget(GameObject o) {
		Destroy(o);

		GameObject target = Instantiate(burstTarget);
		target.transform.SetParent(missionHUDController.TimerText.transform);
		target.transform.position = missionHUDController.TimerText.transform.position;

		StartCoroutine(BurstTargetLoop(target));
	}

	/// <summary>
	/// The target marker stays until the timer freeze has run out; if no freeze is active, it
	/// breaks at once. The break effect lasts one second.
	/// </summary>
	IEnumerator BurstTargetLoop(GameObject t) {
		while (timeFreezeTimeRemaining > 0) {
			yield return null;
		}
		GameObject burstStop = Instantiate(burstBreak);
		burstStop.transform.position = missionHUDController.TimerText.transform.position;
		Destroy(t);

		yield return new WaitForSeconds(1);

		Destroy(burstStop.gameObject);
	}

	/// <summary>
	/// Every hero gets a teamwork marker. The time argument is an absolute MissionTime, not a
	/// duration.
	/// </summary>
	public void StartTeamworkSkill(float time, int slot) {
		var hero = heroes[slot].Obj;
		Animator charAnimator = hero.GetComponentInChildren<Animator>();
		if (charAnimator.HasState(0, Animator.StringToHash("Super1"))) {
			charAnimator.CrossFade("Super1", 0);
		}
		for (int i = 0; i < heroes.Length; i++) {
			GameObject o = heroes[i].Obj;
			GameObject target = Instantiate(teamworkTarget);
			target.transform.SetParent(o.transform);
			target.transform.position = o.transform.position;
			teamworkTargets.Add(target);
		}

		StartCoroutine(EndTeamworkSkill(time));
	}

	/// <summary>
	/// Particles stop once MissionTime passes time, and the markers are destroyed 2 seconds later.
	/// The list itself is cleared only in EndMission.
	/// </summary>
	IEnumerator EndTeamworkSkill(float time) {
		while (MissionTime <= time) {
			yield return null;
		}

		foreach (var t in teamworkTargets) {
			if (t == null) {
				continue;
			}
			var particles = t.GetComponentsInChildren<ParticleSystem>();
			foreach (var p in particles) {
				p.Stop();
			}
		}
		yield return new WaitForSeconds(2f);

		foreach (var t in teamworkTargets) {
			Destroy(t);
		}
	}

	/// <summary>
	/// The hero's animator runs at double speed until MissionTime passes time.
	/// </summary>
	public void StartSurvivalist(float time, int slot) {
		var hero = heroes[slot].Obj;
		Animator charAnimator = hero.GetComponentInChildren<Animator>();
		if (charAnimator.HasState(0, Animator.StringToHash("Super1"))) {
			charAnimator.CrossFade("Super1", 0);
		}
		charAnimator.speed = 2f;

		GameObject target = Instantiate(survivalistTarget);
		target.transform.SetParent(hero.transform);
		target.transform.position = hero.transform.position;
		survivalistTargets.Add(target);

		StartCoroutine(EndSurvivalist(time, hero));
	}

	/// <summary>
	/// Restores speed 1 on this hero and destroys every survivalist marker in the list, including
	/// those from other heroes.
	/// </summary>
	IEnumerator EndSurvivalist(float time, GameObject hero) {
		while (MissionTime <= time) {
			yield return null;
		}

		hero.GetComponentInChildren<Animator>().speed = 1;
		foreach (var t in survivalistTargets) {
			Destroy(t);
		}
	}

	public void StartProspectorSkill(int slot, float damage) {
		var hero = heroes[slot].Obj;
		Animator charAnimator = hero.GetComponentInChildren<Animator>();
		if (charAnimator.HasState(0, Animator.StringToHash("Super1"))) {
			charAnimator.CrossFade("Super2", 0);
		} else {
			charAnimator.CrossFade("Hit", 0);
		}

		StartCoroutine(ProspectorSkillHit(slot, damage));
	}

	/// <summary>
	/// After 0.5 seconds the effect appears 260 units above the hero's worker slot activeObject,
	/// and the damage is applied at once.
	/// </summary>
	IEnumerator ProspectorSkillHit(int slot, float damage) {
		yield return new WaitForSeconds(.5f);

		GameObject target = Instantiate(prospectorTarget);
		target.transform.position = heroes[slot].Obj.GetComponentInChildren<WorkerController>().transform.parent.GetComponentInParent<InteractWorkerSlot>().activeObject.transform.position + new Vector3(0, 260, 0);

		var floatingText = Instantiate(combatText);
		floatingText.gameObject.SetActive(true);
		SynapseBehaviourSingleton<MissionMapController>.Instance.DoImmediateDamage(damage);
		Managers.Audio.PlaySound("SFX/power_lightning");

		floatingText.Initialize(target.transform, Mathf.RoundToInt(damage).ToString(), 0, 4f, 2, 1);
	
		StartCoroutine(EndProspectorSkill(target));
	}

	IEnumerator EndProspectorSkill(GameObject effect) {
		yield return new WaitForSeconds(2);
		Destroy(effect);
	}

	public void HighlightHero(int slot) {
		StartCoroutine(HighlightSuperHero(slot));
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so at a time scale of 0.5 the 0.2-second wait lasts 0.4
	/// real seconds. The hero's sprites stay on the Overlay layer until 0.6 seconds after normal
	/// speed returns.
	/// </summary>
	IEnumerator HighlightSuperHero(int slot) {

		Time.timeScale = .5f;
		Time.fixedDeltaTime = .5f;

		SpriteRenderer[] spriteRenderers = heroes[slot].Obj.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
			spriteRenderer.sortingLayerName = "Overlay";
		}

		yield return new WaitForSeconds(.2f);
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 1f;
		yield return new WaitForSeconds(.6f);

		foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
			spriteRenderer.sortingLayerName = "Midground";
		}
	}

	/// <summary>
	/// Ignored while loading. An open popup is closed first. A second request while the
	/// confirmation is showing confirms the quit.
	/// </summary>
	public void RequestQuit()
	{
		if (!isLoading)
		{
			if (Managers.Canvas.IsAnyPopupOpen())
			{
				Managers.Canvas.TopMostPopup.OnClickExit();
			}
			else
			{
				if (quitConfirmation.activeSelf)
				{
					ConfirmQuit();
				}
				else
				{
					Pause(false);
					quitConfirmation.SetActive(true);
				}

			}
		}
	}

	public void ConfirmQuit()
	{
		quitConfirmation.SetActive(false);
		EndMission(false);
	}

	/// <summary>
	/// Closes the confirmation and reverses the Pause(false) made by RequestQuit.
	/// </summary>
	public void CancelQuit()
	{
		quitConfirmation.SetActive(false);
		UnPause();
	}

}
