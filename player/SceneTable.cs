// The scenes' root objects: no scene files exist, so this short table names each scene's root
// objects, their components and the few serialized values a scene would hold; every other
// serialized reference is a wired placeholder (GameObject.AddWiredComponent).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    public static class SceneTable
    {
        static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
        {
            ["BootLoader"] = () =>
            {
                Root("Managers", ManagerTypes());
                Root("Kongregate", typeof(KongregateGameObject), typeof(DontDestroyOnLoad));
                Root("Splash", typeof(Canvas), typeof(SplashScreenController), typeof(InitProgressBar));
                Root("Notifications", typeof(GameNotifications), typeof(SimpleNotificationPopup));
                Root("AssetManager", typeof(AssetManager), typeof(DontDestroyOnLoad));
                Root("ObjectPool", typeof(ObjectPool), typeof(DontDestroyOnLoad));
                Root("PerformanceTracker", typeof(PerformanceTracker), typeof(DontDestroyOnLoad));
                Root("DebugManager", typeof(DebugManager), typeof(DontDestroyOnLoad));
                Root("EventSystem", typeof(EventSystem), typeof(CustomStandaloneInputModule), typeof(DontDestroyOnLoad));
            },
        };

        /// <summary>Builds the root objects of the scene being loaded (SceneManager.SceneBuilder).</summary>
        public static void Build(string sceneName)
        {
            Action build;
            if (Scenes.TryGetValue(sceneName, out build))
            {
                build();
            }
        }

        /// <summary>
        /// The Managers object: Managers first, so that it hooks up every manager before any of them
        /// wakes, then the managers its [Manager] properties name, IAPDroidManager for the IAP hookup,
        /// and the framework managers.
        /// </summary>
        static Type[] ManagerTypes()
        {
            var managers = typeof(Managers).GetProperties(BindingFlags.Static | BindingFlags.Public)
                .Where(p => p.IsDefined(typeof(ManagerAttribute)) && !p.PropertyType.IsInterface)
                .Select(p => p.PropertyType);
            return new[] { typeof(Managers) }.Concat(managers)
                .Concat(new[] { typeof(IAPDroidManager), typeof(TimeManager), typeof(WWWManager), typeof(DataManager), typeof(AssetBundleManager), typeof(DorvaDex.MilaNex) })
                .ToArray();
        }

        static GameObject Root(string name, params Type[] components)
        {
            var root = new GameObject(name);
            foreach (Type type in components)
            {
                root.AddWiredComponent(type);
            }
            return root;
        }

        /// <summary>Sets a serialized field that the scene would hold (a data id, say).</summary>
        static GameObject Set<T>(this GameObject root, string field, object value) where T : Component
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(root.GetComponent<T>(), value);
            return root;
        }
    }
}
