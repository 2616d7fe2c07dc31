/*
 * Fills one mission row: its name, energy cost, location thumbnail, completed marker and up to
 * icons.Length reward icons with totals summed from the mission's nodes. The list popup reuses
 * rows, so Populate can run again on the same row before earlier sprite loads finish; each
 * callback compares missionID with the ID it was started for and does nothing if they differ.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using TMPro;
using System.Linq;

public class MissionListItem : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI nameLabel;
    [SerializeField] TextMeshProUGUI energyLabel;
    [SerializeField] Image portrait;
    [SerializeField] Image indicator;

    [SerializeField] Image[] icons;
    [SerializeField] TextMeshProUGUI[] amounts;

    int missionID;
    public int MissionID { get { return missionID; } }

    public void Populate(ServiceMissionData mission)
    {
        missionID = mission.ID;

        nameLabel.text = mission.Name;
        energyLabel.text = mission.EnergyCost.ToString();

        var location = Managers.World.GetLocationByID(mission.Location);
        // If no thumbnail exists for the location, the portrait keeps its previous sprite.
        if (Resources.Load<Sprite>("UI/Thumbnails/" + location.name) != null)
        {
            portrait.sprite = Resources.Load<Sprite>("UI/Thumbnails/" + location.name);
        }

        if (indicator != null)
        {
            indicator.gameObject.SetActive(mission.Completed);
        }

        // itemIDs keeps items in the order first seen, and itemRewards sums the amounts; nodes (5,
        // 10), (7, 3), (5, 20) give [5, 7] and {5: 30, 7: 3}.
        var itemIDs = new List<int>();
        var itemRewards = new Dictionary<int, double>();
        for (var i = 0; i < mission.Nodes.Count; i++)
        {
            var itemId = mission.Nodes[i].ItemID;

            if (!itemIDs.Contains(itemId))
            {
                itemIDs.Add(itemId);
            }

            var amount = mission.Nodes[i].ItemAmount;

            if (itemRewards.ContainsKey(itemId))
            {
                itemRewards[itemId] += amount;
            }
            else
            {
                itemRewards[itemId] = amount;
            }
        }

        // The two arrays are paired by index, so their lengths must match or no icons are drawn.
        if (icons.Length != amounts.Length)
        {
            Debug.LogError("Mismatched icons/amounts");
            return;
        }

        for (var i = 0; i < icons.Length; i++)
        {
            var image = icons[i];
            // Each icon is hidden first and shown only by its load callback, so slots with no
            // reward stay hidden.
            image.gameObject.SetActive(false);
            if (i < itemIDs.Count)
            {
                var itemData = Managers.Item.GetItemData(itemIDs[i]);
                // Captured so a callback that finishes after the row has been repopulated is
                // ignored.
                var requestedMissionID = missionID;
                SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, 3000, (sprite) => 
                {
                    if (missionID != requestedMissionID)
                    {
                        return;
                    }
                    image.gameObject.SetActive(true);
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

                // The total is looked up by itemData.ID, which must equal itemIDs[i].
                amounts[i].text = AppUtil.FormatLargeNumberAsString(itemRewards[itemData.ID], false, 1);
            }
        }
    }
}
