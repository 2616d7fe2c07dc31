// The scenes' root objects: no scene files exist, so this short table names each scene's root
// objects, their components and the few serialized values a scene would hold; every other
// serialized reference is a wired placeholder (GameObject.AddWiredComponent). Children appear only
// where the code walks them (nav bar tabs, the quest button's animator, action worker slots).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class SceneTable
    {
        static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
        {
            ["BootLoader"] = () =>
            {
                GameObject managers = Root("Managers", ManagerTypes());
                // The quest speech popup waits hidden until a quest speaks.
                ((TutorialPopup)typeof(QuestManager).GetField("speechPopup", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(managers.GetComponent<QuestManager>())).gameObject.SetActive(false);
                Root("Kongregate", typeof(KongregateGameObject), typeof(DontDestroyOnLoad));
                Splash();
                Root("Notifications", typeof(GameNotifications), typeof(SimpleNotificationPopup));
                Root("AssetManager", typeof(AssetManager), typeof(DontDestroyOnLoad));
                Root("ObjectPool", typeof(ObjectPool), typeof(DontDestroyOnLoad));
                Root("PerformanceTracker", typeof(PerformanceTracker), typeof(DontDestroyOnLoad));
                Root("DebugManager", typeof(DebugManager), typeof(DontDestroyOnLoad));
                Root("EventSystem", typeof(EventSystem), typeof(CustomStandaloneInputModule), typeof(DontDestroyOnLoad));
            },
            // Managers.Restart destroys the scenes' roots (the DontDestroyOnLoad ones stay) and
            // loads this while the managers start again.
            ["RestartLoader"] = () => Splash(),
            ["SplashScreen"] = () => Splash(),
            ["intro"] = () => Root("Intro", typeof(IntroController)),
            // The village (location 1) with the data's generators, the Fishing Hut's town building,
            // buildings (named as their building_node) and action nodes (named as their
            // location_node), the event location's generators, one WorldMapLocation per location,
            // the dashboard in the dashboard variant, and the map controller last.
            ["WorldMap"] = () =>
            {
                Root("Main Camera", typeof(Camera)).tag = "MainCamera";
                GameObject town = Root("Town", typeof(TownController))
                    .Set<TownController>("buildingMenuPrefab", Resources.Load<BuildingMenu>("Prefabs/BuildingMenu"));
                foreach (int generatorID in new[] { 1, 2, 3, 4, 51, 52 })
                {
                    GameObject generator = Root("Generator " + generatorID, typeof(VillageGenerator)).Set<VillageGenerator>("generatorID", generatorID);
                    generator.Placeholder<VillageGenerator>("emptyArt").AddComponent<Animator>();
                }
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/TownBuilding")).name = "Fishing Hut";
                Root("Hut", typeof(BuildingController)).Set<BuildingController>("buildingID", 2);
                Root("Boat", typeof(BuildingController), typeof(ResetBoatController))
                    .Set<BuildingController>("buildingID", 10)
                    .Set<ResetBoatController>("towncontroller", town.GetComponent<TownController>());
                ActionNode("Beach", 2);
                ActionNode("Quarry", 2);
                foreach (int locationID in new[] { 1, 2, 3, 100 })
                {
                    Root("Location " + locationID, typeof(WorldMapLocation)).Set<WorldMapLocation>("locationID", locationID);
                }
                if (Managers.App.IsDashboardVersion)
                {
                    UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Popups/DashboardPopup")).name = "Dashboard";
                }
                Root("WorldMap", typeof(WorldMapController))
                    .Set<WorldMapController>("workerInfoTemplate", Resources.Load<WorkerInfoBox>("Prefabs/WorkerInfoBox"));
            },
            // The HUD, its UI camera, and the mission controller, which must be up whenever the
            // back key asks whether a mission runs.
            ["MainHUD"] = () =>
            {
                Root("UI Camera", typeof(Camera))
                    .Set<Camera>("orthographic", true)
                    .Set<Camera>("cullingMask", 1 << LayerMask.NameToLayer("UI"));
                GameObject hud = Root("MainHUD", typeof(Canvas), typeof(MainHUDController), typeof(MenuPopup), typeof(GeneratorModeHUD));
                hud.Placeholder<MainHUDController>("softCurrencyLabel").Set<GoldLabel>("isPlayerTotal", true);
                GameObject navBar = Root("NavBar", typeof(NavBar));
                for (int i = 0; i < 6; i++)
                {
                    navBar.Child("Tab " + i, typeof(Image), typeof(Button), typeof(NavButton));
                }
                hud.Set<MainHUDController>("mapNavButtonTemplate", Resources.Load<MapNavButton>("Prefabs/MapNavButton"))
                    .Set<MainHUDController>("navBar", navBar.GetComponent<NavBar>())
                    .Set<MainHUDController>("questButtonRoot", hud.Child("QuestButton", typeof(Animator)));
                Root("MissionMap", typeof(MissionMapController))
                    .Set<MissionMapController>("ItemTemplate", Resources.Load<LevelUpRewardItem>("Prefabs/LevelUpRewardItem"));
            },
            ["mission_beach"] = () => Root("Environment", typeof(EnvironmentController)),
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

        /// <summary>The splash and init progress, shown while the managers start.</summary>
        static GameObject Splash()
        {
            return Root("Splash", typeof(Canvas), typeof(SplashScreenController), typeof(InitProgressBar))
                .Set<InitProgressBar>("messages", new[] { "Gathering coconuts...", "Lighting the fire..." });
        }

        /// <summary>An action node, named as its action's location_node, with its worker slots.</summary>
        static void ActionNode(string locationNode, int slotCount)
        {
            GameObject node = Root(locationNode, typeof(ActionController))
                .Set<ActionController>("ItemTemplate", Resources.Load<LevelUpRewardItem>("Prefabs/LevelUpRewardItem"));
            var slots = new InteractWorkerSlot[slotCount];
            for (int i = 0; i < slotCount; i++)
            {
                slots[i] = node.Child("Slot " + i, typeof(SpriteRenderer), typeof(InteractWorkerSlot))
                    .Set<InteractWorkerSlot>("controller", node.GetComponent<ActionController>())
                    .GetComponent<InteractWorkerSlot>();
            }
            node.Set<ActionController>("workerSlots", slots);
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

        static GameObject Child(this GameObject parent, string name, params Type[] components)
        {
            GameObject child = Root(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>The placeholder object a serialized field was wired with.</summary>
        static GameObject Placeholder<T>(this GameObject root, string field) where T : Component
        {
            object value = typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(root.GetComponent<T>());
            return value is Component ? ((Component)value).gameObject : (GameObject)value;
        }

        /// <summary>
        /// Sets a serialized field that the scene would hold (a data id, say), or a property; a
        /// reference to another object of the scene replaces the placeholder the field was wired with.
        /// </summary>
        static GameObject Set<T>(this GameObject root, string member, object value) where T : Component
        {
            T component = root.GetComponent<T>();
            FieldInfo field = typeof(T).GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
            {
                typeof(T).GetProperty(member).SetValue(component, value);
                return root;
            }
            UnityEngine.Object wired = field.GetValue(component) as UnityEngine.Object;
            GameObject placeholder = wired is Component ? ((Component)wired).gameObject : wired as GameObject;
            if (placeholder != null && placeholder.name == member && placeholder.transform.parent == root.transform)
            {
                UnityEngine.Object.DestroyImmediate(placeholder);
            }
            field.SetValue(component, value);
            return root;
        }
    }
}
