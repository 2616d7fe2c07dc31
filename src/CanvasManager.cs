/*
 * Keeps a stack of open UI popups and decides which ones are active, where each sits among its
 * siblings, and whether a dimming shadow fades in behind the newest one. LoadPopup instantiates
 * and records popups, and OpenPopup pushes them onto _transitionHistory. The back button, home,
 * lost-connection and immediate-close paths remove them, and each path ends in UpdatePopups, which
 * settles finished transitions and recomputes every recorded popup's active state. HUD and
 * background visibility are two flags with subscriber callbacks that the open and close paths
 * drive. It also spawns pooled notifications that move by a tween and are recycled after an
 * optional hold.
 */
using DorvaDex;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using CalveLor;

/// <summary>
/// This component manages our Canvas, which is the parent of all of our UI elements.
/// One CanvasManager contains one Camera object, as folows:
///
///-Canvas
///	--Camera
///	--Panel
///	--Panel
///	--PopupParent (other UI gameObjects that fade in/out can be children of this)
///
/// We use "popups" for most of our UI gameObjects (generally abstracted from GenericPopup.cs),
/// which animate in and out using PopupEffect.cs objects.
/// </summary>
public class CanvasManager : GameManager
{
    /// <summary>
    /// Full-screen image faded in behind the newest popup while any active popup requests a shadow.
    /// Its colour at Startup sets the full alpha.
    /// </summary>
    [SerializeField]
    Image _popupShadow = null;

    /// <summary>
    /// Parent for popups opened normally, and the default parent for notifications.
    /// </summary>
    [SerializeField]
    private Transform _popupParent = null;

    /// <summary>
    /// Parent used instead for popups whose isOverlay flag is set.
    /// </summary>
    [SerializeField]
    private Transform _overlayParent = null;

    /// <summary>
    /// Tracks the shadow fade through Hidden, Showing, Shown and Hiding. UpdatePopups starts each
    /// fade and FadeCallBackComplete finishes it.
    /// </summary>
    private FadeDirection _shadowFadeState = FadeDirection.Hidden;


    /// <summary>
    /// Raised with true when the HUD should show and false when it should hide.
    /// </summary>
    protected System.Action<bool> OnHUDToggle;
    private bool _isHudToggled = true;
    private bool _isBGToggled = false;
    public System.Action<bool> OnBGToggle;
    /// <summary>
    /// Effects that have started appearing or disappearing. Each one is removed by its own
    /// completion callback.
    /// </summary>
    private List<PopupEffectBase> _activeEffects = new List<PopupEffectBase>();
    /// <summary>
    /// Open popups in the order they were opened, so the last entry is the top-most. An entry stays
    /// here while its hide effects run, and UpdatePopups removes it once they finish.
    /// </summary>
    private List<PopupTransitionDefinition> _transitionHistory = new List<PopupTransitionDefinition>();
    
    // allows for preloaded popups, which can then be referenced by string
    [System.Serializable]
    private class PopupRecord {
        public GenericPopup Popup = null;
        public string ResourcePath = null;
        public UnityEngine.SceneManagement.Scene ActiveScene;
        /// <summary>
        /// Set for popups created by LoadPopup. FlushAllPopups destroys these and only closes the
        /// others.
        /// </summary>
        public bool WasInstantiated = false;
    }

    private enum FadeDirection
    {
        Hidden,
        Hiding,
        Showing,
        Shown
    }

    /// <summary>
    /// Shadow colour captured in Startup. FadeCallBack scales its alpha.
    /// </summary>
    private Color _popupShadowStartColor;

    private List<PopupRecord> _allPopups = new List<PopupRecord>();
    /// <summary>
    /// Scratch map, rebuilt on each UpdatePopups call, from each popup to whether it should be
    /// active.
    /// </summary>
    private Dictionary<GenericPopup, bool> _popupToActiveState = new Dictionary<GenericPopup, bool>();

