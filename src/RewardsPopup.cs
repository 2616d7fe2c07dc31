using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;
using Color = UnityEngine.Color;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

public class RewardsPopup : GenericPopup {
	
	public static string ResourcePath {
		get { return "Popups/RewardsPopup"; }
	}

	private const float ClickTime = 0.25f;

	[SerializeField, Header("RewardsPopup")]
	private LayoutGroup itemList;
	[SerializeField]
	private RewardBoxMini rewardBoxMini;
	[SerializeField]
	private TextMeshProUGUI ChestNumberTag;
	[SerializeField]
	private Animator tagAnimator;
	[SerializeField]
	private ParticleSystem sparkles;
	[SerializeField]
	private GameObject tapToClaimText;
	[SerializeField]
	private Transform chestSlot;
	[SerializeField]
	private GameObject closeButton;
	[SerializeField]
	private GameObject buyAgainButton;
	[SerializeField]
	private GameObject buttonGroup;

	[SerializeField]
	private Animator newHeroAnimator;
	[SerializeField]
	private TextMeshProUGUI newHeroName;
	[SerializeField]
	private TextMeshProUGUI newHeroDesc;
	[SerializeField]
	private Image newHeroBG;
	[SerializeField]
	private Transform newHeroArt;
	[SerializeField]
	private GameObject[] newHeroTitle;
	[SerializeField]
	private Color[] newHeroBGColors;
	[SerializeField]
	private TextMeshProUGUI newHeroRarity;
	[SerializeField]
	private float newHeroPopupTime = 1.5f;

	#pragma warning disable 0649
	/// <summary>
	/// The third and last place within the popup where the cost of the chest is presented to the user.
	/// The initial location holding the cost is the button itself and then that is replicated near the top and then that second time
	/// is the only time the user earns something from that chest. The preparation for the likelihood of user buying of said chest again
	/// is this location near the bottom of the popup, left side of the claim rewards button. This is the text to label the cost like
	/// the button in the store before the purchase is required.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI buyAgainCostLabel;

	/// <summary>
	/// The image element that shows the icon related to the currency type of the item that is being bought
	/// </summary>
	[SerializeField]
	private Image buyAgainCostIcon;
	#pragma warning restore 0649

	private string chestPrefabName = string.Empty;
	private float openSpeed = 1f;
	/// <summary>
	/// +Infinity marks "not pressed" for the hold timing in Update.
	/// </summary>
	private float holdBegin = float.PositiveInfinity;
	private Transform chestTransform;
	private Animator chestAnimator;
	private int index;
	private List<ServiceRewardItemData> rewards;
    private bool newHero;
	private bool isOpen;
	private int buyAgainItemID;
	private Coroutine boundReward;
	private bool isInReveal;

	protected override void OnEnable() {
		base.OnEnable();

		isOpen = false;
		isInReveal = false;

		AbstractCarouselLayoutGroup cl = this.itemList as AbstractCarouselLayoutGroup;
		if (cl) {
			cl.ClearMembers();
		}

		// Bring this transform back to identify, after for done revealing items it clean this up
		if (itemList != null) {
			itemList.transform.Identity();
		}

		if (buttonGroup) {
			buttonGroup.SetActive(false);
		}

		if (boundReward != null) {
			StopCoroutine(boundReward);
			boundReward = null;
		}
	}

	/// <summary>
	/// Clearing this on disable stops a later popup from offering to buy the same item again.
	/// </summary>
	private void OnDisable() {

		// After viewing the reward and purchase is done, purge record of the purchase
		Managers.Store.ClearLastBoughtItemID();
	}

