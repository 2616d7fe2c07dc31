// Part of the service stand-ins (Kongregate, Social, Unity IAP, IronSource), not Unity API: runs
// their answers on a later frame of the player loop, as the real SDKs answer from the device's side.
// A hidden object ("ServiceCallbacks", DontDestroyOnLoad) carries them; it is made again when gone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal class ServiceCallbacks : MonoBehaviour
    {
        static ServiceCallbacks _instance;
        List<KeyValuePair<int, Action>> _queue = new List<KeyValuePair<int, Action>>();

        /// <summary>Runs the action in the next frame (after the one in progress).</summary>
        internal static void NextFrame(Action action)
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ServiceCallbacks");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ServiceCallbacks>();
            }
            _instance._queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        void Update()
        {
            List<KeyValuePair<int, Action>> due = _queue.FindAll(c => c.Key < Time.frameCount);
            _queue.RemoveAll(c => c.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> callback in due)
            {
                // Each answer arrives on its own, as a separate message from the device would.
                try
                {
                    callback.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
