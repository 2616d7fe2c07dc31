// Stand-in for the Unity player loop (Unity engine): the control API by which the player program
// and the tests drive the engine stand-in. Not Unity API.
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Frames per second of RunFor.</summary>
        public static int FrameRate = 30;

        /// <summary>
        /// One frame: time step, scene loads, Start, Update, Invoke timers, coroutines, animation
        /// events, LateUpdate, OnGUI, destroys, end-of-frame coroutines, destroys.
        /// </summary>
        public static void RunFrame()
        {
            Time.Step();
            Input.NextFrame();
            SceneManager.RunPending();
            MonoBehaviour.RunUpdates();
            MonoBehaviour.RunInvokes();
            Coroutine.RunWaiting(false);
            Animator.RunEvents();
            MonoBehaviour.RunLateUpdates();
            MonoBehaviour.RunOnGUI();
            Object.RunDestroys();
            Coroutine.RunWaiting(true);
            Object.RunDestroys();
        }

        /// <summary>
        /// Runs frames in real time for that long, sleeping between frames: at FrameRate, or at
        /// Application.targetFrameRate once the game sets one, as a device caps its frame rate.
        /// </summary>
        public static void RunFor(float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : FrameRate);
            for (int i = 0; clock.Elapsed.TotalSeconds < seconds; i++)
            {
                RunFrame();
                double wait = (i + 1) * frame - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)(wait * 1000));
                }
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            MonoBehaviour.Broadcast("OnApplicationPause", paused);
        }

        /// <summary>OnApplicationQuit to every live behaviour.</summary>
        public static void SendApplicationQuit()
        {
            MonoBehaviour.Broadcast("OnApplicationQuit", null);
        }

        /// <summary>
        /// Destroys every object and forgets scenes, loaded resources, coroutines, timers, input
        /// and recorded device calls and logged errors, and the service stand-ins (Kongregate, Social,
        /// Unity IAP, IronSource) start over; time restarts. persistentDataPath and
        /// SceneManager.SceneBuilder stay. Lets a test boot a fresh game in the same process.
        /// </summary>
        public static void Reset()
        {
            SceneManager.Reset();
            Resources.Reset();
            MonoBehaviour.ResetAll();
            Coroutine._running.Clear();
            Object._pendingDestroys.Clear();
            Input.NextFrame();
            Input.NextFrame();
            PlayerPrefs.Forget();
            Application.OpenedURLs.Clear();
            AndroidJavaClass.Calls.Clear();
            Application.QuitRequested = false;
            Application.targetFrameRate = -1;
            Debug.LoggedErrors.Clear();
            GUILayout.Buttons.Clear();
            Social.Reset();
            Purchasing.StandInBilling.Reset();
            Kongregate.KongregateAPI.Reset();
            IronSource.Reset();
            Time.Reset();
        }
    }
}
