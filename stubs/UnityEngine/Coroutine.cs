// Stand-in for the Unity coroutine types (Unity engine): YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame, WaitUntil, WaitWhile,
// CustomYieldInstruction and AsyncOperation. A coroutine runs to its first yield at once; then
// EngineLoop resumes it after Update (null, seconds, nested routines, custom instructions) or at
// the end of the frame (WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> _running = new List<Coroutine>();

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        float _resumeAt;
        int _steppedFrame = -1;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            _done = true;
            _running.Remove(this);
        }

        bool Ready(bool endOfFrame)
        {
            if (_done || (_wait is WaitForEndOfFrame) != endOfFrame)
            {
                return false;
            }
            if (endOfFrame || _steppedFrame == Time.frameCount)
            {
                return endOfFrame;
            }
            if (_wait is WaitForSeconds)
            {
                return Time.time >= _resumeAt;
            }
            if (_wait is Coroutine)
            {
                return ((Coroutine)_wait)._done;
            }
            if (_wait is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)_wait).keepWaiting;
            }
            if (_wait is AsyncOperation)
            {
                return ((AsyncOperation)_wait).isDone;
            }
            return true;
        }

        /// <summary>Runs the routine to its next yield (into and out of nested routines).</summary>
        internal void Step()
        {
            _steppedFrame = Time.frameCount;
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    _stack.Push((IEnumerator)current);
                    continue;
                }
                _wait = current;
                if (current is WaitForSeconds)
                {
                    _resumeAt = Time.time + ((WaitForSeconds)current)._seconds;
                }
                return;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (after Update, or at the end of the frame).</summary>
        internal static void RunWaiting(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (coroutine.Ready(endOfFrame))
                {
                    coroutine.Step();
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;

        public bool isDone { get { return _isDone; } }
        /// <summary>
        /// Gives only 0 or 1 here. Unity reports progress in between, and holds a scene load at 0.9
        /// while scene activation is not allowed.
        /// </summary>
        public float progress { get { return _isDone ? 1f : 0f; } }
    }
}
