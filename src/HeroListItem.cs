/*
 * Shows one hero in the hero list, found by the id given to LoadData. Refresh rereads the hero
 * from the manager each time, so it can run again whenever hero data changes. It sets the name,
 * the worker portrait, the level bar and text, and an unacquired shadow. It hides the whole item
 * when the hero is not visible and picks an icon for what the hero is doing.
 */
using UnityEngine;

public class HeroListItem : MonoBehaviour
{
  [SerializeField]
  private TMPro.TextMeshProUGUI nameLabel;
  [SerializeField]
  private TMPro.TextMeshProUGUI costLabel;
  [SerializeField]
  private TMPro.TextMeshProUGUI levelLabel;
  [SerializeField]
  private TMPro.TextMeshProUGUI dpsLabel;
  [SerializeField]
  private UnityEngine.UI.Button upgradeButton;
  [SerializeField]
  private WidgetFloatProgress attackProgress;
  [SerializeField]
  private UnitSprite unitSprite;
  [SerializeField]
  private Animator HeroSlash;
  [SerializeField]
  private TMPro.TextMeshProUGUI titleLabel;
  [SerializeField]
  private WorkerButton workerPortrait;
  [SerializeField]
  private UnityEngine.UI.Image shadow;
  [SerializeField]
  private UnityEngine.UI.Image actionIcon;
  [SerializeField]
  private WidgetFloatProgress heroLevelProgress;
  [SerializeField]
  private TMPro.TextMeshProUGUI heroLevel;
  private int hero_id;
  private float upgradeCost;
  private bool doAnimate;

  public void Refresh()
  {
    ServiceHeroData hero = Managers.Hero.GetHero(this.hero_id);
    // An unknown id leaves every widget as it was.
    if (hero == null)
      return;
    this.titleLabel.text = hero.Name;
    this.unitSprite.gameObject.SetActive(false);
    this.workerPortrait.Populate(hero);
    this.heroLevelProgress.SetValue(hero.EP, hero.EPReq, false);
    // The level bar and the shadow switch together: level 0 hides the bar and shows the shadow.
    this.heroLevelProgress.gameObject.SetActive(hero.Level > 0);
    this.heroLevel.text = "Level " + (object) hero.Level;
    this.shadow.gameObject.SetActive(hero.Level <= 0);
    // Visibility comes from the hero itself, so a hidden item still holds current data.
    this.gameObject.SetActive(hero.IsVisible());
    if (hero.WorkerActionID > 0)
    {
      this.actionIcon.gameObject.SetActive(true);
      // A hero assigned to an action shows the sprite of that action's location.
      this.actionIcon.sprite = DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.GetLocation(Managers.Action.GetActionByID(hero.WorkerActionID).locationID).GetLocationSprite();
    }
    else if (hero.Level > 0)
    {
      this.actionIcon.gameObject.SetActive(true);
      // An acquired but unassigned hero shows a blank button sprite. It is loaded asynchronously
      // and set when the callback fires.
      DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite("hero_blank_button", 3000, s => this.actionIcon.sprite = s);
    }
    else
      this.actionIcon.gameObject.SetActive(false);
  }

  public void LoadData(int hero_id, bool doAnimate = true)
  {
    // The id must be stored before Refresh, which looks the hero up by it.
    this.hero_id = hero_id;
    this.doAnimate = doAnimate;
    this.Refresh();
  }

  public void OnTapUpgrade()
  {
  }
}
