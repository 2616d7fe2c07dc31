/*
 * Slides a target object between two local positions set in the inspector. Showing snaps it to
 * startPosition and eases out to endPosition; hiding plays a close sound and eases in back to
 * startPosition. Each move takes _time seconds through iTween, and the target defaults to this
 * object.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Moves the popup into place using a transition.
/// </summary>
public class SlideInPopupEffect : PopupEffectBase
{
    [SerializeField]
    private GameObject effectGameObject;

    [SerializeField]
    private Vector3 startPosition;

    [SerializeField]
    private Vector3 endPosition;

    [SerializeField]
    private float _time;

    #region Public Sub-Class Methods
    protected override void Awake()
    {
        base.Awake();
        if(!effectGameObject)
        {
            effectGameObject = gameObject;
        }           
    }

    public override void StartAppear(Action inCallback = null)
    {
        base.StartAppear(inCallback);
        DoAnimationShow(inCallback);
    }

    public override void StartDisappear(Action inCallback = null)
    {
        base.StartDisappear(inCallback);
        DoAnimationHide(inCallback);
    }
    #endregion

    #region Private Methods
    protected virtual void DoAnimationShow(Action inCallback) 
    {
        // Both positions take the target's current z, so only x and y change.
        startPosition.z = effectGameObject.transform.localPosition.z;
        endPosition.z = effectGameObject.transform.localPosition.z;


        effectGameObject.transform.localPosition = startPosition;      

        Hashtable args = new Hashtable();
        args.Add("position" , endPosition);
        args.Add("islocal", true);
        args.Add("easetype" , iTween.EaseType.easeOutQuad);
        args.Add("time" , _time);

        // The completion step is registered only when a callback is given. Without one, EndAppear
        // never runs, so the component stays enabled and no PopupAppearComplete message is sent.
        if(inCallback != null)
        {
            args.Add("oncomplete", "EndAppear");
            args.Add("oncompleteparams", inCallback);
        }

        iTween.MoveTo(effectGameObject , args);         
    }

    protected virtual void DoAnimationHide(Action inCallback) 
    {
        Managers.Audio.PlaySound("SFX/close_menu" );
        // Hide starts from wherever the target is, without snapping to endPosition, so a hide
        // during the show slides back smoothly.
        startPosition.z = effectGameObject.transform.localPosition.z;

        Hashtable args = new Hashtable();
        args.Add("position" , startPosition);
        args.Add("islocal" , true);
        args.Add("easetype" , iTween.EaseType.easeInQuad);
        args.Add("time" , _time);

        if(inCallback != null)
        {
            args.Add("oncomplete", "EndDisappear");
            args.Add("oncompleteparams", inCallback);
        }

        iTween.MoveTo(effectGameObject , args); 
    }
    #endregion
}
