/*
 * Shows offline rewards and lets the player double them by watching a video ad. Initialize hides
 * the HUD, keeps the reward list and builds one info box per item reward from a template. StartAd
 * requests the ad, and HandleAdCompleted swaps the buttons and doubles each box. OnThanks grants
 * the item rewards and closes through the back-button path, and OnClickExit restores the saved
 * HUD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;
using CalveLor;

public class DoubleUpPopup : GenericPopup {

    [SerializeField] private ItemInfoBox itemTemplate;
    [SerializeField] private TextMeshProUGUI descript;
    [SerializeField] private GameObject doubleButton;
    [SerializeField] private Button okButton;

    private List<ItemInfoBox> itemInfoBoxes = new List<ItemInfoBox>();
    private List<ServiceRewardItemData> rewards = new List<ServiceRewardItemData>();

    public static string ResourcePath { get { return "Popups/Double Up Popup"; } }

    public void Initialize(List<ServiceRewardItemData> StoreRewards, float offlineTime, 
        string message = "Your island has been busy while you were gone!") {

        SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.None, false);

        rewards = StoreRewards;

        ClearBoxes();

        descript.text = message;
        // Doubling needs at least 15 minutes (900 seconds) away: 600 s shows only OK, and 1200 s
        // shows only the double button.
        okButton.gameObject.SetActive(offlineTime < 15.0f * 60.0f);
        doubleButton.gameObject.SetActive(offlineTime >= 15.0f * 60.0f);

        // The template is switched on while cloning and off afterwards, so only the clones stay
        // visible. Rewards of other types get no box.
        itemTemplate.gameObject.SetActive(true);
        foreach (ServiceRewardItemData data in rewards) {

            if (data.Type == ServiceRewardItemData.ERewardType.Item) {        //We currently only support itemInfoBoxes
                ItemInfoBox box = Instantiate(itemTemplate);
                box.transform.SetParent(itemTemplate.transform.parent);
                box.transform.Identity();
                box.gameObject.SetActive(true);
                itemInfoBoxes.Add(box);
                box.Populate(data);
            }
        }
        itemTemplate.gameObject.SetActive(false);
    }

    void ClearBoxes() {
        foreach (ItemInfoBox box in itemInfoBoxes) {
            // Destroy is deferred to the end of the frame, so unparenting first takes the old box
            // out of the layout at once.
            box.transform.SetParent(null);
            Destroy(box.gameObject);
        }
        itemInfoBoxes.Clear();
    }

    public void StartAd() {
        Managers.Audio.PlaySound("SFX/ui_general");
        Managers.Ads.StartRewardVideo("doubleup", HandleAdCompleted);
    }

    public void HandleAdCompleted() {
        descript.text = "You got double the rewards!";
        okButton.gameObject.SetActive(true);
        doubleButton.gameObject.SetActive(false);

        foreach (ItemInfoBox box in itemInfoBoxes) {
            box.DoubleUP();
        }
    }

    public void OnThanks() {
        Managers.Audio.PlaySound("SFX/ui_general");

        // Grants each item reward's ID and Number from the stored list, not from the boxes.
        foreach (ServiceRewardItemData data in rewards) {
            if (data.Type == ServiceRewardItemData.ERewardType.Item) {
                Managers.Item.AddUserItem(data.ID, data.Number);
            }
        }

        Managers.Canvas.OnBackButtonPressed();
    }

    public override void OnClickExit() {
        base.OnClickExit();

        SynapseBehaviourSingleton<MainHUDController>.Instance.RestoreSavedHUD();
    }
}
