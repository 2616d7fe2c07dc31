/*
 * Draws one store entry in a scrolling list and handles its buy tap. LoadData sets the item ID,
 * and Refresh re-reads the item from the store manager and sets the background, labels, art and at
 * most one visible cost display. For items with a claim timer, Update drives a countdown label,
 * the buy button's state and the art animator's "count" parameter, and re-fetches the animator
 * once a second. OnTap sends the tap to the offerwall, a bundle popup, an in-app purchase, a
 * confirmation popup or a direct server purchase. The parent optimized scroll view toggles the
 * animator as the entry leaves and enters the viewport.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StoreListItem : MonoBehaviour, IOptimizedScrollingElement
{
	[SerializeField]
	private RectTransform contentRoot;

    [SerializeField]
    private GenericAsset image;

    [SerializeField]
    private TextMeshProUGUI nameLabel;
    [SerializeField]
    private TextMeshProUGUI costLabel;
    [SerializeField]
    private GoldLabel softCostLabel;
    [SerializeField]
    private CenterIconLabel softCostCenterLabel;
    [SerializeField]
    private TextMeshProUGUI descLabel;
    [SerializeField]
    private TextMeshProUGUI iapCostLabel;

    [SerializeField]
    private NotificationIndicator notificationIndicator;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private Image background;
    [SerializeField]
    private Sprite normalBG;
    [SerializeField]
    private Sprite eventBG;

    /// <summary>
    /// Zero until LoadData runs; Update does nothing while it is zero or negative.
    /// </summary>
    int store_item_id = 0;
    GameObject artAsset;
    ServiceStoreItemData data;
    Animator animator;
    /// <summary>
    /// Seconds left until the next full animation refresh in Update.
    /// </summary>
    float updateTimer = 0;

    string assetName;

    private RectTransform rectTransform;

    /// <summary>
    /// Last claim count sent to the animator; -1 never matches a real count, so the next update
    /// always sends it.
    /// </summary>
    private int oldClaimNum = -1; 

	bool? IOptimizedScrollingElement.wasVisiblePreviousFrame { get; set; }
	RectTransform IOptimizedScrollingElement.ProxyRectTransform => rectTransform;
	RectTransform IOptimizedScrollingElement.ContentRectTransform => contentRoot;
	
	void IOptimizedScrollingElement.HandleViewportCulling(bool isVisible)
	{
        // Off-screen entries stop animating; the animator field is null until the first Refresh.
        if(animator)
            animator.enabled = isVisible;
	}

	void Start()
	{
		rectTransform = (RectTransform) transform;
		if (contentRoot != null)
		{
			// Only entries with a contentRoot register with the parent scroll view.
			GetComponentInParent<ScrollRectOptimized>().RegisterElement(this);
		}
	}

	public void Refresh()
    {
        data = Managers.Store.GetStoreItem(store_item_id);

        if(background)
            background.sprite = data.ItemType > 10 ? eventBG : normalBG;
        
        if (notificationIndicator != null)
            notificationIndicator.SetNotificationKey("storeItem:" + store_item_id);

        nameLabel.text = data.Name;

        if (descLabel != null)
        {
            descLabel.text = data.Desc;
        }

        if(buyButton != null)
        {
            buyButton.enabled = true;
        }

        image.LoadAsset(data.ImageAsset.assetName, data.ImageAsset.assetBundleID, string.Empty);

        if(iapCostLabel != null )
        {
            iapCostLabel.gameObject.SetActive(false);
        }

        // Every cost display is hidden first, so at most one branch below turns one back on.
        costLabel.transform.parent.gameObject.SetActive(false);
        softCostLabel.transform.gameObject.SetActive(false);

        // The branches are ordered offerwall, claim timer, gems, gold, then in-app price, so an
        // item with both a product ID and a gem cost shows the gem cost.
        if(data.IsOfferwall)
        {
            // iapCostLabel gets the same null check the other branches make.
            if(iapCostLabel != null)
            {
                iapCostLabel.gameObject.SetActive(true);
                iapCostLabel.text = "Free!";
            }
        }
        else if(data.ClaimDuration > 0 && iapCostLabel != null)
        {
            iapCostLabel.gameObject.SetActive(true);
            // Left empty here; UpdateAnimation writes the countdown or "Open" into it.
            iapCostLabel.text = string.Empty;
        }
        else if(data.Cost > 0)
        {
            costLabel.transform.parent.gameObject.SetActive(true);
            costLabel.text = data.Cost.ToString();
        }
        else if(data.SoftCost > 0)
        {
            softCostLabel.transform.gameObject.SetActive(true);
            softCostLabel.SetItem(ServiceItemData.ITEM_GOLD);
            softCostLabel.SetValue(data.SoftCost);
            // Tells the centering label that its content changed after the gold value is set.
            softCostCenterLabel.MarkDirty();
        }
        else if(data.IsIAP && iapCostLabel != null)
        {
            iapCostLabel.gameObject.SetActive(true);
            iapCostLabel.text = data.PurchasePrice;
        }

        // Fetches the animator of the newly loaded art, resets the claim count and applies the
        // claim state straight away.
        ForceUpdateAnimation();
    }

    void ForceUpdateAnimation()
    {
        animator = image.GetComponentInChildren<Animator>();
        oldClaimNum = -1;
        UpdateAnimation();
    }

    void UpdateAnimation()
    {
        // check the claim
        if(data.ClaimDuration > 0)
        {
            long timeLeft = data.GetClaimTimeLeft();
            int num = data.GetNumClaimable();

            // The animator is told only when the count changes, not on every frame.
            if(oldClaimNum != num)
            {
                oldClaimNum = num;
                if(animator)
                    animator.SetInteger("count",num);
            }

            // At zero or less the claim is ready: the label reads "Open" and the button is enabled
            // and white. While the timer runs, the button is disabled and gray. The enabled checks
            // keep the color from being set again each frame.
            if( timeLeft <= 0)
            {
                // finished timer
                iapCostLabel.text = "Open";

                // make sure the button is still enabled
                if(buyButton != null)
                {
                    if(buyButton.enabled == false)
                    {
                        buyButton.enabled = true;
                        buyButton.image.color = Color.white;
                    }
                }
            }
            else
            {
                // still ticking down the timer
                iapCostLabel.text = FormatUtils.TimeDigital(timeLeft);

                // disable the button
                if(buyButton != null)
                {
                    if(buyButton.enabled == true)
                    {
                        buyButton.enabled = false;
                        buyButton.image.color = Color.gray;
                    }
                }
            }
        }
    }

    void Update()
    {
        if (store_item_id <= 0 || data == null)
        {
            return;
        }

        updateTimer -= Time.deltaTime;
        if(updateTimer <= 0)
        {
            // force the update - every second make sure the item is in the right spot
            ForceUpdateAnimation();
            updateTimer = 1;
        }
        else
        {
            UpdateAnimation(); 
        }
    }

    public void LoadData(int store_item_id)
    {
        this.store_item_id = store_item_id;
        Refresh();
    }

    public void OnTap()
    {
		Debug.Log("Buying item...");

        StartCoroutine(FreezeButton());

        // Reads the item afresh instead of using the cached field, so a tap uses the latest store
        // data.
        ServiceStoreItemData data = Managers.Store.GetStoreItem(store_item_id);

        if(data.IsOfferwall)
        {
            Managers.Ads.ShowOfferwall();
        }
        else if(data.IsBundle && data.SoftCost <= 0)   //unable to purchase bundles that use sand currency
        {
            // Bundles open BundlePopup only when they have no gold cost; a gold-priced bundle
            // falls through to the branches below.
            ResourcePopup.StaticLoadAndOpenPopup<BundlePopup>().LoadStoreItem(store_item_id);
        }
        else if(data.IsIAP)
        {
            Managers.IAP.Purchase(data.ProductID);
        }
        else if (data.Cost > 0)
        {
            // Gem items need confirmation, and the purchase runs only from the popup's OK.
            ResourcePopup.StaticLoadAndOpenPopup<PurchaseConfirmationPopup>().Initialize(data, () =>
                {
				    Managers.Store.BuyItem(store_item_id);
                }, "Buy");
            return;
        }
        else
        {
    		// Remaining items, such as gold-priced ones, are bought with no confirmation.
    		Managers.Store.BuyItem(store_item_id);
        }
    }

    private IEnumerator FreezeButton()
    {
        // The button stays off for 0.4 seconds after each tap.
        buyButton.enabled = false;

        yield return new WaitForSeconds(0.4f);

        buyButton.enabled = true;
    }
}
