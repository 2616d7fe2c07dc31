/*
 * Shows level, XP progress and a level-up state on the HUD for one XP track: the standard
 * Progression track for item 1, or an event track for another item. SetItem chooses the track and
 * its theme sprites. Player and event data messages re-run SetItem with the current itemID and
 * then check explore notifications. Update reads the chosen manager every frame. When XP is past
 * the next level, it pulses the label and shows the level-up overlay; otherwise it fills the bar
 * and formats the XP text. Both paths pause while the world is resetting.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;
using CalveLor;


public class PlayerLevelIndicator : MonoBehaviour
{
    [SerializeField]
    Image playerLevelProgressBar;
    [SerializeField]
    Image playerLevelProgressBarColor;
    [SerializeField]
    TextMeshProUGUI playerLevelLabel;
    [SerializeField]
    TextMeshProUGUI playerXPLabel;

    [SerializeField]
    GameObject playerLevelUpIndicator;
    [SerializeField]
    Image playerLevelUpCoinIcon;

    [SerializeField]
    Image levelStar;

    [SerializeField]
    LevelUpRewards playerLevelUpOverlay;

    int                 itemID;
    IXPManager          xpManager;
    bool isPopupOpen;

    void OnEnable()
    {
        Messenger.AddListener("PLAYER_DATA_UPDATED", OnXPManagerUpdated);
        Messenger.AddListener("EVENT_DATA_UPDATED", OnXPManagerUpdated);

        Managers.Canvas.SubscribeToHUDToggleAndCall(ToggleHUD);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("PLAYER_DATA_UPDATED", OnXPManagerUpdated);
        Messenger.RemoveListener("EVENT_DATA_UPDATED", OnXPManagerUpdated);

        Managers.Canvas.UnsubscribeFromHUDToggle(ToggleHUD);
    }

    void ToggleHUD(bool isVisible)
    {
        isPopupOpen = !isVisible;
    }

    /// <summary>
    /// Start selects the standard track, item 1, and applies it at once through the same path as a
    /// data update.
    /// </summary>
    void Start()
    {
        itemID = 1;
        OnXPManagerUpdated();
    }

    void OnXPManagerUpdated()
    {
        if (Managers.World.IsResetting)
            return;

        SetItem(itemID);
        MainHUDController.Instance.CheckExploreNotification();
    }

    public void SetItem (int itemID)
    {
        // An item without an XP track of its own (gems, while a purchase is confirmed) keeps the
        // standard track.
        this.itemID = Managers.Events.GetXPManager(itemID) != null ? itemID : 1;
        
        // Example: SetItem(5) with no event manager for item 5 falls back to item 1 and the
        // Progression track. If item 5 has a manager, the Events sprites are used.
        if (this.itemID == 1)
        {
            xpManager = Managers.Progression;

            levelStar.sprite = LevelingAssets.Standard.LevelUpStarSmall;
            playerLevelProgressBarColor.sprite = LevelingAssets.Standard.LevelProgressBar;
        }
        else
        {
            xpManager = Managers.Events.GetXPManager(itemID);

            levelStar.sprite = LevelingAssets.Events.LevelUpStarSmall;
            playerLevelProgressBarColor.sprite = LevelingAssets.Events.LevelProgressBar;
        }
    }

    void Update()
    {
        if (Managers.World.IsResetting)
            return;

        // Cached so the level-up test, the fill ratio and the label all use one value. For
        // example, XP 750 against 1000 fills the bar to 0.75, while XP equal to 1000 is not yet a
        // level up.
        double nextLevelXP = xpManager.NextLevelXP;

        // On level up
        if (xpManager.XP > nextLevelXP)
        {
            // Show full progress bar
            playerLevelProgressBar.fillAmount = 1;

            // Play effect for pulsing the level label
            iTween.EasingFunction func = iTween.GetEasingFunction(iTween.EaseType.easeInOutCubic);
            // PingPong moves from 0 to 1 and back every two seconds, and the cubic ease smooths
            // it. At Time.time 1.5, PingPong gives 0.5 and the alpha is 0.5.
            float alpha = func(0f, 1f, Mathf.PingPong(Time.time, 1f));
            playerLevelLabel.text = xpManager.Level.ToString();
            playerLevelLabel.color = playerLevelLabel.color.WithAlpha(alpha);

            // Show new-level check mark/icon/whatever
            playerLevelUpIndicator.SetActive(true);

            // Event tracks look up their manager again, so the overlay gets whatever Events
            // returns for itemID this frame.
            if (itemID != 1)
                xpManager = Managers.Events.GetXPManager(itemID);

            playerLevelUpOverlay.ShowLevelUpOverlay(xpManager, itemID);

            // Show levelled up text
            playerXPLabel.text = "Level Up!!!";

            // Show level up notification
            Managers.Notification.SetNotification("village", true);
        }
        else
        {
            // Update progress bar
            playerLevelProgressBar.fillAmount = (float)(xpManager.XP / nextLevelXP);

            // Update level label
            playerLevelLabel.text = xpManager.Level.ToString();
            // Restores full opacity after pulsing may have left the label faded.
            playerLevelLabel.color = playerLevelLabel.color.WithAlpha(1f);

            // Hide new-level check mark/icon/whatever
            playerLevelUpIndicator.SetActive(false);

            // Update xp label (use proper formatting, i.e. 15K instead of 15000)
            ServiceItemData itemData = Managers.Item.GetItemData(itemID);
            // The tier comes from the next-level target, and both values are converted with it, so
            // current and target XP share one scale in the label.
            int levelTier = Managers.Item.GetItemTier(nextLevelXP, itemData.NumTiers);
            double convertedXPAmount = Managers.Item.ConvertItemTierValue(xpManager.XP, levelTier);
            double convertedNextLevelXP = Managers.Item.ConvertItemTierValue(nextLevelXP, levelTier);
            string xp = AppUtil.FormatLargeNumberAsString(convertedXPAmount, (levelTier > 0), 1);
            string nextLevelXPString = AppUtil.FormatLargeNumberAsString(convertedNextLevelXP, (levelTier > 0), 1);
            playerXPLabel.text = xp + " / " + nextLevelXPString;

            //calls AssignItemTierSprite delegate function
            //Updates currency icon sprites
            Managers.Item.AssignItemTierSprite(itemID, levelTier, delegate(Sprite s) { playerLevelUpCoinIcon.sprite = s; });

            Managers.Item.DisplayCurrencyTutorial(itemID, levelTier);
        }
    }
}
