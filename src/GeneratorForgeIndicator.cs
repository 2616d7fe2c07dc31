using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CalveLor;

/// <summary>
/// Sub-element of bubble indicator representing a generator upgrade, shows info about what it will accomplish to the generator the indicator own's
/// </summary>
public class GeneratorForgeIndicator : MonoBehaviour {
    /// <summary>
    /// Both labels are overwritten on each Refresh, so text set in the editor only shows until the
    /// first Populate.
    /// </summary>
    [SerializeField]
    TMPro.TextMeshProUGUI descLabel;
    [SerializeField]
    TMPro.TextMeshProUGUI upgradeLevel;

	[SerializeField]
	ItemWidget itemCostTemplate;

    [SerializeField]
    Animator UpgradePurchaseEffect;
    
    [SerializeField]
    UnityEngine.UI.Button button;
    [SerializeField]
    Sprite canBuy;
    [SerializeField]
    Sprite cantBuy;

	int upgradeID;

	List<ItemWidget> itemCostIcons = new List<ItemWidget>();

	//holds the max level of the upgrade
	int maxLevel;
	//the cost to upgrade from one level to another (currenly the same of each level)
	float upgradeCost;

    public Action OnShake;

    [SerializeField]
    float needMoreItemsMsgHoldDuration;
    [SerializeField]
    float needMoreItemsMsgFadeDuration;
	
    /// <summary>
    /// Starts at negative infinity so any elapsed-time check against it passes on the first tap.
    /// </summary>
    float timeLastTapped = float.NegativeInfinity;


	/// <summary>
	/// Get the upgrade ID being displayed
	/// </summary>
	public int UpgradeID {
		get { return upgradeID; }
	}

    /// <summary>
    /// Reads the upgrade fresh from the manager each call, so it can be called again after a
    /// purchase to show the new level and cost.
    /// </summary>
    public void Refresh()
    {

		ServiceGeneratorUpgradeData upgrade = Managers.GeneratorUpgrade.GetGeneratorUpgrade(upgradeID);

        // An unknown upgrade ID leaves the widget showing whatever it displayed before.
        if (upgrade == null)
        {
            return;
        }

        // Never set to true here, so the boost label and cost row below are always built.
        bool bHasBoost = false;
        
        descLabel.text = upgrade.Desc;

        upgradeLevel.text = "Lv. " + upgrade.Level;

        if (!bHasBoost)
        {
            GameObject generatorBoost = null;
            // Only the first boosted generator is named in the label, even when an upgrade boosts
            // several.
            if (upgrade.Boosts.Count > 0)
            {
                ServiceGeneratorData generator = Managers.Generator.GetGenerator(upgrade.Boosts[0].ID);

                // The boost is scaled by 100 for display, so a boost of 0.25 reads as "+25%".
                descLabel.text = generator.Name + " +" + AppUtil.FormatLargeNumberAsString(upgrade.GetBoostFor(generator.ID) * 100, false, 1) + "%";
            }
        }
        itemCostTemplate.transform.parent.gameObject.SetActive(!bHasBoost);
        if (!bHasBoost)
        {
            int itemCostIndex = 0;
            // Cost icons are pooled: new ones are only instantiated when there are more costs than
            // existing icons, and each cost reuses the icon at its index.
            for (; itemCostIndex < upgrade.GetCurrentCost().Count; itemCostIndex++)
            {
                ServiceItemCost cost = upgrade.GetCurrentCost()[itemCostIndex];

                if (itemCostIndex >= itemCostIcons.Count)
                {
                    ItemWidget newIcon = (ItemWidget)Instantiate(itemCostTemplate);
                    newIcon.transform.SetParent(itemCostTemplate.transform.parent);
                    newIcon.transform.Identity();

                    itemCostIcons.Add(newIcon);

                    // The tooltip is attached only when the icon is created, so a reused icon
                    // keeps the tooltip of the item it was first made for.
                    UtilitiesUI.MakeTooltip(newIcon, Managers.Item.GetItemData(cost.itemID));
                }

                itemCostIcons[itemCostIndex].gameObject.SetActive(true);

                // Base item count times the level multiplier, rounded up, so 3 items at a 1.5
                // multiplier shows 5, not 4.5.
                float resourceAmount = Mathf.Ceil(cost.itemCount * Managers.GeneratorUpgrade.GetCostForLevel(upgrade.Level));

                itemCostIcons[itemCostIndex].Populate(cost.itemID,resourceAmount);
            }

            // Surplus icons from an earlier, longer cost list are hidden rather than destroyed.
            for (; itemCostIndex < itemCostIcons.Count; itemCostIndex++)
            {
                itemCostIcons[itemCostIndex].gameObject.SetActive(false);
            }
            // The template stays in the layout only as a clone source and is never shown itself.
            itemCostTemplate.gameObject.SetActive(false);
        }

        List<ServiceItemCost> items = new List<ServiceItemCost>();
        Action buyAction = null;
        // Only the yes/no result is used; the missing-items list and the buy action are thrown
        // away.
        if (Managers.GeneratorUpgrade.CanPurchaseUpgrade(upgrade, ref items, out buyAction))
        {
            button.image.sprite = canBuy;
            button.enabled = true;
        }
        else
        {
            button.image.sprite = cantBuy;
            button.enabled = false;
        }
	}

	/// <summary>
	/// Populate the item's display with data from the given upgrade id
	/// </summary>
	public void Populate(int upgrade_id)
	{
		upgradeID = upgrade_id;
		Refresh ();
	}

	/// <summary>
	/// Triggered on a tap or click on the widget
	/// </summary>
	public void OnTapUpgrade()
	{
		// Started by name so it could be stopped by name; the coroutine finishes in the same
		// frame.
		StartCoroutine ("OnTap");
	}

	/// <summary>
	/// This coroutine starts the process of purchasing the upgrade.
	/// </summary>
	/// <returns>Null</returns>
	IEnumerator OnTap()
    {
		List<ServiceItemCost> itemsNeeded = new List<ServiceItemCost> ();
        // try to Purchase the Upgrade, write itemsNeeded if false
		if (Managers.GeneratorUpgrade.TryPurchaseUpgrade(Managers.GeneratorUpgrade.GetGeneratorUpgrade(upgradeID), ref itemsNeeded))
        {
            //play upgrade animations        
            UpgradePurchaseEffect.SetTrigger("upgrade");
            // Refreshes the surrounding list so sibling widgets show the spent items.
            GeneratorUpgradesPopup upgradeList = GetComponentInParent<GeneratorUpgradesPopup>();
            if(upgradeList != null)
            {
                upgradeList.Refresh();
            }

			Messenger.Broadcast ("GENERATOR_DATA_UPDATED");

			Managers.Audio.PlaySound("SFX/upgrade_generator");
		}

		yield break;
	}

	void Update()
	{
        for ( int index = 0; index < itemCostIcons.Count; index ++ )
        {
            if(itemCostIcons[index].gameObject.activeSelf)
            {
                // Exact comparison, so the icon is "ready" only when the progress bar is
                // completely full.
                if (itemCostIcons[index].itemProgress.fillAmount == 1)
                {
                    itemCostIcons[index].GetComponent<Animator>().SetBool("ready", true);
                }
                else
                {
                    itemCostIcons[index].GetComponent<Animator>().SetBool("ready", false);
                }
            }
      }
	}

}
