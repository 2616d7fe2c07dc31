/*
 * A popup that shows one text message and takes an optional callback for when it is closed.
 * Initialize pushes a HUD currency item that OnDisable pops again, so the two pair up once per
 * showing.
 */
using DorvaDex;
using System;
using TMPro;
using UnityEngine;

public class MessagePopup : GenericPopup
{
    public static string ResourcePath { get { return "Popups/Message Popup"; } }

    [SerializeField]
    TextMeshProUGUI descriptionLabel;

    Action closeAction;

    protected override void OnDisable()
    {
        base.OnDisable();

        MainHUDController.Instance.PopCurrencyItem();
    }

    public void Initialize(string message, Action closeAction = null)
    {
        MainHUDController.Instance.PushCurrencyItem(1);

        descriptionLabel.text = message;
        this.closeAction = closeAction;
    }

    public override void OnClickExit()
    {
        base.OnClickExit();
        // The callback runs after the base exit and is then cleared, so a second exit does not
        // call it again.
        if (closeAction != null)
        {
            closeAction();
            closeAction = null;
        }
    }
}
