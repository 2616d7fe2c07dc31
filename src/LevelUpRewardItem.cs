/*
 * Drives one reward bubble. Populate or PopulateAction sets its icon and count and starts a
 * four-second countdown, and Float bobs it up and down. OnTap pops the bubble when it is tapped,
 * when the countdown runs out, or when a "LOCATION_CHANGED" message arrives while it is enabled.
 * Popping hides the bubble, bursts particles, shows the count as floating text and starts a
 * one-second timer, after which the object destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;

public class LevelUpRewardItem : MonoBehaviour
{
	[SerializeField] private Image itemImage;
	[SerializeField] private Image bubbleImage;
	[SerializeField] private FloatingText floatingText;
	[SerializeField] private ParticleSystem burstParticles;

	private ServiceItemData itemData;
	private double itemCountValue;
	/// <summary>
	/// This count is shown when the bubble pops and, for action-driven bubbles, is subtracted from
	/// the controller's bubbleCount.
	/// </summary>
	private double numberOfItems;

	//Popping
	private bool popTimerOn;
	private float popTimer;

	//Fade out
	private bool killTimerOn;
	private float killTimer;
	
	private ActionController action;

	private void Awake()
	{
		itemImage.sprite = null;
	}

	//Do tap on these events
	private void OnEnable()
	{
		Messenger.AddListener("LOCATION_CHANGED", OnTap);
		// The burst particles are assigned to the "Foreground" sorting layer.
		burstParticles.GetComponent<ParticleSystemRenderer>().sortingLayerName = "Foreground";
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("LOCATION_CHANGED", OnTap);
	}

	private void Update()
	{
		if (killTimerOn)
		{
			killTimer -= Time.deltaTime;

			if (killTimer < 0)
			{
				Destroy(gameObject);
			}
		}

		if (popTimerOn)
		{
			popTimer -= Time.deltaTime;

			if (popTimer < 0)
			{
				// The bubble pops automatically after the countdown, and the flag is cleared so
				// this fires only once.
				OnTap();
				popTimerOn = false;
			}
		}
	}
	
	public void PopulateAction(Sprite data, float count, ActionController actionController = null)
	{
		if (actionController != null)
		action = actionController;
		numberOfItems = count;
		itemImage.sprite = data;
		
		popTimer = 4.0f;
		popTimerOn = true;
	}

	public void Populate(ServiceRewardItemData data)
	{
		numberOfItems = data.Number;
	
		itemData = Managers.Item.GetItemData(data.ID);
		if( itemData != null )
		{
			if (itemData.HasTieredIcons)
			{
				int itemTier = Managers.Item.GetItemTier(numberOfItems, itemData.NumTiers);
				// Tiered items use a sprite chosen for their tier and display the count converted
				// for that tier.
				numberOfItems = Managers.Item.ConvertItemTierValue(numberOfItems, itemTier);
				
				Managers.Item.AssignItemTierSprite(itemData.ID, itemTier, (s) =>
				{
					itemImage.sprite = s;
				});
			}
			else
			{
				string spriteName = itemData.ImageAsset.assetName;
				SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(spriteName, itemData.ImageAsset.assetBundleID,
					(sprite) =>
					{
						itemImage.sprite = sprite;
					});
			}
		}
		
		popTimer = 4.0f;
		popTimerOn = true;
	}
	
	public void Float()
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", // we want the item to adjust its position from its current position, to something around it, then do it again at a new location
			new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + UnityEngine.Random.Range(50, -50),// y = y+ range for float up and down adjustment
				0), "time", // time is either decrease or increase speed of animation
			UnityEngine.Random.Range(0.5f, 0.8f), "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad));
	}
	
	public void OnTap()
	{
		// This guard lets a bubble pop only once. After the kill timer starts, later taps,
		// messages or the auto-pop do nothing, so bubbleCount is reduced a single time.
		if(killTimerOn)
			return;
		if (action != null)
		{
			action.bubbleCount -= numberOfItems;
		}

		Managers.Audio.PlaySound("SFX/bubble_pop");
		
		itemImage.GetComponent<Button>().enabled = false;
		bubbleImage.enabled = false;
		itemImage.enabled = false;
		burstParticles.Emit(10);
		floatingText.gameObject.SetActive(true);
		floatingText.TallyCombatEffect(numberOfItems);
		
		killTimer = 1.0f;
		killTimerOn = true;
	}
}
