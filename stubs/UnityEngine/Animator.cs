// Stand-in for UnityEngine.Animator, AnimatorStateInfo, Animation and AnimationState (Unity
// engine): they keep their parameters and the state or clip played; nothing is animated. An
// Animator has every state; a legacy Animation's clips are blank, so a clip plays only during the
// frame it was started in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] string _state = "";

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

        public void SetTrigger(string name) { _parameters[name] = true; }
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
            _state = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            _state = stateName;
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
    }
}
