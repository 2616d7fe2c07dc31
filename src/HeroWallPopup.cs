/*
 * Opens as a popup that shows heroes grouped into one HeroRaritySection per rarity, in ascending
 * rarity order. On each enable it hides the HUD's popup element and rebuilds the sections. It also
 * decides whether the worker auto-assign toggle appears and syncs its checkmark with the action
 * manager's flag. The two tap handlers send the player to a store section or flip that flag.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveLor;

[NavigationID(ID = "SurvivorPopup")]
public class HeroWallPopup : GenericPopup
{
  private List<HeroRaritySection> sectionList = new List<HeroRaritySection>();
  [SerializeField]
  [Header("Hero Wall Popup")]
  private HeroRaritySection sectionItemTemplate;
  [SerializeField]
  private Transform content;
  [SerializeField]
  private GameObject workerAutoAssignGroup;
  [SerializeField]
  private GameObject workerAutoAssignCheckmark;

  public static string ResourcePath => "Popups/HeroPopup";

  protected override void OnEnable()
  {
    DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
    this.CreateList();
    // 0 hides the auto-assign toggle and anything else shows it. Explore mode gives 0, a missing
    // world map controller gives 1, and an event scene gives 0.
    int num = Managers.App.IsExploreMissionVersion ? 0 : (DorvaDex.SynapseBehaviourSingleton<WorldMapController>.HasInstance ? (DorvaDex.SynapseBehaviourSingleton<WorldMapController>.Instance.isEventScene ? 0 : 1) : 1);
    this.workerAutoAssignGroup.SetActive(num != 0);
    this.workerAutoAssignCheckmark.SetActive(Managers.Action.IsAutoAssignAllowed);
    base.OnEnable();
  }

  public void CreateList()
  {
    // Active during cloning so new sections start visible, then hidden again at the end.
    sectionItemTemplate.gameObject.SetActive(true);
    Dictionary<int, List<ServiceHeroData>> dictionary = new Dictionary<int, List<ServiceHeroData>>();
    List<int> intList = new List<int>();
    foreach (ServiceHeroData allHero in Managers.Hero.GetAllHeroes())
    {
      // Only heroes in set 1 or already leveled are listed.
      if (allHero.Set == 1 || allHero.level > 0)
      {
        if (!dictionary.ContainsKey(allHero.Rarity))
          dictionary.Add(allHero.Rarity, new List<ServiceHeroData>());
        dictionary[allHero.Rarity].Add(allHero);
        // intList gathers each rarity once, and the sort below orders the sections. Rarities 3, 1,
        // 3 give sections 1 then 3.
        if (!intList.Contains(allHero.Rarity))
          intList.Add(allHero.Rarity);
      }
    }
    int index = 0;
    intList.Sort();
    for (; index < intList.Count; ++index)
    {
      int key = intList[index];
      if (index < this.sectionList.Count)
      {
        this.sectionList[index].gameObject.SetActive(true);
        this.sectionList[index].SetData(key, dictionary[key]);
      }
      else
        this.CreateElement(key, dictionary[key]);
    }
    // Leftover sections from an earlier, larger build are hidden but kept for reuse.
    for (; index < this.sectionList.Count; ++index)
      this.sectionList[index].gameObject.SetActive(false);
    this.sectionItemTemplate.gameObject.SetActive(false);
  }

  private void CreateElement(int rarity, List<ServiceHeroData> heroes)
  {
    // Cloned as a GameObject, so the section component is fetched from the clone afterward.
    GameObject original = Object.Instantiate<GameObject>(sectionItemTemplate.gameObject);
    original.transform.SetParent(this.content);
    original.transform.Identity();
    HeroRaritySection component = original.GetComponent<HeroRaritySection>();
    component.SetData(rarity, heroes);
    this.sectionList.Add(component);
  }

  public void OnTapGetMoreSurvivors()
  {
    // The popup closes immediately before the store opens.
    Managers.Canvas.ImmediatelyClosePopup(this);
    StorePopup.StaticOpenToSection(2);
  }

  public void OnTapAutoAssignSurvivors()
  {
    // Toggles the shared flag and updates the checkmark to its new value.
    Managers.Action.IsAutoAssignAllowed = !Managers.Action.IsAutoAssignAllowed;
    this.workerAutoAssignCheckmark.SetActive(Managers.Action.IsAutoAssignAllowed);
  }
}