    protected void ToggleHUD(bool val)
    {
        _isHudToggled = val;

        if(OnHUDToggle != null)
            OnHUDToggle(_isHudToggled);
    }

    /// <summary>
    /// Adds the callback without calling it, and returns the current HUD state so the caller can
    /// sync itself.
    /// </summary>
    public bool SubscribeToHUDToggle(System.Action<bool> callback)
    {
        OnHUDToggle += callback;

        return _isHudToggled;
    }

    /// <summary>
    /// Calls the callback once with the current state before subscribing, so the subscriber starts
    /// in sync.
    /// </summary>
    public bool SubscribeToHUDToggleAndCall(System.Action<bool> callback)
    {
        callback(_isHudToggled);

        OnHUDToggle += callback;

        return _isHudToggled;
    }

    public void UnsubscribeFromHUDToggle(System.Action<bool> callback)
    {
        OnHUDToggle -= callback;
    }

    protected void ToggleBG(bool val)
    {
        _isBGToggled = val;

        if(OnBGToggle != null)
            OnBGToggle(_isBGToggled);
    }

    /// <summary>
    /// Same pattern as the HUD subscriptions, applied to the background flag.
    /// </summary>
    public bool SubscribeToBGToggle(System.Action<bool> callback)
    {
        OnBGToggle += callback;

        return _isBGToggled;
    }

    public bool SubscribeToBGToggleAndCall(System.Action<bool> callback)
    {
        callback(_isBGToggled);

        OnBGToggle += callback;

        return _isBGToggled;
    }

    public void UnsubscribeFromBGToggle(System.Action<bool> callback)
    {
        OnBGToggle -= callback;
    }

    /// <summary>
    /// Linear search for the record holding this popup. It returns null when the popup was never
    /// recorded, which makes OpenPopup refuse it.
    /// </summary>
    private PopupRecord GetRecordForPopup(GenericPopup inPopup)
    {
        PopupRecord returnValue = null;
        for (int index = 0; index < _allPopups.Count; ++index)
        {
            if (_allPopups[index].Popup == inPopup)
            {
                returnValue = _allPopups[index];
                break;
            }
        }
        return returnValue;
    }

    private static int _notificationCount = 0;

    /// <summary>
    /// Resets both flags without raising their events. It listens for screen-load and navigation
    /// messages so popup states are recomputed, and captures the shadow colour before the first
    /// fade.
    /// </summary>
    public override void Startup()
    {
        _isHudToggled = true;
        _isBGToggled = false;
        
        Messenger.AddListener("SCREEN_LOADED", UpdatePopups);
        Messenger.AddListener("SCREEN_NAVIGATING_AWAY", UpdatePopups);

        if (_popupShadow)
        {
            _popupShadowStartColor = _popupShadow.color;
        }

        _status = TManagerStatus.Started;
    }

    /// <summary>
    /// Tears down every popup, then tells subscribers that the background is off and the HUD is
    /// hidden.
    /// </summary>
    public override void Shutdown()
    {
        FlushAllPopups();

        ToggleBG(false);
        ToggleHUD(false);

        _status = TManagerStatus.Shutdown;
    }
    
    /// <summary>
    /// Forwards a tap to the top-most popup's exit handler. Nothing happens when no popup is open.
    /// </summary>
    public void OnTapFadeCloth() 
    {
        if (_transitionHistory.Count > 0)
        {
            _transitionHistory[_transitionHistory.Count-1].Popup.OnClickExit();
        }
    }
    
    /// <summary>
    /// Destroys popups this manager instantiated and closes the rest. It then forgets all records
    /// and history and hides the shadow at once, without a fade.
    /// </summary>
    public void FlushAllPopups()
    {
        foreach (var popupRecord in _allPopups)
        {
            if (popupRecord.Popup != null)
            {
                if (popupRecord.WasInstantiated)
                {
                    Destroy(popupRecord.Popup.gameObject);
                }
                else
                {
                    ImmediatelyClosePopup(popupRecord.Popup);
                }
            }
        }
        _allPopups.Clear();

        _transitionHistory.Clear();

        if (_popupShadow != null)
        {
            _popupShadow.gameObject.SetActive(false);
        }
    }

