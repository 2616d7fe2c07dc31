// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the script messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause/Quit), found by name as
// Unity does, plus coroutines and Invoke. EngineLoop drives the per-frame parts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Every behaviour added to a GameObject and not yet destroyed, in order of addition.</summary>
        internal static List<MonoBehaviour> _all = new List<MonoBehaviour>();
        /// <summary>While above zero (a scene or wired object being built) Awake/OnEnable wait.</summary>
        internal static int _hold;
        static List<KeyValuePair<float, Action>> _invokes = new List<KeyValuePair<float, Action>>();

        [NonSerialized] bool _awoken;
        [NonSerialized] bool _started;
        [NonSerialized] bool _onEnableCalled;

        /// <summary>Awake when live, OnEnable/OnDisable when live-and-enabled changes.</summary>
        internal void Sync()
        {
            if (_hold > 0 || _destroyed)
            {
                return;
            }
            bool live = _gameObject.IsLive;
            if (live && !_awoken)
            {
                _awoken = true;
                Call("Awake");
                if (_destroyed)
                {
                    return;
                }
                live = _gameObject.IsLive;
            }
            if (live && enabled && !_onEnableCalled)
            {
                _onEnableCalled = true;
                Call("OnEnable");
            }
            else if (!(live && enabled) && _onEnableCalled)
            {
                if (!live)
                {
                    StopAllCoroutines();
                }
                _onEnableCalled = false;
                Call("OnDisable");
            }
        }

        internal void Disable()
        {
            StopAllCoroutines();
            if (_onEnableCalled)
            {
                _onEnableCalled = false;
                Call("OnDisable");
            }
        }

        internal void CallOnDestroy()
        {
            if (_awoken)
            {
                _awoken = false;
                Call("OnDestroy");
            }
        }

        internal override void MarkDestroyed()
        {
            StopAllCoroutines();
            _all.Remove(this);
            base.MarkDestroyed();
        }

        object Call(string message, object value = null)
        {
            object result;
            SendMessageTo(message, value, out result);
            return result;
        }

        #region Player loop

        internal static void RunUpdates()
        {
            MonoBehaviour[] all = _all.ToArray();
            foreach (MonoBehaviour behaviour in all)
            {
                if (behaviour._onEnableCalled && !behaviour._started && !behaviour._destroyed)
                {
                    behaviour._started = true;
                    IEnumerator routine = behaviour.Call("Start") as IEnumerator;
                    if (routine != null)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            RunMessage(all, "Update");
        }

        internal static void RunLateUpdates()
        {
            RunMessage(_all.ToArray(), "LateUpdate");
        }

        /// <summary>
        /// OnGUI runs once per pass here, and the button labels are cleared first so that they only
        /// hold this pass; Unity calls OnGUI at least twice a frame, once for the Layout event and
        /// once for the Repaint event, and again for each input event.
        /// </summary>
        internal static void RunOnGUI()
        {
            GUILayout.Buttons.Clear();
            RunMessage(_all.ToArray(), "OnGUI");
        }

        static void RunMessage(MonoBehaviour[] all, string message)
        {
            foreach (MonoBehaviour behaviour in all)
            {
                if (behaviour._onEnableCalled && behaviour._started && !behaviour._destroyed)
                {
                    behaviour.Call(message);
                }
            }
        }

        /// <summary>Sends the message to every live behaviour (OnApplicationPause, OnApplicationQuit).</summary>
        internal static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour behaviour in _all.ToArray())
            {
                if (!behaviour._destroyed && behaviour._gameObject.IsLive)
                {
                    behaviour.Call(message, value);
                }
            }
        }

        internal static void RunInvokes()
        {
            List<KeyValuePair<float, Action>> due = _invokes.FindAll(i => i.Key <= Time.time);
            _invokes.RemoveAll(i => i.Key <= Time.time);
            foreach (KeyValuePair<float, Action> invoke in due)
            {
                invoke.Value();
            }
        }

        internal static void ResetAll()
        {
            _all.Clear();
            _invokes.Clear();
            _hold = 0;
        }

        #endregion

        #region Coroutines and Invoke

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!_gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Coroutine._running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Call(methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in Coroutine._running.ToArray())
            {
                if (ReferenceEquals(coroutine._owner, this) && coroutine._routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Coroutine._running.ToArray())
            {
                if (ReferenceEquals(coroutine._owner, this))
                {
                    coroutine.Stop();
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            _invokes.Add(new KeyValuePair<float, Action>(Time.time + time, () =>
            {
                object result;
                if (this != null && !SendMessageTo(methodName, null, out result))
                {
                    Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                }
            }));
        }

        #endregion
    }
}
