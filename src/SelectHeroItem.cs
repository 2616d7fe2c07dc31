/*
 * One selectable hero in a list. The SurvivorCard prefab is loaded and instantiated only on the
 * first Populate, and later calls reload the same card. Selection state is read directly from
 * whether the checkmark is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectHeroItem : MonoBehaviour
{
    [SerializeField] private Image checkmark;

    private SurvivorCard heroCard;
    private int heroID;

    public int HeroID { get { return heroID; } }
    public bool Selected { get { return checkmark.gameObject.activeSelf; } }

    public void Populate(ServiceHeroData hero, bool selected = false, int spendEnergy = 0)
    {
        heroID = hero.ID;
        checkmark.gameObject.SetActive(selected);

        if(heroCard == null)
        {
            SurvivorCard cardPrefab = Resources.Load<SurvivorCard>("Prefabs/SurvivorCard");
            heroCard = Instantiate<SurvivorCard>(cardPrefab);
            heroCard.transform.SetParent(this.transform);
            heroCard.transform.localPosition = Vector3.zero;
            // Moved last so the checkmark draws above the card created after it.
            checkmark.transform.SetAsLastSibling();
        }

        heroCard.Load(hero, true, spendEnergy);
        
    }
}
