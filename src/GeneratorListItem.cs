/*
 * Shows one generator in the popup (name, art, level, rank progress, build cost, upgrade and
 * multi-buy labels, generation timing) and lets the player buy levels, including auto-repeat while
 * the buy button is held. Populate stores the generator and owning popup, loads art and fills the
 * stats; after that, Update calls PopulateStats every frame, so Populate must run before the first
 * Update. OnBeginBuyLevel buys once and arms a shrinking repeat timer that Update ticks;
 * OnEndBuyLevel disarms it. A "GENERATOR_DATA_UPDATED" listener replaces the cached generator with
 * a fresh lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CalveLor;

/// <summary>
/// The Generator List item that will be displayed in the Generator Indicator Popup.
/// </summary>
public class GeneratorListItem : MonoBehaviour
{
    /// <summary>
    /// Starting gap between repeat buys while held, and the extra pause added after a rank change.
    /// Each tick multiplies the gap by 0.6 down to a floor of 0.05: 0.5, 0.3, 0.18, 0.108, 0.0648,
    /// then 0.05.
    /// </summary>
    private const float                 kBuyTickDuration = 0.5f;

    /// <summary>
    /// Generator Picture
    /// </summary>
    [SerializeField]
    Image icon;

    /// <summary>
    /// Generator Name
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI title;

    /// <summary>
    /// Generator Level
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI level;

    /// <summary>
    /// Purchase Amount
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI   buyAmount;

    /// <summary>
    /// Gold Text
    /// </summary>
    [SerializeField]
    GoldLabel goldLabel;

    /// <summary>
    /// Price
    /// </summary>
    [SerializeField]
    CenterIconLabel price;

    /// <summary>
    /// Rank Progress Bar
    /// </summary>
    [SerializeField]
    Image rankProgressBar;

    /// <summary>
    /// Rank Progress Preview Bar
    /// </summary>
    [SerializeField]
    Image rankProgressPreviewBar;
    
    /// <summary>
    /// Red Exclamation Mark
    /// </summary>
    [SerializeField]
    GameObject              exclamationMark;

    /// <summary>
    /// Rank Number
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI rank;

    /// <summary>
    /// Generation Progress Bar
    /// </summary>
    [SerializeField]
    Image generationProgressBar;

    /// <summary>
    /// Continuous generation
    /// </summary>
    [SerializeField]
    RectTransform   generationProgressBarContinuous;

    /// <summary>
    /// Reward-per-second text and icon, filled through a callback from the generator.
    /// </summary>
    [SerializeField]
    CenterIconLabel generationStats;
    /// <summary>
    /// Time left until the next reward; hidden while generation is continuous.
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI generationDuration;
    /// <summary>
    /// Upgrade boost multiplier; shows "--" once the generator's event is over.
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI upgradeFactor;
    /// <summary>
    /// Current multi-buy mode label.
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI multiplierFactor;

    /// <summary>
    /// The Generator Image
    /// </summary>
    [SerializeField]
    GameObject              image;

    /// <summary>
    /// BUY Button
    /// </summary>
    [SerializeField]
    Button buttonObject;
    /// <summary>
    /// Buy button image; its sprite swaps between onImage and offImage depending on whether the
    /// cost is affordable.
    /// </summary>
    [SerializeField]
    Image button;
    [SerializeField]
    Sprite  onImage;
    [SerializeField]
    Sprite offImage;
    
    /// <summary>
    /// Cached generator data, swapped for a fresh manager lookup by ID whenever generator data is
    /// broadcast as updated.
    /// </summary>
    private ServiceGeneratorData    generator;
    private GameObject              artAsset;
    /// <summary>
    /// Popup told to refresh its worker slots on a first build; may be null.
    /// </summary>
    private GeneratorIndicatorPopup owner;

    /// <summary>
    /// Set by PopulateStats; when true, Update leaves the generation bar full instead of copying
    /// rewardProgress.
    /// </summary>
    private bool                    isGenerationContinuous = false;

    /// <summary>
    /// PositiveInfinity means no hold is in progress; any other value is the current gap between
    /// repeat buys.
    /// </summary>
    private float                   currentBuyTickDuration = float.PositiveInfinity;
    private float                   currentBuyTickTimer = 0.0f;

    public Action OnFirstLevel;

    void OnEnable()
    {
        RecacheGenerator();

        if (buttonObject != null)
        {
            UtilitiesUI.MakeForwardDragEvents(buttonObject, true);
        }

        // Paired with RemoveListener in OnDisable so the handler is not registered twice across
        // enable cycles.
        Messenger.AddListener("GENERATOR_DATA_UPDATED", RecacheGenerator);
    }

    void OnDisable()
    {
        // Clears any hold in progress, so hiding the item mid-hold does not resume buying when it
        // is shown again.
        OnEndBuyLevel();

        iTween.Stop(icon.gameObject);
        Messenger.RemoveListener("GENERATOR_DATA_UPDATED", RecacheGenerator);
    }

    /// <summary>
    /// Does nothing until Populate has set a generator.
    /// </summary>
    void RecacheGenerator()
    {
        if(generator != null)
        {
            generator = Managers.Generator.GetGenerator(generator.ID);
        }
    }

    /// <summary>
    /// Prefers an Animator "bounce" trigger; otherwise punches the icon 25 units up over 0.5 s,
    /// stopping any running tween first so punches do not stack.
    /// </summary>
    public void BounceIcon()
    {
        Animator animator = icon.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("bounce");
        }
        else
        {
            iTween.Stop(icon.gameObject);
            iTween.PunchPosition(icon.gameObject, Vector3.up * 25.0f, 0.5f);
        }
    }

    /// <summary>
    /// This method will Populate and displaying the Purchase Info.
    /// </summary>
    /// <param name="owner">Owner.</param>
    /// <param name="generator">Generator.</param>
    public void Populate(GeneratorIndicatorPopup owner, ServiceGeneratorData generator)
    {
        // Stored first because PopulateStats and BuyLevel read both fields.
        this.generator = generator;
        this.owner = owner;

        if (title != null)
        {
            title.text = generator.Name;
        }

        if (icon != null)
        {
            // The sprite arrives through a callback; if the loaded sprite is null the icon is
            // hidden instead.
            DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(generator.ImageAsset.assetName, generator.ImageAsset.assetBundleID, s => {
                if (s != null)
                {
                    icon.sprite = s;
                    icon.enabled = true;
                    icon.preserveAspect = true;
                }
                else
                {
                    icon.enabled = false;
                }
            });
        }

        if (image != null)
        {
            // The prefab path is built from title.text, which was just set to the generator name.
            // A found prefab is parented under image and reset with Identity; otherwise the image
            // container is hidden.
            UnityEngine.Object imagePrefab = Resources.Load("UI/HutGenerators/" + title.text, typeof(GameObject));
            GameObject spawnedImage = imagePrefab != null ? UnityEngine.Object.Instantiate(imagePrefab) as GameObject : null;
            if (spawnedImage != null)
            {
                spawnedImage.transform.SetParent(image.transform);
                spawnedImage.transform.Identity();
            }
            else
            {
                image.SetActive(false);
            }
        }

        goldLabel.SetItem(generator.ItemID);

        PopulateStats();

        // Clears hold state, so switching to another generator stops repeat buying.
        OnEndBuyLevel();
    }

    /// <summary>
    /// Returns 0 when no generator has been populated.
    /// </summary>
    public float GetLevel()
    {
        if (generator == null)
            return 0.0f;

        return generator.Level;
    }

    /// <summary>
    /// Shows this item only once the previous item's generator has been built (level above 0);
    /// previousItem must already be populated.
    /// </summary>
    public void RefreshActiveState(GeneratorListItem previousItem)
    {
        gameObject.SetActive((previousItem.generator.Level > 0));
    }
                                 
    /// <summary>
    /// Only changes the manager's multi-buy mode; labels pick it up on the next PopulateStats from
    /// Update.
    /// </summary>
    public void ToggleMultiplier()
    {
        Managers.Audio.PlaySound("SFX/buy_multiplier");

        Managers.Generator.MultiBuyCountToggle();
    }

    /// <summary>
    /// This method is for instantly populating info based off of generator event status. Event "over" status takes precedent
    /// </summary>
    public void PopulateStatsEventOver()
    {
        // Read-only view: cost, level and rank are shown, but the buy amount is blank, the
        // exclamation mark is off, the upgrade factor is "--", the buy button is disabled and the
        // generation bars and stats are cleared.
        double nextRankUps;
        double cost;
        Managers.Generator.GetMultiBuyCountAndCost(generator, out nextRankUps, out cost);

        goldLabel.SetItem(generator.ItemID);
        goldLabel.SetValue(cost);
        if (price) price.Populate("");

        int levelForNextRank = 0;
        int levelForPreviewNextRank = 0;
        float progressTowardsNextRank = 0.0f;
        float progressTowardsPreviewNextRank = 0.0f;

        Managers.Generator.GetProgressTowardsNextRank(generator.Level, out levelForNextRank, out progressTowardsNextRank);
        Managers.Generator.GetProgressTowardsNextRank((int)(generator.Level + nextRankUps), out levelForPreviewNextRank, out progressTowardsPreviewNextRank);

        rank.text = "Rank " + Managers.Generator.GetRankForLevel(generator.Level);
        level.text = "" + generator.Level;

        buyAmount.text = "";

        if (title != null)
        {
            title.text = generator.Name + " Lv. " + generator.Level;
        }

        if (rankProgressBar) rankProgressBar.fillAmount = progressTowardsNextRank;
        if (rankProgressPreviewBar) rankProgressPreviewBar.fillAmount = Managers.Generator.GetPreviewProgressTowardsNextRank(generator.Level, (int)nextRankUps);

        if (exclamationMark)
            exclamationMark.SetActive(false);

        if (upgradeFactor != null)
        {
            upgradeFactor.text = "--";
        }

        if (multiplierFactor != null)
        {
            // Int32.MaxValue shows "Max", -1 shows "Rank Up", and any other count n shows "xn".
            if (Managers.Generator.MultiBuyCount == Int32.MaxValue)
            {
                multiplierFactor.text = "Max";
            }
            else if(Managers.Generator.MultiBuyCount == -1)
            {
                multiplierFactor.text = "Rank Up";
            }
            else
            {
                multiplierFactor.text = "x" + Managers.Generator.MultiBuyCount;
            }
        }

        if (buttonObject)
        {
            button.sprite = offImage;
            buttonObject.enabled = false;
        }

        if (generationProgressBarContinuous != null)
        {
            generationProgressBarContinuous.gameObject.SetActive(false);
        }

        if (generationProgressBar != null)
        {
            generationProgressBar.fillAmount = 0.0f;
        }

        if (generationDuration != null)
        {
            generationDuration.gameObject.SetActive(false);
        }

        if (generationStats != null)
        {
            generationStats.Populate("");
        }

    }

    void PopulateStats()
    {
        ServiceEventData evt = Managers.Events.GetEventByID(generator.EventID);
        // Only an existing event that has stopped tracking switches to the read-only view; a
        // generator with no event (evt null) is treated as active.
        if (evt != null && !evt.IsEventTracking)
        {
            //event generator data is "over".
            PopulateStatsEventOver();
            return;
        }
        double nextRankUps;
        double cost;
        // nextRankUps is how many levels the current multi-buy mode would add, and cost is their
        // total price.
        Managers.Generator.GetMultiBuyCountAndCost(generator,out nextRankUps,out cost);

        goldLabel.SetItem(generator.ItemID);
        goldLabel.SetValue(cost);
        if(price != null) price.MarkDirty();

        int levelForNextRank = 0;
        int levelForPreviewNextRank = 0;
        float progressTowardsNextRank = 0.0f;
        float progressTowardsPreviewNextRank = 0.0f;

        Managers.Generator.GetProgressTowardsNextRank(generator.Level,out levelForNextRank,out progressTowardsNextRank);
        Managers.Generator.GetProgressTowardsNextRank((int)(generator.Level + nextRankUps), out levelForPreviewNextRank, out progressTowardsPreviewNextRank);

        rank.text = "Rank " + Managers.Generator.GetRankForLevel(generator.Level);
        level.text = "" + generator.Level;

        // An unbuilt generator (level 0 or below) reads "Build n"; a built one reads "Build Up n".
        if (generator.Level <= 0)
            buyAmount.text = "Build " + nextRankUps;
        else
            buyAmount.text = "Build Up " + nextRankUps;

        if (title != null)
        {
            title.text = generator.Name + " Lv. " + generator.Level;
        }
        
        if(rankProgressBar) rankProgressBar.fillAmount = progressTowardsNextRank;
        // The preview bar shows rank progress as it would be after buying nextRankUps levels.
        if (rankProgressPreviewBar) rankProgressPreviewBar.fillAmount = Managers.Generator.GetPreviewProgressTowardsNextRank(generator.Level, (int)nextRankUps);

        if (exclamationMark)
            exclamationMark.SetActive(Managers.Generator.CanBeRankedUp(generator));

        if(upgradeFactor != null)
        {
            upgradeFactor.text = "x" + Managers.GeneratorUpgrade.GetUpgradeBoost(generator.ID);
        }

        if (multiplierFactor != null)
        {
            if (Managers.Generator.MultiBuyCount == Int32.MaxValue)
            {
                multiplierFactor.text = "Max";
            }
            else if (Managers.Generator.MultiBuyCount == -1)
            {
                multiplierFactor.text = "Rank Up";
            }
            else
            {
                multiplierFactor.text = "x" + Managers.Generator.MultiBuyCount;
            }
        }

        // The button is greyed and disabled when the held item count is below cost; BuyLevel
        // repeats the same check.
        if (Managers.Item.GetNumUserItem(generator.ItemID) < cost)
        {
            button.sprite = offImage;
            buttonObject.enabled = false;
        }
        else
        {
            button.sprite = onImage;
            buttonObject.enabled = true;
        }

        float generatorTime = generator.GetTime();
        // Cycles of one second or less count as continuous, but only for a built generator. For
        // example, time 0.8 at level 3 shows a full bar and no duration; time 0.8 at level 0 falls
        // through and shows "0.0s".
        if (generatorTime <= 1 && generator.Level > 0)
        {
            isGenerationContinuous = true;
            if (generationProgressBarContinuous != null)
            {
                generationProgressBarContinuous.gameObject.SetActive(true);
            }

            if (generationProgressBar != null)
            {
                generationProgressBar.fillAmount = 1.0f;
            }
                                          
            if(generationDuration != null)
            {
                generationDuration.gameObject.SetActive(false);
            }
        }
        else
        {
            isGenerationContinuous = false;
            if (generationProgressBarContinuous != null)
            {
                generationProgressBarContinuous.gameObject.SetActive(false);
            }

            float nextRewardTime = generatorTime - generator.TimeElapsed;
            if(generator.Level == 0)
            {
                nextRewardTime = 0;
            }

            if (generationDuration != null)
            {
                generationDuration.gameObject.SetActive(true);
                // Under 60 s the time shows one decimal, so 12.34 gives "12.3s"; otherwise it is
                // cast to whole seconds (75.9 becomes 75) before TimeConcise formats it.
                generationDuration.text = nextRewardTime < 60.0f ? String.Format("{0:F1}s", nextRewardTime) : FormatUtils.TimeConcise((long)nextRewardTime);
            }
        }

        if (generationStats != null)
        {
			generator.GetRewardPerSecondDisplay((text,icon) => {
				generationStats.Populate(text,icon);
			});
        }
    }

    /// <summary>
    /// Calling PopulateStats every frame keeps the labels, cost and button state current without
    /// event hooks.
    /// </summary>
    void Update()
    {
        PopulateStats();

        if (!isGenerationContinuous)
        {
            if(generationProgressBar != null)
            {
                generationProgressBar.fillAmount = (float)generator.rewardProgress;
            }
        }

        // Runs only while a hold is armed by OnBeginBuyLevel.
        if (currentBuyTickDuration != float.PositiveInfinity)
        {
            currentBuyTickTimer += Time.deltaTime;
            if (currentBuyTickTimer > currentBuyTickDuration)
            {
                // Sets the timer to duration minus elapsed, e.g. 0.5 − 0.52 = −0.02, so the next
                // tick waits slightly longer than the new gap.
                currentBuyTickTimer = currentBuyTickDuration - currentBuyTickTimer;
                currentBuyTickDuration = Mathf.Max(0.05f, currentBuyTickDuration * 0.6f);

                int previousRank = Managers.Generator.GetRankForLevel(generator.Level);

                BuyLevel();

                int currentRank = Managers.Generator.GetRankForLevel(generator.Level);

                if(previousRank != currentRank)
                {
                    // A rank change pushes the timer back by another 0.5 s, pausing repeat buying
                    // at each new rank.
                    currentBuyTickTimer = currentBuyTickTimer - kBuyTickDuration; 
                }
            }
        }
    }

    /// <summary>
    /// Rechecks affordability and event tracking itself, so a held button stops buying once items
    /// run out or the event ends.
    /// </summary>
    void BuyLevel()
    {
        double nextRankUps;
        double cost;
        Managers.Generator.GetMultiBuyCountAndCost(generator, out nextRankUps, out cost);

        ServiceEventData evt = Managers.Events.GetEventByID(generator.EventID);
        if (Managers.Item.GetNumUserItem(generator.ItemID) >= cost)
        {
            if (evt == null || evt.IsEventTracking)
            {
                Managers.Item.RemoveUserItem(generator.ItemID, cost);
                Managers.Stats.IncrementSessionStatistic("num_taps", nextRankUps);

                int previousRank = Managers.Generator.GetRankForLevel(generator.Level);

                // nextRankUps is a double, so it is rounded to whole levels, e.g. 2.0 becomes 2.
                Managers.Generator.AddGeneratorLevel(generator.ID, (int)Math.Round(nextRankUps));

                int currentRank = Managers.Generator.GetRankForLevel(generator.Level);
                
                Managers.Generator.SetSelectedGeneratorID(generator.ID);
                // Rank 0 before buying means this was the first build; worker slots only show for
                // generators above level 0, so the owner refreshes them.
                if (previousRank == 0)
                {
                    Managers.Audio.PlaySound("SFX/generic_drop");

                    if (owner != null)
                    {
                        owner.RefreshWorkerDisplay();
                    }
                }

                // The rank-up sound plays only when going from an existing rank to a higher one;
                // otherwise Random.Range(0, 2) returns 0 or 1 to pick one of two build sounds
                // evenly.
                if (currentRank > previousRank)
                {
                    if(previousRank > 0)
                    {
                        Managers.Audio.PlaySound("SFX/rank_up_generator");
                    }
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 2) < 1)
                    {
                        Managers.Audio.PlaySound("SFX/build_1");
                    }
                    else
                    {
                        Managers.Audio.PlaySound("SFX/build_2");
                    }
                }

                BounceIcon();

                Managers.GameServices.recordGeneratorBought(generator.ID, generator.Level);

                // Refreshes the stats at once so the new cost and level are shown before the next
                // frame.
                PopulateStats();
            }
        }
    }

    /// <summary>
    /// Buys one step at once, then arms the 0.5 s repeat timer that Update ticks until
    /// OnEndBuyLevel.
    /// </summary>
    public void OnBeginBuyLevel()
    {
        BuyLevel();

        currentBuyTickDuration = kBuyTickDuration;
        currentBuyTickTimer = 0.0f;
    }

    public void OnEndBuyLevel()
    {
        currentBuyTickDuration = float.PositiveInfinity;
    }

    /// <summary>
    /// Gives nothing for generator ID 0, for an event that has stopped tracking, or when
    /// TapMultiplier is 0; otherwise it adds the manager's reward for that multiplier plus one,
    /// then shows floating text and bounces the icon.
    /// </summary>
    public void OnTapForSandDollars()
    {
        ServiceEventData evt = Managers.Events.GetEventByID(generator.EventID);
        // Tapping for bonus generator rewards each tap
        if (generator.ID != 0)
        {
            //if the generator isn't from an event, it can always award tap rewards
            if (evt == null || evt.IsEventTracking)
            {
                if (Managers.Generator.TapMultiplier != 0)
                {
                    float multiplier = (float)Managers.Generator.TapMultiplier;
                    Managers.Item.AddUserItem(generator.ItemID, Managers.Generator.GetThisRewardGainedWithTimeElapsed(multiplier, generator.ID) + 1);

                    VillageGenerator.FloatText(generator);
                    BounceIcon();
                }
            }
        }
    }
}
