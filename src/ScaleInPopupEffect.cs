using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Places the popup at the correct location and scales it in at the same time. 
/// </summary>
public class ScaleInPopupEffect : PopupEffectBase
{
    private Vector3 anchor = Vector3.zero;

    // how small you want the popup to start off as.
    public float minScale = 0.03f;
    // how long you want the the pop to scale in
    public float scaleSpeed = 0.1f;

    /// <summary>
    /// Cancels running tweens so their completion callbacks do not run on a disabled or destroyed
    /// popup.
    /// </summary>
    private void OnDisable()
    {
        //stop the moving and scaling coroutine since this popup may be destroyed.
        iTween.Stop(gameObject);
    }

    #region Public Sub-Class Methods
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
    /// <summary>
    /// Moves the popup in from the given anchor. 
    /// </summary>
    public void SetAnchor(Vector3 anchor)
    {
        this.anchor = anchor;
        Hashtable args = new Hashtable();
        args.Add("position" , anchor);
        args.Add("easetype" , iTween.EaseType.linear);
        args.Add("time" , scaleSpeed);

        args.Add("oncomplete", new Action (() => {
             transform.position = Vector3.zero;
        } ));
        iTween.MoveFrom(this.gameObject , args);
    }

    private void DoAnimationShow(Action inCallback)
    {
        // z stays at 1 so only x and y shrink; a zero z scale would flatten the popup.
        transform.localScale = new Vector3(minScale, minScale, 1.0f);

        Hashtable args = new Hashtable();
        args.Add("scale", Vector3.one);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("time", scaleSpeed);
        
        // Without a callback no oncomplete is set, so EndAppear never runs and the effect stays
        // enabled.
        if(inCallback != null)
        {
            args.Add("oncomplete", "EndAppear");
            args.Add("oncompleteparams", inCallback);
        }

        iTween.ScaleTo(this.gameObject, args);
    }

    private void DoAnimationHide(Action inCallback)
    {
        Hashtable args = new Hashtable();
        // Shrinks back to minScale, the same size the show starts from.
        args.Add("scale", new Vector3(minScale, minScale, 1.0f));
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("time", scaleSpeed);

        if(inCallback != null)
        {
            args.Add("oncomplete", "EndDisappear");
            args.Add("oncompleteparams", inCallback);
        }

        iTween.ScaleTo(this.gameObject, args);
    }
    #endregion
}
