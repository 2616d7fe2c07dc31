/*
 * Shows a short banner for one item's tier change. The "DISPLAY_CURRENCY_TUTORIAL" message brings
 * an item ID and its new tier, and Initialize loads the sprites for that tier and the one below. A
 * coroutine then shows the banner, plays its animations and switches it off again.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyConversionPopup : MonoBehaviour
{

    [SerializeField] private Image oldCurrency;
    [SerializeField] private Image newCurrency;
    [SerializeField] private GameObject displayObject;

    private int oldItemTier;
    private int newItemTier;

    private void OnEnable()
    {
        Messenger<int, int>.AddListener("DISPLAY_CURRENCY_TUTORIAL", OnShowCurrencyTutorial);
    }

    private void OnDisable()
    {
        Messenger<int, int>.RemoveListener("DISPLAY_CURRENCY_TUTORIAL", OnShowCurrencyTutorial);
    }

    private void OnShowCurrencyTutorial(int itemID, int newItemTier)
    {
        // The old tier is always taken as one below the new one, so new tier 3 shows tier 2 beside
        // tier 3.
        Initialize(itemID, newItemTier - 1, newItemTier);
    }

    public void Initialize(int itemID, int oldTier, int newTier)
    {
        transform.localPosition = new Vector3(0f, 0f, -50f);
        oldItemTier = oldTier;
        newItemTier = newTier;
        Managers.Item.AssignItemTierSprite(itemID, oldItemTier, (s) => { oldCurrency.sprite = s; });
        Managers.Item.AssignItemTierSprite(itemID, newItemTier, (s) => { newCurrency.sprite = s; });
        StartCoroutine("Hide");
    }

    public IEnumerator Hide()
    {
        // Polls once per frame. The banner appears only once no popup is open, holds for 4 s after
        // its start trigger, and is deactivated 2 s after its hide trigger.
        while (Managers.Canvas.IsAnyPopupOpen())
        {
            yield return null;
        }

        displayObject.SetActive(true);
        displayObject.GetComponent<Animator>().SetTrigger("start");

        yield return new WaitForSeconds(4.0f);

        displayObject.GetComponent<Animator>().SetTrigger("hide");

        yield return new WaitForSeconds(2.0f);

        displayObject.SetActive(false);
    }
}
