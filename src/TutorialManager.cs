/*
 * Loads tutorial definitions from local XML into a dictionary and merges them with the completed
 * tutorial ids from the server response. It then runs the active tutorial one line at a time
 * through a popup. Whichever of LoadData and OnAPIResponse finishes second fills the pending list,
 * so either order works. A watcher coroutine polls every frame: it ends the current line when that
 * line's end requirement holds, and starts a pending tutorial when its begin requirement holds.
 * The popup calls back into ContinueContextualTutorial to advance, and completed ids go back out
 * through AppendSaveData.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DorvaDex;
using static DorvaDex.AbstractManagers;
using DorvaDex.Data;
using static DorvaDex.MilaNex;
using static DorvaDex.SynDebug;
using Synapse.Utils;

public class TutorialManager : GameManager
{
    /// <summary>
    /// Persisted local preference; while true the watcher idles and starts nothing.
    /// </summary>
    public static LocalPref_bool disableTutorials = new LocalPref_bool("disableTutorials", false);

    [SerializeField] private TutorialPopup tutorialPopup = null;

    /// <summary>
    /// Frame on which the active tutorial was last cleared through the property setter, read by
    /// isTutShowing.
    /// </summary>
    private int _tutorialDeactivatedOnFrame = 0;

    public void DisableTutorials()
    {
        tutorialPopup.OnExit();
    }
    
    /// <summary>
    /// True while a tutorial is active or the popup is open, and also on the clearing frame and the
    /// one after it; for example, cleared on frame 100, then at frame 101 the difference is 1 and
    /// this still returns true.
    /// </summary>
    public bool isTutShowing
    {
        // this is a temporary fix for a bug where tutorials could randomly retrigger/restart once they completed.
        get { return activeTutorial != null || Time.frameCount - _tutorialDeactivatedOnFrame <= 1 || IsTutorialPopupOpen(); }
    }

    public bool markCompletedAtStart = true;
    /// <summary>
    /// Ids of finished tutorials, filled from the server response and by RecordTutorialCompleted,
    /// and written out by AppendSaveData.
    /// </summary>
    private HashSet<string> completedTutorials = new HashSet<string>();
    private HashSet<FeatureLock> featureLocks = new HashSet<FeatureLock>();
    /// <summary>
    /// Tutorials not yet seen, rebuilt by FillPending and shrunk by RecordTutorialCompleted.
    /// </summary>
    private List<Tutorial> pendingTutorials = new List<Tutorial>();

    private string tutorialFile = "Data/tutorial";

    private Tutorial _activeTutorial;
    
    /// <summary>
    /// Going through this setter stamps the clearing frame; Shutdown writes the backing field
    /// directly, so it leaves the stamp unchanged.
    /// </summary>
    private Tutorial activeTutorial
    {
        get { return _activeTutorial; }
        set
        {
            _activeTutorial = value;

            if (value == null)
            {
                _tutorialDeactivatedOnFrame = Time.frameCount;
            }
        }
    }
    
    #region GameManager

    /// <summary>
    /// Keyed by NodeID; stays null until LoadData parses successfully, which is what OnAPIResponse
    /// checks before filling pending.
    /// </summary>
    private Dictionary<string, Tutorial> tutorials;
    private bool apiResponded = false;
    /// <summary>
    /// Index into the active tutorial's Lines of the line currently shown.
    /// </summary>
    private int curLineIndex = 0;
    /// <summary>
    /// A counter rather than a flag, so every Pause(true) needs its own Pause(false) before a new
    /// tutorial may start.
    /// </summary>
    private int pauseRequestCount = 0;
    private string manuallyTriggeredTutorial = null;
    /// <summary>
    /// Set by the input callback when the restricted target is tapped, cleared on every line
    /// advance, and read for WaitForPointToActivation.
    /// </summary>
    private bool bRestrictedInputActivated = false;


    protected override void Awake()
    {
        base.Awake();

        tutorialPopup.gameObject.SetActive(false);
    }
    
    public override void Startup()
    {
        Messenger.AddListener("MISSION_DATA_UPDATED", Refresh);
        Messenger.AddListener("ASCENSION_UPDATED", Refresh);
        
        // The data is loaded here and parsed in the coroutine, which waits a frame before
        // reporting Started.
        DorvaDex.AbstractManagers.Data.LoadLocalData(tutorialFile, "tutorial");
        StartCoroutine(LoadData(DorvaDex.AbstractManagers.Data.GetData("tutorial")));
    }

    public override void Shutdown()
    {
        tutorialPopup.gameObject.SetActive(false);
        _activeTutorial = null;
        pendingTutorials.Clear();
        StopAllCoroutines();
        Messenger.RemoveListener("MISSION_DATA_UPDATED", Refresh);
        Messenger.RemoveListener("ASCENSION_UPDATED", Refresh);
        _status = TManagerStatus.Shutdown;
    }

    private IEnumerator LoadData(string data)
    {
        try
        {
            var list = new StaticDataProvider<Tutorial, TutorialMapper>(data).SelectAll();
            tutorials = new Dictionary<string, Tutorial>();
            // A duplicate NodeID replaces the earlier entry.
            foreach (var t in list)
                tutorials[t.NodeID] = t;
        }
        catch (XmlException ex)
        {
        }
        
        yield return null;

        _status = TManagerStatus.Started;
        // Leaves one pause request outstanding, so the watcher starts no tutorial until
        // Pause(false) brings the count back to zero.
        Pause(true);

        // If the server response already arrived, its completed ids are known now, so pending can
        // be built.
        if (apiResponded) FillPending();
        StartCoroutine(WatchForTutorialTriggers());
    }

    public override void OnAPIResponse(JSONObject response)
    {
        JSONObject userTutorialData;
        // Each key whose value reads true is recorded as completed; false entries are ignored, not
        // removed.
        if (response.TryGetField("user_tutorial_data", out userTutorialData))
        {
            for (int i = 0; i < userTutorialData.keys.Count; i++)
            {
                var tutorial = userTutorialData.GetField((string)userTutorialData.keys[i]);
                if (tutorial.BoolValue) completedTutorials.Add(tutorial.Key);
            }
        }

        if (tutorials != null)
        {
            FillPending();
        }
        
        // Set last, so a LoadData that finishes later sees it and fills pending itself.
        apiResponded = true;
    }

    private void FillPending()
    {
        pendingTutorials.Clear();
        foreach (KeyValuePair<string, Tutorial> kv in tutorials)
        {
            // Repeatable and manual tutorials never count as seen, so they are always pending.
            if (!HasSeenContextualTutorial(kv.Value)) pendingTutorials.Add(kv.Value);
        }
    }

    public override void AppendSaveData(JSONObject saveData)
    {
        // Each completed id is written with the value 1; the field is omitted entirely when
        // nothing is completed.
        var tutorialData = new JSONObject(JSONObject.Type.OBJECT);
        foreach (string key in completedTutorials)
            tutorialData.AddField(key, 1);
        if (tutorialData.numChildren > 0)
            saveData.AddField("user_tutorial_data", tutorialData);
    }

    #endregion
    
    public void Refresh()
    {
        foreach (FeatureLock fl in featureLocks)
            fl.Refresh();
    }

    public void AddFeatureLock(FeatureLock featureLock)
    {
        featureLocks.Add(featureLock);
    }

    public void RemoveFeatureLock(FeatureLock featureLock)
    {
        featureLocks.Remove(featureLock);
    }

    public void Pause(bool pause)
    {
        if (pause) pauseRequestCount++;
        else pauseRequestCount--;
    }

    /// <summary>
    /// Ends once nothing is pending or active; LoadData is the only place that starts it again.
    /// </summary>
    private IEnumerator WatchForTutorialTriggers()
    {
        while (pendingTutorials.Count + completedTutorials.Count == 0) yield return null;
        while (pendingTutorials.Count > 0 || activeTutorial != null)
        {
            // Only a manually triggered id can start a tutorial here; with none set and none
            // active, the loop idles even if other tutorials are pending.
            if ((manuallyTriggeredTutorial == null && activeTutorial == null) || disableTutorials)
                yield return null;
            else if (activeTutorial == null && pauseRequestCount > 0)
                yield return null;
            else
            {
                if (activeTutorial != null)
                {
                    // Re-sends the popup's current target every frame, because the pointer
                    // coroutine finds it some frames after Initialize registered it.
                    CustomStandaloneInputModule.current.SetRestrictedInput(tutorialPopup.PointTo, RestrictedInputActivated);

                    // A line with no end requirement maps to null, which counts as unmet here, so
                    // only popup input can leave such a line.
                    if (IsRequirementMet(activeTutorial.Lines[curLineIndex].EndRequirement))
                        tutorialPopup.OnExit();
                }

                if (activeTutorial == null)
                {
                    for (int t = 0; t < pendingTutorials.Count; t++)
                    {
                        var tutorial = pendingTutorials[t];
                        if (tutorial.TutorialID != manuallyTriggeredTutorial) continue;

                        if (IsRequirementMet(tutorial.SkipRequirement))
                        {
                            // A removed tutorial shifts later items down by one, so t steps back
                            // to avoid skipping the next one; repeatable or manual tutorials are
                            // not removed and the index stays.
                            if(RecordTutorialCompleted(tutorial)) t--;
                        }
                        else if (IsRequirementMet(tutorial.BeginRequirement))
                        {
                            // Clearing the trigger first means it must be set again before another
                            // manual start.
                            manuallyTriggeredTutorial = null;
                            activeTutorial = tutorial;
                            curLineIndex = 0;
                            // The tutorial is recorded as completed when it starts, not when it
                            // ends, so it will not become pending again even if it is interrupted.
                            RecordTutorialCompleted(tutorial);
                            StartCoroutine(TryShowDialog(tutorial));
                            break;
                        }
                    }
                }

                yield return null;
            }
        }
    }

    public bool IsTutorialPopupOpen()
    {
        return tutorialPopup != null && tutorialPopup.gameObject.activeSelf;
    }

    public void ManuallyTriggerTutorial(string id)
    {
        manuallyTriggeredTutorial = id;
    }

    /// <summary>
    /// Returns false when no tutorial is active or the last line has passed; for example, with 3
    /// lines at index 2 the increment makes 3, which equals Count, so analytics fire and the
    /// tutorial clears.
    /// </summary>
    public bool ContinueContextualTutorial()
    {
        if (activeTutorial == null) return false;

        curLineIndex++;    
        bRestrictedInputActivated = false;
        CustomStandaloneInputModule.current.SetRestrictedInput(null, null);

        if (curLineIndex == activeTutorial.Lines.Count)
        {
            Managers.Analytics.KAPI_SendTutorialEnds(tutorialFile, activeTutorial.TutorialID, activeTutorial.TutorialStepID);
            activeTutorial = null;
            return false;
        }

        // True here only means a show was requested; TryShowDialog may still skip every remaining
        // line and clear the tutorial.
        StartCoroutine(TryShowDialog(activeTutorial));
        return true;
    }

    private bool HasSeenContextualTutorial(Tutorial tutorial)
    {
        if (tutorial.Repeat || !string.IsNullOrEmpty(tutorial.BeginRequirement.Manual))
            return false;

        if (completedTutorials.Contains(tutorial.TutorialID))
            return true;
        
        return false;
    }

    /// <summary>
    /// Returns false for repeatable or manual tutorials, leaving them pending; callers use the
    /// result to know whether the list shrank.
    /// </summary>
    private bool RecordTutorialCompleted(Tutorial tutorial)
    {
        if (tutorial.Repeat || !string.IsNullOrEmpty(tutorial.BeginRequirement.Manual))
            return false;
        
        pendingTutorials.Remove(tutorial);
        completedTutorials.Add(tutorial.TutorialID);
        return true;
    }

    /// <summary>
    /// Every listed condition must hold. The mapper's defaults (-1 for minimums, int.MaxValue for
    /// HeroMax) let absent bounds pass for any value, and null lists are skipped.
    /// </summary>
    private bool IsRequirementMet(TutorialRequirement tr, bool isMetIfNull = false)
    {
        if (tr == null) return isMetIfNull;

        bool requirementMet = true;
        if (tr.MainLevel > Managers.Player.Level) requirementMet = false;
        if (tr.HeroMin > Managers.Hero.GetHeroCount()) requirementMet = false;
        if (tr.HeroMax < Managers.Hero.GetHeroCount()) requirementMet = false;
        if (tr.ResetEarnings > Managers.Progression.GetNewResetCurrencyAmount()) requirementMet = false;
        // Set for lines with a point_to target, so the line waits until that target is tapped.
        if (tr.WaitForPointToActivation) requirementMet = requirementMet && bRestrictedInputActivated;
        if (!string.IsNullOrEmpty(tr.Manual)) requirementMet = requirementMet && tr.Manual == manuallyTriggeredTutorial;
        
        if (tr.TriggerObjects != null)
        {
            foreach (KeyValuePair<string, bool> kv in tr.TriggerObjects)
            {
                GameObject go = null;
                // A trailing '*' means every child of the named object must match the active flag;
                // if the parent is not found, this entry has no effect.
                if (kv.Key.EndsWith("*", StringComparison.OrdinalIgnoreCase))
                {
                    go = GameObject.Find(kv.Key.TrimEnd('*'));
                    if (go != null)
                    {
                        foreach(Transform t in go.transform)
                        {
                            requirementMet = requirementMet && t.gameObject.activeInHierarchy == kv.Value;
                            if (!requirementMet) break;
                        }
                    }
                }
                else
                {
                    go = GameObject.Find(kv.Key);
                    // A missing object counts as inactive, so an entry with active=false passes
                    // when the object is absent.
                    requirementMet = requirementMet && ((go != null && go.activeInHierarchy) == kv.Value);
                }
            }
        }

        if (tr.CompletedTutorials != null)
            foreach (KeyValuePair<string, bool> kv in tr.CompletedTutorials)
                requirementMet = requirementMet && (completedTutorials.Contains(kv.Key) == kv.Value);

        if (tr.Items != null)
            foreach (KeyValuePair<int, int> kv in tr.Items)
                if (Managers.Item.GetNumUserItem(kv.Key) < kv.Value) requirementMet = false;

        if (tr.Buildings != null)
            foreach (KeyValuePair<int, int> kv in tr.Buildings)
                if (Managers.BuildingUpgrade.GetBuildingLevel(kv.Key) != kv.Value) requirementMet = false;

        if (tr.BuildingUpgrades != null)
            foreach (KeyValuePair<int, int> kv in tr.BuildingUpgrades)
            { 
                var building = Managers.BuildingUpgrade.GetBuildingUpgrade(kv.Key);
                // The entry's level is the upgrade target: a value of 3 needs the building at
                // level 2 with its upgrade available.
                requirementMet = requirementMet && building.Level == kv.Value-1 && Managers.BuildingUpgrade.IsUpgradeAvailable(building);
            }

        if (tr.Generators != null)
            foreach (KeyValuePair<int, int> kv in tr.Generators)
                if (Managers.Generator.GetGeneratorLevel(kv.Key) < kv.Value) requirementMet = false;

        if (tr.StoreItems != null)
            foreach (KeyValuePair<int, bool> kv in tr.StoreItems)
            {
                var softCurrency = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD);
                var hardCurrency = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS);
                var storeItem = Managers.Store.GetStoreItem(kv.Key);
                // Affordable means gold covers SoftCost and gems cover Cost. An afford=true entry
                // fails when the item is unaffordable, and afford=false fails when it is
                // affordable.
                if ((storeItem.SoftCost > softCurrency || storeItem.Cost > hardCurrency) == kv.Value)
                    requirementMet = false;
            }
        return requirementMet;
    }

    private void RestrictedInputActivated()
    {
        bRestrictedInputActivated = true;
    }

    private IEnumerator TryShowDialog(Tutorial t)
    {
        // The dictionary is keyed by NodeID while this looks up TutorialID; on no match nothing is
        // shown and the active tutorial stays set.
        if (!tutorials.ContainsKey(t.TutorialID))
        {
            yield break;
        }

        while (t.Lines.Count > curLineIndex &&
                !IsRequirementMet(t.Lines[curLineIndex].ConditionalRequirement, true))
        {
            curLineIndex++;
        }

        if (t.Lines.Count > curLineIndex) //if there's enough lines to show, we show them, otherwise we discard them
        {
            tutorialPopup.gameObject.SetActive(true);
            tutorialPopup.Initialize(t.Lines[curLineIndex], t.TutorialID);
            yield return null;
        }
        else
        {
            activeTutorial = null;
        }
    }
    
}
