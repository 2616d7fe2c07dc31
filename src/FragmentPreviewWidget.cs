/*
 * Fills a preview row for hero fragments from one reward entry, with a rarity title and icon, a
 * fixed description and a count; any label left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FragmentPreviewWidget : UIElement
{
    [SerializeField]
    Image portrait;

    [SerializeField]
    TextMeshProUGUI title;

    [SerializeField]
    TextMeshProUGUI desc;

    [SerializeField]
    TextMeshProUGUI count;

    ServiceRewardItemData rewardData;

    public void Populate(ServiceRewardItemData rewardData)
    {
        this.rewardData = rewardData;

        Refresh();
    }

    void Refresh()
    {
        if (title != null)
        {
            // Plural only when Number exceeds 1, so 1 gives "Fragment" and 2 gives "Fragments".
            title.text = string.Format("{0} Hero Fragment{1}", 
                ServiceHeroData.GetRarityString(rewardData.Rarity), 
                rewardData.Number > 1 ? "s" : string.Empty);
        }

        if (desc != null)
        {
            desc.text = "Fragments used to level up heroes.";
        }

        if (portrait != null)
        {
            portrait.sprite = Resources.Load<Sprite>( ServiceHeroData.GetRarityIconName(rewardData.Rarity));
        }

        if (count != null)
        {
            // Shows the minimum, with a plus when the maximum is higher: min 3 and max 5 give
            // "x3+", while min 3 and max 3 give "x3".
            count.text = string.Format("x{0}{1}", rewardData.MinNumber, rewardData.MaxNumber > rewardData.MinNumber ? "+" : string.Empty);
        }
    }
}
