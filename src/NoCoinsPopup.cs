/*
 * A popup opened through the ResourcePath property that ResourcePopup reads by reflection. Its
 * three labels are serialized but not written here, and its okay button simply closes it through
 * OnClickExit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;

public class NoCoinsPopup : GenericPopup
{
    #region ResourcePopup
    public static string ResourcePath { get { return "Popups/NoCoins Popup"; } }
    #endregion

    #region Serialized Fields
    [SerializeField]
    TextMeshProUGUI titleLabel;
    [SerializeField]
    TextMeshProUGUI okayLabel;
    [SerializeField]
    TextMeshProUGUI descriptionLabel;
    #endregion

    #region Functions
    // Called by okay button
    public void OnOK()
    {
        OnClickExit();
    }
    #endregion
}
