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
                // One popup speaks for the tutorials and the quests (hidden by TutorialManager until one
                // speaks): the quests step a tutorial's line when it is tapped.
                managers.Set<QuestManager>("speechPopup", managers.Placeholder<TutorialManager>("tutorialPopup").GetComponent<TutorialPopup>());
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
            ["intro"] = () =>
            {
                Root("Intro", typeof(IntroController));
                MissionMap();
            },
            // The village (location 1) with the data's generators, the Fishing Hut's town building,
            // buildings (named as their building_node) and action nodes (named as their
            // location_node), the event location's generators, one WorldMapLocation per location,
            // the dashboard in the dashboard variant, and the map controller last.
            ["WorldMap"] = () =>
            {
                Root("Main Camera", typeof(Camera)).tag = "MainCamera";
                GameObject town = Root("Town", typeof(TownController))
                    .Set<TownController>("buildingMenuPrefab", Resources.Load<BuildingMenu>("Prefabs/BuildingMenu"))
                    .Set<TownController>("adContext", "ad_chest")
                    .Set<TownController>("ConfirmationPopup", Popup("Popups/AdConfirmPopup"));
                // The reset's coin chest, a button with its count, waits hidden with its coins until
                // the boat lands; the quest sign is a button.
                GameObject coinChest = town.Placeholder<TownController>("coinChest");
                coinChest.AddComponent<Button>();
                town.Placeholder<TownController>("chestText").transform.SetParent(coinChest.transform, false);
                coinChest.SetActive(false);
                town.Placeholder<TownController>("coins").SetActive(false);
                town.Placeholder<TownController>("questSign").AddComponent<Button>();
                foreach (int generatorID in new[] { 1, 2, 3, 4, 51, 52 })
                {
                    GameObject generator = Root("Generator " + generatorID, typeof(VillageGenerator)).Set<VillageGenerator>("generatorID", generatorID);
                    generator.Placeholder<VillageGenerator>("emptyArt").AddComponent<Animator>();
                }
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/TownBuilding")).name = "Fishing Hut";
                Root("Hut", typeof(BuildingController)).Set<BuildingController>("buildingID", 2);
                // The boat lies at the town's shore; the survivors walk aboard from the beach path.
                GameObject boat = town.Child("Boat", typeof(BuildingController), typeof(ResetBoatController))
                    .Set<BuildingController>("buildingID", 10)
                    .Set<ResetBoatController>("towncontroller", town.GetComponent<TownController>());
                boat.Set<ResetBoatController>("pathPoints", new List<GameObject> { boat.Child("Beach Path") });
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
                GameObject map = Root("WorldMap", typeof(WorldMapController))
                    .Set<WorldMapController>("workerInfoTemplate", Resources.Load<WorkerInfoBox>("Prefabs/WorkerInfoBox"));
                // The action's info box heads the worker selection.
                map.Set<WorldMapController>("actionInfoBox", UnityEngine.Object.Instantiate(Resources.Load<ActionInfoBox>("Prefabs/ActionInfoBox"), map.Placeholder<WorldMapController>("workerSelectionRoot").transform));
            },
            // The HUD, its UI camera, the debug cheats panel, the mission controller, and the location
            // transition, whose "in" animation ends by calling Transitioned.
            ["MainHUD"] = () =>
            {
                Root("UI Camera", typeof(Camera))
                    .Set<Camera>("orthographic", true)
                    .Set<Camera>("cullingMask", 1 << LayerMask.NameToLayer("UI"));
                GameObject hud = Root("MainHUD", typeof(Canvas), typeof(MainHUDController), typeof(MenuPopup), typeof(GeneratorModeHUD));
                GameObject navBar = Root("NavBar", typeof(NavBar));
                for (int i = 0; i < 6; i++)
                {
                    navBar.Child("Tab " + i, typeof(Image), typeof(Button), typeof(NavButton));
                }
                Badge(navBar.transform.GetChild(0).gameObject, "store");
                Badge(navBar.transform.GetChild(3).gameObject, "explore");
                // The map nav bar's buttons are cloned next to their template, in the bar's scroll view.
                MapNavButton mapNavButton = UnityEngine.Object.Instantiate(Resources.Load<MapNavButton>("Prefabs/MapNavButton"), hud.Child("MapNav").Child("Viewport").Child("Content").transform);
                mapNavButton.name = "MapNavButton";
                mapNavButton.gameObject.SetActive(false);
                hud.Set<MainHUDController>("mapNavButtonTemplate", mapNavButton)
                    .Set<MainHUDController>("navBar", navBar.GetComponent<NavBar>())
                    .Set<MainHUDController>("questButtonRoot", hud.Child("QuestButton", typeof(Image), typeof(Button), typeof(Animator)))
                    .Set<MainHUDController>("tapRewardPrefab", Resources.Load<FloatingTextGenericIcon>("Prefabs/TapReward"));
                // The achievements button: a popup button naming the popup's resource.
                GenericPopupButton achievements = UnityEngine.Object.Instantiate(Resources.Load<GenericPopupButton>("Prefabs/AchievementsButton"), hud.transform);
                achievements.name = "AchievementsButton";
                // Badges: a quest done (the achievements button), a forge upgrade affordable (the
                // forge mode button), a level reached (the level bar), an event upgrade affordable
                // (the event's upgrades button).
                GameObject levelBar = hud.Placeholder<MainHUDController>("castawayLevelBar");
                Badge(achievements.gameObject, "achievements");
                Badge(hud.Placeholder<GeneratorModeHUD>("forgeModeButton"), "forge");
                Badge(levelBar, "village");
                Badge(hud.Placeholder<MainHUDController>("eventBoostButton"), "village_upgrades");
                // The menu drawer's Google Play Games button and its "rate us" button.
                GameObject menu = hud.Placeholder<MenuPopup>("menuRoot");
                GameObject gpg = menu.Child("GPGButton", typeof(Image), typeof(Button), typeof(GPGButton));
                gpg.Set<GPGButton>("gpgImage", gpg.GetComponent<Image>());
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/RateButton"), menu.transform).name = "RateButton";
                // The debug cheats panel: a toggle per cheat, cloned from its template.
                GameObject cheats = Root("Cheats", typeof(GameCheats));
                GameObject cheat = cheats.Child("Toggle", typeof(Image), typeof(Toggle));
                cheat.Child("Label", typeof(Text));
                cheats.Set<GameCheats>("toggleTemplate", cheat.GetComponent<Toggle>());
                // The sand dollar and gem totals, the level bar under the root that hides it while
                // a popup is open, and the Coconut TV button under its root.
                hud.Placeholder<MainHUDController>("softCurrencyLabel").Set<GoldLabel>("isPlayerTotal", true);
                hud.Placeholder<MainHUDController>("hardCurrencyRoot").AddWiredComponent<GemsLabel>();
                levelBar.transform.SetParent(hud.Placeholder<MainHUDController>("playerLevelRoot").transform, false);
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/AdsButton"), hud.Placeholder<MainHUDController>("adButtonRoot").transform);
                // The currency tier hint: the old and the new tier icon on a display that waits hidden.
                GameObject conversion = hud.Child("CurrencyConversionPopup", typeof(CurrencyConversionPopup));
                GameObject display = conversion.Placeholder<CurrencyConversionPopup>("displayObject");
                display.AddComponent<Animator>();
                conversion.Placeholder<CurrencyConversionPopup>("oldCurrency").transform.SetParent(display.transform, false);
                conversion.Placeholder<CurrencyConversionPopup>("newCurrency").transform.SetParent(display.transform, false);
                display.SetActive(false);
                // The event button holds its label, which shows the event's time left.
                GameObject eventLabelRoot = hud.Placeholder<MainHUDController>("eventButtonLabelRoot");
                eventLabelRoot.transform.SetParent(hud.Placeholder<MainHUDController>("eventButtonRoot").transform, false);
                hud.Placeholder<MainHUDController>("eventButtonLabel").transform.SetParent(eventLabelRoot.transform, false);
                // The level bar's level-up overlay waits hidden until a level is reached.
                levelBar.Set<PlayerLevelIndicator>("playerLevelUpOverlay", UnityEngine.Object.Instantiate(Resources.Load<LevelUpRewards>("Prefabs/LevelUpOverlay"), levelBar.transform));
                MissionMap();
                GameObject transition = Root("Transition", typeof(Animator), typeof(TransitionListener));
                transition.GetComponent<Animator>().events.Add(new Animator.StateEvent { state = "in", time = 0.5f, function = "Transitioned" });
                transition.Set<TransitionListener>("animator", transition.GetComponent<Animator>());
            },
            // The beach and its node slots (tagged ActionSlot) along the track, one every 400 units.
            ["mission_beach"] = () =>
            {
                GameObject environment = Root("Environment", typeof(EnvironmentController));
                for (int i = 0; i < 6; i++)
                {
                    GameObject slot = environment.Child("Slot " + i);
                    slot.tag = "ActionSlot";
                    slot.transform.localPosition = new Vector3(400 * i, 0, 0);
                }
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

        /// <summary>
        /// The splash and init progress, shown while the managers start, and the HUD that the popups
        /// the boot may open (a refused login's message) push their currency to: asleep, as it has
        /// nothing to show before the game's data, until the village's HUD replaces it.
        /// </summary>
        static void Splash()
        {
            Root("Splash", typeof(Canvas), typeof(SplashScreenController), typeof(InitProgressBar))
                .Set<InitProgressBar>("messages", new[] { "Gathering coconuts...", "Lighting the fire..." });
            foreach (MonoBehaviour part in Root("MainHUD", typeof(MainHUDController)).GetComponentsInChildren<MonoBehaviour>())
            {
                part.enabled = false;
            }
            MissionMap();
        }

        /// <summary>
        /// The mission controller (with its HUD, countdown and quit confirmation): every scene holds
        /// one, as the back key asks it whether a mission runs wherever the managers run.
        /// </summary>
        static void MissionMap()
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/MissionMap")).name = "MissionMap";
        }

        /// <summary>A notification badge on the object: shown while the key is set.</summary>
        static void Badge(GameObject parent, string key)
        {
            GameObject badge = parent.Child("badge", typeof(NotificationIndicator)).Set<NotificationIndicator>("notificationKey", key);
            badge.Placeholder<NotificationIndicator>("indicator").AddComponent<TMPro.TextMeshProUGUI>().text = "!";
        }

        /// <summary>An action node, named as its action's location_node, with its worker slots and the sound of its work.</summary>
        static void ActionNode(string locationNode, int slotCount)
        {
            GameObject node = Root(locationNode, typeof(ActionController))
                .Set<ActionController>("ItemTemplate", Resources.Load<LevelUpRewardItem>("Prefabs/LevelUpRewardItem"))
                .Set<ActionController>("audioClips", new List<AudioClip> { Resources.Load<AudioClip>("Audio/SFX/" + locationNode) });
            // The sign post calls for its tool by animation.
            node.Placeholder<ActionController>("signPostRoot").AddComponent<Animator>();
            var slots = new InteractWorkerSlot[slotCount];
            for (int i = 0; i < slotCount; i++)
            {
                slots[i] = node.Child("Slot " + i, typeof(SpriteRenderer), typeof(InteractWorkerSlot))
                    .Set<InteractWorkerSlot>("controller", node.GetComponent<ActionController>())
                    .GetComponent<InteractWorkerSlot>();
            }
            node.Set<ActionController>("workerSlots", slots);
        }

        /// <summary>A popup reference as a scene holds it: the popup's resource path.</summary>
        static ResourcePopup Popup(string path)
        {
            var popup = new ResourcePopup();
            typeof(ResourcePopup).GetField("resx", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, path);
            return popup;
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
