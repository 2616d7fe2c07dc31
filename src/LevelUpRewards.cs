/*
 * Shows the level-up overlay and launches reward bubbles. ShowLevelUpOverlay marks the overlay
 * active, picks standard or event artwork and reveals it. While active, Update hides it under
 * suppressing popups or tutorials, shows it again afterwards, and drops it entirely during a world
 * reset. A tap after the one-second delay asks the XP manager to level up, and its callback adds
 * each reward item to the user and launches one bubble per reward. Ad hoc rewards from the boost
 * manager launch bubbles the same way but are not added to the user's items here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;
using DorvaDex.Data;
using CalveLor;

public class LevelUpRewards : MonoBehaviour
{
	/// <summary>
	/// Taps are ignored for this many seconds after the overlay is shown or rewards arrive. The
	/// delay is measured in unscaled time, so it runs at the same pace regardless of time scale.
	/// </summary>
	private const float tapDelay = 1.0f;
	
	[SerializeField] private GameObject root;
	[SerializeField] private TextMeshProUGUI StarText;
	[SerializeField] private Image LevelUp;
	[SerializeField] private LevelUpRewardItem ItemTemplate;
	[SerializeField] private ParticleSystem starBurst;
	[SerializeField] private Image star;

	private ServiceRewardItemData _data;
	private bool active;

	private List<ServiceRewardItemData> rewards = new List<ServiceRewardItemData>();

	/// <summary>
	/// Starting at negative infinity makes the elapsed time infinite until the overlay is first
	/// shown.
	/// </summary>
	private float timeShown = float.NegativeInfinity;
	private IXPManager xpManager;

	private void OnEnable()
	{
		Managers.Boost.ShowAdHocRewards += onShowAdHocRewards;
	}
	
	private void OnDisable()
	{
		Managers.Boost.ShowAdHocRewards -= onShowAdHocRewards;
	}

	private void SetElementsActive(bool active)
	{
		root.SetActive(active);
	}
	
	//Only show animation if not exiting any popups
	public void Update()
	{
		if(!active)
			return;
		
		// A world reset cancels the overlay, and clearing active stops Update from managing it.
		if(Managers.World.IsResetting)
		{
			active = false;
			SetElementsActive(false);
		}
		else if (Managers.Canvas.IsAnyPopupOpenWithSuppressVisibility() || Managers.Tutorial.isTutShowing ||
		         Managers.Tutorial.IsTutorialPopupOpen())
		{
			// Root is toggled only when its state differs, so SetActive is not called every frame.
			if (root.activeSelf)
			{
				SetElementsActive(false);
			}
		}
		else
		{
			if (!root.activeSelf)
			{
				SetElementsActive(true);
			}
		}
	}

	public void ShowLevelUpOverlay(IXPManager manager, int itemID)
	{
		// Calls are ignored while an overlay is pending, so repeated level-up events show it only
		// once.
		if(active)
			return;
		
		active = true;
		timeShown = Time.unscaledTime;
		xpManager = manager;

		// Item ID 1 selects the standard artwork, and any other ID uses the event set.
		if (itemID == 1)
		{
			star.sprite = LevelingAssets.Standard.LevelUpStarLarge;
			LevelUp.sprite = LevelingAssets.Standard.LevelUpText;
		}
		else
		{
			star.sprite = LevelingAssets.Events.LevelUpStarLarge;
			LevelUp.sprite = LevelingAssets.Events.LevelUpText;
		}
		
		// The sound, star text and bobbing tween run only when the root is currently hidden.
		if(!root.activeSelf)
		{
			gameObject.SetActive(true);
			Managers.Audio.PlaySound("SFX/show_level_up");
			SetElementsActive(true);
			// For example, with Level at 4 the star reads "5".
			StarText.text = (xpManager.Level + 1).ToString(); //because this is calling after level up
			iTween.MoveTo(LevelUp.gameObject, 
				iTween.Hash("position", new Vector3(LevelUp.transform.position.x, 500), "time", 2.0f,
					"looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	public void OnTap()
	{	
		if (Time.unscaledTime - timeShown <= tapDelay)
			return;
		
		starBurst.Emit(30);
		SetElementsActive(false);
		Managers.Audio.PlaySound("SFX/Spellstone/level_up");
		
		//hide new notification
		Managers.Notification.SetNotification("village", false);
		
		// Leveling goes through the XP manager, and the reward list arrives later in
		// OnHandleLevelUpRewards.
		xpManager.LevelUp(OnHandleLevelUpRewards);
	}

	private void OnLevelUp(APIResponse response)
	{
		response.ReportErrors("Failed to get Level Up Rewards");
	}

	private void OnHandleLevelUpRewards(List<ServiceRewardItemData> levelUpRewards)
	{
		// Restarting timeShown and clearing active lets the next ShowLevelUpOverlay call through
		// and blocks taps for another second.
		timeShown = Time.unscaledTime;
		active = false;
		
		//Clear Rewards from previous Level
		rewards.Clear();
		
		if(levelUpRewards.Count <= 0)
			return;

		//Go through the rewards and update the Items
		foreach(var reward in levelUpRewards)
		{
			// Every level-up reward is forced to the Item type, so LevelUpRewardItem.Populate
			// looks it up as an item.
			reward.Type = ServiceRewardItemData.ERewardType.Item;
					
			rewards.Add(reward);
			Managers.Item.AddUserItem(reward.ID, reward.Number);
		}
		
		SetElementsActive(false);

		if (rewards.Count > 0)
		{
			//For items, animate jumping out of the window
			foreach (var item in rewards)
			{
				// Each bubble is parented here and reset with Identity. It is then tweened to a
				// random point (x from -500 to 500, y from 1000 to 1650) over 0.4 to 0.5 s. On
				// completion iTween calls Float on the bubble to start it bobbing.
				LevelUpRewardItem rewardItem = Instantiate(ItemTemplate);
				rewardItem.transform.SetParent(gameObject.transform);
				rewardItem.transform.Identity();
				rewardItem.gameObject.SetActive(true);
				rewardItem.Populate(item);
				iTween.MoveTo(rewardItem.gameObject, iTween.Hash("position",
					new Vector3(UnityEngine.Random.Range(-500, 500), UnityEngine.Random.Range(1000, 1650), 0), "time",
					UnityEngine.Random.Range(0.4f, 0.5f), "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "Float",
					"oncompletetarget", rewardItem.gameObject));
			}
		}
	}

	public void  onShowAdHocRewards(List<ServiceRewardItemData> rewardList)
	{
		foreach (var item in rewardList)
		{
			// This is the same bubble launch as for level-up rewards, but without adding the items
			// to the user.
			LevelUpRewardItem rewardItem = Instantiate(ItemTemplate);
			rewardItem.transform.SetParent(gameObject.transform);
			rewardItem.transform.Identity();
			rewardItem.gameObject.SetActive(true);
			rewardItem.Populate(item);
			iTween.MoveTo(rewardItem.gameObject, iTween.Hash("position",
				new Vector3(UnityEngine.Random.Range(-500, 500), UnityEngine.Random.Range(1000, 1650), 0), "time",
				UnityEngine.Random.Range(0.4f, 0.5f), "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "Float",
				"oncompletetarget", rewardItem.gameObject));
		}
	}
}
