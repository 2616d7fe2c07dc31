/*
 * Shows one worker card: portrait, name, level, rarity, skills, production modifier, and either
 * the worker's current action with a progress bar or an assigned generator. Populate fills the
 * card from a hero record and draws the action area. SetGeneratorInfo can then attach a generator,
 * and from that point Update stops driving the action display. Otherwise Update reads the worker's
 * action id every frame, redraws the action area when the id changes, and copies the progress into
 * the fill bar. Static flags that all cards share switch the layout and the modifier wording. A
 * static callback receives the worker when a card is tapped.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using CalveLor;

public class WorkerInfoBox : MonoBehaviour
{
    [SerializeField] private Image workerSprite;
    [SerializeField] private TextMeshProUGUI workerName;
    [SerializeField] private TextMeshProUGUI workerLevel;
    [SerializeField] private TextMeshProUGUI actionName;
    [SerializeField] private Image actionIcon;
    [SerializeField] private Image actionProgress;
    [SerializeField] private GameObject progressDisplay;
    [SerializeField] private GameObject generatorDisplay;
    [SerializeField] private TextMeshProUGUI generatorName;
    [SerializeField] private GameObject sleepmask;
    [SerializeField] private Image bg;
    [SerializeField] private Sprite bgOn;
    [SerializeField] private Sprite bgOff;
    [SerializeField] private GameObject EmptySlot;
    [SerializeField] private TextMeshProUGUI rarityText;
    [SerializeField] private CenterIconLabel productionInfo;
    [SerializeField] private TextMeshProUGUI productionModifierText;
    [SerializeField] private HeroAbilityModifier skillTemplate;
    [SerializeField] private Transform skillsRoot;
    [SerializeField] private RectTransform progressBarContinuous;

    private bool isGenerationContinuous;
    /// <summary>
    /// These are collected once in Awake from this object, and Populate switches them by the names
    /// "FullSize" and "WithoutSkills".
    /// </summary>
    private NamedLayoutElement[] namedLayoutElements;

    /// <summary>
    /// These are shared by every card and are read only inside Populate, so changing them takes
    /// effect on the next Populate.
    /// </summary>
    public static bool ShowSkills = true;
    public static bool ActionModifier = true;
    /// <summary>
    /// Holds the action id that was last drawn. Update compares it with the worker's current id to
    /// decide whether to rebuild the action area.
    /// </summary>
    private int currentActionID = 0;
    private ServiceHeroData workerData;
    public ServiceHeroData WorkerData { get { return workerData; } }
    /// <summary>
    /// Shared by all cards; OnTapWorker passes it this card's worker.
    /// </summary>
    public static Action<ServiceHeroData> OnSelectWorkerCallback = null;

    private ServiceGeneratorData generator;

    private List<HeroAbilityModifier> skillsList = new List<HeroAbilityModifier>();


    private void Awake()
    {
        this.namedLayoutElements = this.GetComponents<NamedLayoutElement>();
    }

    /// <summary>
    /// The listener is active only while the card is enabled, so a disabled card keeps whatever
    /// generator object it had.
    /// </summary>
    private void OnEnable() { Messenger.AddListener("GENERATOR_DATA_UPDATED", RelinkGenerator); }
    private void OnDisable() { Messenger.RemoveListener("GENERATOR_DATA_UPDATED", RelinkGenerator); }

    public void Populate(ServiceHeroData worker)
    {
        gameObject.SetActive(true);
        workerData = worker;
        workerName.text = string.Format("{0} Lv{1}", worker.Name, worker.Level);
        if (actionName)
        {
            // For example, a multiplier of 1.25 gives RoundToInt(25.0), so the label reads "Speed:
            // +25%". A multiplier at or below 1 empties the label.
            if (worker.ProdMultiplier > 1.0f)
            {
                actionName.color = Color.green;
                actionName.text = "Speed: +" + Mathf.RoundToInt((worker.ProdMultiplier - 1.0f) * 100.0f).ToString() + "%";
            }
            else
            {
                actionName.text = string.Empty;
            }
        }

        // This is recorded before SetActionInfo, so the next Update does not redraw the same
        // action again.
        currentActionID = worker.WorkerActionID;

        if (rarityText != null)
        {
            rarityText.text = worker.GetRarityString().ToString();
            rarityText.color = worker.GetRarityColor();
        }

        // The portrait loads through a callback and replaces the sprite only when it is non-null,
        // so a failed load leaves the previous portrait in place.
        AssetManager.Instance.LoadUnitPortrait(worker.Sprite + "_portrait", (Sprite sprite) => {
            if (sprite != null)
            {
                workerSprite.sprite = sprite;
            }

        }, 1000);
        SetActionInfo();

        // Skill views are pooled and reused: existing instances are refilled, missing ones are
        // cloned, and leftovers are hidden. For example, 3 skills with 5 pooled views refill views
        // 0 to 2 and hide 3 and 4. The template is switched on so clones start active, then
        // switched off again.
        int i = 0;
        skillTemplate.gameObject.SetActive(true);
        for (; i < worker.Skills.Count; i++)
        {
            if(i < skillsList.Count)
            {
                skillsList[i].Populate(worker.Skills[i]);
                skillsList[i].gameObject.SetActive(true);
                continue;
            }

            HeroAbilityModifier newSkill = Instantiate(skillTemplate);
            newSkill.transform.SetParent(skillTemplate.transform.parent);
            newSkill.transform.Identity();
            newSkill.Populate(worker.Skills[i]);
            skillsList.Add(newSkill);
            skillsList[i].gameObject.SetActive(true);
        }

        for (; i < skillsList.Count; i++)
        {
            skillsList[i].gameObject.SetActive(false);
        }

        skillTemplate.gameObject.SetActive(false);

        skillsRoot.gameObject.SetActive(ShowSkills);

        NamedLayoutElement.Enable(ShowSkills ? "FullSize" : "WithoutSkills", this.namedLayoutElements);

        if (ActionModifier)
        {
            // Only the part above or below 1 is shown. For 1.25 this is "+" followed by 0.25 as a
            // whole percent, 25, in green. For 0.8 the format supplies the minus sign for -0.2,
            // and the text is red. Exactly 1.0 gets "+" and white.
            productionModifierText.text = string.Format("{1}{0:P0}", worker.ProdMultiplier - 1.0f, worker.ProdMultiplier >= 1.0f ? "+" : string.Empty);
            productionModifierText.color = (worker.ProdMultiplier > 1.0f) ? Color.green : (worker.ProdMultiplier < 1.0f ? Color.red : Color.white);
        }
        else
        {
            // This mode shows the whole multiplier as a percentage, so 1.25 shows as 125 percent.
            productionModifierText.text = string.Format("+{0:P0}", workerData.ProdMultiplier);
            productionModifierText.color = Color.green;
        }

        // The flag chooses which display is visible: the progress bar of the action, or the
        // generator name.
        progressDisplay.SetActive(ActionModifier);
        generatorDisplay.SetActive(!ActionModifier);
        generatorName.text = string.Empty;
        
        if (progressBarContinuous != null)
        {
            progressBarContinuous.gameObject.SetActive(false);
        }
    }

    public void OnTapWorker()
    {
        OnSelectWorkerCallback(workerData);
    }

    /// <summary>
    /// The generator is looked up again by id, so the card follows the manager's current record
    /// after an update broadcast instead of keeping the object it was given.
    /// </summary>
    private void RelinkGenerator()
    {
        if (generator != null)
        {
            generator = Managers.Generator.GetGenerator(generator.ID);
        }
    }

    /// <summary>
    /// Storing a generator makes Update return early from then on. A null generator hides the icon
    /// and progress and shows the sleep mask and the empty slot.
    /// </summary>
    public void SetGeneratorInfo(ServiceGeneratorData generator)
    {
        this.generator = generator;

        GameObject parent = this.actionIcon.transform.parent.gameObject;
        parent.SetActive(generator != null);
        this.actionProgress.gameObject.SetActive(parent.activeSelf);
        this.sleepmask.SetActive(!parent.activeSelf);
        this.EmptySlot.SetActive(!parent.activeSelf);

        if (generator != null)
        {
            this.generatorName.text = generator.Name;
            if (generator.ImageAsset != null)
            {
                AssetManager.Instance.LoadSprite(generator.ImageAsset.assetName, generator.ImageAsset.assetBundleID, (Sprite s) =>
                {
                    this.actionIcon.sprite = s;
                });
                this.actionIcon.GetOrAddComponent<SpriteDropShadow>().Refresh();

                // The lit background is used only when a production label exists. This branch runs
                // only when the generator has an image asset.
                bg.sprite = productionInfo != null ? bgOn : bgOff;

                if (productionInfo != null)
                {
                    generator.GetRewardPerSecondDisplay((string text, Sprite icon) =>
                    {
                        productionInfo.Populate(text, icon);
                    });
                }
            }
        }
    }


    /// <summary>
    /// An action id of 0 means the worker is idle. The card then shows the sleep mask and the empty
    /// slot, clears the production text, and resets the fill to 0.
    /// </summary>
    private void SetActionInfo()
    {
        GameObject parent = this.actionIcon.transform.parent.gameObject;
        parent.SetActive(workerData.WorkerActionID != 0);
        this.actionProgress.gameObject.SetActive(parent.activeSelf);
        this.sleepmask.SetActive(!parent.activeSelf);
        this.EmptySlot.SetActive(!parent.activeSelf);

        if (parent.activeSelf)
        {
            bg.sprite = bgOn;
            ServiceActionData action = Managers.Action.GetActionByID(workerData.WorkerActionID);
            // The icon comes from the first reward item of the action; without rewards the
            // action's own image is used, as on the hero's details.
            ServiceAssetPrefabData sprite = action.rewards.Count > 0 ? Managers.Item.GetItemData(action.rewards[0].itemID).ImageAsset : action.image;
            AssetManager.Instance.LoadSprite(sprite.assetName, sprite.assetBundleID, (Sprite s) =>
            {
                this.actionIcon.sprite = s;
            });
            this.actionIcon.GetOrAddComponent<SpriteDropShadow>().Refresh();
            if (productionInfo != null)
            {
                // The rate is formatted with no decimals and with group separators from the
                // current culture. For example, a rate of 1234 shows as "1,234/hr" under an
                // English culture.
                productionInfo.Populate(workerData.CheckProductionRatePerHour().ToString("n0") + "/hr");
            }
        }
        else
        {
            if (productionInfo != null)
            {
                productionInfo.Populate(string.Empty);
            }
            bg.sprite = bgOff;
            this.actionProgress.fillAmount = 0.0f;
        }
    }

    void Update()
    {
        // Once a generator is assigned, the card takes its state from the generator, so nothing
        // needs updating per frame.
        if (generator != null)
        {
            return;
        }

        if (workerData == null)
        {
            return;
        }

        if (currentActionID != workerData.WorkerActionID)
        {
            currentActionID = workerData.WorkerActionID;
            SetActionInfo();
        }

        if (workerData.WorkerActionID == 0)
        {
            return;
        }

        // The worker's progress value is copied directly, and Unity clamps fillAmount to the range
        // 0 to 1.
        actionProgress.fillAmount = workerData.actionProgress;
    }
}