	public void Initialize(List<ServiceRewardItemData> rewards, string chestName = "chest", string effectName = null) {
		this.rewards = rewards;
		buyAgainItemID = Managers.Store.LastBoughtStoreItemID;
		index = 0;

		if (tapToClaimText) {
			tapToClaimText.SetActive(true);
		}

		if (buttonGroup) {
			buttonGroup.SetActive(false);
		}

		Managers.Audio.PlaySound("SFX/drop_chest");

		// Update Chest animation & Count
		ChestNumberTag.text = (rewards.Count - index).ToString();

		if (!string.IsNullOrEmpty(effectName)) {
			SynapseBehaviourSingleton<AssetManager>.Instance.LoadEffect(effectName, delegate (GameObject effect) {
				Transform t = effect.transform;
				t.SetParent(this.transform);
				t.Identity();
				Destroy(effect, 0.5f);
			});
		}

		if (string.IsNullOrEmpty(chestName)) {
			chestName = "chest";
		}

		// If we already have this chest loaded, don't reload it
		if (this.chestPrefabName.CompareTo(chestName) == 0) {

			// But we do want to trigger the animation to let it player see it open again
			if (chestAnimator != null) {
				chestAnimator.SetTrigger("reset");
			}
		} else {

			// Wipe Old Chest
			chestPrefabName = chestName;
			chestAnimator = null;
			if (chestTransform) {
				Destroy(chestTransform.gameObject);
			}
			chestTransform = null;

			if (chestPrefabName == "chest"){
				SynapseBehaviourSingleton<AssetManager>.Instance.LoadEffect(chestPrefabName, delegate(GameObject chest) {
					this.chestTransform = chest.transform;
					this.chestTransform.SetParent(chestSlot);
					this.chestTransform.Identity();
					this.chestAnimator = chest.GetComponent<Animator>();
				});
			} else {
				ServiceEventData activeEvent = Managers.Events.ActiveEvent;
				// With no active event, bundle 3000 is used as the source for named chests.
				int assetBundleID = activeEvent == null ? 3000 : activeEvent.chestImageAssets.assetBundleID;
				SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset(chestPrefabName, assetBundleID, delegate(GameObject x) {
					GameObject newChest = Instantiate(x);
					this.chestTransform = newChest.transform;
					newChest.transform.SetParent(chestSlot);
					newChest.transform.Identity();
					this.chestAnimator = newChest.GetComponent<Animator>();
				});
			}
		}
	}

	void Update() {
		// When no press is active, holdBegin is +Infinity, so this difference is negative and the
		// block is skipped.
		if (Time.realtimeSinceStartup - holdBegin > ClickTime) {
			// Holding speeds up the chest, for example 0.5 s held gives a speed of 1.5, and the
			// speed is clamped to the range 1 to 3.
			SetSpeed(Time.realtimeSinceStartup - holdBegin + 1);
			// While held, one reward pops each time the previous reveal has finished.
			if (holdBegin != float.PositiveInfinity && index < rewards.Count && !isInReveal) {
				PopReward();
			}
		}
	}	

	public void SetSpeed(float speed) {
		openSpeed = Mathf.Clamp(speed, 1.0f, 3.0f);
		if (chestAnimator) {
			chestAnimator.speed = openSpeed;
		}
	}

	/// <summary>
	/// When the chest has been rewarded, we no longer want show the tag to direct
	/// the player to pressing down on the chest.
	/// </summary>
	public void OnPointerDown() {
		Debug.Log("OnPointerDown");
		holdBegin = Time.realtimeSinceStartup;
		if (tapToClaimText) {
			tapToClaimText.SetActive(false);
		}

		if (newHeroAnimator.GetCurrentAnimatorStateInfo(0).IsName("NewHeroIN")) {
			newHeroAnimator.SetTrigger("reset");
		}
	}

	public void OnPointerUp() {
		Debug.Log("OnPointerUp");
		SetSpeed(1f);
		// A long press has already revealed rewards through Update, so only a short tap pops one
		// here.
		if (Time.realtimeSinceStartup - holdBegin > ClickTime) {
		} else if (!isInReveal && index < rewards.Count) {
			PopReward();
		}
		holdBegin = float.PositiveInfinity;
	}

