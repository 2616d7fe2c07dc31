// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, the null-like state of a
// destroyed object, Destroy (applied at the end of the frame), Instantiate (clones a hierarchy and
// copies serialized fields, pointing references inside the copy at the copies) and the finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int _nextInstanceId;
        internal static List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        static Dictionary<KeyValuePair<Type, bool>, FieldInfo[]> _serializedFields = new Dictionary<KeyValuePair<Type, bool>, FieldInfo[]>();
        static readonly object Skip = new object();

        [NonSerialized] internal string _name = "";
        [NonSerialized] readonly int _instanceId = ++_nextInstanceId;
        [NonSerialized] internal bool _destroyed;

        public string name
        {
            get
            {
                Component component = this as Component;
                return component != null ? component.gameObject._name : _name;
            }
            set
            {
                Component component = this as Component;
                if (component != null)
                {
                    component.gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        #region Destroy

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        /// <summary>Applies the destroys that are due (the end of the frame).</summary>
        internal static void RunDestroys()
        {
            List<KeyValuePair<Object, float>> due = _pendingDestroys.FindAll(p => p.Value <= Time.time);
            _pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> pair in due)
            {
                if (pair.Key != null)
                {
                    pair.Key.DestroyNow();
                }
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.MoveToScene(SceneManager._dontDestroyOnLoad);
        }

        #endregion

        #region Find

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in SceneManager.ActiveObjects())
            {
                T found = go.GetComponent(typeof(T)) as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return (Object[])typeof(Object).GetMethod(nameof(FindObjectsOfType), Type.EmptyTypes).MakeGenericMethod(type).Invoke(null, null);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in SceneManager.ActiveObjects())
            {
                found.AddRange(go.GetComponents<T>());
            }
            return found.ToArray();
        }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CreateInstance(original.GetType());
                CopyFields(original, copy, map);
                copy._name = original._name + "(Clone)";
                (copy as ScriptableObject)?.Created();
                return copy;
            }

            GameObject clone = CopyTree(source, map);
            clone._name = source._name + "(Clone)";
            if (parent != null)
            {
                clone.transform.SetParentRaw(parent, false);
            }
            else
            {
                clone.MoveToScene(SceneManager.TargetScene);
            }
            if (placed)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            clone.Refresh();
            return map[original];
        }

        /// <summary>
        /// A copy of the hierarchy with its serialized fields, in no scene: no script runs on it (an
        /// asset, as AssetBundle gives). The map pairs each original with its copy.
        /// </summary>
        internal static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source._name, null);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source._components)
            {
                if (!(component is Transform) && !component._destroyed)
                {
                    map[component] = go.AddComponentRaw(component.GetType());
                }
            }
            foreach (Transform child in source.transform._children)
            {
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform, false);
            }
            return go;
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        #endregion

        #region Serialized fields

        /// <summary>
        /// The fields Unity serializes: public or [SerializeField], not static, const, readonly or
        /// [NonSerialized]. A stand-in's own fields (this assembly) all count unless [NonSerialized],
        /// as the engine copies its native state.
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type, bool withEngineState)
        {
            FieldInfo[] fields;
            KeyValuePair<Type, bool> key = new KeyValuePair<Type, bool>(type, withEngineState);
            if (_serializedFields.TryGetValue(key, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    bool engineState = withEngineState && f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (engineState || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            _serializedFields[key] = fields;
            return fields;
        }

        /// <summary>
        /// Gives every null serialized field of a [Serializable] class, array or list type an empty
        /// value, as Unity's serializer does for the objects it creates.
        /// </summary>
        internal static void FillSerializable(object owner, int depth)
        {
            foreach (FieldInfo f in SerializedFields(owner.GetType(), false))
            {
                Type type = f.FieldType;
                if (f.GetValue(owner) != null || depth > 7)
                {
                    continue;
                }
                if (type.IsArray)
                {
                    f.SetValue(owner, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(owner, Activator.CreateInstance(type));
                }
                else if (type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0
                    && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                    && type != typeof(string) && (type.Namespace == null || !type.Namespace.StartsWith("System")))
                {
                    object value = CreateInstance(type);
                    FillSerializable(value, depth + 1);
                    f.SetValue(owner, value);
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            (source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in SerializedFields(source.GetType(), true))
            {
                object value = CopyValue(f.GetValue(source), f.FieldType, map, depth);
                if (value != Skip)
                {
                    f.SetValue(target, value);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null class field stays null in the copy here, whereas Unity's serializer gives the
            // clone a new empty instance of a [Serializable] class instead.
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (depth > 7 || declared.IsInterface || declared == typeof(object) || value is Delegate)
            {
                return Skip;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1);
                    copy.SetValue(element == Skip ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object item = CopyValue(element, elementType, map, depth + 1);
                    copy.Add(item == Skip ? null : item);
                }
                return copy;
            }
            // A System value type such as DateTime, Guid or decimal is copied here, whereas Unity
            // does not serialize these, so its clone keeps the value set by the constructor.
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                return type.IsValueType ? value : Skip;
            }
            // Any struct is copied here, even one without [Serializable], which Unity would not
            // serialize.
            if (!type.IsValueType && (type.Attributes & TypeAttributes.Serializable) == 0)
            {
                return Skip;
            }
            // The copy takes the value's runtime type, so a subclass survives, whereas Unity
            // serializes a plain field by its declared type and drops the subclass part.
            object result = type.IsValueType ? value : CreateInstance(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        #endregion

        #region Messages

        static Dictionary<KeyValuePair<Type, string>, MethodInfo> _messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>
        /// Calls the method of that name (private or public, the most derived one, taking no
        /// argument or the one given) as Unity sends its messages. False when there is none.
        /// An exception thrown by it is logged and swallowed.
        /// </summary>
        internal bool SendMessageTo(string methodName, object value, out object result)
        {
            result = null;
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(GetType(), methodName);
            MethodInfo method;
            if (!_messages.TryGetValue(key, out method))
            {
                for (Type t = GetType(); method == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                _messages[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        #endregion
    }
}
