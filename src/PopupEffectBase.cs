using UnityEngine;
using System;

/// <summary>
/// Base cass for popup effects. 
/// </summary>
public abstract class PopupEffectBase : MonoBehaviour
{
    private GenericPopup _popup;

    #region Public Fields
    /// <summary>
    /// Looked up lazily on first use and cached; the popup component must sit on the same
    /// GameObject.
    /// </summary>
    public GenericPopup Popup
    {
        get
        {
            if(_popup == null)
            {
                _popup = gameObject.GetComponent<GenericPopup>();
            }
            return _popup;
        }
    }
    #endregion

    #region Public Methods
    protected virtual void Awake()
    {
        // Starts disabled so no per-frame work runs until a transition begins.
        enabled = false;
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Begins the show transition; derived classes run the actual effect.
    /// </summary>
    public virtual void StartAppear(Action inCallback = null)
    {
        enabled = true;
    }

    /// <summary>
    /// Called when the show transition is done: runs the optional callback and notifies receivers.
    /// </summary> 
    public virtual void EndAppear(object inObject)
    {
        enabled = false;

        if(inObject != null)
        {
            Action callback = (Action)inObject;

            if(callback != null) 
                callback();
        }

        // Any component on this GameObject with a PopupAppearComplete method is told the show has
        // finished; none is required.
        SendMessage("PopupAppearComplete", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Same as StartAppear, but for the hide transition.
    /// </summary>
    public virtual void StartDisappear(Action inCallback = null)
    {
        enabled = true;
    }

    /// <summary>
    /// Called when the hide transition is done: runs the optional callback.
    /// </summary>
    public virtual void EndDisappear(object inObject)
    {
        enabled = false;

        if(inObject != null)
        {
            Action callback = (Action)inObject;

            if(callback != null) 
                callback();
        }
    }
    #endregion
}
