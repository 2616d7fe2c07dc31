// Stand-in for UnityEngine.Animator, AnimatorStateInfo, Animation and AnimationState (Unity
// engine): they keep their parameters and the state or clip played; nothing is animated. An
// Animator has every state; a legacy Animation's clips are blank, so a clip plays only during the
// frame it was started in. The animation events of an Animator's clips are data that a prefab or
// scene gives it (Animator.StateEvent); EngineLoop sends them to the Animator's object on time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] string _state = "";
        [NonSerialized] float _stateTime;
        [NonSerialized] int _tickedFrame = -1;
        [NonSerialized] bool _entered;

        /// <summary>
        /// Stand-in type (not Unity API): an animation event of the clip that a state plays. State ""
        /// is the default state, entered whenever the Animator comes on; a trigger enters the state of
        /// its name. The event sends function (with parameter, if any) to the Animator's object time
        /// seconds into the state, and again every repeat seconds (if above 0) while the state lasts;
        /// an event with a next state is the state's exit transition to it.
        /// </summary>
        [Serializable]
        public class StateEvent
        {
            public string state = "";
            public float time;
            public float repeat;
            public string function;
            public string parameter;
            public string next;

            internal bool Due(float from, float to)
            {
                float at = repeat > 0f && from > time ? time + Mathf.Ceil((from - time) / repeat) * repeat : time;
                return from <= at && at < to;
            }
        }

        /// <summary>Stand-in member (not Unity API): the events of this Animator's clips.</summary>
        public List<StateEvent> events = new List<StateEvent>();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
            if (events.Exists(e => e.state == name))
            {
                Enter(name);
            }
        }

        public void SetTrigger(int id) { _parameters["#" + id] = true; }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out object value) && value is bool && (bool)value; }
        public float GetFloat(string name) { return _parameters.TryGetValue(name, out object value) && value is float ? (float)value : 0f; }
        public int GetInteger(string name) { return _parameters.TryGetValue(name, out object value) && value is int ? (int)value : 0; }

        public bool HasState(int layerIndex, int stateID)
        {
            return true;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Enter(stateName);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Enter(stateName);
        }

        void Enter(string stateName)
        {
            _state = stateName;
            _stateTime = 0f;
            _entered = true;
        }

        /// <summary>Sends the animation events that are due this frame (EngineLoop).</summary>
        internal static void RunEvents()
        {
            foreach (GameObject go in SceneManagement.SceneManager.ActiveObjects())
            {
                foreach (Animator animator in go.GetComponents<Animator>())
                {
                    if (animator.enabled && animator.events.Count > 0)
                    {
                        animator.Tick();
                    }
                }
            }
        }

        /// <summary>
        /// An Animator that was not ticked last frame has just come on: it starts its default state,
        /// unless a script already played one.
        /// </summary>
        void Tick()
        {
            if (_tickedFrame != Time.frameCount - 1 && !_entered)
            {
                Enter("");
            }
            _tickedFrame = Time.frameCount;
            _entered = false;
            string state = _state;
            float from = _stateTime;
            _stateTime += Time.deltaTime * speed;
            foreach (StateEvent e in events.ToArray())
            {
                if (e.state == state && _state == state && !_entered && e.Due(from, _stateTime))
                {
                    if (e.function != null)
                    {
                        gameObject.SendMessage(e.function, e.parameter);
                    }
                    if (e.next != null)
                    {
                        Enter(e.next);
                    }
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;

        internal AnimatorStateInfo(string name)
        {
            _name = name;
        }

        public bool IsName(string name)
        {
            return _name != null && (_name == name || _name.EndsWith("." + name) || name.EndsWith("." + _name));
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [NonSerialized] Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        [NonSerialized] string _playing;
        [NonSerialized] int _playedFrame = -1;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = new AnimationState { _name = name };
                    _states[name] = state;
                }
                return state;
            }
        }

        public bool Play(string animation)
        {
            _playing = animation;
            _playedFrame = Time.frameCount;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return _playing == name && _playedFrame == Time.frameCount;
        }

        public IEnumerator GetEnumerator()
        {
            return _states.Values.GetEnumerator();
        }
    }

    public sealed class AnimationState : Object
    {
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }
}
