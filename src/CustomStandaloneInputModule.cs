using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;
using CalveLor;


// Handles multiple EventSystems (i.e. one from the UI, one from UnityWebView)
// Handles restricting input to a single game object when a button pop-up menu is shown
public class CustomStandaloneInputModule : StandaloneInputModule
{
    
    // used to determine the pixel drag threshold based on physical hardware size
    const float inchesDragThreshold = 0.05f;



    public static bool IgnoreRestrictedInputForDebugging = false;

    // the path to the root object args for the active UIButtonPopupMenu
    private string restrictedInputTargetPath;

    // the instance of the UIButtonPopupMenu Root GameObject currently active
    private GameObject restrictedInputTarget;
    
    // a function that will be performed after input was successfully restricted
    Action restrictedInputCallback;
    
    GameObject pressedObject;

    
    protected PointerEventData _latestPointerEvent;
    
    // return the active CustomStandaloneInputModule (should always be one) or null
    public static CustomStandaloneInputModule current
    {
        get
        {
            if (EventSystem.current == null)
            {
                return null;
            }
            else
            {
                return EventSystem.current.currentInputModule as CustomStandaloneInputModule;
            }
        }
    }
    
    IEnumerator Start()
    {
    	// wait until a valid unity event system is found
        while(EventSystem.current == null)
        {
            yield return null;
        }
        
        // calculate and use a custom pixel drag threshold
        EventSystem.current.pixelDragThreshold = Mathf.Max(5, (int)(Screen.dpi * inchesDragThreshold));
    }
    
    
    // used by UIButtonPopupMenu to restrict input while open
    // set callback to null or target to null to end the restricted input session
    public void SetRestrictedInput(GameObject target, Action callback)
    {
        // paths are generated here and stored instead of passing the target to minimize sloppy code in UIButtonPopupMenu
        restrictedInputTargetPath = (target == null) ? string.Empty : target.transform.GetPath();

        restrictedInputTarget = target;
        restrictedInputCallback = callback;
    }


    // find the first object in the parent hierarchy containing the given T
    // --- the returned object will be null if target is null, and the target itself if no object in the parent hierarchy contains T
    GameObject GetEventReceiver<T>(GameObject target) where T: MonoBehaviour
    {
        if(target == null)
        {
            return null;
        }
        
        // check for parent
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
            {
                return component.gameObject;
            }
        }
        
