// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, scene membership,
// messages and Find. Every GameObject's transform is a RectTransform (a Transform), so UI code that
// casts it works.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        /// <summary>The scene of a root object; null for children and for prefabs (assets).</summary>
        [NonSerialized] internal SceneState _scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, SceneManager.TargetScene)
        {
        }

        internal GameObject(string name, SceneState scene)
        {
            _name = name;
            RectTransform transform = new RectTransform();
            transform._gameObject = this;
            _components.Add(transform);
            MoveToScene(scene);
        }

        public Transform transform { get { return (Transform)_components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws a UnityException when a tag
        /// that is not defined in the project's tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity only accepts layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return IsLive; } }

        /// <summary>Active up to its root, and that root is in a scene: scripts run on it.</summary>
        internal bool IsLive
        {
            get { return ActiveChain && transform.root.gameObject._scene != null && !_destroyed; }
        }

        /// <summary>Active up to its root (a prefab's objects may be active without being live).</summary>
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Refresh();
            }
        }

        internal void MoveToScene(SceneState scene)
        {
            if (_scene != null)
            {
                _scene.Roots.Remove(this);
            }
            _scene = scene;
            if (scene != null)
            {
                scene.Roots.Add(this);
            }
        }

        /// <summary>Brings every behaviour of this hierarchy in line with its state (Awake, OnEnable, OnDisable).</summary>
        internal void Refresh()
        {
            if (MonoBehaviour._hold > 0 || _destroyed)
            {
                return;
            }
            foreach (Component component in _components.ToArray())
            {
                (component as MonoBehaviour)?.Sync();
            }
            foreach (Transform child in transform._children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }

        internal override void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(tree);
            foreach (GameObject go in tree)
            {
                foreach (Component component in go._components.ToArray())
                {
                    (component as MonoBehaviour)?.Disable();
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component component in go._components.ToArray())
                {
                    (component as MonoBehaviour)?.CallOnDestroy();
                }
            }
            transform.SetParentRaw(null, false);
            MoveToScene(null);
            foreach (GameObject go in tree)
            {
                foreach (Component component in go._components)
                {
                    component.MarkDestroyed();
                }
                go._destroyed = true;
            }
        }

        void CollectTree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in transform._children)
            {
                child.gameObject.CollectTree(tree);
            }
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!require.m_Type.IsAbstract && GetComponent(require.m_Type) == null)
                {
                    AddComponent(require.m_Type);
                }
            }
            Component component = AddComponentRaw(componentType);
            (component as MonoBehaviour)?.Sync();
            return component;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            Component component = (Component)CreateInstance(componentType);
            component._gameObject = this;
            FillSerializable(component, 0);
            _components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                MonoBehaviour._all.Add(behaviour);
            }
            return component;
        }

        /// <summary>
        /// Stand-in member (not Unity API): adds a component as a scene or prefab would have wired
        /// it in the editor. Each serialized field (public or [SerializeField]) of a
        /// UnityEngine.Object type that is still null gets a blank placeholder: a component type a
        /// child GameObject named after the field carrying that component, GameObject a child,
        /// Transform a child's transform, an art type a blank asset; arrays and lists stay empty,
        /// abstract types null. Placeholders are filled the same way, two levels deep. Awake and
        /// OnEnable run once all of it is in place.
        /// </summary>
        public Component AddWiredComponent(Type componentType)
        {
            Component component;
            MonoBehaviour._hold++;
            try
            {
                component = AddComponent(componentType);
                Wire(component, this, 0);
            }
            finally
            {
                MonoBehaviour._hold--;
            }
            Refresh();
            return component;
        }

        /// <summary>Stand-in member (not Unity API): see AddWiredComponent(Type).</summary>
        public T AddWiredComponent<T>() where T : Component
        {
            return (T)AddWiredComponent(typeof(T));
        }

        /// <summary>Fills the null serialized Object fields of owner with placeholders (see AddWiredComponent).</summary>
        internal static void Wire(Object owner, GameObject go, int depth, ICollection<string> unset = null)
        {
            foreach (FieldInfo f in SerializedFields(owner.GetType(), false))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(owner) as Object == null && (unset == null || !unset.Contains(f.Name)))
                {
                    Object placeholder = Placeholder(f.FieldType, f.Name, go, depth);
                    if (placeholder != null)
                    {
                        f.SetValue(owner, placeholder);
                    }
                }
            }
        }

        static Object Placeholder(Type type, string name, GameObject go, int depth)
        {
            if (Resources.IsArt(type))
            {
                Object asset = (Object)CreateInstance(type);
                asset._name = name;
                return asset;
            }
            if (go == null || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
            {
                return null;
            }
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            GameObject child = new GameObject(name, null);
            child.transform.SetParentRaw(go.transform, false);
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return child.transform;
            }
            if (typeof(UI.Selectable).IsAssignableFrom(type))
            {
                // A UI button or toggle made in the editor comes with the Image it draws with.
                child.AddComponent(typeof(UI.Image));
            }
            Component component = child.AddComponent(type);
            if (depth + 1 < 2)
            {
                Wire(component, child, depth + 1);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component) && !component._destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in _components)
            {
                if (component is T && !component._destroyed)
                {
                    found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || ActiveChain)
            {
                CollectInChildren(found, includeInactive);
            }
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform._children)
            {
                if (includeInactive || child.gameObject._activeSelf)
                {
                    child.gameObject.CollectInChildren(found, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (t.gameObject.ActiveChain)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!SendMessageHere(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t._parent)
            {
                received |= t.gameObject.SendMessageHere(methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        bool SendMessageHere(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in _components.ToArray())
            {
                object result;
                if (component is MonoBehaviour && !component._destroyed && component.SendMessageTo(methodName, value, out result))
                {
                    received = true;
                }
            }
            return received;
        }

        #endregion

        #region Find

        /// <summary>Finds an active object by name, or by a path "a/b" ("/a/b" from a root).</summary>
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in SceneManager.ActiveObjects())
            {
                if (go._name != parts[0] || (fromRoot && go.transform._parent != null))
                {
                    continue;
                }
                Transform t = go.transform;
                for (int i = 1; t != null && i < parts.Length; i++)
                {
                    t = t._children.Find(c => c.gameObject._name == parts[i] && c.gameObject._activeSelf);
                }
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// This stub keeps no list of defined tags, so an unknown tag simply gives an empty array,
        /// unlike Unity, which throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in SceneManager.ActiveObjects())
            {
                if (go.tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        #endregion
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
