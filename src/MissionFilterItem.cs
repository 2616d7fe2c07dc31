/*
 * Draws one entry of the filter bar. ID 0 is the "no filter" entry, shown with a fixed sprite and
 * its label visible; any other ID shows that item's image with the label hidden. The checkmark
 * marks the entry that matches the current filter, and ItemID is what OnTapApplyFilter reads back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;

public class MissionFilterItem : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] Image checkmark;
    [SerializeField] TextMeshProUGUI label;

    int itemID;
    public int ItemID { get { return itemID; } }

    /// <summary>
    /// Both branches store the ID and set the checkmark; they differ only in which sprite is loaded
    /// and whether the label is shown.
    /// </summary>
    public void Populate(int id, bool selected = false)
    {
        if (id == 0)
        {
            itemID = id;
            var spriteName = "red_button_round";
            label.gameObject.SetActive(true);

            // If the sprite load yields null, the Image is disabled rather than left with an old
            // sprite.
            SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(spriteName, 3000, (sprite) => 
            {
                if (sprite != null)
                {
                    image.sprite = sprite;
                    image.enabled = true;
                }
                else
                {
                    image.enabled = false;
                }
            });
            checkmark.gameObject.SetActive(selected);
        }
        else
        {
            itemID = id;
            var itemData = Managers.Item.GetItemData(itemID);
            var spriteName = itemData.ImageAsset.assetName;
            label.gameObject.SetActive(false);

            SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(spriteName, 3000, (sprite) => 
            {
                if (sprite != null)
                {
                    image.sprite = sprite;
                    image.enabled = true;
                }
                else
                {
                    image.enabled = false;
                }
            });
            checkmark.gameObject.SetActive(selected);
        }
    }
}
