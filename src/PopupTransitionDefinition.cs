/*
 * Describes one popup transition: the popup, its effects, optional context and the current state,
 * which starts at None. HasAny and AnyActive scan the effects and stop at the first hit.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupTransitionDefinition
{
    #region State Enum

    public enum State
    {
        None = 0,
        Appearing,
        Hiding,
    }
    #endregion
    
    public State TransitionState;
    public GenericPopup Popup;
    
    public PopupEffectBase[] PopupEffects;
    public object[] Context;

    public PopupTransitionDefinition(GenericPopup inPopup, PopupEffectBase[] inTweens = null, object[] inContext = null)
    {
        Popup = inPopup;
        PopupEffects = inTweens;
        Context = inContext;
        TransitionState = State.None;
    }
    
    public bool HasAny()
    {
        bool hasAny = false;
        for(int i = 0; i < PopupEffects.Length && !hasAny; ++i)
        {
            hasAny = PopupEffects[i] != null;
        }

        return hasAny;
    }

    /// <summary>
    /// Null entries are skipped. For example, effects [null, disabled, enabled] give false, false,
    /// then true, and the scan ends there.
    /// </summary>
    public bool AnyActive()
    {
        bool popupActive = false;
        for(int i = 0; i < PopupEffects.Length && !popupActive; ++i)
        {
            if(PopupEffects[i] != null)
                popupActive = PopupEffects[i].enabled;
        }

        return popupActive;
    }
}