    public GenericPopup TopMostPopup
    {
        get {
            return (_transitionHistory.Count == 0) ? null : _transitionHistory[_transitionHistory.Count-1].Popup;
        }
    }

    public bool IsAnyPopupOpen()
    {
        return _transitionHistory.Count != 0;
    }

    /// <summary>
    /// True when any open entry's popup hides what is behind it.
    /// </summary>
    public bool IsAnyPopupOpenWithSuppressVisibility()
    {
        foreach(PopupTransitionDefinition transition in _transitionHistory)
        {
            if(transition.Popup.suppressVisibilityBehind)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the last recorded live popup loaded from this resource path, or null. Unity's object
    /// test skips destroyed popups.
    /// </summary>
    public GenericPopup GetPopupFromPath(string inPopupResourcePath)
    {
        GenericPopup popup = null;

        for (int index = 0; index < _allPopups.Count; ++index)
        {
            if (_allPopups[index].Popup && _allPopups[index].ResourcePath == inPopupResourcePath)
            {
                popup = _allPopups[index].Popup;
            }
        }
        return popup;
    }

    /// <summary>
    /// Returns the recorded instance for this path if it is still alive; otherwise it instantiates
    /// the prefab and records it. It returns null with a warning when the prefab fails to load or
    /// has no GenericPopup. The prefab is loaded from Resources even when a cached instance is
    /// reused.
    /// </summary>
    public GenericPopup LoadPopup(string inPopupResourcePath)
    {
        GenericPopup returnPopup = null;

        GameObject found = Resources.Load<GameObject>(inPopupResourcePath);
        if (found != null)
        {
            //Check and see if it was previously instantiated
            for (int index = 0; index < _allPopups.Count; ++index)
            {
                if (_allPopups[index].Popup && _allPopups[index].ResourcePath == inPopupResourcePath)
                {
                    returnPopup = _allPopups[index].Popup;
                }
            }

            if (!returnPopup)
            {
                GameObject popupInPath = Instantiate(found);
                returnPopup = popupInPath.GetComponent<GenericPopup>();

                if (returnPopup)
                {
                    PopupRecord createdRecord = new PopupRecord()
                    {
                        Popup = returnPopup,
                        ActiveScene = SceneManager.GetActiveScene(),
                        ResourcePath = inPopupResourcePath,
                        WasInstantiated = true
                    };
                    _allPopups.Add(createdRecord);
                }
                else
                {
                    MilaNex.LogWarning("MilaNex - LoadPopup: Loaded but no popup component\n" + inPopupResourcePath);
                }
            }
        }
        else
        {
            MilaNex.LogWarning("MilaNex - LoadPopup: Loaded failed\n" + inPopupResourcePath);
        }

        return returnPopup;
    }

    /// <summary>
    /// Shows a popup that LoadPopup already recorded. It reparents the popup, resets its transform,
    /// orders it among its siblings, activates it, pushes the definition as Appearing and starts
    /// the appear effects. A popup that was never recorded only logs a warning.
    /// </summary>
    public void OpenPopup(GenericPopup inPopup, PopupTransitionDefinition inDefinition)
    {
        if (GetRecordForPopup(inPopup) != null)
        {
            if (inPopup.isOverlay == true)
            {
                inPopup.transform.SetParent(_overlayParent, false);
            }
            else
            {
                inPopup.transform.SetParent(_popupParent, false);
            }

            if (inPopup.transform is RectTransform)
            {
                RectTransform popupRectTransform = inPopup.transform as RectTransform;
                popupRectTransform.anchoredPosition = inPopup.OriginalAnchoredPosition;
            }
            else
            {
                inPopup.transform.localPosition = Vector3.zero;
            }
            inPopup.transform.localRotation = Quaternion.identity;
            inPopup.transform.localScale = Vector3.one;

            // Finds the newest open popup under the same parent that has a higher PopupPriority.
            // The new popup is slotted just beneath it, so higher-priority popups stay on top.
            int parentSiblingIndex = _transitionHistory.FindLastIndex((def) =>
            {
                return def.Popup.PopupPriority > inPopup.PopupPriority && def.Popup.IsParentedTo(inPopup.transform.parent);
            });
            if (parentSiblingIndex >= 0 && parentSiblingIndex < _transitionHistory.Count)
            {
                int siblingIndex = _transitionHistory[parentSiblingIndex].Popup.transform.GetSiblingIndex();
                // Moving a transform that sits before the target shifts the target down by one.
                // Example: new popup at index 2 and higher-priority popup at 5 gives 4, so the new
                // popup ends at 4, directly below the other one at 5.
                if (siblingIndex > inPopup.transform.GetSiblingIndex())
                {
                    siblingIndex--;
                }
                inPopup.transform.SetSiblingIndex(siblingIndex);
            }
            else
            {
                // No higher-priority popup shares this parent, so the new popup draws on top.
                inPopup.transform.SetAsLastSibling();
            }

            if (inPopup.gameObject.activeSelf == false)
            {
                inPopup.gameObject.SetActive(true);
            }

            // While the entry is Appearing, UpdatePopups keeps the popups its effects target
            // active.
            inDefinition.TransitionState = PopupTransitionDefinition.State.Appearing;
            _transitionHistory.Add(inDefinition);

            if (inDefinition.HasAny())
            {
                foreach (PopupEffectBase popupEffect in inDefinition.PopupEffects)
                {
                    if (popupEffect)
                    {
                        _activeEffects.Add(popupEffect);
                        // Each effect calls back when it completes. The callback drops the effect
                        // from _activeEffects and reruns UpdatePopups to settle the transition.
                        popupEffect.StartAppear(CreateAction_OnEffectComplete(popupEffect));
                    }
                }
            }

            // Only a popup with a background or a HUD-hiding flag changes these states. Any other
            // popup leaves the current background and HUD as they are.
            if (inPopup.HasBackground)
            {
                Managers.Audio.PlaySound("SFX/ui_slide_in");
                ToggleBG(inPopup.HasBackground);
            }

            if (inPopup.HideHUD)
            {
                ToggleHUD(!inPopup.HideHUD);
            }

            if (inPopup.suppressVisibilityBehind)
            {
                Messenger.Broadcast("FULL_SCREEN_POPUP");
            }

            // If AnyActive() reports nothing running, this call turns the new entry from Appearing
            // to None straight away.
            UpdatePopups();
        }
        else
        {
            MilaNex.LogWarning("CanvasManager PopupDoesNotExist : " + inPopup.name);
        }
    }

    /// <summary>
    /// Builds the completion callback for one effect. The Unity null test skips effects destroyed
    /// before they finish.
    /// </summary>
    private System.Action CreateAction_OnEffectComplete(PopupEffectBase inEffect)
    {
        return () =>
        {
            if (inEffect)
            {
                _activeEffects.Remove(inEffect);
                UpdatePopups();
            }
        };
    }

    /// <summary>
    /// Closes the top-most entry. If it has effects, it is marked Hiding and stays in the history
    /// until they finish; if not, it is removed at once. The popup underneath is told it is shown
    /// again, background and HUD are set from it or restored, and the closed popup is told it was
    /// hidden. BACK_BUTTON_TAPPED is broadcast even when no popup is open.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if (_transitionHistory.Count > 0)
        {
            PopupTransitionDefinition last = _transitionHistory[_transitionHistory.Count - 1];
            if (last.Popup)
            {
                last.TransitionState = PopupTransitionDefinition.State.Hiding;

                if (last.HasAny())
                {
                    foreach (PopupEffectBase popupEffect in last.PopupEffects)
                    {
                        if (popupEffect)
                        {
                            _activeEffects.Add(popupEffect);
                            popupEffect.StartDisappear(CreateAction_OnEffectComplete(popupEffect));
                        }
                    }
                }
                else
                {
                    ImmediatelyClosePopup(last.Popup);
                }

                PopupTransitionDefinition underneathPopup = null;
                // Walks down from the top, skipping the closing definition itself, to find the
                // entry that becomes visible.
                for (int i = _transitionHistory.Count - 1; i >= 0 && underneathPopup == null; i--)
                {
                    if (_transitionHistory[i] != last)
                    {
                        underneathPopup = _transitionHistory[i];
                    }
                }
                if (underneathPopup != null && underneathPopup.Popup)
                {
                    underneathPopup.Popup.OnShownFromBackButton(last.Context);
                }

                // While a full-screen popup remains and more than one entry is left, the
                // background and HUD follow the popup underneath. Otherwise, the closed popup's
                // own background and HUD hiding are undone.
                if (IsAnyPopupOpenWithSuppressVisibility() && _transitionHistory.Count > 1)
                {
                    ToggleBG(underneathPopup.Popup.HasBackground);
                    ToggleHUD(!underneathPopup.Popup.HideHUD);
                }
                else
                {
                    if (last.Popup.HasBackground)
                    {
                        Managers.Audio.PlaySound("SFX/ui_slide_out");
                        ToggleBG(false);
                    }

                    if (last.Popup.HideHUD)
                    {
                        ToggleHUD(true);
                    }
                }

                UpdatePopups();
                last.Popup.OnHiddenFromBackButton();
            }
        }

        Messenger.Broadcast("BACK_BUTTON_TAPPED");
    }

    /// <summary>
    /// To be called only when losing connection to the server
    /// </summary>
    public void OnLostConnection()
    {
        // ImmediatelyClosePopup removes every entry for that popup, so i-- keeps the loop on the
        // entry that slid into this slot. Entries whose popup was destroyed are skipped. No hide
        // effects run.
        for (int i = 0; i < _transitionHistory.Count; i++)
        {
            if (_transitionHistory[i].Popup)
            {
                ImmediatelyClosePopup(_transitionHistory[i--].Popup);
            }
        }

        ToggleBG(false);

        UpdatePopups();

        // The lost-connection popup is opened only after the stack has been emptied.
        var connectionController = ResourcePopup.StaticLoadAndOpenPopup<LostConnectionController>();
    }

    /// <summary>
    /// To be called only when the home-button is tapped
    /// </summary>
    public void OnHomePressed()
    {
        Managers.Audio.PlaySound("SFX/close_menu");
        // Same removal loop as in OnLostConnection: popups close without hide effects, and the HUD
        // flag is left unchanged.
        for (int i = 0; i < _transitionHistory.Count; i++)
        {
            if (_transitionHistory[i].Popup)
            {
                ImmediatelyClosePopup(_transitionHistory[i--].Popup);
            }
        }

        Messenger.Broadcast("HOME_BUTTON_TAPPED");

        ToggleBG(false);

        UpdatePopups();
    }

    /// <summary>
    /// Removes every history entry for this popup without running hide effects or changing the
    /// background or HUD. UpdatePopups then deactivates the popup, because its recorded state falls
    /// back to false.
    /// </summary>
    public void ImmediatelyClosePopup(GenericPopup inPopup)
    {
        for (int i = 0; i < _transitionHistory.Count; i++)
        {
            if (_transitionHistory[i].Popup == inPopup)
            {
                _transitionHistory.RemoveAt(i--);
            }
        }
        UpdatePopups();
    }

    /// <summary>
    /// Popup of the newest entry that hides what is behind it, or null.
    /// </summary>
    private GenericPopup GetLastPopupSuppressingVisibility()
    {
        GenericPopup lastPopup = null;
        for (int i = _transitionHistory.Count - 1; i >= 0; i--)
        {
            if (_transitionHistory[i].Popup && _transitionHistory[i].Popup.suppressVisibilityBehind)
            {
                lastPopup = _transitionHistory[i].Popup;
                break;
            }
        }
        return lastPopup;
    }

    /// <summary>
    /// Index of the newest entry holding this popup, or -1 when the popup is null or absent.
    /// </summary>
    private int GetPopupIndex(GenericPopup inPopup)
    {
        int returnValue = -1;

        if (inPopup != null)
        {
            for (int i = _transitionHistory.Count - 1; i >= 0; i--)
            {
                if (_transitionHistory[i].Popup && _transitionHistory[i].Popup == inPopup)
                {
                    returnValue = i;
                    break;
                }
            }
        }
        return returnValue;
    }

    public bool IsPopupOpen(GenericPopup inPopup)
    {
        return GetPopupIndex(inPopup) >= 0;
    }

    /// <summary>
    /// Recomputes state in three passes: settle finished transitions, decide each popup's active
    /// state, then apply those states and fade the shadow. It runs after every stack change, each
    /// effect completion and the screen messages registered in Startup, and ends by broadcasting
    /// POPUPS_UPDATED.
    /// </summary>
    [ContextMenu("UpdatePopups")]
    void UpdatePopups()
    {
        float desiredShadowAlpha = 0.0f;
        {
            for (int i = 0; i < _transitionHistory.Count; i++)
            {
                GenericPopup popup = _transitionHistory[i].Popup;

                // An entry whose AnyActive() is false has no effect running. An appearing entry
                // becomes settled (None), and a hiding entry leaves the history, with i-- keeping
                // the loop on the shifted entry. Emptying the history restores the saved main HUD
                // when an instance exists.
                if (popup && !_transitionHistory[i].AnyActive())
                {
                    if (_transitionHistory[i].TransitionState == PopupTransitionDefinition.State.Appearing)
                    {
                        _transitionHistory[i].TransitionState = PopupTransitionDefinition.State.None;
                    }
                    else if (_transitionHistory[i].TransitionState == PopupTransitionDefinition.State.Hiding)
                    {
                        _transitionHistory.RemoveAt(i--);

                        if (_transitionHistory.Count == 0)
                        {
                            if (MainHUDController.HasInstance)
                            {
                                MainHUDController.Instance.RestoreSavedHUD();
                            }
                        }
                    }
                }
            }
        }

        int activePopupCount = 0;
        int shadowRequestingPopupCount = 0;
        int backAndHomeOverlayPopupCount = 0;

        // Entries from the newest full-screen popup upward are visible, and those below it are
        // hidden. With no full-screen popup this is -1, so every entry is visible. Example:
        // history [A, B(full-screen), C] gives 1, so A is hidden while B and C stay active.
        int indexOfLastPopupEnabled = GetPopupIndex(GetLastPopupSuppressingVisibility());

        // Every recorded popup starts as inactive, so recorded popups that are not in the history
        // get switched off.
        _popupToActiveState.Clear();
        for (int i = 0; i < _allPopups.Count; i++)
        {
            _popupToActiveState.Add(_allPopups[i].Popup, false);
        }

        //Build our visibility states
        for (int i = 0; i < _transitionHistory.Count; i++)
        {
            PopupTransitionDefinition popupTransition = _transitionHistory[i];
            GenericPopup popupView = popupTransition.Popup;

            bool isVisible = i >= indexOfLastPopupEnabled;

            bool overallState = isVisible;

            if (_popupToActiveState.ContainsKey(popupView))
            {
                // OR-ing keeps a popup active when any of its entries is visible.
                _popupToActiveState[popupView] |= overallState;
            }
            else
            {
                _popupToActiveState.Add(popupView, overallState);
            }
            
            // While a visible entry is still appearing or hiding, every popup its effects target
            // is forced active as well.
            if (overallState && popupTransition.TransitionState != PopupTransitionDefinition.State.None)
            {
                for (int j = 0; j < popupTransition.PopupEffects.Length; j++)
                {
                    PopupEffectBase popupEffect = popupTransition.PopupEffects[j];

                    if (popupEffect != null && popupEffect.Popup)
                    {
                        if (_popupToActiveState.ContainsKey(popupEffect.Popup))
                        {
                            _popupToActiveState[popupEffect.Popup] = true;
                        }
                        else
                        {
                            _popupToActiveState.Add(popupEffect.Popup, true);
                        }
                    }
                }
            }
        }

        //Set our visibility states
        foreach (var pair in _popupToActiveState)
        {
            GenericPopup popupView = pair.Key;
            bool isVisible = pair.Value;

            // SetActive is only called when the state actually changes.
            if (isVisible != popupView.gameObject.activeSelf)
            {
                popupView.gameObject.SetActive(isVisible);
            }

            // The counts use activeInHierarchy, so a popup under an inactive parent is not
            // counted.
            if (popupView.gameObject.activeInHierarchy)
            {
                activePopupCount++;

                if (popupView.requestsShadow)
                    shadowRequestingPopupCount++;

                if (popupView.requestsBackAndHomeOverlay)
                    backAndHomeOverlayPopupCount++;
            }
        }

        if (_popupShadow)
        {
            if (shadowRequestingPopupCount > 0)
            {
                if (_transitionHistory.Count > 0 && _transitionHistory.Last().Popup)
                {
                    var lastPopup = _transitionHistory.Last().Popup;
                    // The index the newest popup has once the shadow is taken out, so the shadow
                    // sits just behind it. It is clamped to 0 for the first child.
                    var shadowSibling = lastPopup.transform.GetSiblingIndex();
                    if (_popupShadow.transform.GetSiblingIndex() < shadowSibling)
                        shadowSibling--;
                    shadowSibling = Mathf.Max(shadowSibling, 0); // place it in front of the other popup by one
                    _popupShadow.transform.SetSiblingIndex(shadowSibling);
                }

                // Fades in only when the shadow is hidden or fading out, and iTween.Stop cancels a
                // running fade-out first. The tween starts from 0 and calls FadeCallBack and
                // FadeCallBackComplete on this object by name.
                if (_shadowFadeState == FadeDirection.Hidden || _shadowFadeState == FadeDirection.Hiding)
                {
                    _popupShadow.gameObject.SetActive(true);

                    Hashtable ht = new Hashtable();
                    ht.Add("from", 0);
                    ht.Add("to", 1);
                    ht.Add("time", 0.25f);
                    ht.Add("onupdate", "FadeCallBack");
                    ht.Add("oncomplete", "FadeCallBackComplete");
                    iTween.Stop(gameObject, "value");
                    iTween.ValueTo(gameObject, ht);

                    _shadowFadeState = FadeDirection.Showing;
                }
            }
            else
            {
                // Fades out only when the shadow is shown or fading in. The shadow stays active
                // until FadeCallBackComplete turns it off.
                if (_shadowFadeState == FadeDirection.Shown || _shadowFadeState == FadeDirection.Showing)
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("from", 1);
                    ht.Add("to", 0);
                    ht.Add("time", 0.25f);
                    ht.Add("onupdate", "FadeCallBack");
                    ht.Add("oncomplete", "FadeCallBackComplete");
                    iTween.Stop(gameObject, "value");
                    iTween.ValueTo(gameObject, ht);

                    _shadowFadeState = FadeDirection.Hiding;
                }
            }
        }

        Messenger.Broadcast("POPUPS_UPDATED");
    }

