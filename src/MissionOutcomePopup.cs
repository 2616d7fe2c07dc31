/*
 * Shows the end-of-mission popup. It chooses a completed or time-up banner, then builds a reward
 * list in which each earned item is paired with its maximum. The rows are revealed one by one by a
 * coroutine. Closing is blocked while the rows are still appearing and for ClickDelay seconds
 * after Populate, and the close callback then runs once.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using CalveLor;

public class MissionOutcomePopup : GenericPopup
{
    [SerializeField] private DataList ItemList;
    [SerializeField] private AssetPrefab PrefabLoader;
    [SerializeField] private GameObject CompletedPrefab;
    [SerializeField] private GameObject TimeUpPrefab;
    [SerializeField] private TextMeshProUGUI ClickLabel;

    [SerializeField] private float ClickDelay = 2f;

    private GameObject prefab;
    private System.Action closeCallback;
    private float lastOpenTime;
    private bool isLoadingItems;

    public static string ResourcePath { get { return "Popups/Exploration Outcome Popup"; } }

    /// <summary>
    /// One instance is reused as the pause between reward rows.
    /// </summary>
    WaitForSeconds scalingWaitTime = new WaitForSeconds(0.75f);

    public void Populate(bool isCompleted, Dictionary<int, double> earnedItems, Dictionary<int, double> maxEarnings, Action closeCallback = null)
    {
        this.closeCallback = closeCallback;
        lastOpenTime = Time.timeSinceLevelLoad;

        // Re-populating destroys the previous banner so only one is ever parented under
        // PrefabLoader.
        if (prefab) { Destroy(prefab); }
        prefab = Instantiate(isCompleted ? CompletedPrefab : TimeUpPrefab);
        prefab.transform.SetParent(PrefabLoader.transform);
        prefab.transform.Identity();

        if(ItemList)
        {
            List<ServiceRewardItemData> userItemList = new List<ServiceRewardItemData>();

            foreach(KeyValuePair<int, double> kvp in earnedItems)
            {
                // Items with no entry in maxEarnings get MaxNumber 0, which the row treats as
                // having no maximum. Present maxima are cast to int, which drops any fraction.
                userItemList.Add(new ServiceRewardItemData(kvp.Key, kvp.Value) { MaxNumber = maxEarnings.ContainsKey(kvp.Key) ? (int)maxEarnings[kvp.Key] : 0 });
            }

            isLoadingItems = true;
            StartCoroutine(LoadItems(userItemList));
        }
        else
        {
            isLoadingItems = false;
        }

        // The "click to continue" label stays hidden while rows are still appearing.
        if (ClickLabel) { ClickLabel.gameObject.SetActive(!isLoadingItems); }
    }

    public IEnumerator LoadItems(List<ServiceRewardItemData> userItemList)
    {
        
        // Populating with an empty list first clears any rows left from an earlier call, so
        // SetOrAddElement then fills slots from index 0.
        ItemList.Populate(new List<ServiceRewardItemData>());

        IDataElement element;
        for (int i=0; i<userItemList.Count; ++i)
        {
            element = ItemList.SetOrAddElement(i, userItemList[i]);

            Hashtable args = new Hashtable();
            args.Add("scale", new Vector3(0f, 0f, 0f));
            args.Add("time", 0.5f);
            args.Add("delay", 0.15f);
            args.Add("easetype", iTween.EaseType.easeOutBounce);
            // Each row grows from zero scale with a bounce over 0.5 seconds after a 0.15 second
            // delay. The 0.75 second wait then starts the next row just after this one finishes.
            iTween.ScaleFrom(element.gameObject, args);

            yield return scalingWaitTime;
        }

        isLoadingItems = false;
        if (ClickLabel) { ClickLabel.gameObject.SetActive(!isLoadingItems); }
    }

    public override void OnClickExit()
    {
        // Both conditions are measured from the last Populate call. An early click is simply
        // ignored, so the player has to click again.
        if (isLoadingItems || (Time.timeSinceLevelLoad - lastOpenTime) < ClickDelay) { return; }

        base.OnClickExit();
        if(closeCallback != null)
        {
            closeCallback.Invoke();
            // Cleared after invoking so a later exit click cannot run the same callback a second
            // time.
            closeCallback = null;
        }


    }
}
