/*
 * Lists every hero as a HeroListItem clone created once in Start. All items refresh whenever the
 * HERO_DATA_UPDATED message arrives while the list is enabled. OnEnable runs before the first
 * Start, so its first Refresh walks an empty list.
 */
using UnityEngine;
using CalveLor;

public class HeroList : MonoBehaviour
{
  [SerializeField]
  private HeroListItem itemTemplate;
  [SerializeField]
  private GameObject nextAscensionUnlock;
  [SerializeField]
  private TMPro.TextMeshProUGUI nextAscensionUnlockLabel;
  [SerializeField]
  private Transform content;
  [SerializeField]
  private UnitSprite storeButtonSprite;
  private System.Collections.Generic.List<HeroListItem> heroItemList = new System.Collections.Generic.List<HeroListItem>();

  private void OnEnable()
  {
    Messenger.AddListener("HERO_DATA_UPDATED", new Callback(this.Refresh));
    this.Refresh();
  }

  /// <summary>
  /// A new Callback for the same method and target compares equal, so this removes the listener
  /// added in OnEnable.
  /// </summary>
  private void OnDisable() => Messenger.RemoveListener("HERO_DATA_UPDATED", new Callback(this.Refresh));

  private void Start()
  {
    foreach (ServiceHeroData allHero in Managers.Hero.GetAllHeroes())
    {
      GameObject original = Object.Instantiate<GameObject>(itemTemplate.gameObject);
      original.transform.SetParent(this.content);
      // Identity resets the clone's local transform after reparenting.
      original.transform.Identity();
      HeroListItem component = original.GetComponent<HeroListItem>();
      component.MakeTooltip((ITooltipSource) allHero);
      component.MakeForwardDragEvents();
      component.LoadData(allHero.ID);
      this.heroItemList.Add(component);
    }
    // The template is hidden only after cloning, so the clones keep its active state.
    this.itemTemplate.gameObject.SetActive(false);
    this.storeButtonSprite.SetLayer("Canvas");
    this.storeButtonSprite.Load("GoldTreasureChest", 1000);
    this.Refresh();
  }

  public void Refresh()
  {
    foreach (HeroListItem heroItem in this.heroItemList)
      heroItem.Refresh();
    // The ascension unlock panel is always hidden by a refresh.
    this.nextAscensionUnlock.gameObject.SetActive(false);
  }
}
