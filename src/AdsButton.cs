/*
 * Runs a button that offers a rewarded video in exchange for a boost. The component keeps a
 * reference to the boost with id 1 from the boost manager. It refreshes that reference when the
 * component is enabled and when BOOSTS_UPDATED is broadcast. Update then redraws the animator,
 * countdown label and ribbon from that reference every frame. A tap, or a SHOW_AD_POPUP broadcast,
 * opens a confirmation popup whose text depends on whether that boost has no end time. In the
 * other cases the popup is handed StartAd, and when the video completes the boost manager is asked
 * to trigger the ad boost.
 */
using UnityEngine;
using TMPro;
using DorvaDex;

class AdsButton : MonoBehaviour
{
    [SerializeField] private string adContext;
    [SerializeField] private TextMeshProUGUI timeLeftLabel;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject ribbon;
    [SerializeField] private ResourcePopup ConfirmationPopup;
    /// <summary>
    /// This stays null when the manager has no entry with id 1, and every reader checks for that.
    /// </summary>
    private ServiceBoostData boostData;

    void OnEnable()
    {
        Messenger.AddListener("BOOSTS_UPDATED", Refresh);
        Messenger.AddListener("SHOW_AD_POPUP", OnTapAd);
        // Broadcasts sent while the button was disabled were missed, so the reference is reloaded
        // before the first Update.
        Refresh();
    }

    void OnDisable()
    {
        Messenger.RemoveListener("BOOSTS_UPDATED", Refresh);
        Messenger.RemoveListener("SHOW_AD_POPUP", OnTapAd);
    }

    void Refresh()
    {
        boostData = Managers.Boost.GetBoost(1);
    }

    public void OnTapAd()
    {
        Managers.Canvas.OnHomePressed();

        // An active boost with EndTime -1 is treated as permanent. That popup gets a null first
        // callback, so confirming it starts no video, and no remaining time is shown.
        if (boostData != null && boostData.IsActive() && boostData.EndTime == -1)
        {
            AdConfirmPopup popup = this.ConfirmationPopup.LoadAndOpenPopup<AdConfirmPopup>();
            popup.Initialize("Coconut TV", "You have a Cable Coconut Subscription and your 2X Boost is permanently active!", null, null, "Okay!", "Cancel");

            popup.SetBonusDisplay(null);
        }
        else
        {
            AdConfirmPopup popup = this.ConfirmationPopup.LoadAndOpenPopup<AdConfirmPopup>();
            if (Managers.App.IsExploreMissionVersion)
            {
                popup.Initialize("Coconut TV", "Watch the Coconut TV and gain 2X Sand Dollars for 4 hours?", StartAd, null, "Okay!", "Cancel");
            }
            else
            {
                popup.Initialize("Coconut TV", "Watch the Coconut TV and gain 2X Sand Dollars and item production for 4 hours?", StartAd, null, "Okay!", "Cancel");
            }

            // While a timed boost is still running, its remaining time is shown next to the offer.
            // For example, EndTime 10000 and game time 7600 pass 2400 seconds to TimeConcise.
            if (this.boostData != null && boostData.IsActive())
            {
                long timeLeft = boostData.EndTime - DorvaDex.AbstractManagers.GameTime.seconds;
                popup.SetBonusDisplay(FormatUtils.TimeConcise(timeLeft, 2));
            }
            else
            {
                popup.SetBonusDisplay(null);
            }
        }
    }


    public void StartAd()
    {
        Managers.Ads.StartRewardVideo(adContext, HandleAdCompleted);
    }

    /// <summary>
    /// This only asks the manager to start its service call and does not touch boostData. The
    /// button changes once BOOSTS_UPDATED makes Refresh run.
    /// </summary>
    public void HandleAdCompleted()
    {
        Managers.Boost.TriggerAdBoost();
    }

    void Update()
    {
        // Triggers and visibility are set again on every frame, so the button follows boost
        // changes without needing its own event.
        if (boostData != null && boostData.IsActive())
        {
            if (animator != null)
            {
                animator.SetTrigger("active");
            }

            if (timeLeftLabel != null)
            {
                timeLeftLabel.gameObject.SetActive(true);
            }

            if (boostData.EndTime == -1)
            {
                // permanent boost
                if (timeLeftLabel != null)
                {
                    // The label stays active but empty, because a permanent boost has no
                    // countdown.
                    timeLeftLabel.text = string.Empty;
                }
                if (ribbon != null)
                {
                    ribbon.SetActive(false);
                }
            }
            else
            {
                // The same subtraction as in the popup runs every frame, so the label counts down
                // in real time.
                long timeLeft = boostData.EndTime - DorvaDex.AbstractManagers.GameTime.seconds;
                if (timeLeftLabel != null)
                {
                    timeLeftLabel.text = FormatUtils.TimeConcise(timeLeft, 2);
                }
                if (ribbon != null)
                {
                    ribbon.SetActive(true);
                }
            }
        }
        else
        {
            // This branch covers both a missing entry and an inactive one.
            if (animator != null)
            {
                animator.SetTrigger("calltoaction");
            }

            if (timeLeftLabel != null)
            {
                timeLeftLabel.gameObject.SetActive(false);
            }

            if (ribbon != null)
            {
                ribbon.SetActive(false);
            }
        }
    }

}
