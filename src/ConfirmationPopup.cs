/*
 * A GenericPopup with a title, a message and OK/Cancel buttons. Each button runs an optional
 * caller action before the popup exits through OnClickExit. Initialize fills the labels and shows
 * both cancel controls again, so HideCancel has to be called after it to offer OK only.
 */
using System;
using TMPro;
using UnityEngine;
using DorvaDex;

public class ConfirmationPopup : GenericPopup
{
    [SerializeField]
    private TextMeshProUGUI titleLabel;

    [SerializeField]
    private TextMeshProUGUI okayLabel;

    [SerializeField]
    private TextMeshProUGUI cancelLabel;

    [SerializeField]
    private TextMeshProUGUI descriptionLabel;

    [SerializeField]
    private GameObject cancelButton;
    
    private Action okAction;
    private Action cancelAction;

    public static string ResourcePath
    {
        get { return "Popups/Confirmation Popup"; }
    }

    public void Initialize(string title, string message, Action okAction, Action cancelAction = null, string okText = "OK", string cancelText = "Cancel")
    {
        if (titleLabel != null)
        {
            titleLabel.text = title;
        }
        
        descriptionLabel.text = message;

        okayLabel.text = okText;

        if (cancelLabel != null)
        {
            cancelLabel.text = cancelText;
        }

        this.okAction = okAction;
        this.cancelAction = cancelAction;

        if (cancelButton)
        {
            cancelButton.SetActive(true);
        }

        if (widgetExitButtonInstance)
        {
            widgetExitButtonInstance.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing when no cancel button is assigned, and in that case the exit widget also stays
    /// visible.
    /// </summary>
    public void HideCancel()
    {
        if (cancelButton == null)
            return;

        cancelButton.SetActive(false);
        widgetExitButtonInstance.SetActive(false);
    }

    /// <summary>
    /// The action runs before the popup closes. A null action just closes the popup.
    /// </summary>
    public virtual void OnOK()
    {
        if (okAction != null)
        {
            okAction();
        }

        OnClickExit();
    }

    public virtual void OnCancel()
    {
        if (cancelAction != null)
        {
            cancelAction();
        }
        
        OnClickExit();
    }
}
