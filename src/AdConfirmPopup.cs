/*
 * Adds an optional bonus area to the confirmation popup: a null message hides the area, and any
 * other string shows it as the label text.
 */
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdConfirmPopup : ConfirmationPopup
{
    [SerializeField] private GameObject bonusDisplay;
    [SerializeField] private TextMeshProUGUI bonusLabel;

    public void SetBonusDisplay(string message)
    {
        if (message == null)
        {
            bonusDisplay.SetActive(false);
            return;
        }

        bonusDisplay.SetActive(true);
        bonusLabel.text = message;
    }
}
