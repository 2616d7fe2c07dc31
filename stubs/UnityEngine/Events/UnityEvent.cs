// Stand-in for UnityEngine.Events (Unity engine): UnityAction, UnityEventBase, UnityEvent and
// UnityEvent<T>. Listeners added at run time are really invoked; they are not serialized, so an
// instantiated copy starts without them, as in Unity. The listeners that a scene or prefab wired in
// the editor are the event's persistent calls (UnityEventBase.calls), invoked first and copied.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Stand-in member (not Unity API): the listeners wired in the editor.</summary>
        public List<PersistentCall> calls = new List<PersistentCall>();

        public abstract void RemoveAllListeners();
    }

    /// <summary>
    /// Stand-in type (not Unity API): a listener wired in the editor: the named method of the
    /// target object's scripts, given the string argument if there is one.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;

        internal void Invoke()
        {
            (target as GameObject ?? ((Component)target).gameObject).SendMessage(method, argument);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public override void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (PersistentCall call in calls.ToArray())
            {
                call.Invoke();
            }
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public override void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