	private void PopReward() {
		ServiceRewardItemData reward = null;

		if (index < rewards.Count) {
			isInReveal = true;
			reward = rewards[index];
			RewardBoxMini rewardMini = Instantiate(rewardBoxMini);
			rewardMini.transform.SetParent(itemList.transform, true);
			rewardMini.gameObject.SetActive(false);
			AbstractCarouselLayoutGroup cl = this.itemList as AbstractCarouselLayoutGroup;
			if (cl != null) {
				cl.AddMember(rewardMini.transform as RectTransform);
			}
			LayoutRebuilder.MarkLayoutForRebuild(itemList.transform as RectTransform);
			// Only one bounce coroutine runs at a time. Stopping it early skips its reset of
			// isInReveal, so the new coroutine's reset is the one that applies.
			if (boundReward != null) {
				StopCoroutine(boundReward);
			}
			boundReward = StartCoroutine(BounceReward(rewardMini, reward));
		}

		// index is advanced even past the end, which drives the remaining count and the button
		// group.
		index++;
        
		if (ChestNumberTag) {
			ChestNumberTag.text = (rewards.Count - index).ToString();
		}

		// Once we've revealed all of the items, make the button group active
		if (buttonGroup) {
			buttonGroup.SetActive(index >= rewards.Count);
		}
		
		// Hide buy again button if there isn't a chest to buy
		ServiceStoreItemData item = Managers.Store.GetStoreItem(buyAgainItemID);
		bool showBuyAgainButton = (item != null);
		if (showBuyAgainButton) {
			// A hard Cost takes priority over SoftCost, and the currency item ID becomes 2 or 1 to
			// match.
			double cost = item.Cost > 0 ? item.Cost : item.SoftCost;
			int currency = item.Cost > 0 ? 2 : 1;
			// Time-gated items show the button only once their claim time has run out. Other items
			// show it only when they are not IAP and the user's currency covers the cost.
			showBuyAgainButton = item.ClaimDuration > 0 ? item.GetClaimTimeLeft() <= 0 : !item.IsIAP && Managers.Item.GetNumUserItem(currency) >= cost;
		}
		if (buyAgainButton) {
			buyAgainButton.SetActive(showBuyAgainButton);
		}

		// Update cost in left bottom corner of this layout
		if (item != null) {

			// Special Handling for Time Gates
			if (item.ClaimDuration > 0 && item.GetClaimTimeLeft() <= 0) {
				if (buyAgainCostIcon) {
					buyAgainCostIcon.gameObject.SetActive(false);
				}
				if (buyAgainCostLabel) {
					buyAgainCostLabel.gameObject.SetActive(false);
				}
			} else {
				double num = item.Cost > 0 ? item.Cost : item.SoftCost;
				int currency = item.Cost > 0 ? 2 : 1;

				//convert soft currency costs to display properly
				ServiceItemData costItemData = Managers.Item.GetItemData(currency);
				// The cost is scaled to its currency tier so both the label and the tier icon
				// match the shown value.
				int tier = Managers.Item.GetItemTier(num, costItemData.NumTiers);
				num = Managers.Item.ConvertItemTierValue(num, tier);
				if (buyAgainCostLabel) {
					buyAgainCostLabel.gameObject.SetActive(true);
					buyAgainCostLabel.text = 
						AppUtil.FormatLargeNumberAsString(num, tier > 0 || num > 1000, 1);
				}

				if (buyAgainCostIcon) {
					buyAgainCostIcon.gameObject.SetActive(false);
					Managers.Item.AssignItemTierSprite(currency, tier, delegate(Sprite x) {
						buyAgainCostIcon.sprite = x;
						buyAgainCostIcon.gameObject.SetActive(true);
					});
				}
			}
		}
	}

	public void OnBuyAgainTapped() {
		AbstractCarouselLayoutGroup cl = itemList as AbstractCarouselLayoutGroup;
		if (cl) {
			cl.ClearMembers();
		}

		// Hide Cause a new popup will be launched
		if (buyAgainButton) {
			buyAgainButton.SetActive(false);
		}

		if (chestAnimator) {
			chestAnimator.SetTrigger("reset");
		}

		ServiceStoreItemData storeItem = Managers.Store.GetStoreItem(buyAgainItemID);
		// buyAgainItemID must still name a store item, because storeItem is dereferenced here
		// without a check.
		Managers.Store.BuyItem(storeItem.ID, null);
	}
	
