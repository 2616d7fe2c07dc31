/*
 * Keeps the player's quest state in step with the service and drives the quest speech popup each
 * frame. OnAPIResponse loads quests, task descriptions, an object-id-to-hierarchy-path map and
 * unlocked features. DetermineActiveQuests then picks the quests the player can work on now.
 * Progress is one int per quest id: bit 0 means claimed and bit taskID+1 means that task is done,
 * an encoding shared by the marking, query and save methods. While not paused, Update re-checks
 * task requirements, starts a quest's opening speech when its trigger object is active, and steps
 * through speech lines as the popup allows.
 */
using System;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class QuestManager : GameManager
{
	/// <summary>
	/// Popup that shows quest speech; Update hides it while paused and otherwise hands it one
	/// displayable line at a time.
	/// </summary>
	[SerializeField]
	private TutorialPopup speechPopup;

	#region GameManager
	protected override void Awake ()
	{
		base.Awake();
		// The manager starts with one pause request, so Update does nothing until some caller
		// balances it with Pause(false).
		Pause(true);
	}

	public override void Startup ()
	{
		_status = TManagerStatus.Started;
	}

	public override void Shutdown ()
	{
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse (JSONObject json)
	{
		// Task descriptions and quests are each optional in the response. The object map and
		// progress tables are rebuilt only when quests arrive, while active quests are recomputed
		// below either way.
		json.FieldValue<ServiceQuestTaskDescription>("achievement_task_data", ref taskDescriptions);
		if (json.FieldValue<ServiceQuestData>("user_achievements", ref allQuests))
		{
			var pathMap = new List<PathEntry>();
			// The id-to-path map is read only from the first user_achievements entry's obj array,
			// with backslashes stripped from each path. Ids must be unique because Dictionary.Add
			// throws on a repeated key.
			json.Path("user_achievements").Path("0").FieldValue<PathEntry>("obj", ref pathMap);
			objectMap.Clear();
			for (int a = 0; a < pathMap.Count; ++a)
			{
				objectMap.Add(pathMap[a].id, pathMap[a].path.Replace("\\", string.Empty));
			}

			// Must run after objectMap is filled, since resolving trigger and pointer keys goes
			// through GetObjectPath.
			for (int i = 0; i < allQuests.Count; ++i)
			{
				allQuests[i].ParseObjectReferences();
			}

			questProgressStatus.Clear();
			for (int i = 0; i < allQuests.Count; ++i)
			{
				var quest = allQuests[i];
				// Bit 0 of the stored progress marks a claimed quest; e.g. progress 5 (binary 101)
				// is claimed with task 1 done. Quest ids must be unique for the Add below.
				if ((quest.progress & 1) != 0) claimedQuests.Add(quest.id);
				questProgressStatus.Add(quest.id, quest.progress);
			}
		}

		DetermineActiveQuests();

		JSONObject featureData;
		// Every key under user_tutorial_data counts as an unlocked feature and its value is
		// ignored, matching AppendSaveData, which writes 1 for each.
		if (json.TryGetField("user_tutorial_data", out featureData))
		{
			unlockedFeatures.Clear();
			for (int i = 0; i < featureData.keys.Count; ++i)
			{
				var key = featureData.keys[i] as string;
				unlockedFeatures.Add(key);
			}
		}
	}

	// Structure:
	// { "user_tutorial_data": { feature_unlock} , "achievement_data": { "quest_id": "progress_rep" } }
	public override void AppendSaveData(JSONObject saveData)
	{
		// The key is shared with TutorialManager's completed tutorials, which are gathered first; each
		// manager reads the other's keys too, so a key already there is not written twice.
		var featureSave = saveData.GetField("user_tutorial_data") ?? new JSONObject(JSONObject.Type.OBJECT);
		foreach (var feature in unlockedFeatures)
		{
			if (!featureSave.HasField(feature)) featureSave.AddField(feature, 1);
		}
		if (featureSave.numChildren > 0 && !saveData.HasField("user_tutorial_data")) saveData.AddField("user_tutorial_data", featureSave);

		// Every loaded quest is written, keyed by its id as a string, with 0 when no progress is
		// recorded.
		var progressSave = new JSONObject(JSONObject.Type.OBJECT);
		foreach (var quest in allQuests)
		{
			int status = 0;
			questProgressStatus.TryGetValue(quest.id, out status);
			progressSave.AddField(quest.id.ToString(), status);
		}
		if (progressSave.numChildren > 0) saveData.AddField("achievement_data", progressSave);
	}
	#endregion

	/// <summary>
	/// One element of the obj array: an object id and the hierarchy path it maps to, both
	/// defaulting to empty.
	/// </summary>
	private class PathEntry : ServiceData
	{
		public readonly string id;
		public readonly string path;

		public PathEntry() {}
		public PathEntry(JSONObject json)
		{
			json.FieldValue("id", out id, string.Empty);
			json.FieldValue("path", out path, string.Empty);
		}

		public override IServiceData Create(JSONObject json) { return new PathEntry(json); }
	}

	#region Save Data

	// Key = object ID, value = document path @directorynames/object,
	// ex "AUCTIONHOUSE" : "@MainHUD/Bottom/Left Side/Social Events Tabs/Auctionhouse Nav Button",
	private Dictionary<string, string> objectMap = new Dictionary<string, string>();

	/// <summary>
	/// allQuests holds the last response's quests minus id-0 entries, which DetermineActiveQuests
	/// removes; activeQuests is the filtered subset it rebuilds.
	/// </summary>
	private List<ServiceQuestData> allQuests = new List<ServiceQuestData>();
	private List<ServiceQuestData> activeQuests = new List<ServiceQuestData>();

	// Which quests have already been finished/claimed.
	private HashSet<int> claimedQuests = new HashSet<int>();

	// What is the bit representation for each quest task's completion state.
	private Dictionary<int, int> questProgressStatus = new Dictionary<int, int>();

	/// <summary>
	/// Searched by GetTaskDescription, which matches a task type string against each entry's id.
	/// </summary>
	private List<ServiceQuestTaskDescription> taskDescriptions = new List<ServiceQuestTaskDescription>();

	// The collection of unlocked features
	private HashSet<string> unlockedFeatures = new HashSet<string>();
	#endregion

	/// <summary>
	/// Stored local preference; when true, Update starts no speech and IsFeatureLocked reports no
	/// feature as locked.
	/// </summary>
	public static DorvaDex.SynDebug.LocalPref_bool questSpeechDisabled = new DorvaDex.SynDebug.LocalPref_bool("disableQuestSpeech", false);
	public void DisableQuestSpeech()
	{
	}

	/// <summary>
	/// Returns the live list, not a copy, so a caller that sorts it, as QuestPopup does, reorders
	/// the manager's own list.
	/// </summary>
	public List<ServiceQuestData> ActiveQuests { get { return activeQuests; } }

	/// <summary>
	/// Rebuilds activeQuests from allQuests. Id-0 entries are removed, with i stepped back so the
	/// next quest is not skipped. A quest is active when it is unclaimed, its required quest is
	/// claimed (0 means none, since IsQuestClaimed(0) is true) and the level rule passes. Each
	/// active quest also has its tasks checked, so tasks that already pass get marked.
	/// </summary>
	private void DetermineActiveQuests()
	{
		activeQuests.Clear();

		for (int i = 0; i < allQuests.Count; ++i)
		{
			var quest = allQuests[i];

			// Data error, this should be filtered out in service
			if (quest.id == 0) { allQuests.RemoveAt(i--); continue; }

			// Already claimed this quest.
			if (IsQuestClaimed(quest.id)) continue;

			// Chained tasks you haven't unlocked yet.
			if (!IsQuestClaimed(quest.requiredQuest)) continue;

			// The level requirement is waived once total_resets is above 0; e.g. level 3 against
			// requiredLevel 5 is skipped only while total_resets is 0.
			if (Managers.Player.Level < quest.requiredLevel && Managers.Stats.GetStatistic("total_resets") <= 0) continue;

			activeQuests.Add(quest);
			CheckQuestCompletion(quest);
		}

		// Sort incomplete items to top, then order in service
		activeQuests.Sort((ServiceQuestData a, ServiceQuestData b) => a.GetSortOrder().CompareTo(b.GetSortOrder()));
	}

	// Query to determine if a particular UI element should be displaying if unlocked or not
	public bool IsFeatureLocked(string id)
	{
		// Once quest 101 counts as completed, no feature is locked.
		if (questSpeechDisabled.Value) return false;

		return !IsQuestCompleted(101) && !unlockedFeatures.Contains(id);
	}

	#region Speech
	/// <summary>
	/// Also true on the frame the speech ended and the frame after, because the setter records that
	/// frame when currentQuestSpeech becomes null.
	/// </summary>
	public bool IsSpeechShowing { get { return currentQuestSpeech != null || Time.frameCount - _speechDeactivatedOnFrame <= 1; } }

	int _speechDeactivatedOnFrame = 0;
	ServiceQuestData _currentQuestSpeech = null;

	ServiceQuestData currentQuestSpeech
	{
		get { return _currentQuestSpeech; }
		set
		{
			_currentQuestSpeech = value;
			if (value == null)
				_speechDeactivatedOnFrame = Time.frameCount;
		}
	}
	
	int pauseRequestCount = 0;
	public bool IsPaused { get { return pauseRequestCount > 0 || isWaitingForRewards; } }
	/// <summary>
	/// Requests are counted, so each Pause(true) needs a matching Pause(false). Waiting for claim
	/// rewards pauses independently of the count.
	/// </summary>
	public void Pause(bool pause)
	{
		if (pause) pauseRequestCount++;
		else pauseRequestCount--;
	}

	
	private bool isWaitingForRewards = false;
	public void WaitForRewards(bool wait)
	{
		isWaitingForRewards = wait;
	}

	int currentSpeechLineIndex;

	ServiceQuestSpeechData CurrentSpeechLine
	{
		// Null once the index passes the end of openingSpeech, which is how Update detects a
		// finished speech; needs currentQuestSpeech to be set.
		get { return currentSpeechLineIndex < currentQuestSpeech.openingSpeech.Count ? currentQuestSpeech.openingSpeech[currentSpeechLineIndex] : null; }
	}

	/// <summary>
	/// Marks every task whose requirement is met and returns true only if all tasks pass, so a
	/// quest with no tasks passes. QUEST_COMPLETED is broadcast only when all pass and this call
	/// changed the stored bits. A quest already fully marked therefore does not broadcast on every
	/// frame's check.
	/// </summary>
	bool CheckQuestCompletion(ServiceQuestData quest)
	{
		bool passed = true;
		int oldTaskProgress = 0;
		questProgressStatus.TryGetValue(quest.id, out oldTaskProgress);
		for (int i = 0; i < quest.tasks.Count; ++i)
		{
			var task = quest.tasks[i];
			if (task.MeetsCompletionRequirements())
			{
				MarkTaskCompleted(quest.id, task.id);
			}
			else
			{
				passed = false;
			}
		}

		int newTaskProgress = 0;
		questProgressStatus.TryGetValue(quest.id, out newTaskProgress);
		if (passed && oldTaskProgress != newTaskProgress)
		{
			Messenger.Broadcast("QUEST_COMPLETED");
		}

		return passed;
	}

	// Called whenever anything that a quest might be dependent on changes
	public void CheckAllQuestCompletion()
	{
		bool anyComplete = false;
		for (int i = 0; i < activeQuests.Count; ++i)
		{
			var quest = activeQuests[i];
			// Because || short-circuits, once one quest passes, the remaining quests are not
			// checked, and so not marked, until a later call. The flag drives the achievements
			// notification and the HUD quest icon.
			anyComplete = anyComplete || CheckQuestCompletion(quest);
		}
		Managers.Notification.SetNotification("achievements", anyComplete);
		SynapseBehaviourSingleton<MainHUDController>.Instance.SetQuestIconComplete(anyComplete);
	}

	void Update()
	{
		// While paused, the popup is hidden every frame and no requirements are checked or speech
		// advanced.
		if (IsPaused)
		{
			speechPopup.gameObject.SetActive(false);
			return;
		}

		CheckAllQuestCompletion();

		// First check for speech openers (maybe should just check for speech opener commands instead)
		if (currentQuestSpeech == null && !questSpeechDisabled.Value)
		{
			for (int i = 0; i < activeQuests.Count; ++i)
			{
				// Only the first quest that is incomplete, has not yet triggered its speech, and
				// has a trigger object found by GameObject.Find (which returns active objects
				// only) starts a speech.
				if (Managers.Quests.IsQuestCompleted(activeQuests[i].id) || activeQuests[i].TriggeredSpeech) continue;

				var path = activeQuests[i].AutoTriggerScreenPath;
				var screen = string.IsNullOrEmpty(path) ? null : GameObject.Find(path);
				if (screen != null && screen.activeInHierarchy)
				{
					// Saving stays off for the whole speech and is turned back on only after the
					// last line has been passed.
					Managers.Save.IsSavingAllowed = false;

					// Consume
					currentQuestSpeech = activeQuests[i];
					activeQuests[i].TriggeredSpeech = true;
					// Starts at -1 so the advance step below moves it to the first line in this
					// same frame, if the popup is ready.
					currentSpeechLineIndex = -1;
					break;
				}
			}
		}

		// Then advance speech if needed
		if (currentQuestSpeech != null && speechPopup.ReadyToAdvance)
		{
			// Each visited line applies its feature unlock and task completion, including
			// command-only lines that are never shown; e.g. lines [command, text] apply both and
			// stop on the text line.
			do // Skip forward until you find line that should be displayed, IE Not just a command
			{
				currentSpeechLineIndex++;

				// The current quest speech has been completed.
				if (CurrentSpeechLine == null)
				{
					currentQuestSpeech = null;
					Managers.Save.IsSavingAllowed = true;
					break;
				}

				UnlockFeature(CurrentSpeechLine.featureUnlock);
				// completeStep is -1 when the line marks no task, because the speech data stores
				// service step numbers minus one.
				if (CurrentSpeechLine.completeStep >= 0) MarkTaskCompleted(currentQuestSpeech.id, CurrentSpeechLine.completeStep);
			} while(CurrentSpeechLine.IsCommandOnly);

			// Still speech to be said
			if (currentQuestSpeech != null)
			{
				speechPopup.Initialize(CurrentSpeechLine, currentQuestSpeech.id.ToString());
			}
			// There was no speech to be said this round, so hide the speech popup
			else
			{
				speechPopup.gameObject.SetActive(false);
			}
		}

		// With no quest speech running, a ready popup is exited while a tutorial is showing.
		if (currentQuestSpeech == null && speechPopup.ReadyToAdvance && Managers.Tutorial.isTutShowing)
		{
			speechPopup.OnExit();
		}
	}

	#endregion

	/// <summary>
	/// Linear search over allQuests; null when the id is absent.
	/// </summary>
	public ServiceQuestData GetQuestByID(int questID)
	{
		for (int i = 0; i < allQuests.Count; ++i)
		{
			if (allQuests[i].id == questID) return allQuests[i];
		}

		return null;
	}

	/// <summary>
	/// Returns null for an unknown id, since TryGetValue sets its out value to default on failure;
	/// the speech trigger and pointer code tests paths with IsNullOrEmpty.
	/// </summary>
	public string GetObjectPath(string objID)
	{
		var path = string.Empty;
		if (!objectMap.TryGetValue(objID, out path))
		{

		}
		return path;
	}

	// Called when the player confirms the claiming of a completed quest's rewards.
	public void ClaimCompletedQuest(int questID)
	{
		// The quest is marked claimed locally before the service call, and isWaitingForRewards
		// keeps the manager paused in the meantime.
		MarkQuestClaimed(questID);

		WaitForRewards(true);
		StartCoroutine(Service.ClaimAchievement(questID, OnQuestClaimed));
	}

	void OnQuestClaimed(APIResponse response)
	{
		JSONObject rewardList = null;
		// Only grants listed under new_items are applied; items unknown to the item manager or
		// flagged ServerControlled are skipped.
		if (response.jsonData.TryGetField("new_items", out rewardList))
		{
			for (int i = 0; i < rewardList.list.Count; ++i)
			{
				var itemData = (JSONObject)rewardList.list[i];
				var id = JSONUtils.ToJSONInt(itemData, "id");
				var amount = JSONUtils.ToJSONFloat(itemData, "number");
				var item = Managers.Item.GetItemData(id);
				if (item != null && !item.ServerControlled)
				{
					Managers.Item.AddUserItem(id, amount);
				}
			}
		}
	}

	public void MarkTaskCompleted(int questID, int taskID)
	{
		bool hasChanged = false;

		// Task n is bit n+1, because bit 0 is the claim flag; e.g. task 2 gives flag 8.
		int flag = 1 << (taskID + 1);
		if (questProgressStatus.ContainsKey(questID))
		{
			var status = questProgressStatus[questID];
			hasChanged = (status & flag) == 0;
			questProgressStatus[questID] = status | flag;
		}
		else
		{
			hasChanged = true;
			questProgressStatus.Add(questID, flag);
		}

		// Only for status changes
		if (hasChanged)
		{
			var quest = GetQuestByID(questID);
			// The analytics step packs quest and task as questID*10 + taskID, e.g. quest 12 task 3
			// sends 123. The name falls back to the id when the quest is not loaded.
			Managers.Analytics.KAPI_SendTutorialEnds(quest == null ? questID.ToString() : quest.name, questID.ToString(), questID * 10 + taskID);
		}

	}

	/// <summary>
	/// Sets the claim bit and recomputes activeQuests, which drops this quest and can admit quests
	/// that required it.
	/// </summary>
	public void MarkQuestClaimed(int questID)
	{
		claimedQuests.Add(questID);
		if (questProgressStatus.ContainsKey(questID))
		{
			questProgressStatus[questID] |= 1;
		}
		else
		{
			questProgressStatus.Add(questID, 1);
		}

		DetermineActiveQuests();
	}

	/// <summary>
	/// Returns false for a quest with no recorded progress. Otherwise a recorded bit wins, and
	/// failing that the live requirement is checked. taskID doubles as an index into tasks, which
	/// works because each quest's tasks get ids 0, 1, 2… in parse order.
	/// </summary>
	public bool IsTaskCompleted(int questID, int taskID)
	{
		if (!questProgressStatus.ContainsKey(questID)) return false;

		var taskBit = 1 << (taskID + 1);
		var status = (questProgressStatus[questID] & taskBit) != 0;

		// Check the completion bit, or the completion requirement
		var val = status || GetQuestByID(questID).tasks[taskID].MeetsCompletionRequirements();
		return val;
	}

	public bool IsQuestCompleted(int questID)
	{
		// A quest with no progress entry is never completed, even one that would auto-complete.
		if (!questProgressStatus.ContainsKey(questID)) return false;

		var questData = GetQuestByID(questID);
		if (questData.isAutoCompleted())
			return true;

		// With three tasks TaskBits is 14 (binary 1110), so progress 15 passes and progress 6 does
		// not; the claim bit lies outside TaskBits and has no effect.
		var bit = questProgressStatus[questID];

		// Check the completion bit, or the completion requirement
		var val = (bit & questData.TaskBits) == questData.TaskBits;
		if (val)
		{
			// Completion also clears this quest's line from the popup, keyed by the quest id
			// string.
			speechPopup.TryClear(questData.id.ToString());
		}

		return val;
	}

	public bool IsQuestClaimed(int questID)
	{
		// Quest 0 always counts as claimed, which lets requiredQuest 0 mean no prerequisite; a
		// service status of 1 or more also counts.
		return questID == 0 || claimedQuests.Contains(questID) || GetQuestByID(questID).status >= 1;
	}

	public bool IsAbleToAdvanceSpeech()
	{
		// waitForStep -1 means the line waits for no task; otherwise it can advance once that task
		// is completed.
		if (CurrentSpeechLine.waitForStep == -1) return true;
		return IsTaskCompleted(currentQuestSpeech.id, CurrentSpeechLine.waitForStep);
	}

	void UnlockFeature(string id)
	{
		if (string.IsNullOrEmpty(id)) return;
		if (unlockedFeatures.Contains(id)) return;
		unlockedFeatures.Add(id);
	}

	public string GetTaskDescription(string type)
	{
		// Takes the first description whose id equals the task type, or empty when none matches.
		var taskDesc = taskDescriptions.Find(d => type == d.id);
		if (taskDesc != null) return taskDesc.desc;

		return string.Empty;
	}
}

/// <summary>
/// Quest definition parsed from the service, plus the resolved trigger path and a TriggeredSpeech
/// flag kept on the object between frames.
/// </summary>
public class ServiceQuestData : ServiceData
{
	public readonly int id;
	public readonly int sortOrder;
	public readonly string name;
	public readonly ServiceQuestRewardData reward;
	public readonly int status;
	public readonly int progress;
	
	public readonly string autoTriggerOpeningSpeechOnScreen;
	public readonly List<ServiceQuestSpeechData> openingSpeech = new List<ServiceQuestSpeechData>();
	public readonly List<ServiceQuestSpeechData> closingSpeech = new List<ServiceQuestSpeechData>();
	public readonly List<ServiceQuestTaskData> tasks = new List<ServiceQuestTaskData>();

	public readonly int requiredQuest;
	public readonly int requiredLevel;
	public readonly int autoCompleteLevel;

	private int taskBits = 0;
	private string autoTriggerScreenPath;

	public ServiceQuestData() { }
	public ServiceQuestData(JSONObject json)
	{
		json.FieldValue("id", out id, 0);
		json.FieldValue("order", out sortOrder, 0);
		json.FieldValue("name", out name, string.Empty);
		json.FieldValue<ServiceQuestRewardData>("reward", out reward);
		json.FieldValue("status", out status, 0);

		// Ex Achievement slot: Quest complete see: MarkTaskCompleted(int questID, int taskID)
		json.FieldValue("step_data", out progress, 0);

		// quest completion criteria
		json.FieldValue("auto_complete_level", out autoCompleteLevel, 0);

		// The 'key' to match with lookup
		json.Path("start_speech").FieldValue("auto", out autoTriggerOpeningSpeechOnScreen, string.Empty);

		json.Path("start_speech").FieldValue("line", ref openingSpeech);
		json.Path("end_speech").FieldValue("line", ref closingSpeech);

		json.FieldValue("quest_req", out requiredQuest, 0);
		json.FieldValue("player_level_req", out requiredLevel, 0);

		// The static task id counter is reset so this quest's tasks get ids 0..n-1 in order, which
		// IsTaskCompleted relies on.
		ServiceQuestTaskData.nextAvailableID = 0;
		json.FieldValue("step", ref tasks);
		
		// Sets bits 1..n, one per task, matching MarkTaskCompleted's taskID+1 layout; e.g. two
		// tasks give 6.
		for (int i = 1; i <= tasks.Count; ++i)
		{
			taskBits |= 1 << (i & 31);
		}
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceQuestData(json);
	}

	/// <summary>
	/// Completed quests have 1,000,000 subtracted, so an ascending sort puts them first; e.g. a
	/// completed quest of order 5 becomes -999995 and comes before an incomplete quest of order 1.
	/// </summary>
	public int GetSortOrder()
	{
		if (Managers.Quests.IsQuestCompleted(id))
			return sortOrder - 1000000;
		return sortOrder;
	}

	// Each task is represented by a bit. 
	// Complete/Incomplete is tracked in int progress bits
	public int TaskBits {get{return taskBits;}}
	public string AutoTriggerScreenPath { get { return autoTriggerScreenPath; } }

	/// <summary>
	/// Set when this quest's opening speech starts so Update does not start it again.
	/// </summary>
	public bool TriggeredSpeech;

	// Anchor ids -> path reference, resolved from name -> id mappings from other service calls
	public void ParseObjectReferences() 
	{ 
		// A key missing from the object map leaves the path null, which Update treats the same as
		// no trigger.
		if (string.IsNullOrEmpty(autoTriggerOpeningSpeechOnScreen))
		{
			autoTriggerScreenPath = string.Empty;
		}
		else
		{
			autoTriggerScreenPath = Managers.Quests.GetObjectPath(autoTriggerOpeningSpeechOnScreen);
		}

		for (int i = 0; i < openingSpeech.Count; ++i)
		{
			openingSpeech[i].ParseObjectReferences();
		}

	}

	/// <summary>
	/// autoCompleteLevel 0 turns auto-completion off; otherwise reaching that progression level or
	/// having any total_resets completes the quest.
	/// </summary>
	public bool isAutoCompleted()
	{
		if (autoCompleteLevel > 0)
		{
			return Managers.Progression.Level >= autoCompleteLevel || Managers.Stats.GetStatistic("total_resets") >= 1;
		}
		return false;
	}

	public float GetOverallProgress()
	{
		float progress = 0;
		foreach(ServiceQuestTaskData task in tasks)
		{
			progress += task.GetProgress();
		}

		// Mean of the task progress values, which are not clamped; e.g. tasks at 0.5 and 1.0 give
		// 0.75.
		progress /= tasks.Count;

		return progress;
	}
}

/// <summary>
/// One speech line; its text, pointer key and step numbers come from the service, and pointToPath
/// is filled later by ParseObjectReferences.
/// </summary>
public class ServiceQuestSpeechData : ServiceData, ISpeechLine
{
	public readonly string message;
	public readonly string character;
	public readonly string sound;
	public readonly string pointTo;
	public readonly Vector2 pointToOffset;
	
	public readonly string featureUnlock;

	public readonly int waitForStep;
	public readonly int completeStep;

	// Attached during API response, except online quest data must be seeded over references, IE "user_begin_sail_station" = @SailStation
	string pointToPath;

	public ServiceQuestSpeechData() { }

	public ServiceQuestSpeechData(JSONObject json)
	{
		json.FieldValue("text", out message, string.Empty);
		json.FieldValue("character", out character, string.Empty);
		json.FieldValue("sound", out sound, string.Empty);
		json.FieldValue("point_to", out pointTo, string.Empty);

		// pointTo object id mapping references the Guide/Object/Object id notation
		// .. "Zoom Popup" via service sends posTo = user_potato_zoom_icon, so we must attach meta data to this quest data object
		// .. resolution mapping is handled in the QuestManager

		json.FieldValue("feature_unlock", out featureUnlock, string.Empty);

		json.FieldValue("wait_step", out waitForStep, 0);
		// Service step numbers are 1-based, so the decrement gives a 0-based task id; a missing
		// step (0) becomes -1, meaning none.
		waitForStep -= 1;

		json.FieldValue("complete_step", out completeStep, 0);
		completeStep -= 1;

		float x;
		json.FieldValue("point_to_offset_x", out x, 0);
		float y;
		json.FieldValue("point_to_offset_y", out y, 0);

		pointToOffset = new Vector2(x, y);
	}

	public override IServiceData Create(JSONObject json) { return new ServiceQuestSpeechData(json); }

	public string Message { get { return message; } }
	public string Character { get { return character; } }
	public string Sound { get { return sound; } }
	/// <summary>
	/// Returns the resolved hierarchy path, not the raw pointTo key, so it stays null until
	/// ParseObjectReferences runs.
	/// </summary>
	public string PointTo { get {return pointToPath; } }
	public Vector2 PointToOffset { get { return pointToOffset; } }

	// Straight Command only tutorial steps, like unlocking a feature.
	public bool IsCommandOnly { get { return string.IsNullOrEmpty(message) && string.IsNullOrEmpty(pointTo); } }

	// Just a clarity concern, this is exlusively called on quest tutorial lines after each quest manager sync.
	public void ParseObjectReferences()
	{
		pointToPath = string.IsNullOrEmpty(pointTo) ? string.Empty : Managers.Quests.GetObjectPath(pointTo);
	}
}

public class ServiceQuestRewardData : ServiceData
{
	public enum EType{ Item, Hero }

	public readonly EType type;
	public readonly int itemID;
	public readonly double amount;

	public ServiceQuestRewardData() { }

	/// <summary>
	/// Missing fields default to type Item, id 0 and amount 0.
	/// </summary>
	public ServiceQuestRewardData(JSONObject json)
	{
		json.FieldValueEnum<EType>("type", out type, EType.Item);
		json.FieldValue("id", out itemID, 0);
		json.FieldValue("amount", out amount, 0);
	}

	public override IServiceData Create(JSONObject json) { return new ServiceQuestRewardData(json); }
}

public class ServiceQuestTaskDescription : ServiceData
{
	public readonly string id;
	public readonly string desc;

	public ServiceQuestTaskDescription() { }
	public ServiceQuestTaskDescription(JSONObject json)
	{
		json.FieldValue("id", out id, string.Empty);
		json.FieldValue("desc", out desc, string.Empty);
	}

	public override IServiceData Create(JSONObject json) { return new ServiceQuestTaskDescription(json); }
}
