/*
 * Shows one rarity tier as a titled section of HeroDetails rows. CreateList sorts the given heroes
 * so acquired ones come first, then by name. It reuses existing rows in order, clones more from
 * the template as needed, and hides any surplus.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveLor;

public class HeroRaritySection : MonoBehaviour
{
  private List<HeroDetails> sectionList = new List<HeroDetails>();
  [SerializeField]
  protected TMPro.TextMeshProUGUI nameLabel;
  [SerializeField]
  private HeroDetails sectionItemTemplate;
  [SerializeField]
  private Transform content;

  public void SetData(int rarity, List<ServiceHeroData> heroes)
  {
    if (nameLabel)
      nameLabel.text = ServiceHeroData.GetRarityString(rarity);
    this.CreateList(heroes);
  }

  public void CreateList(List<ServiceHeroData> heroes)
  {
    // The template is switched on while cloning so new rows start active, and is hidden again at
    // the end.
    sectionItemTemplate.gameObject.SetActive(true);
    // Sorts the caller's list in place. With x acquired and y not the result is -1, so x comes
    // first, and the reverse gives +1. When both or neither are acquired the totals cancel to 0
    // and names decide.
    heroes.Sort((x, y) =>
    {
      int num = 0;
      if (x.Level > 0)
        --num;
      if (y.Level > 0)
        ++num;
      if (num != 0)
        return num;
      return x.Name.CompareTo(y.Name);
    });
    int index = 0;
    foreach (ServiceHeroData serviceHeroData in heroes)
    {
      if (index < this.sectionList.Count)
      {
        this.sectionList[index].gameObject.SetActive(true);
        // Reused rows get SetData with its default hidePortrait of true, as do new ones in
        // CreateElement.
        this.sectionList[index].SetData(serviceHeroData);
      }
      else
        this.CreateElement(serviceHeroData);
      ++index;
    }
    // Rows beyond this hero count stay in sectionList but hidden, ready for reuse.
    for (; index < this.sectionList.Count; ++index)
      this.sectionList[index].gameObject.SetActive(false);
    this.sectionItemTemplate.gameObject.SetActive(false);
  }

  private void CreateElement(ServiceHeroData hero)
  {
    HeroDetails original = Object.Instantiate<HeroDetails>(this.sectionItemTemplate);
    original.transform.SetParent(this.content);
    original.transform.Identity();
    original.SetData(hero);
    this.sectionList.Add(original);
  }
}