        return target;
    }
    
    public override void Process()
    {
    	// restricted input only matters in single-touch mode
        if(restrictedInputTarget != null && Input.touchCount > 1)
        {
            return;
        }
        
        MouseState mouseState = GetMousePointerEventData();
        MouseButtonEventData buttonEventData = mouseState.GetButtonState(PointerEventData.InputButton.Left).eventData;
        
        GameObject curRaycastHit = buttonEventData.buttonData.pointerCurrentRaycast.gameObject;
        

        // will be null if there is no restricted input session
        GameObject restrictedInputObject = (restrictedInputTarget != null) ? GetEventReceiver<Button>(restrictedInputTarget) : null;
        
        if(IgnoreRestrictedInputForDebugging)
        {
            restrictedInputObject = null;
        }
        
        bool pointerDown = false;
        bool pointerUp = false;
        bool singleTouch = false;
        if (Input.touchCount > 0)
        {
           	pointerDown = Input.touches[0].phase == TouchPhase.Began;
            pointerUp = Input.touches[0].phase == TouchPhase.Ended;
            // Touch input never counts as single-touch here, so under restriction touches reach
            // base.Process only through a confirmed click on the target.
            singleTouch = false;
        }
        else
        {
            pointerDown = Input.GetMouseButtonDown(0);
            pointerUp = Input.GetMouseButtonUp(0);
            // For the mouse, single-touch is true only on the frame the left button goes down or
            // up.
            singleTouch = pointerDown || pointerUp;
        }
        

        // used to determine if a Submit will be fired
        if (pointerDown)
        {
            // Recorded before the restriction check so a press that lands outside the target is
            // still remembered, then cleared on release.
            pressedObject = curRaycastHit;
        }
        
        
        // If the button popup triggered it, a restricted input session will be active
        if (restrictedInputObject != null && restrictedInputObject != GetEventReceiver<Button>(curRaycastHit))
        {
            // de-select the pressed object if the current input hit another object besides the restricted input target
            if (pointerUp)
            {
                pressedObject = null;
            }
            
            return;
        }
        
        bool buttonClicked = false;
        
        // end the restricted input session if there was one, and input ended on the restricted object (click on button)
        if (restrictedInputObject != null && restrictedInputCallback != null && pointerUp)
        {
            GameObject receiver = curRaycastHit;
            // A click counts only when press and release land on the same raycast object.
            buttonClicked = (pressedObject != null && receiver != null && receiver == pressedObject);
            
            pressedObject = null;
        }
        
        // simulate single-touch multiple-touch independent ebehavior
        // NOTE: fired buttons only triggered by restricted input target or mouse clicks, so both are needed
        if ((restrictedInputObject == null || singleTouch) || buttonClicked)
        {
            // process any UI events in the normal manner
            base.Process();
        }
        
        // cannot determine restricted input target through the selected game object from unity because actions fired by unity's input module
        // are always fired late, so by the time it is our turn, the selected game object is no longer the restricted input target object.
        // ground truth for multi-touch: the restricted input target is the current raycast hit
        // ground truth for single-touch: the restricted input target is the selected game object from unity
        GameObject pressedButton = singleTouch ? GetEventReceiver<Button>(curRaycastHit) : EventSystem.current.currentSelectedGameObject;
        
        // simulate restricted input action invocation with a regular button click
        // execute restricted input callback only if restricted object has actually been clicked, and then only invoke it once
        if (restrictedInputCallback != null && buttonClicked && pressedButton == restrictedInputTarget)
        {
            restrictedInputCallback();
        }
        

    }
   
    // custom override to avoid compile error in overridden method when attempting to call the "original(base)" method for it
    protected override MouseState GetMousePointerEventData(int id)
    {
        PointerEventData data;
        // Every mouse button shares the left-button pointer data; the right and middle entries are
        // copied from it below.
        bool created = GetPointerData(kMouseLeftId, out data, true);
        
        // reset pointer event data from previous frame
        data.Reset();

        if (created)
        {
            data.position = Input.mousePosition;
        }
        
        int hitResultFrame = -1;
        // Tracks the last frame each id was raycast so repeated calls within one frame reuse the
        // cached state. The first call stores the current frame while hitResultFrame stays -1, so
        // the raycast still runs.
        if (!eventDataSetOnFrame.TryGetValue(id, out hitResultFrame))
        {
            eventDataSetOnFrame.Add(id, Time.frameCount);
        }
        
        // raycast fresh hit data from current frame state if not already done
        if(hitResultFrame < Time.frameCount)
        {
            eventDataSetOnFrame[id] = Time.frameCount;
            
            // raycast ALL event systems to fix multi-event system bug
            Vector2 pressPosition = Input.mousePosition;
            // The delta is measured against the position kept from the previous raycast, so a
            // freshly created pointer reports zero delta on its first frame.
            data.delta = pressPosition - data.position;
            data.position = pressPosition;
            data.scrollDelta = Input.mouseScrollDelta;
            data.button = PointerEventData.InputButton.Left;
            // Raycasts through this module's event system and keeps the nearest result.
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            var raycastResult = FindFirstRaycast(m_RaycastResultCache);
            data.pointerCurrentRaycast = raycastResult;
            m_RaycastResultCache.Clear();
            
            
            // copy the apropriate data into the right structures for the rest of the pipeline
            // i.e. the eventData for left clicks should really mean "left clicks"
            PointerEventData data2;
            GetPointerData(kMouseRightId, out data2, true);
            CopyFromTo(data, data2);
            data2.button = PointerEventData.InputButton.Right;

            PointerEventData data3;
            GetPointerData(kMouseMiddleId, out data3, true);
            CopyFromTo(data, data3);
            data3.button = PointerEventData.InputButton.Middle;

            m_MouseState.SetButtonState(PointerEventData.InputButton.Left, StateForMouseButton(0), data);
            m_MouseState.SetButtonState(PointerEventData.InputButton.Right, StateForMouseButton(1), data2);
            m_MouseState.SetButtonState(PointerEventData.InputButton.Middle, StateForMouseButton(2), data3);
        }
        
        return m_MouseState;
    }

    protected override void ProcessMove(PointerEventData pointerEvent)
    {
        base.ProcessMove(pointerEvent);

        // Kept so GetPointerPosition can report the last hover hit outside the normal pointer
        // pipeline.
        _latestPointerEvent = pointerEvent;
    }
    
    public Vector3? GetPointerPosition()
    {
        // Returns null when nothing was hit or the hit is on the "UI" layer, so only world hits
        // yield a position.
        if (_latestPointerEvent == null || _latestPointerEvent.pointerCurrentRaycast.gameObject == null || _latestPointerEvent.pointerCurrentRaycast.gameObject.layer == LayerMask.NameToLayer("UI"))
        {
            return null;
        }
        return _latestPointerEvent.pointerCurrentRaycast.worldPosition;
    }
    
    List<AbstractInteractTarget> targets = new List<AbstractInteractTarget>();
    public void AddInteractTarget(AbstractInteractTarget target)
    {
        targets.Add(target);
        // The list is re-sorted by ascending Priority after every add or remove; adding the same
        // target twice keeps both entries.
        targets.Sort((a, b)=> a.Priority.CompareTo(b.Priority));
    }
    
    public void RemoveInteractTarget(AbstractInteractTarget target)
    {
        targets.Remove(target);
        targets.Sort((a, b)=> a.Priority.CompareTo(b.Priority));
    }
    
    Dictionary<int, int> eventDataSetOnFrame = new Dictionary<int, int>();
    readonly MouseState m_MouseState = new MouseState();

}
