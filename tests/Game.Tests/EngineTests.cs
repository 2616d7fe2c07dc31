// Tests of the engine rules that the game's jobs rest on: script lifecycle and destroy, Instantiate,
// coroutine waits, prefab loading and PlayerPrefs persistence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Recorder logs each lifecycle message it receives as "name.Message" into the shared Calls
    /// list, so a test can check the order of calls across objects.
    /// </summary>
    public class Recorder : MonoBehaviour
    {
        /// <summary>
        /// Calls is shared by every Recorder, and the test class constructor clears it so each test
        /// starts with an empty log.
        /// </summary>
        public static List<string> Calls = new List<string>();

        void Awake() { Calls.Add(name + ".Awake"); }
        void OnEnable() { Calls.Add(name + ".OnEnable"); }
        void Start() { Calls.Add(name + ".Start"); }
        void Update() { Calls.Add(name + ".Update"); }
        void OnDisable() { Calls.Add(name + ".OnDisable"); }
        void OnDestroy() { Calls.Add(name + ".OnDestroy"); }
    }

    [Serializable]
    public class Slot
    {
        public Transform target;
        public int count;
    }

    /// <summary>
    /// Holder gathers the field kinds the Instantiate and prefab tests check: a private
    /// SerializeField, an outside GameObject, a nested serializable class, a component list, a
    /// sprite, a self-typed reference and a NonSerialized field.
    /// </summary>
    public class Holder : MonoBehaviour
    {
        [SerializeField] Transform _child;
        public GameObject other;
        public Slot slot;
        public List<Recorder> recorders = new List<Recorder>();
        public Sprite icon;
        public Holder nested;
        [NonSerialized] public int notCopied;

        public Transform Child { get { return _child; } set { _child = value; } }
    }

    public class Waiter : MonoBehaviour
    {
        public List<string> steps = new List<string>();
        public bool go;

        /// <summary>
        /// Each step is logged after one kind of wait ends (a frame, a nested routine with a timed
        /// wait, a condition), so the steps list shows how far the routine got.
        /// </summary>
        public IEnumerator Run()
        {
            steps.Add("begin");
            yield return null;
            steps.Add("frame");
            yield return Nested();
            steps.Add("after nested");
            yield return new WaitUntil(() => go);
            steps.Add("until");
        }

        IEnumerator Nested()
        {
            yield return new WaitForSeconds(0.2f);
            steps.Add("seconds");
        }
    }

    [Collection("Game")]
    public class EngineTests : IDisposable
    {
        readonly string _dataPath = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));

        public EngineTests()
        {
            Application.persistentDataPath = _dataPath;
            EngineLoop.Reset();
            Recorder.Calls.Clear();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            // RootPath is cleared so a prefab folder set by one test does not carry into the next
            // test of the collection.
            Resources.RootPath = null;
            if (Directory.Exists(_dataPath))
            {
                Directory.Delete(_dataPath, true);
            }
        }

        [Fact]
        public void LifecycleRunsInUnityOrderAndDestroyLandsAtEndOfFrame()
        {
            // B is made inactive before its Recorder is added, so its Awake and OnEnable wait
            // until activation, while A's run at once inside AddComponent.
            GameObject inactive = new GameObject("B");
            inactive.SetActive(false);
            inactive.AddComponent<Recorder>();
            GameObject go = new GameObject("A");
            Recorder recorder = go.AddComponent<Recorder>();
            Assert.Equal(new[] { "A.Awake", "A.OnEnable" }, Recorder.Calls);

            EngineLoop.RunFrame();
            inactive.SetActive(true);
            EngineLoop.RunFrame();
            // Activating B logs its Awake and OnEnable at once; in the next frame B's Start runs
            // before any Update, and B updates ahead of A.
            Assert.Equal(new[] { "A.Awake", "A.OnEnable", "A.Start", "A.Update", "B.Awake", "B.OnEnable", "B.Start", "B.Update", "A.Update" }, Recorder.Calls);

            Recorder.Calls.Clear();
            // Destroy is deferred: go still compares non-null until the next frame runs its
            // Updates, then A's OnDisable and OnDestroy, after which object and component compare
            // as null.
            UnityEngine.Object.Destroy(go);
            Assert.True(go != null);
            EngineLoop.RunFrame();
            Assert.True(go == null);
            Assert.False(recorder);
            Assert.Equal(new[] { "B.Update", "A.Update", "A.OnDisable", "A.OnDestroy" }, Recorder.Calls);
            Assert.Null(GameObject.Find("A"));
            Assert.NotNull(GameObject.Find("B"));
        }

        [Fact]
        public void InstantiateCopiesSerializedFieldsAndPointsInnerReferencesAtTheCopies()
        {
            GameObject outside = new GameObject("Outside");
            GameObject root = new GameObject("Root");
            GameObject child = new GameObject("Child");
            child.transform.SetParent(root.transform);
            Recorder recorder = child.AddComponent<Recorder>();
            Holder holder = root.AddComponent<Holder>();
            holder.Child = child.transform;
            holder.other = outside;
            holder.slot = new Slot { target = child.transform, count = 3 };
            holder.recorders.Add(recorder);
            holder.notCopied = 7;

            // Instantiating a component clones its whole GameObject hierarchy and returns the
            // matching Holder on the copy.
            Holder copy = UnityEngine.Object.Instantiate(holder);

            Assert.Equal("Root(Clone)", copy.name);
            Transform copiedChild = copy.transform.Find("Child");
            Assert.NotSame(child.transform, copiedChild);
            Assert.Same(copiedChild, copy.Child);
            // References into the copied hierarchy (_child, slot.target, the recorders entry)
            // point at the copies, while other, outside it, keeps the original; notCopied falls
            // back to 0 and the cloned Recorder wakes a second time.
            Assert.Same(outside, copy.other);
            Assert.NotSame(holder.slot, copy.slot);
            Assert.Same(copiedChild, copy.slot.target);
            Assert.Equal(3, copy.slot.count);
            Assert.Same(copiedChild.GetComponent<Recorder>(), Assert.Single(copy.recorders));
            Assert.Equal(0, copy.notCopied);
            Assert.Equal(2, Recorder.Calls.FindAll(c => c == "Child.Awake").Count);
        }

        [Fact]
        public void CoroutinesWaitForFramesSecondsNestedRoutinesAndConditions()
        {
            Waiter waiter = new GameObject("W").AddComponent<Waiter>();
            waiter.StartCoroutine(waiter.Run());
            // StartCoroutine runs the routine up to its first yield at once, so "begin" is there
            // before any frame.
            Assert.Equal(new[] { "begin" }, waiter.steps);

            EngineLoop.RunFrame();
            Assert.Equal(new[] { "begin", "frame" }, waiter.steps);

            EngineLoop.RunFrame();
            Assert.Equal(2, waiter.steps.Count);
            // The 0.2 s wait in Nested outlasts one frame; 0.3 s passes it, and Run resumes
            // straight after Nested ends, adding "after nested" in the same step.
            EngineLoop.RunFor(0.3f);
            Assert.Equal(new[] { "begin", "frame", "seconds", "after nested" }, waiter.steps);

            waiter.go = true;
            EngineLoop.RunFrame();
            Assert.Equal("until", waiter.steps[4]);

            waiter.steps.Clear();
            waiter.go = false;
            waiter.StartCoroutine(waiter.Run());
            // Deactivating the object stops its coroutines and reactivating does not restart them,
            // so only the synchronous "begin" remains.
            waiter.gameObject.SetActive(false);
            waiter.gameObject.SetActive(true);
            EngineLoop.RunFrame();
            Assert.Equal(new[] { "begin" }, waiter.steps);
        }

        [Fact]
        public void PrefabJsonResolvesReferencesAndWiresPlaceholders()
        {
            string root = Path.Combine(_dataPath, "Resources");
            Directory.CreateDirectory(Path.Combine(root, "Prefabs"));
            // "#Inner" names a child by path and "#" the prefab root; component types resolve by
            // short or full name, and the Inner child starts inactive.
            File.WriteAllText(Path.Combine(root, "Prefabs", "Box.prefab"), @"{
                ""components"": [ { ""type"": ""Holder"", ""fields"": {
                    ""_child"": ""#Inner"", ""other"": ""#"", ""slot"": { ""target"": ""#Inner"", ""count"": 2 },
                    ""recorders"": [ ""#Inner"" ] } } ],
                ""children"": [ { ""name"": ""Inner"", ""active"": false, ""components"": [ { ""type"": ""Game.Tests.Recorder"" } ] } ] }");
            Resources.RootPath = root;

            Holder prefab = Resources.Load<Holder>("Prefabs/Box");
            Assert.Equal("Box", prefab.name);
            Assert.Same(prefab.transform.Find("Inner"), prefab.Child);
            Assert.Same(prefab.gameObject, prefab.other);
            Assert.Equal(2, prefab.slot.count);
            Assert.Same(prefab.Child.GetComponent<Recorder>(), Assert.Single(prefab.recorders));
            // Fields the JSON leaves out are wired with placeholders: the sprite is named after
            // its field, and nested gets a child "nested" with its own Holder, two levels deep
            // before null.
            Assert.Equal("icon", prefab.icon.name);
            Assert.Same(prefab.transform.Find("nested").GetComponent<Holder>(), prefab.nested);
            Assert.NotNull(prefab.nested.nested);
            Assert.Null(prefab.nested.nested.nested);
            // Load caches, so the second call returns the same instance, and a missing path gives
            // null.
            Assert.Same(prefab, Resources.Load<Holder>("Prefabs/Box"));
            Assert.Null(Resources.Load<GameObject>("Prefabs/Missing"));
            // Loading a prefab runs no lifecycle messages, and the copy keeps Inner inactive, so
            // its Recorder wakes only when activated.
            Assert.Empty(Recorder.Calls);

            Holder copy = UnityEngine.Object.Instantiate(prefab);
            Assert.Same(copy.transform.Find("Inner"), copy.Child);
            Assert.Empty(Recorder.Calls);
            copy.Child.gameObject.SetActive(true);
            Assert.Equal(new[] { "Inner.Awake", "Inner.OnEnable" }, Recorder.Calls);
        }

        [Fact]
        public void PlayerPrefsPersistAcrossResetThroughTheirFile()
        {
            PlayerPrefs.SetInt("sessions", 4);
            PlayerPrefs.SetString("user", "abc");
            // Reset reloads the prefs from their file under persistentDataPath, so values survive
            // it; after DeleteAll the next Reset finds no keys.
            EngineLoop.Reset();
            Assert.Equal(4, PlayerPrefs.GetInt("sessions"));
            Assert.Equal("abc", PlayerPrefs.GetString("user"));

            PlayerPrefs.DeleteAll();
            EngineLoop.Reset();
            Assert.False(PlayerPrefs.HasKey("sessions"));
        }
    }
}
