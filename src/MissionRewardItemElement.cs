/*
 * Shows one reward row: the item's icon, its formatted count and a fill bar against the item's
 * maximum. Populate looks up the item by ID. Item 1 is shown in tiers, with a tier-specific count
 * and sprite, while other items show the raw count and load their image from an asset bundle. The
 * fill bar animates from 0 through iTween, which calls UpdateItemProgress by name on each step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class MissionRewardItemElement : MonoBehaviour, IDataElement
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private Image itemProgress;
    [SerializeField] private TextMeshProUGUI itemCount;

    [SerializeField] private Sprite noMax;
    [SerializeField] private Sprite progressing;
    [SerializeField] private Sprite filled;

    private ServiceItemData itemData;

    #region IDataElement Interface
    GameObject IDataElement.gameObject { get { return this.gameObject; } }
    #endregion

    /// <summary>
    /// data is expected to be a ServiceRewardItemData. If the item lookup returns null, no count or
    /// icon is set but the progress bar is still updated.
    /// </summary>
    public void Populate(DorvaDex.Data.DataObject data)
    {
        ServiceRewardItemData item = data as ServiceRewardItemData;

        itemData = Managers.Item.GetItemData(item.ID);
        if(itemData != null)
        {
            if(itemData.ID == 1)
            {
                UpdateSoftCurrencyCost(item.Number);
            }
            else
            {
                RefreshCount(item.Number, false);

                DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, itemData.ImageAsset.assetBundleID, (s) => {
                    SetItemIcon(s);
                });
            }
        }

        if (itemProgress)
        {
            //No Max
            if (item.MaxNumber <= 0)
            {
                itemProgress.sprite = noMax;
                itemProgress.fillAmount = 1f;
            }
            //Already Filled
            else if (item.Number >= item.MaxNumber)
            {
                itemProgress.sprite = filled;
                iTween.ValueTo(this.gameObject, new Hashtable()
                { { "from", 0f }, { "to", 1f }, { "speed", 0.75f }, { "easetype", iTween.EaseType.easeOutQuad }, { "onupdate", "UpdateItemProgress" }, { "ignoretimescale", true } });
                // fillAmount is reset to 0 after the tween is started so the bar visibly grows
                // from empty. ignoretimescale keeps it animating even when the game's time scale
                // is 0.
                itemProgress.fillAmount = 0f;
            }
            //Progressing
            else
            {
                itemProgress.sprite = progressing;
                iTween.ValueTo(this.gameObject, new Hashtable()
                { { "from", 0f }, { "to", (float)(item.Number / item.MaxNumber) }, { "speed", 0.75f }, { "easetype", iTween.EaseType.easeOutQuad }, { "onupdate", "UpdateItemProgress" }, { "ignoretimescale", true } });
                itemProgress.fillAmount = 0f;
            }
        }
    }

    void UpdateItemProgress(float percent)
    {
        if (itemProgress) { itemProgress.fillAmount = percent; }
    }

    void UpdateSoftCurrencyCost(double count)
    {
        // Converts the raw count into a tier and a value within that tier, and shows a decimal
        // only above tier 0.
        int tier = Managers.Item.GetItemTier(count, itemData.NumTiers);
        double number = Managers.Item.ConvertItemTierValue(count, tier);

        RefreshCount(number, tier > 0);

        Managers.Item.AssignItemTierSprite(itemData.ID, tier, (s) => {
            SetItemIcon(s);
        });
    }

    public void RefreshCount(double count, bool showDecimal = false)
    {
        if(itemCount != null)
        {
            itemCount.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(count, showDecimal, 1));
        }
    }

    /// <summary>
    /// A null sprite hides the icon instead of leaving the previous one visible.
    /// </summary>
    private void SetItemIcon(Sprite icon)
    {
        if(icon != null)
        {
            if(itemIcon != null)
            {
                itemIcon.sprite = icon;
                itemIcon.enabled = true;
            }
        }
        else
        {
            if(itemIcon != null)
            {
                itemIcon.enabled = false;
            }
        }
    }
}