	private IEnumerator BounceReward(RewardBoxMini rewardMini, ServiceRewardItemData reward) {

		// Animate Box open if not yet
		if (!isOpen) {
			isOpen = true;
			if (chestAnimator) {
				chestAnimator.SetTrigger("open");
			}
			Managers.Audio.PlaySound("SFX/open_chest");
			// All reveal delays are divided by openSpeed, so holding at speed 3 makes them three
			// times faster.
			yield return new WaitForSeconds((0.15f / openSpeed));
		} else {
			if (chestAnimator) {
				chestAnimator.SetTrigger("bounce");
			}
		}

		if (rewardMini) {
			rewardMini.gameObject.SetActive(true);
			rewardMini.SetData(reward);
			rewardMini.Activate(delegate(GameObject go) {
				go.transform.localPosition = Vector3.down * 700;
				Hashtable h = new Hashtable();
				h["position"] = Vector3.zero;
				h["time"] = ClickTime / openSpeed;
				h["islocal"] = true;
				h["easetype"] = iTween.EaseType.easeOutQuad;
				iTween.MoveTo(go, h);
				
				h = new Hashtable();
				h["scale"] = new Vector3(0.2f, 0.2f, 1.0f);
				h["time"] = ClickTime / openSpeed;
				h["easetype"] = iTween.EaseType.easeInQuad;
				iTween.ScaleFrom(go, h);
			});

			// Starting New Characters show next slide
			if (reward.Type == ServiceRewardItemData.ERewardType.Fragment && reward.PrevLevel == 0) {
				StartCoroutine(NewHero(reward));
			}
		}

		if (tagAnimator != null) {
			//triggers the animation for the "Tap to claim" tag.
			tagAnimator.SetTrigger("bounce");
		}

		yield return new WaitForSeconds((0.1f / openSpeed));
		if (sparkles != null) {
			sparkles.Emit(Random.Range(30, 45));
		}

		yield return new WaitForSeconds((0.5f / openSpeed));	
		isInReveal = false;
	}

	public IEnumerator NewHero(ServiceRewardItemData reward) {
		newHeroAnimator.SetTrigger("in");
		ServiceHeroData hero = Managers.Hero.GetHero(reward.ID);
		if (hero != null) {
			newHeroName.text = hero.Name;
			newHeroDesc.text = hero.Title;
			ExtensionsTransform.DestroyChildren(newHeroArt);
			newHeroRarity.color = hero.GetRarityColor();
			newHeroRarity.text = hero.GetRarityString();
		
			for (int i = 0; i < newHeroTitle.Length; i++) {
				// Rarity starts at 1, so rarity r maps to slot r−1 in both the title and colour
				// arrays.
				newHeroTitle[i].SetActive( i + 1 == hero.Rarity );
			}
			
			for (int i = 0; i < newHeroBGColors.Length; i++) {
				if (i + 1 == hero.Rarity) {
					newHeroBG.color = newHeroBGColors[i];
				}
			}

			SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitModel(hero.Sprite + "_anim", hero.ID, delegate (GameObject x) {
				x.transform.SetParent(newHeroArt);
				x.transform.Identity();
				x.GetOrAddComponent<SpriteImageConverter>().SpriteToImage();
				x.GetComponentInChildren<Animator>().Play("cheer", -1, UnityEngine.Random.Range(0f, 1f));
			}, 1000);

			// The hero art fades from black to white through tweenHeroColor, which iTween calls by
			// name.
			iTween.ValueTo(gameObject, iTween.Hash("from", Color.black, "to", Color.white, "time", 0.75f, "onupdatetarget", gameObject, "onupdate", "tweenHeroColor"));
		}
		else
		{
			newHeroName.text = string.Empty;
			newHeroDesc.text = string.Empty;
		}

		yield return new WaitForSeconds(newHeroPopupTime);
		// The slide is only sent out if a tap has not already reset it.
		if (newHeroAnimator.GetCurrentAnimatorStateInfo(0).IsName("NewHeroIN")) {
			newHeroAnimator.SetTrigger("out");
		}
	}

	/// <summary>
	/// iTween calls this method by its name string, so renaming it breaks the fade.
	/// </summary>
	public void tweenHeroColor(Color c) {
		foreach(Transform child in newHeroArt) {
			foreach(Image image in child.GetComponentsInChildren<Image>()) {
				image.color = c;
			}
		}
	}

	public override void OnClickExit() {
		base.OnClickExit();
		Messenger.Broadcast("REWARD_DATA_DISPLAYED");
	}

	public override void OnHiddenFromBackButton() {
		Managers.Tutorial.Refresh();
		Managers.Quests.WaitForRewards(false);
	}
}
