/*
 * Drives one village generator tile on the world map. It mirrors that generator's data from the
 * managers, swaps the building art by rank, and spawns build, upgrade and rank-up effects. Each
 * frame it also shows reward progress, the selection glow and the attention badge. Refresh is the
 * central sync step: it runs on Awake, on the GENERATOR_DATA_UPDATED message and after a purchase.
 * It compares the new level, upgrade level and rank with cached old values so effects spawn only
 * on increases. Update returns early while generatorData is null, so nothing is drawn until
 * Refresh has loaded a generator with an id above zero.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using CalveLor;

public class VillageGenerator : MonoBehaviour
{
    /// <summary>
    /// Refresh loads data only for ids above zero. The id also finds the left neighbour
    /// (generatorID - 1) that gates unlocking, and it is matched against the selected id and scroll
    /// requests.
    /// </summary>
    [SerializeField] private int generatorID;
    [SerializeField] private GameObject emptyArt;
    [SerializeField] private AssetPrefab imageAsset;
    [SerializeField] private Button generatorButton;
    [SerializeField] private TextMeshProUGUI generatorAmount;
    [SerializeField] private TownBuildingFloatingText rewardFloatingTextTemplate;

    [SerializeField] private Image rewardProgressBar;
    [SerializeField] private GameObject continuiousEffect;
    [SerializeField] private Animator rewardIndicator;
    [FormerlySerializedAs("coinIcon")] [SerializeField] private Image generatorItemIcon;
    [SerializeField] private TextMeshProUGUI generatorName;

    [SerializeField] private GameObject rewardRoot;
    [SerializeField] private GameObject selectionGlow;
    [SerializeField] private GameObject exclamationMark;

    [SerializeField] Animator animator;

    [SerializeField] AudioClip audioClip;

    [SerializeField] private GameObject heroPipsGroup;
    [SerializeField] private GameObject[] heroPipIndicators;

    [SerializeField] GameObject RankUpVFX;
    [SerializeField] GameObject BuildUpVFX;
    [SerializeField] GameObject UpgradeVFX;
    /// <summary>
    /// These start at zero, so the first Refresh of a generator that is already built spawns the
    /// build effect and, when it has upgrades, the upgrade effect. The rank-up effect also needs a
    /// nonzero previous rank, so it never fires on the first rank shown.
    /// </summary>
    int oldRank = 0;
    int oldLevel = 0;
    int oldUpgrade = 0;
    /// <summary>
    /// Spawned effects are kept here so OnDisable can destroy any that are still alive. ClearRankUp
    /// destroys each one after two seconds.
    /// </summary>
    List<GameObject> rankVFXs = new List<GameObject>();
    List<GameObject> buildVFXs = new List<GameObject>();

    ServiceGeneratorData generatorData;
    GameObject generatorArt;

    bool isSelected = false;

    Animator artAnimator;

    private void Awake()
    {
        // Refresh has to run first so that generatorData is set before the flag is computed. The
        // one-time attention scroll is armed only for non-event generators with ID 3 or higher
        // that are still at level 0.
        Refresh();
        var data = generatorData;
        shouldTriggeredAttentionGrabbingScroll = data != null && !data.IsEventGenerator && data.ID >= 3 && data.Level == 0;
    }

    public void OnEnable()
    {
        // Listeners are paired with the removals in OnDisable, so a disabled tile receives no
        // messages.
        Messenger<int>.AddListener("GENERATOR_MODE_UPDATED", OnGeneratorModeUpdated);
        Messenger.AddListener("GENERATOR_DATA_UPDATED", Refresh);
        Messenger<int>.AddListener("SCROLL_TO_GENERATOR", ScrollToGenerator);
    }

    public void OnDisable()
    {
        Messenger<int>.RemoveListener("GENERATOR_MODE_UPDATED", OnGeneratorModeUpdated);
        Messenger.RemoveListener("GENERATOR_DATA_UPDATED", Refresh);
        Messenger<int>.RemoveListener("SCROLL_TO_GENERATOR", ScrollToGenerator);
        foreach (GameObject rank in rankVFXs)
        {
            Destroy(rank);
        }
        foreach (GameObject build in buildVFXs)
        {
            Destroy(build);
        }
    }

    public void Refresh()
    {
        if (generatorID > 0)
        {
            // Data is re-fetched on every call, so the level checks below compare the manager's
            // current values with those cached from the last call.
            generatorData = Managers.Generator.GetGenerator(generatorID);
            // Rank is derived from the level, and SetBuildingArt uses it to pick art and to decide
            // on rank-up effects.
            SetBuildingArt(Managers.Generator.GetRankForLevel(generatorData.Level));
            if (generatorData.Level > oldLevel)
            {
                GameObject obj = Instantiate(BuildUpVFX);
                obj.transform.SetParent(transform);
                obj.transform.Identity();
                buildVFXs.Add(obj);
                StartCoroutine(ClearRankUp(obj));
            }
            // Event generators skip the upgrade lookup entirely, both here and when caching
            // oldUpgrade.
            if (!generatorData.IsEventGenerator && Managers.GeneratorUpgrade.GetGeneratorUpgrade(generatorData.ID).Level > oldUpgrade)
            {
                GameObject obj = Instantiate(UpgradeVFX);
                obj.transform.SetParent(transform);
                obj.transform.Identity();
                buildVFXs.Add(obj);
                StartCoroutine(ClearRankUp(obj));
            }
            oldLevel = generatorData.Level;
            if (!generatorData.IsEventGenerator)
            {
                oldUpgrade = Managers.GeneratorUpgrade.GetGeneratorUpgrade(generatorData.ID).Level;
            }
            if (generatorName != null)
            {
                generatorName.text = generatorData.Name;
            }
        }
        // Hero pips show only for event generators. All indicators are cleared first, then the
        // indicator at each worker's slotID is lit, and slots past the array are ignored. For
        // example, workers in slots 0 and 2 with three indicators light the first and third.
        if (heroPipsGroup && generatorData != null)
        {
            heroPipsGroup.SetActive(generatorData.EventID > 0);
            if (heroPipsGroup.activeSelf)
            {
                ServiceEventData eventData = Managers.Events.GetEventByID(generatorData.EventID);
                List<ServiceEventWorkerPlacementData> heroesWorking = eventData.GetWorkersForGenerator(generatorID);
                for (int i = 0; i < heroPipIndicators.Length; ++i)
                {
                    heroPipIndicators[i].SetActive(false);
                }
                for (int i = 0; heroesWorking != null && i < heroesWorking.Count; ++i)
                {
                    if (heroesWorking[i].slotID < heroPipIndicators.Length)
                        heroPipIndicators[heroesWorking[i].slotID].SetActive(true);
                }
            }
        }
        // The display resets to NORMAL, so after any refresh the reward root is visible exactly
        // when the generator is built.
        OnGeneratorModeUpdated((int)AppConstants.GeneratorDisplayMode.NORMAL);
    }

    private void OnGeneratorModeUpdated(int mode)
    {
        // The reward display appears only in NORMAL mode for a loaded generator with level above
        // zero. Any other mode hides it.
        rewardRoot.SetActive(mode == (int)AppConstants.GeneratorDisplayMode.NORMAL && generatorData != null && generatorData.Level > 0);
    }

    public void OnTapUpgrade()
    {
        if (generatorData == null)
        {
            return;
        }
        double numToBuy, totalCost;
        // The manager decides how many levels to buy at once and their combined gold cost.
        Managers.Generator.GetMultiBuyCountAndCost(generatorData, out numToBuy, out totalCost);

        ServiceEventData gameEvent = Managers.Events.GetEventByID(generatorData.EventID);
        // The purchase needs enough gold for the whole batch. The generator must also have no
        // event, or an event that is still tracking. Otherwise the tap does nothing.
        if (Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD) >= totalCost
                && (gameEvent == null || gameEvent.IsEventTracking))
        {
            Managers.Item.RemoveUserItem(ServiceItemData.ITEM_GOLD, totalCost);
            Managers.Stats.IncrementSessionStatistic("num_taps", numToBuy);
            // This local shadows the oldRank field and only chooses the sound. The field itself is
            // updated later in SetBuildingArt through Refresh.
            int oldRank = Managers.Generator.GetRankForLevel(generatorData.Level);
            // The count is a double, so it is rounded before use; 3.0 adds 3 levels.
            Managers.Generator.AddGeneratorLevel(generatorData.ID, (int)System.Math.Round(numToBuy));
            int newRank = Managers.Generator.GetRankForLevel(generatorData.Level);
            if (newRank > oldRank)
            {
                Managers.Audio.PlaySound("SFX/rank_up_generator");
            }
            else
            {
                Managers.Audio.PlaySoundDefault();
            }
            Refresh();
        }
    }
    /// <summary>
    /// Picks and loads the art for a rank. With no rank assets nothing changes. At rank 0 the art
    /// is hidden while the left neighbour exists with an ID above zero and is unbuilt, so locked
    /// tiles stay hidden until the previous one is built. Any other rank 0 case falls through to
    /// load art.
    /// </summary>
    private void SetBuildingArt(int rank)
    {
        if (generatorData.RankAssets.Count == 0)
        {
            return;
        }
        if (rank == 0)
        {
            ServiceGeneratorData leftThing = Managers.Generator.GetGenerator(generatorID - 1);
            if (leftThing != null && leftThing.Level <= 0 && leftThing.ID > 0)
            {
                imageAsset.gameObject.SetActive(false);
                if (generatorArt != null)
                {
                    Destroy(generatorArt);
                    generatorArt = null;
                }
                return;
            }
        }
        else
        {
            // From rank 1 on, the tile counts as built: the button is enabled and the placeholder
            // and name are hidden.
            if (generatorButton)
            {
                generatorButton.enabled = true;
            }

            emptyArt.SetActive(false);
            if (generatorName != null) { generatorName.gameObject.SetActive(false); }

            // A rank-up counts only against a nonzero previous rank, which keeps the first rank
            // seen from playing the effect.
            if (oldRank != 0 && rank > oldRank)
            {
                GameObject obj = Instantiate(RankUpVFX);
                obj.transform.SetParent(transform);
                obj.transform.Identity();
                rankVFXs.Add(obj);
                StartCoroutine(ClearRankUp(obj));
                if (artAnimator != null) { artAnimator.SetTrigger("bounce"); }

                PunchGenerator();
            }
            oldRank = rank;
        }

        // FindLast returns the last entry in list order whose Rank is at most the current rank.
        // With entries for ranks 0, 3 and 6 in that order, rank 5 selects the rank 3 entry.
        ServiceAssetPrefabData artPrefabData = generatorData.RankAssets.FindLast(asset => { return asset.Rank <= rank; }).ImageAsset;
        // Instantiated clones keep the prefab name as a prefix, so the art is reloaded only when
        // the chosen asset differs from the one already shown.
        if (generatorArt == null || !generatorArt.name.StartsWith(artPrefabData.assetName))
        {
            if (generatorArt != null)
            {
                Destroy(generatorArt);
                generatorArt = null;
            }
            // Loading is asynchronous. The callback parents the clone under imageAsset, resets its
            // transform and caches its first child Animator for bounce triggers and
            // GetBuildingArt. A failed load leaves imageAsset hidden.
            AssetManager.Instance.LoadAsset<GameObject>(artPrefabData.assetName, artPrefabData.assetBundleID, (obj) =>
            {
                if (obj != null)
                {
                    generatorArt = Instantiate(obj);
                    generatorArt.transform.SetParent(imageAsset.transform);
                    generatorArt.transform.Identity();
                    artAnimator = generatorArt.gameObject.GetComponentInChildren<Animator>();
                    buildingArtAnimator = artAnimator;
                    if (artAnimator != null) { artAnimator.SetTrigger("bounce"); }
                }
                imageAsset.gameObject.SetActive(generatorArt != null);
            });
        }
    }

    public void PlayDropSound()
    {
        Managers.Audio.PlayClip(audioClip);
    }

    /// <summary>
    /// Lets a spawned effect play for two seconds before destroying it.
    /// </summary>
    IEnumerator ClearRankUp(GameObject g)
    {
        yield return new WaitForSeconds(2f);
        Destroy(g);
    }

    Animator buildingArtAnimator;

    /// <summary>
    /// Cleared after its first scroll, so the attention scroll happens at most once per tile
    /// instance.
    /// </summary>
    private bool shouldTriggeredAttentionGrabbingScroll;

    public GameObject GetBuildingArt()
    {
        // Returns the object holding the art's Animator, not necessarily the art root, and null
        // until art with an Animator has loaded.
        return buildingArtAnimator == null ? null : buildingArtAnimator.gameObject;
    }

    /// <summary>
    /// The -1 sentinel lets the first observed upgrade level be recorded without a punch.
    /// </summary>
    int prevFrameUpgradeLevel = -1;
    private void Update()
    {
        if (generatorData == null)
        {
            return;
        }
        // Selected runs only when the selection state flips, not every frame.
        if (isSelected != (Managers.Generator.GetSelectedGeneratorID() == generatorID))
        {
            isSelected = Managers.Generator.GetSelectedGeneratorID() == generatorID;
            Selected();
        }
        if (exclamationMark)
        {
            var upgradeData = Managers.GeneratorUpgrade.GetGeneratorUpgrade(generatorID);
            List<ServiceItemCost> costs = new List<ServiceItemCost>();
            System.Action purchaseUpgradeCall = null;

            // The badge shows when a rank-up or an upgrade is available. Upgrades count only once
            // the generator is built.
            bool rankupAvail = Managers.Generator.CanBeRankedUp(generatorData);
            bool upgradeAvail = generatorData.Level > 0 && Managers.GeneratorUpgrade.CanPurchaseUpgrade(upgradeData, ref costs, out purchaseUpgradeCall);

            var left = Managers.Generator.GetGenerator(generatorID - 1);
            // The badge also needs the left neighbour to be missing, to have ID 0, or to be built.
            // SetActive is called only when the wanted state differs.
            bool fine = left == null || left.ID == 0 || left.Level > 0;
            bool shouldShow = fine && (rankupAvail || upgradeAvail);
            if (shouldShow != exclamationMark.activeSelf)
            {
                exclamationMark.SetActive(shouldShow);
            }
        }

        // Level 0 means not yet built.
        if (generatorData.Level == 0)
            UpdateWhileLocked();
        else
            UpdateWhileUnlocked();
    }

    private void UpdateWhileLocked()
    {
        if (generatorButton)
        {
            // The button works only while the generator is visible.
            generatorButton.enabled = generatorData.IsVisible;
        }
        if (generatorData.IsVisible)
        {
            if (!emptyArt.activeSelf)
            {
                emptyArt.SetActive(true);
            }
            if (emptyArt.activeSelf)
            {
                // The placeholder's canBuy flag is true when the player holds at least the level-0
                // cost of the generator's item.
                bool canUnlock = Managers.Item.GetNumUserItem(generatorData.ItemID)
                    >= generatorData.GetCostAtLevel(0);
                emptyArt.GetComponent<Animator>().SetBool("canBuy", canUnlock);
                if (generatorName != null) { generatorName.gameObject.SetActive(true); }
                // The scroll fires when the flag is armed, the unlock is affordable and
                // Managers.Canvas.IsAnyPopupOpen returns true.
                if (shouldTriggeredAttentionGrabbingScroll && canUnlock
                    && Managers.Canvas.IsAnyPopupOpen())
                {
                    shouldTriggeredAttentionGrabbingScroll = false;
                    SynapseBehaviourSingleton<WorldMapController>.Instance.ScrollRect.ScrollToTransform(transform);
                }
            }
        }
        else if (generatorName != null) { generatorName.gameObject.SetActive(false); }
    }

    private void UpdateWhileUnlocked()
    {
        int idTier;

        // A GetTime() of at most 1.0 is shown as continuous output: a full bar, the continuous
        // effect and the reward per one unit of time. Otherwise the bar shows rewardProgress and
        // the per-cycle reward.
        if (generatorData.GetTime() <= 1.0f)
        {
            rewardProgressBar.fillAmount = 1.0f;
            continuiousEffect.SetActive(true);
            double reward = generatorData.GetRewardPerTime(1);
            ServiceItemData item = Managers.Item.GetItemData(generatorData.ItemID);
            // GetItemTier picks a tier from the amount and the item's tier count.
            // ConvertItemTierValue rescales the amount into that tier. The formatter then gets
            // whether the tier is above zero, and the icon gets that tier's sprite.
            idTier = Managers.Item.GetItemTier(reward, item.NumTiers);
            reward = Managers.Item.ConvertItemTierValue(reward, idTier);
            generatorAmount.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(reward, idTier > 0, 1));
            Managers.Item.AssignItemTierSprite(generatorData.ItemID, idTier, (x) => { generatorItemIcon.sprite = x; });
        }
        else
        {
            rewardProgressBar.fillAmount = (float)generatorData.rewardProgress;
            continuiousEffect.SetActive(false);
            double reward = generatorData.GetReward();
            ServiceItemData item = Managers.Item.GetItemData(generatorData.ItemID);
            idTier = Managers.Item.GetItemTier(reward, item.NumTiers);
            reward = Managers.Item.ConvertItemTierValue(reward, idTier);
            generatorAmount.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(reward, idTier > 0, 1));
            Managers.Item.AssignItemTierSprite(generatorData.ItemID, idTier, (x) => { generatorItemIcon.sprite = x; });
        }
        Managers.Item.DisplayCurrencyTutorial(generatorData.ItemID, idTier);
        // Each payout triggers the indicator animation once, because rewardGiven is reset to zero
        // right after.
        if (generatorData.rewardGiven > 0)
        {
            rewardIndicator.SetTrigger(generatorData.GetTime() <= 1.0f ? "continuous" : "hit");
            generatorData.rewardGiven = 0;
        }

        var upgradeData = Managers.GeneratorUpgrade.GetGeneratorUpgrade(generatorID);
        // Any change in upgrade level after the first frame punches the tile.
        if (upgradeData != null && upgradeData.Level != prevFrameUpgradeLevel)
        {
            if (prevFrameUpgradeLevel != -1)
                PunchGenerator();
            prevFrameUpgradeLevel = upgradeData.Level;
        }
        if (generatorName != null) { generatorName.gameObject.SetActive(false); }
    }

    public void Selected()
    {
        // Selection grows the reward root to 1.25 scale over one second, and deselection returns
        // it to 1.
        selectionGlow.SetActive(isSelected);

        if (isSelected) // animate
        {
            iTween.ScaleTo(rewardRoot, iTween.Hash("time", 1f, "scale", new Vector3(1.25f, 1.25f, 1.25f)));
        }
        else
        {
            iTween.ScaleTo(rewardRoot, iTween.Hash("time", 1f, "scale", new Vector3(1f, 1f, 1f)));
        }
    }

    public void PunchGenerator()
    {
        if (animator != null)
            animator.SetTrigger("punch");
    }

    public void OnTapGenerator()
    {
        PunchGenerator();
        // Built generators and ID 0 play the tap sound. Unbuilt ones play the general UI sound.
        // Both cases open the indicator popup.
        if (generatorData.Level > 0 || generatorData.ID == 0)
        {
            Managers.Audio.PlaySound("SFX/tap_swipe");
        }
        else
        {
            Managers.Audio.PlaySound("SFX/ui_general");
        }
        GeneratorIndicatorPopup.OnTapGenerator(generatorData);
    }

    public static void FloatText(ServiceGeneratorData generator)
    {
        // The floated amount is the reward gained over 0.5 of elapsed time plus 1, converted into
        // its item tier like the tile display.
        double holdup = Managers.Generator.GetThisRewardGainedWithTimeElapsed(0.5f,
            generator.ID) + 1f;
        ServiceItemData item = Managers.Item.GetItemData(generator.ItemID);
        int idTier = Managers.Item.GetItemTier(holdup, item.NumTiers);
        holdup = Managers.Item.ConvertItemTierValue(holdup, idTier);

        // The pointer position is captured before the asynchronous sprite callback, so the text
        // appears where the tap happened even if the pointer moves. It is converted to world space
        // with the main camera.
        Vector3 floatSpot = Input.mousePosition;
        Managers.Item.AssignItemTierSprite(generator.ItemID, idTier, (icon) =>
        {
            SynapseBehaviourSingleton<MainHUDController>.Instance.FloatSoftCurrency(
            UnityEngine.Camera.main.ScreenToWorldPoint(floatSpot), (float)holdup, icon);
        });
    }

    /// <summary>
    /// The parameter shadows the field, so this.generatorID holds the tile's own id. Only the
    /// matching tile scrolls its nearest parent ScrollRect to itself.
    /// </summary>
    private void ScrollToGenerator(int generatorID)
    {
        if (this.generatorID != generatorID)
        {
            return;
        }
        var scrollRect = gameObject.GetComponentInParent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.ScrollToTransform(transform);
        }
    }
}
