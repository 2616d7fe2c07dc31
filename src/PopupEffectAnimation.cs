/*
 * Plays one Animation clip forward to show the popup and backward to hide it. A monitor coroutine
 * waits for the clip to stop, then calls the base class's EndAppear or EndDisappear with the
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Executes a single animation, defined by name, to transition the popup into or out of view.
/// </summary>
public class PopupEffectAnimation : PopupEffectBase
{
    [SerializeField]
    private Animation _animation = null;
    [SerializeField]
    private AnimationClip _clip = null;

    private Coroutine _monitorCoroutine;

    #region Public Sub-Class Methods
    public override void StartAppear(Action inCallback = null)
    {
        base.StartAppear(inCallback);
        // Speed is reset to 1 because a previous hide left it at -1.
        _animation[_clip.name].speed = 1f;
        _animation.Play(_clip.name);

        //Kick off animation finished monitor 
        StopMonitorCoroutine();
        _monitorCoroutine = StartCoroutine(ExecuteCallbackAfterAnimation_Coroutine(inCallback, _clip.name, true));
    }

    public override void StartDisappear(Action inCallback = null)
    {
        base.StartDisappear(inCallback);
        _animation[_clip.name].speed = -1f;
        // A reversed clip at time 0 has nothing to play, so it is moved to the clip's end. A hide
        // that interrupts a show keeps the current time and plays back from there.
        if(_animation[_clip.name].time <= 0f)
        {
            _animation[_clip.name].time = _clip.length;
        }
        _animation.Play(_clip.name);

        //Kick off animation finished monitor 
        StopMonitorCoroutine();
        _monitorCoroutine = StartCoroutine(ExecuteCallbackAfterAnimation_Coroutine(inCallback, _clip.name, false));
    }
    #endregion

    #region Private Methods
    private IEnumerator ExecuteCallbackAfterAnimation_Coroutine(Action inCallback, string inName, bool inAppear)
    {
        while(_animation.IsPlaying(inName))
        {
            yield return null;
        }
        if(inAppear)
        {
            EndAppear(inCallback);
        }
        else
        {
            EndDisappear(inCallback);
        }
        _monitorCoroutine = null;
        yield break;
    }

    /// <summary>
    /// Cancels any pending monitor, so only the latest transition's callback runs.
    /// </summary>
    private void StopMonitorCoroutine()
    {
        if(_monitorCoroutine != null)
        {
            StopCoroutine(_monitorCoroutine);
            _monitorCoroutine = null;
        }
    }
    #endregion
}
