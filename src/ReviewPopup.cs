/*
 * Runs an in-game star rating prompt. Each enable resets it to the rating panel with grey stars.
 * The first rating locks out further ones, records a skipReview preference, lights the chosen
 * stars and switches to the high or low panel. The panel buttons open a configured feedback link,
 * or the store page built from the configured bundle id, and then close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;

public class ReviewPopup : GenericPopup
{
    #region Serialized Fields

    [SerializeField]
    GameObject ratingPanel;
    [SerializeField]
    GameObject lowRatingPanel;
    [SerializeField]
    GameObject highRatingPanel;
    [SerializeField]
    Image[] starSprites;
    [SerializeField]
    TextMeshProUGUI description;
    #endregion

    #region Fields
    private bool _rated;
    #endregion

    #region Unity Lifecycle
    void OnEnable()
    {
        ratingPanel.SetActive(true);
        highRatingPanel.SetActive(false);
        lowRatingPanel.SetActive(false);
        _rated = false;

        foreach (Image star in starSprites)
        {
            star.color = Color.grey;
        }

        description.text = "How would you rate Castaway Cove so far?";
    }
    #endregion

    #region Functions
    public void OnRate1() { HandleReview(1); }
    public void OnRate2() { HandleReview(2); }
    public void OnRate3() { HandleReview(3); }
    public void OnRate4() { HandleReview(4); }
    public void OnRate5() { HandleReview(5); }

    
    public void HandleReview(int stars)
    {
        // Only the first rating after each enable counts; later taps are ignored until OnEnable
        // resets _rated.
        if (_rated)
            return;
        _rated = true;

        PlayerPrefs.SetInt("skipReview", 1);

        // Example: 3 stars with five images whitens indices 0 to 2 and leaves 3 and 4 grey. The
        // length check means a count larger than the array simply lights them all.
        for (int i = 0; i < stars; i++)
            if(starSprites.Length > i)
                starSprites[i].color = Color.white;

        // Ratings of 4 and 5 lead to the high panel, and 1 to 3 lead to the low panel.
        if (stars >= 4)
        {
            HandleHighReview();
        }
        else
        {
            HandleLowReview();
        }
    }

    public void HandleHighReview()
    {
        description.text = "Would you like to rate it on the store?";
        ratingPanel.SetActive(false);
        highRatingPanel.SetActive(true);
    }

    public void HandleLowReview()
    {
        description.text = "Would you like to send us feedback to improve the game?";
        ratingPanel.SetActive(false);
        lowRatingPanel.SetActive(true);
    }

    public void OnLeaveFeedbackTapped()
    {
        string url = Managers.App.GetConfigString("review_feedback_link", "http://support.gamestudio.example");
        AppUtil.OpenURL(url, "_blank");
        OnClickExit();
    }

    public void OnReviewOnPlatformTapped()
    {
        AppUtil.OpenURL("https://play.google.com/store/apps/details?id=" 
            + Managers.App.GetConfigString("android_bundle_id", string.Empty), "_blank");
        OnClickExit();
    }
    #endregion
}
