/*
 * Displays one generator upgrade and handles its buy button. Populate stores the upgrade ID and
 * calls Refresh, which reads the upgrade from the manager and fills the labels, cost widgets,
 * level pips and button state. Refresh reruns on ITEM_DATA_UPDATED while enabled and whenever the
 * upgrades popup refreshes. A tap tries the purchase through the manager and, on success, plays
 * the effect and sound and redraws. Update fades the need-more-items message and flags cost
 * widgets whose progress is full.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using CalveLor;

public class UpgradeListItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI nameLabel;
    [SerializeField]
    private TextMeshProUGUI descLabel;
    [SerializeField]
    private TextMeshProUGUI upgradeLevel;
    [SerializeField]
    private ItemWidget itemCostTemplate;
    [SerializeField]
    private TextMeshProUGUI needMoreItemsMsg;
    [SerializeField]
    private IconSprite icon;
    [SerializeField]
    private Animator UpgradePurchaseEffect;

    [SerializeField]
    private NotificationIndicator Indicator;

    [SerializeField]
    private Image button;
	[SerializeField]
    private Button buttonObject;
    [SerializeField]
    private Sprite canBuy;
    [SerializeField]
    private Sprite cantBuy;

    [SerializeField]
    private GameObject levelPipRoot;
    [SerializeField]
    private Image levelPipTemplate;
    [SerializeField]
    private Sprite levelOn;
    [SerializeField]
    private Sprite levelOff;

    [SerializeField]
    private Color[] pipColors;

    /// <summary>
    /// Cost widgets cloned from itemCostTemplate are kept and reused across refreshes; any beyond
    /// the current cost list are hidden.
    /// </summary>
    private List<ItemWidget> itemCostIcons = new List<ItemWidget>();
    private List<Image> levelPips = new List<Image>();

    private int upgradeID;
    private int maxLevel;
    /// <summary>
    /// Starting at negative infinity makes the elapsed time in Update infinite, so the
    /// need-more-items message starts hidden.
    /// </summary>
    private float timeLastTapped = float.NegativeInfinity;

    private float upgradeCost;

    public Action OnShake;

    [SerializeField]
    private float needMoreItemsMsgHoldDuration;
    [SerializeField]
    private float needMoreItemsMsgFadeDuration;
    public int UpgradeID
    {
        get
        {
            return upgradeID;
        }
    }
    private void OnEnable()
    {
        Messenger.AddListener("ITEM_DATA_UPDATED", Refresh);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("ITEM_DATA_UPDATED", Refresh);
    }
    
    public void Refresh()
    {
        ServiceGeneratorUpgradeData upgradeData = Managers.GeneratorUpgrade.GetGeneratorUpgrade(upgradeID);
        if (upgradeData == null)
        {
            return;
        }

        // Checks the generator level stored under this upgrade ID, with ID 0 exempt. When that
        // level is 0, the row is blanked, the button disabled and the notification indicator
        // cleared.
        if (Managers.Generator.GetGeneratorLevel(upgradeID) == 0 && upgradeID != 0)
        {
            if (nameLabel != null) 
                nameLabel.text = string.Empty;
            descLabel.text = string.Empty;
            upgradeLevel.text = string.Empty;
            if (icon != null)
            {
                icon.gameObject.SetActive(false);
            }

            itemCostTemplate.transform.parent.gameObject.SetActive(false);
            levelPipRoot.SetActive(false);
            button.sprite = cantBuy;
            buttonObject.enabled = false;
            Indicator.ClearIndicator();
            return;
        }

        // This is the same "forge:<id>" key that GeneratorUpgradeManager sets and clears while
        // polling, so the indicator follows affordability.
        Indicator.SetNotificationKey("forge:" + upgradeData.ID);

        // The upgrade counts as maxed when the cost table has no entry at its current level; a
        // maxed row hides its cost widgets and keeps the plain description.
        bool isMax = !Managers.GeneratorUpgrade.HasLevel(upgradeData.Level);

        if (nameLabel != null)
            nameLabel.text = upgradeData.GetCurrentName();
        descLabel.text = upgradeData.Desc;

        upgradeLevel.text = string.Empty + upgradeData.Level;

        if (icon != null)
        {
            this.icon.gameObject.SetActive(true);
            icon.transform.DestroyChildren();
        }

        if (!isMax)
        {
            GameObject effect = null;
            if (icon != null)
            {
                icon.Load(upgradeData.ImageAsset.assetName, upgradeData.ImageAsset.assetBundleID);
            }
            if (upgradeData.Boosts.Count > 0)
            {
                ServiceGeneratorData data = Managers.Generator.GetGenerator(upgradeData.Boosts[0].ID);
                // The description becomes the current boost times 100 as a percentage, so a boost
                // of 8 reads roughly " +800%"; FormatLargeNumberAsString sets the exact number
                // format.
                descLabel.text = " +" + AppUtil.FormatLargeNumberAsString(upgradeData.GetBoostFor(data.ID) * 100, false, 1) + "%";
            }
            if (effect != null)
            {
                GameObject go = Instantiate<GameObject>(effect);
                go.transform.SetParent(icon.transform);
                go.transform.Identity();
            }
        }

        this.itemCostTemplate.transform.parent.gameObject.SetActive(!isMax);

        if (!isMax)
        {
            int i = 0;
            for (; i < upgradeData.GetCurrentCost().Count; ++i)
            {
                ServiceItemCost itemCost = upgradeData.GetCurrentCost()[i];

                // The widget pool grows only when the cost list is longer than any seen before.
                if (i >= itemCostIcons.Count)
                {
                    ItemWidget item = Instantiate(itemCostTemplate);
                    item.transform.SetParent(itemCostTemplate.transform.parent);
                    item.transform.Identity();
                    itemCostIcons.Add(item);
                }
                itemCostIcons[i].gameObject.SetActive(true);
				// Uses the same formula as CanPurchaseUpgrade, so the amount shown is the amount a
				// purchase would deduct.
				float itemsNeeded = Mathf.Ceil(itemCost.itemCount * Managers.GeneratorUpgrade.GetCostForLevel (upgradeData.Level));
                itemCostIcons[i].Populate(itemCost.itemID, itemsNeeded);

                UtilitiesUI.MakeTooltip(this.itemCostIcons[i], Managers.Item.GetItemData(itemCost.itemID), 0.1f, null, false);
            }
            for (; i < itemCostIcons.Count; ++i)
            {
                itemCostIcons[i].gameObject.SetActive(false);
            }
            itemCostTemplate.gameObject.SetActive(false);
        }


        List<ServiceItemCost> requiredItems = new List<ServiceItemCost>();
        Action deductItems;
        // The button is enabled only when the manager's full affordability check passes; the
        // shortfall list it fills is not used here.
        if (Managers.GeneratorUpgrade.CanPurchaseUpgrade(upgradeData, ref requiredItems, out deductItems))
        {
            button.sprite = canBuy;
            buttonObject.enabled = true;
        }
        else
        {
            button.sprite = cantBuy;
            buttonObject.enabled = false;
        }

        UpdateLevel(upgradeData.Level, upgradeData.MaxLevel);
    }

    void UpdateLevel(int level, int maxLevel)
    {
        if (levelPipRoot == null)
            return;

        levelPipRoot.SetActive(true);

        // Creates only the missing pips, so the row holds ten (indices 0–9) after the first call.
        for (int count = levelPips.Count; count <= 9; ++count)
        {
            Image newLevel = Instantiate(levelPipTemplate);
            newLevel.transform.SetParent(levelPipRoot.transform, false);
            levelPips.Add(newLevel);
        }

        // Each colour band covers ten levels. Levels 1–10 use pipColors[0] for filled pips and
        // black for empty ones, 11–20 draw pipColors[1] over pipColors[0], and 21–30 draw
        // pipColors[2] over pipColors[1]. Example: level 13 fills pips 0–2 (i + 10 < 13) in
        // pipColors[1] and leaves the other seven in pipColors[0].
        for (int i = 0; i <= 9; i++)
        {
            levelPips[i].sprite = levelOn;
            Color pipColor;
            Color pipOffColor;
            if (level <= 20 && level > 10)
            {

                pipColor = pipColors[1];
                pipOffColor = pipColors[0];               
                if (i + 10 < level)
                {
                    levelPips[i].sprite = levelOn;
                    levelPips[i].color = pipColor;
                }
                else
                {
                    levelPips[i].color = pipOffColor;
                }
            }
            if (level <= 30 && level > 20)
            {
                pipColor = pipColors[2];
                pipOffColor = pipColors[1];
                if (i + 20 < level)
                {
                    levelPips[i].sprite = levelOn;
                    levelPips[i].color = pipColor;
                }
                else
                {
                    levelPips[i].color = pipOffColor;
                }
            }
            if (level <= 10)
            {             
                pipColor = pipColors[0];
                if (i < level)
                {
                    levelPips[i].sprite = levelOn;
                    levelPips[i].color = pipColor;
                }
                else
                {
                    levelPips[i].color = Color.black;
                }
            }

          

            levelPipTemplate.gameObject.SetActive(false);
        }
    }

    public void Populate(int upgrade_id)
    {
        upgradeID = upgrade_id;
        Refresh();
    }

    public void OnTapUpgrade()
    {
        // Started by name, which resolves to the OnTap coroutine below.
        StartCoroutine("OnTap");
    }

    private IEnumerator OnTap()
    {
        List<ServiceItemCost> itemsNeeded = new List<ServiceItemCost>();
        if (Managers.GeneratorUpgrade.TryPurchaseUpgrade(Managers.GeneratorUpgrade.GetGeneratorUpgrade(upgradeID), ref itemsNeeded))
        {
            UpgradePurchaseEffect.SetTrigger("upgrade");
            // The popup's Refresh redraws every row, since spending items can change what the
            // other rows can afford; without a popup parent, only this row redraws.
            GeneratorUpgradesPopup upgradeList = GetComponentInParent<GeneratorUpgradesPopup>();
            if(upgradeList != null)
            {
                upgradeList.Refresh();
            }
            else
            {
                Refresh();
            }
            Managers.Audio.PlaySound("SFX/upgrade_generator");
        }

        yield break;
    }

    private void Update()
    {
        float timeSinceTapped = Time.time - timeLastTapped;
        float totalNeedMoreItemsMsgDuration = needMoreItemsMsgHoldDuration + needMoreItemsMsgFadeDuration;
        if (timeSinceTapped < totalNeedMoreItemsMsgDuration)
        {
            needMoreItemsMsg.gameObject.SetActive(true);
            // The message stays opaque for the hold duration, then fades linearly over the fade
            // duration: with hold 1 and fade 0.5, alpha is 1 until 1 s and 0.5 at 1.25 s.
            needMoreItemsMsg.color = needMoreItemsMsg.color.WithAlpha(1f - (Mathf.Max(0, timeSinceTapped - needMoreItemsMsgHoldDuration) / needMoreItemsMsgFadeDuration));
        }
        else
        {
            needMoreItemsMsg.gameObject.SetActive(false);
        }

        for (int i = 0; i < itemCostIcons.Count; ++i)
        {
            if (itemCostIcons[i].gameObject.activeInHierarchy)
            {
                // A widget whose progress fill is exactly 1 gets its Animator's "ready" flag set;
                // any other fill clears the flag.
                if (itemCostIcons[i].itemProgress.fillAmount == 1)
                {
                    itemCostIcons[i].GetComponent<Animator>().SetBool("ready", true);
                }
                else {
                    itemCostIcons[i].GetComponent<Animator>().SetBool("ready", false);
                }
            }
        }
    }
}