    /// <summary>
    /// Scales the captured alpha by the tween value. Example: a start alpha of 0.6 at value 0.5
    /// gives 0.3.
    /// </summary>
    void FadeCallBack(float newValue)
    {
        var newColor = _popupShadowStartColor.WithAlpha(newValue*_popupShadowStartColor.a);
        _popupShadow.color = newColor;
    }

    /// <summary>
    /// A completed fade-out disables the shadow. Any other completion marks it Shown.
    /// </summary>
    void FadeCallBackComplete()
    {
        if (_shadowFadeState == FadeDirection.Hiding)
        {
            _popupShadow.gameObject.SetActive(false);
            _shadowFadeState = FadeDirection.Hidden;
        }
        else
        {
            _shadowFadeState = FadeDirection.Shown;
        }
    }

    /// <summary>
    /// Same test as IsAnyPopupOpenWithSuppressVisibility.
    /// </summary>
    public bool HasFullscreenPopup()
    {
        bool returnValue = false;
        for (int i = 0; i < _transitionHistory.Count; i++)
        {
            if (_transitionHistory[i].Popup.suppressVisibilityBehind)
            {
                returnValue = true;
                break;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Settings for one notification: the move time, how many seconds it stays after the move, and
    /// the offset it moves by.
    /// </summary>
    [System.Serializable]
    public struct NotificationOptions
    {
        public float      TweenDuration;
        public float      HoldDuration;
        public Vector3    TweenAmount;
    }

    /// <summary>
    /// Spawns a pooled copy of the prefab under inParent, or under the popup parent when inParent
    /// is null. It places the copy at a viewport position converted to world space and tweens it by
    /// TweenAmount. When the move ends, OnTweenComplete recycles it.
    /// </summary>
    public T ShowNotification<T>(T inPrefab, NotificationOptions inOptions, Vector3 inViewportPosition, Transform inParent) where T : Component
    {
        var parent = inParent ?? _popupParent;

        T notification = ObjectPool.Spawn(inPrefab);
        notification.gameObject.SetActive(true);
        notification.transform.SetParent(parent);
        notification.transform.Identity();

        Vector3 worldPosition = UtilitiesUI.ViewportToWorldRespectingOverlay(parent as RectTransform, inViewportPosition);
        notification.transform.position = worldPosition;

        Vector3 localPosition = notification.transform.localPosition;
        // Zeroing local z keeps the notification on its parent's plane after the world placement.
        localPosition.z = 0;
        notification.transform.localPosition = localPosition;

        // The completion callback targets this manager, and the params carry the options and the
        // component needed for the hold and the recycle.
        iTween.MoveBy(notification.gameObject, iTween.Hash(
                    "name", "Notification" + _notificationCount,
                    "amount", inOptions.TweenAmount, 
                    "time", inOptions.TweenDuration,
                    "oncomplete", "OnTweenComplete",
                    "oncompletetarget", gameObject,
                    "oncompleteparams", new NotificationTweenCompleteParams() {
                        Options = inOptions,
                        Component = notification
                    })
                );

        return notification;
    }

    private struct NotificationTweenCompleteParams
    {
        public NotificationOptions Options;
        public Component Component;
    }

    /// <summary>
    /// A HoldDuration near 0 recycles the notification right away; otherwise a coroutine waits
    /// first. The Unity null test skips a component destroyed in the meantime.
    /// </summary>
    private void OnTweenComplete(object inObject)
    {
        NotificationTweenCompleteParams param = (NotificationTweenCompleteParams)inObject;
        if (Mathf.Approximately(param.Options.HoldDuration, 0))
        {
            if (param.Component)
            {
                ObjectPool.Recycle(param.Component);
            }
        }
        else
        {
            StartCoroutine(WaitForHoldDuration_Coroutine(param));
        }
    }
    
    private IEnumerator WaitForHoldDuration_Coroutine(NotificationTweenCompleteParams inParams)
    {
        yield return new WaitForSeconds(inParams.Options.HoldDuration);
        if (inParams.Component)
        {
            ObjectPool.Recycle(inParams.Component);
        }
    }
}
