/*
 * Confirmation popup for a progression reset. Initialize can replace the description, stores a
 * close callback, and fills in the reset currency amount and the reset store item's price.
 * Confirming records the claimed currency and starts the reset, while buying closes this popup and
 * opens a purchase confirmation. Both routes close through OnClickExit, which runs the stored
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;

public class ResetPopup : GenericPopup
{
	/// <summary>
	/// This store item ID is used for both the price label and the purchase.
	/// </summary>
	private const int RESET_ITEM = 22;
	
	[SerializeField] private TextMeshProUGUI descriptionLabel;
	[SerializeField] private TextMeshProUGUI resetCurrencyAmount;
	[SerializeField] private TextMeshProUGUI amountLabel;
	[SerializeField] private Button buyButton;
	
	private Action closeAction;

	public static string ResourcePath
	{
		get
		{
			return "Popups/Reset Confirmation Popup";
		}
	}

	public void Initialize(string message = "", Action closeAction = null)
	{
		// A null or empty message leaves the label's existing text.
		if (!string.IsNullOrEmpty(message))
		{
			descriptionLabel.text = message;
		}

		this.closeAction = closeAction;

		UpdateResetCurrency();
		UpdateStoreItem();
	}

	private void UpdateResetCurrency()
	{
		resetCurrencyAmount.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(Managers.Progression.GetNewResetCurrencyAmount()));
	}
	
	private void UpdateStoreItem()
	{
		var storeItem = Managers.Store.GetStoreItem(RESET_ITEM);
		if (storeItem != null)
		{
			buyButton.gameObject.SetActive(true);
			amountLabel.text = storeItem.Cost.ToString();
		}
		else
		{
			buyButton.gameObject.SetActive(false);
		}
	}

	public void OnTapReset()
	{
		Managers.Audio.PlaySound("SFX/sail_away_sfx");
		Managers.Audio.PlayMusic("sail_away_music");
		Managers.Progression.claimedResetCoins = Managers.Progression.GetNewResetCurrencyAmount();
		Managers.Player.TriggerReset();
		Managers.Canvas.OnHomePressed();
		OnClickExit();
		Managers.World.StartReset();
	}

	public void OnTapBuy()
	{
		OnClickExit();
		
		var data = Managers.Store.GetStoreItem(RESET_ITEM);
		ResourcePopup.StaticLoadAndOpenPopup<PurchaseConfirmationPopup>().Initialize(data, () =>
		{
			Managers.Store.BuyItem(RESET_ITEM);
		}, "Buy");
		
		Messenger.Broadcast ("ALL_POPUPS_CLOSED");
	}

	public override void OnClickExit ()
	{
		base.OnClickExit ();

		if( closeAction != null )
		{
			closeAction();
		}
	}
}
