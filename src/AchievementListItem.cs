/*
 * Drives one row of the achievement list. Populate stores the ServiceAchievementData and picks one
 * of three looks by comparing its Level with GetAvailableLevel and GetMaxLevel: fully claimed,
 * claimable, or still in progress. It then fills the labels, progress bar and tier stars. Refresh
 * fetches the same achievement again by AchievementID and repopulates the row. OnTapClaim is gated
 * by the canClaim flag that Populate sets. ClaimEffects flies a shot effect with iTween, and
 * iTween calls TargetEffect back on this object when the move ends.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AchievementListItem : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI nameLabel;
	[SerializeField] private TextMeshProUGUI valueLabel;
	[SerializeField] private TextMeshProUGUI descLabel;
	[SerializeField] private TextMeshProUGUI claimLabel;
	[SerializeField] private TextMeshProUGUI hcRewardLabel;
	[SerializeField] private Transform starContainer;
	[SerializeField] private GameObject progressBarContainer;
	[SerializeField] private Image progressBar;
	[SerializeField] private Image starObjectTemplate;
	[SerializeField] private Sprite starOn;
	[SerializeField] private Sprite starOff;
	[SerializeField] private Image background;
	[SerializeField] private Sprite backgroundAvailable;
	[SerializeField] private Sprite backgroundClaimed;
	[SerializeField] private Sprite backgroundDefault;
	[SerializeField] private Button claimButton;
	[SerializeField] private GameObject effects;
    [SerializeField]
    private GameObject effectsShot;
    [SerializeField]
    private GameObject targetEffect;
    [SerializeField]
    private Image glow;
    [SerializeField] private GameObject indicator;

	private List<Image> stars;

	private bool canClaim;
	private ServiceAchievementData data;

	/// <summary>
	/// Does nothing until Populate has stored data at least once.
	/// </summary>
	public void Refresh()
	{
        if (data != null)
        {
            Populate(Managers.Achievement.GetAchievement(data.AchievementID));
        }
    }

	/// <summary>
	/// For example, Level 2, available level 3 and max 5 give the claimable look: available
	/// background, claim label shown, glow and indicator on.
	/// </summary>
	public void Populate(ServiceAchievementData data)
	{
		this.data = data;

		int currLevel = data.Level;
		int newLevel = data.GetAvailableLevel();

		// The row can be repopulated, so label visibility is reset on every call and only the
		// claimable branch flips it.
		descLabel.gameObject.SetActive(true);
		claimLabel.gameObject.SetActive(false);

		// Fully claimed rows hide the reward, the progress bar and all claim cues.
		if (currLevel >= data.GetMaxLevel())
		{
			hcRewardLabel.gameObject.SetActive(false);
			progressBarContainer.SetActive(false);
			background.sprite = backgroundClaimed;
			canClaim = false;
            glow.gameObject.SetActive(false);
            indicator.SetActive(false);
            effects.SetActive(false);
            claimButton.enabled = false;
		}
		else
		{
			hcRewardLabel.gameObject.SetActive(true);
			progressBarContainer.SetActive(true);
			if (newLevel > currLevel)
			{
				background.sprite = backgroundAvailable;
				canClaim = true;
                claimButton.enabled = true;
                descLabel.gameObject.SetActive(false);
				claimLabel.gameObject.SetActive(true);
			}
			else
			{
				background.sprite = backgroundDefault;
				canClaim = false;
                claimButton.enabled = false;
            }
            glow.gameObject.SetActive(canClaim);
            indicator.SetActive(canClaim);
        }

        nameLabel.text		= data.Name;
		// Reward and description are both looked up by the current level.
		hcRewardLabel.text	= data.GetHCReward(currLevel).ToString();
		descLabel.text		= data.GetDescription(currLevel);


		double currProgress = data.GetCurrentProgress(currLevel);
		double maxProgress	= data.GetMaxProgress(currLevel);
		// For example, a progress of 30 out of 120 fills the bar to 0.25.
		progressBar.fillAmount = (float)(currProgress / maxProgress);


		int numTiers = data.Tiers.Count;
		EnsureStarList(numTiers);
		for (int i = 0; i < numTiers; i++)
		{
			// Stars below the current level are lit. Level 2 with 5 tiers lights two stars and
			// leaves three off.
			if (i >= currLevel)
				stars[i].sprite = starOff;
			else
				stars[i].sprite = starOn;
		}
	}

	/// <summary>
	/// The list is built on the first call with that call's tier count, and later calls keep it as
	/// it is.
	/// </summary>
	private void EnsureStarList(int numTiers)
	{
		if (stars != null)
			return;

		stars = new List<Image>();

		// The template stays hidden so it never shows as an extra star. Each clone is switched on
		// separately.
		starObjectTemplate.gameObject.SetActive(false);
		for (int i = 0; i < numTiers; i++)
		{
			Image star = (Instantiate(starObjectTemplate) as Image).GetComponent<Image>();
			star.gameObject.SetActive(true);
			stars.Add(star);
			star.transform.SetParent(starContainer);
        }
	}

	/// <summary>
	/// Passes the level the row was populated with, so claiming relies on Populate having run
	/// first.
	/// </summary>
	public void OnTapClaim()
	{
		if (canClaim)
		{
            ClaimEffects();
            Managers.Audio.PlaySound("SFX/hero_reward");
            Managers.Achievement.ClaimAchievement(data.AchievementID, data.Level);
        }
	}

    private void ClaimEffects()
    {
        // Turning the object off and then on restarts its contents even when it was already
        // active.
        effects.SetActive(false);
        effects.SetActive(true);
        effectsShot.SetActive(true);
        // The copy starts at the effects position and moves to a fixed point over 0.6 seconds.
        // iTween then calls TargetEffect by name on this game object, so that method must stay
        // public and keep its name.
        GameObject claim = (GameObject)Instantiate(effectsShot, effects.transform.position, Quaternion.identity);
        iTween.MoveTo(claim, iTween.Hash(
            "position", new Vector3(77f, 1811.62f, 1f), "time", 0.6f,
            "oncomplete", "TargetEffect", "oncompletetarget", gameObject
        ));
    }

    /// <summary>
    /// Spawns the target effect at the same point the shot flies to and hides the shot source
    /// again.
    /// </summary>
    public void TargetEffect()
    {
        Instantiate(targetEffect, new Vector3(77f, 1811.62f, 1f), Quaternion.identity);
         effectsShot.SetActive(false);
        targetEffect.transform.position = new Vector3(77f, 1811.62f, 1f);
    }
}
