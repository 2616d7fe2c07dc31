// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest (Unity engine). Bundles are engine
// data, so a stand-in bundle holds every asset asked of it as a blank placeholder of the type
// asked: a GameObject is a new prefab-like object named after the asset (in no scene), a component
// type such an object carrying that component (wired, see GameObject.AddWiredComponent), art a
// blank asset. An asset that a job needs whole (a mission node, a unit model) is a prefab file,
// Assets/Resources/Bundles/<asset name>.prefab, given as it is. It holds no scenes: the player
// builds every scene through SceneManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        [NonSerialized] Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public bool isStreamedSceneAssetBundle { get { return false; } }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(name);
            Object asset;
            if (!_assets.TryGetValue(name + "|" + type.FullName, out asset))
            {
                asset = Placeholder(assetName, type);
                _assets[name + "|" + type.FullName] = asset;
            }
            return asset;
        }

        static Object Placeholder(string name, Type type)
        {
            if (Resources.IsArt(type))
            {
                return Resources.Blank(type, name);
            }
            Object content = Resources.Load("Bundles/" + name, type);
            if (content != null)
            {
                return content;
            }
            if (type != typeof(GameObject) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            GameObject go = new GameObject(name, null);
            if (!typeof(Component).IsAssignableFrom(type))
            {
                return go;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            Component component = go.AddComponent(type);
            GameObject.Wire(component, go, 0);
            return component;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = LoadAsset(name, type), _isDone = true };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            _assets.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
