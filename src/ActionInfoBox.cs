/*
 * Fills an info panel for one action: title, icon, reward icons, an unlock or upgrade prompt, and
 * one portrait button per worker slot. Populate can be called repeatedly. Portraits are cloned
 * from the template only when more slots are needed, reused afterwards, and hidden when beyond
 * slotCount. Assigned workers fill their slot's portrait, and their models are handed to the
 * location controller; newWorker runs in rather than being placed. OnTapUnlockAction spends gold
 * to give a locked action its first level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using CalveLor;


public class ActionInfoBox : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private Image actionIcon;
    [SerializeField] private RectTransform rewardIconRoot;

    [SerializeField] private GameObject workerPortraitsRoot;
    [SerializeField] private WorkerButton workerPortraitTemplate;

    [SerializeField] private GameObject unlockAction;
    [SerializeField] private TextMeshProUGUI unlockActionCost;

    private ServiceActionData actionData;
    private List<WorkerButton> workerPortraits = new List<WorkerButton>();
    private List<GameObject> rewardIcons = new List<GameObject>();

    public void Populate(ServiceActionData action, ActionLocationController location, ServiceHeroData newWorker = null) {
        gameObject.SetActive(true);
        actionData = action;
        title.text = action.name;
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(actionData.image.assetName,
            actionData.image.assetBundleID, s => { actionIcon.sprite = s; });

        // Existing children of rewardIconRoot serve as icon slots; children beyond the reward
        // count are hidden, so at most childCount rewards appear here.
        for (int i = 0; i < rewardIconRoot.childCount; i++) {
            GameObject icon = rewardIconRoot.GetChild(i).gameObject;
            icon.SetActive(i < action.rewards.Count);
            if (icon.activeSelf) {
                ServiceItemData item = Managers.Item.GetItemData(action.rewards[i].itemID);
                DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(item.ImageAsset.assetName, 3000, s =>
                {
                    Image image = icon.GetComponent<Image>();
                    TextMeshProUGUI text = icon.GetComponentInChildren<TextMeshProUGUI>();

                    // When no sprite loads, the item's name is shown as text instead.
                    if (s != null) {
                        image.sprite = s;
                        image.enabled = true;
                        text.enabled = false;
                    }
                    else {
                        image.enabled = false;
                        text.enabled = true;
                        text.text = item.Name;
                    }
                });
            }
        }

        // Previously generated icons are destroyed before one new icon is created per reward.
        ClearRewardIcons();
        foreach (ServiceActionReward reward in action.rewards) {
            ServiceItemData item = Managers.Item.GetItemData(reward.itemID);
            DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(item.ImageAsset.assetName, 3000, s =>
            {
                Image icon = new GameObject(item.Name + "Icon").AddComponent<Image>();
                icon.sprite = s;
                rewardIcons.Add(icon.gameObject);
            });
        }

        // An action that has a cost and no level needs buying; for example, cost 500 at level 0
        // shows the formatted 500. An upgrade lock overwrites the cost text with the word upgrade.
        bool requiredUnlocking = action.unlockCost > 0 && action.Level == 0;
        bool requiresUpgrade = Managers.Action.IsLockedByUpgrade(action);

        unlockAction.SetActive(requiredUnlocking || requiresUpgrade);
        workerPortraitsRoot.SetActive(!requiredUnlocking && !requiresUpgrade);
        if (requiredUnlocking) {
            unlockActionCost.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(action.unlockCost, false));
        }
        if (requiresUpgrade) {
            unlockActionCost.text = "upgrade";
        }
        
        // Runs to the larger of existing portraits and slotCount. With 2 portraits and 4 slots,
        // two are created; with 4 portraits and 2 slots, indices 2 and 3 are hidden. Each kept
        // portrait is cleared with null before workers fill it, and the template is hidden once
        // copies exist.
        for (int i = 0; i < Mathf.Max(workerPortraits.Count, actionData.slotCount); i++) {
            if (i >= workerPortraits.Count) {
                WorkerButton workerPortrait = Instantiate(workerPortraitTemplate);
                workerPortrait.SlotIndex = i;
                workerPortrait.transform.SetParent(workerPortraitTemplate.transform.parent);
                workerPortrait.transform.Identity();
                workerPortraits.Add(workerPortrait);
                workerPortraitTemplate.gameObject.SetActive(false);
            }
            if (i < actionData.slotCount) {
                workerPortraits[i].Populate(null);
            }
            else {
                workerPortraits[i].gameObject.SetActive(false);
            }
        }

        // WorkerActionSlot indexes workerPortraits, so it must be below the portrait count.
        foreach (ServiceHeroData worker in Managers.Action.GetWorkersForAction(action)) {
            workerPortraits[worker.WorkerActionSlot].Populate(worker);
            
            DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitModel(worker.Sprite + "_anim", worker.ID, x =>
                                                                                    {
                                                                                        if (worker == newWorker) {
                                                                                            location.ShowHeroModelRunIn(worker.WorkerActionSlot,
                                                                                                                        x.transform);
                                                                                        } else {

                                                                                            location.ShowHeroModel(worker.WorkerActionSlot,
                                                                                                                   x.transform);
                                                                                        }
                                                                                    });
            }
    }
    
    public void OnTapWorkerSlot(WorkerButton button) {
    }

    /// <summary>
    /// Generated reward icons are destroyed together with the panel.
    /// </summary>
    private void OnDestroy() {
        ClearRewardIcons();
    }

    private void ClearRewardIcons() {
        foreach (GameObject oldIcon in rewardIcons) {
            Destroy(oldIcon);
        }
        rewardIcons.Clear();
    }

    /// <summary>
    /// Succeeds only when no upgrade lock applies and gold covers unlockCost. Gold is then removed
    /// and LevelsGained rises by one, which moves Level above zero.
    /// </summary>
    public void OnTapUnlockAction()
    {
        // is the player buying this action?
        if (!Managers.Action.IsLockedByUpgrade(actionData) && Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD) >= actionData.unlockCost) {
            Managers.Item.RemoveUserItem(ServiceItemData.ITEM_GOLD, actionData.unlockCost);
            actionData.LevelsGained++;
        }
    }
}
