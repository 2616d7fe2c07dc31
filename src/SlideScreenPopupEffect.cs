/*
 * Slides the popup by one full canvas width or height in a chosen direction. startPosition and
 * endPosition are computed from the nearest Canvas rect each time they are read. One of them is
 * the origin and the other is one canvas size away, depending on whether the popup starts on or
 * off screen. Showing snaps to the start and eases out to the end; hiding snaps to the end and
 * eases in back to the start, each over _time seconds with iTween.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Slides the popup across the canvas in the chosen direction, starting either on or off screen.
/// </summary>
public class SlideScreenPopupEffect : PopupEffectBase
{
    public enum DirectionOfMovement
    {
        Up,
        Right,
        Down,
        Left
    }

    public enum StartLocation
    {
        Onscreen,
        Offscreen
    }

    [SerializeField]
    private DirectionOfMovement _directionOfMovement;

    [SerializeField]
    private StartLocation _startLocation;

    [SerializeField]
    private float _time;

    private Canvas _canvas = null;

    #region Private Fields
    /// <summary>
    /// Looked up on first use on this object or its ancestors, then cached. If none is found, both
    /// positions stay at the origin and nothing moves.
    /// </summary>
    private Canvas canvas
    {
        get
        {
            if(_canvas == null)
            {
                _canvas = gameObject.GetComponentInParent<Canvas>();
            }
            return _canvas;
        }
    }

    private Vector3 startPosition
    {
        get
        {
            Vector3 toReturn = new Vector3(0f, 0f, this.transform.localPosition.z);

            if(canvas)
            {

                Rect canvasDimensions = (canvas.transform as RectTransform).rect;

                switch(_startLocation)
                {
                    case StartLocation.Onscreen: break;
                    case StartLocation.Offscreen:
                        switch(_directionOfMovement)
                        {
                            case DirectionOfMovement.Up: 
                            case DirectionOfMovement.Down:
                                // An offscreen start sits opposite the movement: on a canvas 1920
                                // high, Up starts at y -1920 and Down at y 1920, and both end at
                                // the origin.
                                toReturn = new Vector3(0f, canvasDimensions.height * (_directionOfMovement == DirectionOfMovement.Down ? 1f : -1f), this.transform.localPosition.z);
                                break;
                            case DirectionOfMovement.Right: 
                            case DirectionOfMovement.Left:
                                // Likewise, on a canvas 1080 wide, Right starts at x -1080 and
                                // Left at x 1080.
                                toReturn = new Vector3(canvasDimensions.width * (_directionOfMovement == DirectionOfMovement.Left ? 1f : -1f), 0f, this.transform.localPosition.z);
                                break;
                        }
                        break;
                }
            }

            return toReturn;
        }
    }

    private Vector3 endPosition
    {
        get
        {
            Vector3 toReturn = new Vector3(0f, 0f, this.transform.localPosition.z);

            if(canvas)
            {

                Rect canvasDimensions = (canvas.transform as RectTransform).rect;

                switch(_startLocation)
                {
                    case StartLocation.Offscreen: break;
                    case StartLocation.Onscreen:
                        switch(_directionOfMovement)
                        {
                            case DirectionOfMovement.Up: 
                            case DirectionOfMovement.Down:
                                // Onscreen popups leave by a full canvas size in the movement
                                // direction: on a canvas 1920 high, Up ends at y 1920 and Down at
                                // y -1920. Both positions keep the current local z.
                                toReturn = new Vector3(0f, (canvasDimensions.height) * (_directionOfMovement == DirectionOfMovement.Up ? 1f : -1f), this.transform.localPosition.z);
                                break;
                            case DirectionOfMovement.Right: 
                            case DirectionOfMovement.Left:
                                toReturn = new Vector3(canvasDimensions.width * (_directionOfMovement == DirectionOfMovement.Right ? 1f : -1f), 0f, this.transform.localPosition.z);
                                break;
                        }
                        break;
                }
            }

            return toReturn;
        }
    }
    #endregion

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
    protected virtual void DoAnimationShow(Action inCallback) 
    {
        // The canvas size is read on each call, so a resized canvas gives new distances.
        this.transform.localPosition = startPosition;

        Hashtable args = new Hashtable();
        args.Add("position" , endPosition);
        args.Add("islocal", true);
        args.Add("easetype" , iTween.EaseType.easeOutQuad);
        args.Add("time" , _time);

        // As with hiding, EndAppear or EndDisappear runs only when a callback is given.
        if(inCallback != null)
        {
            args.Add("oncomplete", "EndAppear");
            args.Add("oncompleteparams", inCallback);
        }

        iTween.MoveTo(this.gameObject , args);  
    }

    protected virtual void DoAnimationHide(Action inCallback) 
    {
        // Snapping to endPosition first makes the hide retrace the show path in reverse, even if
        // the show was interrupted.
        this.transform.localPosition = endPosition;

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

        iTween.MoveTo(this.gameObject , args);
    }
    #endregion
}
