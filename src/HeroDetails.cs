/*
 * Fills one hero row of a scrolling list and keeps its progress bars live. SetData writes every
 * label, icon, the portrait card, the production or energy readout, the skill rows and, in event
 * scenes, the hero's assigned generator. Update recomputes the task and continuous bars each frame
 * from the stored hero. Skill rows come from a pool that starts with the template itself:
 * CreateOrUpdateModifier reuses or clones a row, and SetData hides leftovers. Start registers the
 * row with a parent ScrollRectOptimized, which then drives HandleViewportCulling.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroDetails : MonoBehaviour, IOptimizedScrollingElement
{
  /// <summary>
  /// Pool of skill rows, indexed by the position SetData gives each skill. Awake puts the
  /// serialized template in as entry 0.
  /// </summary>
  protected List<HeroAbilityModifier> modifiers = new List<HeroAbilityModifier>();
  [SerializeField]
  protected TMPro.TextMeshProUGUI nameLabel;
  [SerializeField]
  protected TMPro.TextMeshProUGUI descLabel;
  [SerializeField]
  protected TMPro.TextMeshProUGUI taskRateLabel;
  [SerializeField]
  protected TMPro.TextMeshProUGUI levelExpLabel;
  [SerializeField]
  protected TMPro.TextMeshProUGUI levelLabel;
  [SerializeField]
  protected TMPro.TextMeshProUGUI productionModifier;
  [SerializeField]
  protected TMPro.TextMeshProUGUI productionModDesc;
  [SerializeField]
  protected UnityEngine.UI.Image productionModifierIcon;
  [SerializeField]
  protected GameObject productionModifierGroup;
  [SerializeField]
  protected UnityEngine.UI.Image levelIcon;
  [SerializeField]
  protected UnityEngine.UI.Image levelProgress;
  [SerializeField]
  protected GameObject levelProgressGroup;
  [SerializeField]
  protected UnityEngine.UI.Image taskIcon;
  [SerializeField]
  protected UnityEngine.UI.Image taskProgress;
  [SerializeField]
  protected GameObject taskProgressGroup;
  [SerializeField]
  protected AssetPrefab portrait;
  [SerializeField]
  protected GameObject contProgressbar;
  [SerializeField]
  protected Transform modifierSlot;
  [SerializeField]
  protected HeroAbilityModifier modifierTemplate;
  [SerializeField]
  protected TMPro.TextMeshProUGUI generatorName;
  [SerializeField]
  protected UnityEngine.UI.Image generatorIcon;
  [SerializeField]
  protected TMPro.TextMeshProUGUI generatorBoostLabel;
  [SerializeField]
  protected UnityEngine.RectTransform contentRoot;
  private RectTransform rectTransform;
  /// <summary>
  /// Hero last passed to SetData. Update reads it every frame, and it is null until SetData runs.
  /// </summary>
  protected ServiceHeroData _hero;
  protected GameObject portraitInst;
  /// <summary>
  /// True when the hero's level is above zero. Set in SetData and read by the culling handler.
  /// </summary>
  private bool isAquired;
  private Animator animator;
  private SurvivorCard heroCard;

  bool? IOptimizedScrollingElement.wasVisiblePreviousFrame { get; set; }

  RectTransform IOptimizedScrollingElement.ProxyRectTransform => rectTransform;

  RectTransform IOptimizedScrollingElement.ContentRectTransform => contentRoot;

  void IOptimizedScrollingElement.HandleViewportCulling(bool isVisible)
  {
    // The animator is only switched off or on for acquired heroes and only when it exists.
    if (animator && isAquired)
      animator.enabled = isVisible;
  }

  private void Awake()
  {
    // The Contains check keeps the template from being added twice, so pooled rows always start at
    // index 0 with it.
    if (!modifiers.Contains(modifierTemplate))
      modifiers.Add(modifierTemplate);
    rectTransform = (RectTransform) transform;
  }

  private void Start()
  {
    // Rows outside a ScrollRectOptimized never register and so are never culled.
    if (GetComponentInParent<ScrollRectOptimized>() == null)
      return;
    GetComponentInParent<ScrollRectOptimized>().RegisterElement(this);
  }

  private void Update()
  {
    if (contProgressbar)
      contProgressbar.SetActive(_hero && (double) _hero.CheckProductionRatePerSec() > 1.0);
    if (!taskProgress)
      return;
    if (!_hero)
      taskProgress.fillAmount = 0.0f;
    else if ((double) _hero.CheckProductionRatePerSec() < 1.0)
      taskProgress.fillAmount = _hero.actionProgress;
    else
      taskProgress.fillAmount = 1f;
  }

  public void SetData(ServiceHeroData hero, bool hidePortrait = true)
  {
    _hero = hero;
    // Level 0 counts as not yet acquired. This flag gates the level bar, the task bar, the
    // modifier group and the portrait state below.
    isAquired = hero.Level > 0;
    ServiceActionData actionById = Managers.Action.GetActionByID(hero.WorkerActionID);
    if (nameLabel)
      nameLabel.text = hero.TitledName;
    if (descLabel)
      descLabel.text = hero.GetFlavor();
    if (taskRateLabel)
    {
      // Explore mode shows flat power. Otherwise it shows the hourly rate with thousands
      // separators.
      if (Managers.App.IsExploreMissionVersion)
        taskRateLabel.text = string.Format("{0} Power", (object) hero.BaseDamage);
      else
        taskRateLabel.text = string.Format("{0:N0}/hr", (object) hero.CheckProductionRatePerHour());
    }
    if (levelExpLabel)
      levelExpLabel.text = string.Format("{0:N0}/{1:N0}", (object) hero.EP, (object) hero.EPReq);
    if (levelLabel)
      levelLabel.text = hero.Level.ToString();
    if (levelIcon)
      levelIcon.sprite = Resources.Load<Sprite>(hero.GetRarityIconName());
    if (levelProgressGroup)
      levelProgressGroup.SetActive(isAquired);
    if (levelProgress)
    {
      levelProgress.fillAmount = hero.EP / hero.EPReq;
      levelProgress.color = hero.GetRarityColor();
    }
    if (taskIcon && actionById != null)
    {
      // Only the first reward is used for the icon. Without rewards the action's own image is
      // used.
      ServiceItemData serviceItemData = actionById.rewards != null && actionById.rewards.Count > 0 ? Managers.Item.GetItemData(actionById.rewards[0].itemID) : null;
      if (serviceItemData != null)
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(serviceItemData.ImageAsset.assetName, serviceItemData.ImageAsset.assetBundleID, s => this.taskIcon.sprite = s);
      else
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(actionById.image.assetName, actionById.image.assetBundleID, s => this.taskIcon.sprite = s);
    }
    if (taskProgressGroup)
      taskProgressGroup.SetActive(isAquired && actionById != null);
    if (portrait)
    {
      // The card is built once from the resource at this path and reused by later SetData calls.
      // Only its data is reloaded.
      if (heroCard == null)
      {
        SurvivorCard original = Resources.Load<SurvivorCard>("Prefabs/SurvivorCard");
        heroCard = Instantiate<SurvivorCard>(original);
        heroCard.transform.SetParent(portrait.transform);
        heroCard.transform.localPosition = new Vector3(-35f, 130f, 0.0f);
      }
      // With hidePortrait true the card gets the acquired flag. With false it always gets true,
      // whatever the level.
      heroCard.Load(hero, hidePortrait ? isAquired : true, 0);
    }
    int index = 0;
    // Explore mode still writes the energy text below even when this group is hidden.
    productionModifierGroup.gameObject.SetActive(isAquired);
    if (Managers.App.IsExploreMissionVersion)
    {
      productionModifier.text = hero.Energy.ToString();
      productionModifier.color = Color.green;
      if (productionModDesc != null)
      {
        // Missing energy in minutes: 10 max and 7 current gives "Refilled in 3 minutes", 1 missing
        // drops the "s", and 0 clears the text.
        int num = hero.MaxEnergy - hero.Energy;
        if (num == 0)
          productionModDesc.text = string.Empty;
        else
          productionModDesc.text = string.Format("Refilled in\n{0} minute{1}", (object) num, (object) (num == 1 ? string.Empty : "s"));
      }
    }
    else if (isAquired)
    {
      if (DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.IsGeneratorScene)
      {
        // The generator scene shows the whole multiplier with a plus, so 1.25 reads as +125%.
        productionModifier.text = string.Format("+{0:P0}", (object) hero.ProdMultiplier);
        productionModifier.color = Color.green;
      }
      else
      {
        // Elsewhere only the change from 1 is shown. 1.25 gives +25%, and 0.8 gives -20%, with the
        // minus coming from the number format itself.
        productionModifier.text = string.Format("{1}{0:P0}", (object) ((double) hero.ProdMultiplier - 1.0), (object) ((double) hero.ProdMultiplier >= 1.0 ? (object) "+" : (object) string.Empty));
        // Above 1 is green, exactly 1 is white, below 1 is red.
        productionModifier.color = (double) hero.ProdMultiplier <= 1.0 ? ((double) hero.ProdMultiplier >= 1.0 ? Color.white : Color.red) : Color.green;
      }
      if (productionModDesc != null)
        productionModDesc.text = string.Empty;
    }
    // Explore mode shows just the super skill in row 0. Otherwise there is one row per skill, and
    // index ends at the skill count.
    if (Managers.App.IsExploreMissionVersion)
      this.CreateOrUpdateModifier(index++, hero.SuperSkill);
    else
    {
      for (; index < hero.Skills.Count; ++index)
        this.CreateOrUpdateModifier(index, hero.Skills[index]);
    }
    // Rows past the used count stay pooled but hidden. Three pooled rows with two skills hide row
    // 2.
    for (int index1 = index; index1 < modifiers.Count; ++index1)
      modifiers[index1].gameObject.SetActive(false);
    if (DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene)
    {
      // Event scenes replace the task bar with the generator the hero works at.
      taskProgressGroup.SetActive(false);
      int eventId = DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ? Managers.Events.CurrentEventID : EventManager.VILLAGE_GENERATORS_EVENT_ID;
      ServiceEventData eventById = Managers.Events.GetEventByID(eventId);
      if (eventById != null)
      {
        ServiceGeneratorData assignedGenerator = eventById.GetAssignedGenerator(hero.ID);
        // The modifier icon becomes the current location's currency item.
        ServiceItemData itemData = Managers.Item.GetItemData(DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.CurrentLocationData.currencyItemID);
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, itemData.ImageAsset.assetBundleID, s => this.productionModifierIcon.sprite = s);
        if (generatorName != null)
        {
          generatorName.gameObject.SetActive(assignedGenerator != null);
          // activeSelf mirrors assignedGenerator != null from the line above, so the generator is
          // only read when it exists.
          if (generatorName.gameObject.activeSelf)
            generatorName.text = assignedGenerator.Name;
        }
        if (generatorIcon != null)
        {
          generatorIcon.gameObject.SetActive(assignedGenerator != null);
          if (generatorIcon.gameObject.activeSelf)
            DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(assignedGenerator.ImageAsset.assetName, assignedGenerator.ImageAsset.assetBundleID, s => this.generatorIcon.sprite = s);
        }
      }
    }
    else
    {
      // Outside event scenes the task group ends up active regardless of what was set for it
      // earlier in this method.
      taskProgressGroup.SetActive(true);
      generatorName.gameObject.SetActive(false);
      generatorIcon.gameObject.SetActive(false);
      // The generator widgets are hidden here.
      DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite("lightning_icon", 3000, s => this.productionModifierIcon.sprite = s);
    }
  }

  private void RefreshPortraitColor(bool isAquired)
  {
    // An unacquired hero's portrait images are tinted black as a silhouette and its animator is
    // stopped. Acquired heroes get white tints and a running animator.
    if (!isAquired)
    {
      animator.enabled = false;
      // Only images under the portrait's direct children are tinted, along with all of their
      // descendants.
      foreach (Transform child in (Transform) portrait.transform)
      {
        foreach (UnityEngine.UI.Image componentsInChild in child.GetComponentsInChildren<UnityEngine.UI.Image>())
          componentsInChild.color = Color.black;
      }
    }
    else
    {
      animator.enabled = true;
      foreach (Transform child in (Transform) portrait.transform)
      {
        foreach (UnityEngine.UI.Image componentsInChild in child.GetComponentsInChildren<UnityEngine.UI.Image>())
          componentsInChild.color = Color.white;
      }
    }
  }

  private void CreateOrUpdateModifier(int index, ServiceHeroSkillData skill)
  {
    HeroAbilityModifier original = null;
    // Past the pool's end a new row is cloned under modifierSlot and appended, so index must be at
    // most Count for the list order to match.
    if (modifiers.Count <= index)
    {
      original = Instantiate<HeroAbilityModifier>(modifierTemplate);
      original.transform.SetParent(modifierSlot);
      modifiers.Add(original);
    }
    else
      original = modifiers[index];
    original.gameObject.SetActive(true);
    // Rows for unacquired heroes get true here.
    original.SetDescriptionLength(_hero.Level <= 0);
    original.Populate(skill);
  }
}
