/*
 * Drives one action spot on the world map. Populate loads the first reward's sprite onto the
 * signpost, shows a lock while a required item is missing, and spawns an animated model into each
 * assigned worker's slot. Each frame, Update turns workers' pending rewardsGiven into floating
 * reward bubbles and refreshes the sign count, which is the user's item total minus bubbleCount.
 * Taps on a slot or the sign open either a buy popup for the required item or the world map's
 * worker selection. After a purchase, selection reopens for the slot tapped last. Populate must
 * run before Update, because Update reads action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using CalveLor;

/// <summary>
/// Controller for action objects
/// </summary>


public class ActionController : MonoBehaviour {
    private const bool callToActionSigns = true;

    /// <summary>
    /// Slot positions indexed by each worker's WorkerActionSlot; Populate and Update index this
    /// array directly, so every such value must be below its length.
    /// </summary>
    [SerializeField]
    private InteractWorkerSlot[] workerSlots;

    private WorkerAnimation workerAnimation;

    private enum WorkerAnimation {
        Hit
    }

    /// <summary>
    /// The member name string is passed to the worker as its animation type and to
    /// Animator.CrossFade, so each name must match an animator state.
    /// </summary>
    private enum ActionAnimation {
        Hit,
        Fishing,
        Smash,
        Shovel
    }

    [SerializeField]
    private LevelUpRewardItem ItemTemplate;

    /// <summary>
    /// Rewards already shown in spawned bubbles; Update adds to it and subtracts it from the user's
    /// item count for the sign text.
    /// </summary>
    public double bubbleCount;

    [SerializeField]
    private Sprite HandProp;

    [SerializeField]
    private Transform spawnPoint;
    
    [SerializeField]
    private List<AudioClip> audioClips = new List<AudioClip>();

    [SerializeField]
    private SpriteRenderer signPostItem;

    [SerializeField]
    private TextMeshProUGUI signPostText;

    [SerializeField]
    private GameObject Lock;

    [SerializeField]
    private GameObject triggerLock;

    [SerializeField]
    private GameObject signPostRoot;
    
    [SerializeField] private ActionAnimation actionAnimation;
    
    private ServiceActionData action;
    private InteractWorkerSlot lastActionSlot;

    /// <summary>
    /// Seconds between bubbles for a worker producing at least one item per second.
    /// </summary>
    private float actionContTimer = 5;
    /// <summary>
    /// Per-worker countdown keyed by worker ID; an entry is created on first use from
    /// actionContTimer.
    /// </summary>
    private Dictionary<int, float> workerContTimers = new Dictionary<int, float>();
    
    private List<ServiceHeroData> workers = new List<ServiceHeroData>();
    private List<int> workerids = new List<int>();
    private List<Transform> childs = new List<Transform>();

    /// <summary>
    /// Linear search for the slot's array position, returning -1 when the slot is not in
    /// workerSlots.
    /// </summary>
    private int GetIndexForSlot(InteractWorkerSlot slot) {
        for (int i = 0; i < workerSlots.Length; i++) {
            if (workerSlots[i] == slot) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Falls back to this object's own transform when no spawn point is assigned.
    /// </summary>
    private Transform SpawnPoint { get { return spawnPoint ?? transform; } }
    public ServiceActionData ActionData { get { return action; } }

    /// <summary>
    /// Binds this controller to an action and rebuilds all worker models; when newWorker is given,
    /// that worker is spawned at the spawn point and walks to its slot instead of being placed
    /// there.
    /// </summary>
    public void Populate(ServiceActionData action, ServiceHeroData newWorker = null) {
        this.action = action;

        // Unassigned inspector references are looked up by child name, so in that case the prefab
        // needs ItemSlot, amount_text, Lock and SignPostRoot children.
        if (signPostItem == null) {
            signPostItem = transform.FindInHierarchy("ItemSlot").GetComponentInChildren<SpriteRenderer>();
        }
        if (signPostText == null) {
            signPostText = transform.FindInHierarchy("amount_text").GetComponentInChildren<TextMeshProUGUI>();
        }

        if (Lock == null) {
            Lock = transform.FindInHierarchy("Lock").gameObject;
        }

        if (signPostRoot == null) {
            signPostRoot = transform.FindInHierarchy("SignPostRoot").gameObject;
        }

        // Only the first reward is shown on the sign, so the action needs at least one reward.
        ServiceItemData itemData = Managers.Item.GetItemData(action.rewards[0].itemID);
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, 3000,
            s => { signPostItem.sprite = s; });
        // The shadow is added once; repeated Populate calls find the existing component and skip
        // this.
        if (signPostItem.gameObject.GetComponent<SpriteDropShadow>() == null) {
            signPostItem.gameObject.AddComponent<SpriteDropShadow>();
        }
        // The lock shows only when an item is required (ID above zero) and the user holds none of
        // it.
        Lock.SetActive(action.requireItem > 0 && Managers.Item.GetNumUserItem(action.requireItem) == 0);
        
        workers = Managers.Action.GetWorkersForAction(action);
        // Reset so that repeated hero entries from GetWorkersForAction get only one model per ID
        // in the loop below.
        workerids.Clear();

        // Kill all children of the worker slots
        foreach (var workerSlot in workerSlots) {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // the transform does not disturb this loop.
            foreach (Transform child in workerSlot.transform) {
                Destroy(child.gameObject);
            }
        }

        foreach (ServiceHeroData worker in workers) {
            if (!workerids.Contains(worker.ID)) {
               
                workerids.Add(worker.ID);
                
                InteractWorkerSlot workerSlot = workerSlots[worker.WorkerActionSlot];

                // Loading is asynchronous. The callback parents the model to the slot, enables its
                // controller and bar, and starts the action animation. The crossfade duration is 0
                // or 1 second, because Random.Range with ints excludes the upper bound.
                DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitModel(worker.Sprite + "_anim",
                    worker.ID, x => {
                        x.transform.SetParent(workerSlot.transform);
                        WorkerController wc = x.GetComponentInChildren<WorkerController>();
                        wc.transform.parent.GetOrAddComponent<ZDepthController>();
                        wc.enabled = true;
                        wc.bar.SetActive(true);
                        wc.SetAnimationType(actionAnimation.ToString());
                        wc.SetWorkerID(worker.ID);
                        wc.GetComponent<Animator>().CrossFade(actionAnimation.ToString(), Random.Range(0, 2));
                        if (HandProp != null) {
                            x.GetComponentInChildren<WorkerController>().itemSlot.sprite = HandProp;
                        }

                        // Existing workers snap into their slot; only the newly assigned one walks
                        // in from spawnPoint.
                        if (worker != newWorker) {
                            ShowWorker(x.GetComponentInChildren<WorkerController>(), workerSlot);
                        }
                        else {
                            // Move Hero in to place
                            x.transform.position = spawnPoint.position;
                            MoveWorker(x.GetComponentInChildren<WorkerController>(), workerSlot);
                        }
                    });
            }
        }
    }


    /// <summary>
    /// For each worker that reported rewards, spawns a bubble at its slot and clears the report.
    /// Workers producing one or more items per second are throttled to one bubble per
    /// actionContTimer seconds, showing five seconds' output. Slower workers get one bubble per
    /// report, showing the report count.
    /// </summary>
    private void Update() {
        for (var ii = 0; ii < workers.Count; ii++) {
            foreach (ServiceHeroData worker in workers) {
                if (worker.rewardsGiven.Count > 0) {
                    ServiceItemData itemData = Managers.Item.GetItemData(action.rewards[0].itemID);

                    if (worker.CheckProductionRatePerSec() >= 1) {
                        // Each worker keeps its own timer, restarted from actionContTimer once it
                        // goes below zero.
                        float contTimer;
                        if (!workerContTimers.TryGetValue(worker.ID, out contTimer)) {
                            contTimer = actionContTimer;
                        }
                        contTimer -= Time.deltaTime;
                        // With actionContTimer 5 and a 0.02 s frame, a fresh timer stores 4.98.
                        // Once it drops below zero, the stored value resets to 5 and one bubble
                        // spawns, so about one bubble every 5 seconds.
                        workerContTimers[worker.ID] = contTimer < 0 ? actionContTimer : contTimer;
                        if (contTimer < 0) {
                            LevelUpRewardItem item = Instantiate(ItemTemplate);
                            item.transform.SetParent(transform);
                            item.transform.Identity();
                            item.transform.position = workerSlots[worker.WorkerActionSlot].gameObject.transform.position;
                            item.gameObject.SetActive(true);
                            // Counted at spawn, before the sprite arrives, so the sign total
                            // immediately leaves out rewards still floating in bubbles.
                            bubbleCount += worker.rewardsGiven.Count;
                            DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, 3000, s =>
                            {
                                // A rate of 2.3 per second shows floor(11.5) = 11, the yield over
                                // five seconds.
                                item.PopulateAction(s,
                                    Mathf.FloorToInt(worker.CheckProductionRatePerSec()*5),
                                    this);
                                // Flies the bubble to a random point over 0.4 to 0.5 seconds, then
                                // calls Float on the bubble object.
                                iTween.MoveTo(item.gameObject, iTween.Hash(
                                    "position",
                                    new Vector3(Random.Range(-400, 400), Random.Range(1000, 1650), 0f),
                                    "time",
                                    Random.Range(0.4f, 0.5f),
                                    "easetype",
                                    iTween.EaseType.linear,
                                    "oncomplete",
                                    "Float",
                                    "oncompletetarget",
                                    item.gameObject));
                            });
                        }
                    }
                    else {
                        LevelUpRewardItem item = Instantiate(ItemTemplate);
                        item.transform.SetParent(transform);
                        item.transform.Identity();
                        item.transform.position = workerSlots[worker.WorkerActionSlot].gameObject.transform.position;
                        item.gameObject.SetActive(true);
                        bubbleCount += worker.rewardsGiven.Count;
                        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, 3000, s =>
                            {
                                item.PopulateAction(s, worker.rewardsGiven.Count, this);
                                iTween.MoveTo(item.gameObject, iTween.Hash(
                                    "position",
                                    new Vector3(Random.Range(-400, 400), Random.Range(1000, 1650), 0f),
                                    "time",
                                    Random.Range(0.4f, 0.5f),
                                    "easetype",
                                    iTween.EaseType.linear,
                                    "oncomplete",
                                    "Float",
                                    "oncompletetarget",
                                    item.gameObject));
                            });
                    }

                    // Clearing marks these rewards as handled, so later passes and frames do not
                    // emit them again.
                    worker.rewardsGiven.Clear();
                }
            }
        }

        CheckSignCallToAction();
        // The no-alloc formatter and SetCharArray avoid building a new string every frame; for
        // example, 1200 owned with 200 in bubbles shows the formatted 1000.
        signPostText.SetCharArray(
            AppUtil.FormatLargeNumberNoAlloc(Managers.Item.GetNumUserItem(action.rewards[0].itemID) - bubbleCount,
                false));
    }

    /// <summary>
    /// Sets the model root's local position to z -30 and mirrors the controller's parent on x when
    /// the slot wants the worker facing left.
    /// </summary>
    public void ShowWorker(WorkerController worker, InteractWorkerSlot slot) {
        worker.transform.parent.parent.transform.localPosition = new Vector3(0, 0, -30);
        if (slot.WorkerShouldFaceRight) {
            worker.transform.parent.transform.localScale = new Vector3(1, 1, 1);
        }
        else {
            worker.transform.parent.transform.localScale = new Vector3(-1, 1, 1);
        }
    }
    
    
    /// <summary>
    /// The walk itself, including final facing, is handled by WorkerController.MoveTo.
    /// </summary>
    public void MoveWorker(WorkerController worker, InteractWorkerSlot slot) {
        worker.MoveTo(slot.transform, slot.WorkerShouldFaceRight);
    }

    /// <summary>
    /// While the required item is missing, the slot is remembered so that ItemPurchased can reopen
    /// worker selection for it after the purchase.
    /// </summary>
    public void OnSelectWorkerSlot(InteractWorkerSlot slot) {
        if (action.requireItem > 0 && Managers.Item.GetNumUserItem(action.requireItem) == 0) {
            ShowBuyItemPopup();
            lastActionSlot = slot;
        }
        else {
            DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.ShowWorkerSelection(this, GetIndexForSlot(slot));
        }
    }
    
    public void OnTapSign() {
        if (action.requireItem > 0 && Managers.Item.GetNumUserItem(action.requireItem) == 0) {
            ShowBuyItemPopup();
        }
    }

    /// <summary>
    /// Called every frame from Update; it acts only while the required item is missing and
    /// triggerLock exists but is inactive.
    /// </summary>
    public void CheckSignCallToAction() {
        if (action.requireItem > 0 && Managers.Item.GetNumUserItem(action.requireItem) == 0 && triggerLock != null && !triggerLock.activeSelf) {
            SignCallToAction();
        }
    }

    /// <summary>
    /// When the required item is affordable and the sign's parent lies past the right screen edge,
    /// the sign is pulled to that edge with the callToAction animation on. Otherwise it returns to
    /// its local origin with the animation off.
    /// </summary>
    public void SignCallToAction() {
        if (Managers.Item.GetItemData(action.requireItem).IsAffordable) {
            Vector3 rightScreen = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
            if (rightScreen.x < signPostRoot.transform.parent.position.x) {
                signPostRoot.transform.position = new Vector3(rightScreen.x, signPostRoot.transform.position.y,
                    signPostRoot.transform.position.z);
                signPostRoot.GetComponent<Animator>().SetBool("callToAction", true);
            }
            else {
                signPostRoot.GetComponent<Animator>().SetBool("callToAction", false);
                signPostRoot.transform.localPosition = Vector3.zero;
            }
        }
        else {
            signPostRoot.GetComponent<Animator>().SetBool("callToAction", false);
            signPostRoot.transform.localPosition = Vector3.zero;
        }
    }

    private void ShowBuyItemPopup() {
        ServiceItemData itemData = Managers.Item.GetItemData(action.requireItem);

        // OnPurchasedItem is handed to the popup as its callback.
        var buyItemPopup = ResourcePopup.StaticLoadAndOpenPopup<BuyItemPopup>();
        buyItemPopup.Populate(itemData, action.name, OnPurchasedItem);
    }

    /// <summary>
    /// Resets the sign, hides the lock, plays a random clip and asks the action manager to
    /// auto-assign workers; audioClips must hold at least one clip for the index to be valid.
    /// </summary>
    private void OnPurchasedItem() {
        if (signPostRoot != null) {
            signPostRoot.transform.localPosition = Vector3.zero;
            signPostRoot.GetComponent<Animator>().SetBool("callToAction", false);
        }

        Lock.SetActive(false);
        StartCoroutine(ItemPurchased());
        Managers.Audio.PlayClip(audioClips[Random.Range(0, audioClips.Count)]);
        Managers.Action.CheckAutoAssign();
    }

    /// <summary>
    /// Waits one second before reopening selection for lastActionSlot. A purchase started from the
    /// sign leaves that slot null unless a slot was tapped before.
    /// </summary>
    private IEnumerator ItemPurchased() {
        yield return new WaitForSeconds(1f);
        if (lastActionSlot != null) {
            DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.ShowWorkerSelection(this, GetIndexForSlot(lastActionSlot));
        }
    }
    
    public void PlayActionAudio() {
        if (audioClips != null) {
            Managers.Audio.PlayClip(audioClips[Random.Range(0,audioClips.Count)]);
        }
    }
}
