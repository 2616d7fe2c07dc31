// Stand-in for UnityEngine.SceneManagement.SceneManager, Scene and LoadSceneMode (Unity engine).
// Scene files do not exist: loading a scene (on the next frame, as Unity does) calls SceneBuilder,
// which the player sets, to build its root objects; their scripts wake once it is all built.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal class SceneState
    {
        public string Name;
        public bool IsLoaded;
        public readonly List<GameObject> Roots = new List<GameObject>();
    }

    public struct Scene
    {
        readonly SceneState _state;

        internal Scene(SceneState state)
        {
            _state = state;
        }

        public string name { get { return _state == null ? null : _state.Name; } }
        public bool isLoaded { get { return _state != null && _state.IsLoaded && SceneManager._loaded.Contains(_state); } }

        public bool IsValid()
        {
            return _state != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return _state == null ? new GameObject[0] : _state.Roots.FindAll(go => go != null).ToArray();
        }
    }

    public class SceneManager
    {
        /// <summary>Stand-in member (not Unity API): set by the player; builds the named scene's root objects.</summary>
        public static Action<string> SceneBuilder;

        internal static List<SceneState> _loaded = new List<SceneState>();
        internal static SceneState _dontDestroyOnLoad = new SceneState { Name = "DontDestroyOnLoad", IsLoaded = true };
        static SceneState _active;
        static SceneState _building;
        static List<KeyValuePair<string, LoadSceneMode>> _pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static List<AsyncOperation> _pendingOperations = new List<AsyncOperation>();

        /// <summary>The scene that receives new root GameObjects: the one being built, else the active one.</summary>
        internal static SceneState TargetScene
        {
            get
            {
                if (_building != null)
                {
                    return _building;
                }
                if (_active == null)
                {
                    _active = new SceneState { Name = "Untitled", IsLoaded = true };
                    _loaded.Add(_active);
                }
                return _active;
            }
        }

        public static int sceneCount { get { return _loaded.Count; } }

        public static Scene GetActiveScene()
        {
            return new Scene(TargetScene);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(_loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(_loaded.Find(s => s.Name == name));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            _pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            AsyncOperation operation = new AsyncOperation();
            _pendingOperations.Add(operation);
            return operation;
        }

        public static bool UnloadScene(string sceneName)
        {
            SceneState scene = _loaded.Find(s => s.Name == sceneName);
            if (scene == null)
            {
                return false;
            }
            // This unloads even the only loaded scene; Unity refuses to unload the last one.
            DestroyRoots(scene);
            _loaded.Remove(scene);
            if (_active == scene)
            {
                _active = _loaded.Count > 0 ? _loaded[0] : null;
            }
            return true;
        }

        static void DestroyRoots(SceneState scene)
        {
            foreach (GameObject root in scene.Roots.ToArray())
            {
                root.DestroyNow();
            }
        }

        /// <summary>Loads the scenes asked for since the last frame (start of a frame).</summary>
        internal static void RunPending()
        {
            List<KeyValuePair<string, LoadSceneMode>> pending = _pending;
            List<AsyncOperation> operations = _pendingOperations;
            _pending = new List<KeyValuePair<string, LoadSceneMode>>();
            _pendingOperations = new List<AsyncOperation>();
            foreach (KeyValuePair<string, LoadSceneMode> load in pending)
            {
                Load(load.Key, load.Value);
            }
            foreach (AsyncOperation operation in operations)
            {
                // Done after one frame; Unity's async loads can take several frames.
                operation._isDone = true;
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneState old in _loaded.ToArray())
                {
                    DestroyRoots(old);
                }
                _loaded.Clear();
                Time.LevelLoaded();
            }
            // Any name loads, even one the builder does not know; Unity refuses a scene that is
            // not in the build settings.
            SceneState scene = new SceneState { Name = sceneName };
            _loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                _active = scene;
            }
            _building = scene;
            MonoBehaviour._hold++;
            try
            {
                if (SceneBuilder != null)
                {
                    SceneBuilder(sceneName);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                MonoBehaviour._hold--;
                _building = null;
            }
            scene.IsLoaded = true;
            List<GameObject> roots = new List<GameObject>(scene.Roots);
            roots.AddRange(_dontDestroyOnLoad.Roots);
            foreach (GameObject root in roots)
            {
                root.Refresh();
            }
        }

        /// <summary>Every active GameObject of the loaded scenes (and DontDestroyOnLoad), parents first.</summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            List<SceneState> scenes = new List<SceneState>(_loaded);
            scenes.Add(_dontDestroyOnLoad);
            foreach (SceneState scene in scenes)
            {
                foreach (GameObject root in scene.Roots.ToArray())
                {
                    foreach (GameObject go in ActiveTree(root))
                    {
                        yield return go;
                    }
                }
            }
        }

        static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            if (!go._activeSelf || go._destroyed)
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform._children.ToArray())
            {
                foreach (GameObject found in ActiveTree(child.gameObject))
                {
                    yield return found;
                }
            }
        }

        /// <summary>Destroys every scene object and forgets the scenes (EngineLoop.Reset).</summary>
        internal static void Reset()
        {
            foreach (SceneState scene in _loaded.ToArray())
            {
                DestroyRoots(scene);
            }
            DestroyRoots(_dontDestroyOnLoad);
            _loaded.Clear();
            _active = null;
            _building = null;
            _pending.Clear();
            _pendingOperations.Clear();
        }
    }
}
