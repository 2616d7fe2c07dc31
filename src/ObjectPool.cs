/*
 * Pools instances of prefab components so they can be reused instead of being instantiated and
 * destroyed each time. Two dictionaries on the singleton hold the bookkeeping: one maps each
 * prefab to its idle instances, and the other maps each spawned instance back to its prefab. Spawn
 * reuses an idle instance or instantiates a new one, and records it in the second map. Recycle
 * moves a recorded instance back into its idle list, deactivated and parented under the pool, and
 * destroys any object it does not recognise.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;

public sealed class ObjectPool : SynapseBehaviourSingleton<ObjectPool>
{
    // there will only be one instance of this class
    public ObjectPool() { }

    // lookup dictionary
    private Dictionary<Component, List<Component>> _prefabToInstancesLookup = new Dictionary<Component, List<Component>>();
    private Dictionary<Component, Component> _instanceToPrefabLookup = new Dictionary<Component, Component>();

    /// <summary>
    /// Forgets every idle and spawned instance without destroying any of them. Recycling an object
    /// that was spawned before this call then destroys it, because it is no longer in the instance
    /// map.
    /// </summary>
    public static void Clear()
    {
        Instance._prefabToInstancesLookup.Clear();
        Instance._instanceToPrefabLookup.Clear();
    }

    /// <summary>
    /// Warms the pool by spawning inCount instances at once and then recycling them all. Existing
    /// idle instances are taken first, so the idle count ends at the larger of the old count and
    /// inCount. For example, with 2 idle and inCount 5, 2 are reused, 3 are created and 5 end up
    /// idle.
    /// </summary>
    public static void InitializePool<T>(T prefab, int inCount)
        where T : Component
    {
        List<T> pool = new List<T>();
        for ( int i = 0; i < inCount; ++i )
            pool.Add(Spawn(prefab));
        for ( int i = 0; i < pool.Count; ++i )
            Recycle(pool[i]);
    }

    // spawn and set parent
    public static T Spawn<T>( T inPrefabReference, Transform inParent )
        where T : Component
    {
        T objectToSpawn = ObjectPool.Spawn(inPrefabReference);
        objectToSpawn.transform.SetParent(inParent);

        // Recycle deactivates pooled instances, so this overload reactivates them; the
        // one-argument Spawn hands them back still inactive.
        if (!objectToSpawn.gameObject.activeSelf)
            objectToSpawn.gameObject.SetActive(true);

        if (objectToSpawn is UIElement)
            (objectToSpawn as UIElement).OnSpawned();
        return objectToSpawn;
    }


    // if there's no inactive instance of desired prefab found, instantiate a new one
    public static T Spawn<T>(T prefab)
        where T : Component
    {
        if ( !Instance._prefabToInstancesLookup.ContainsKey(prefab) )
            Instance._prefabToInstancesLookup.Add(prefab, new List<Component>());

        T result = null;
        List<Component> instances = Instance._prefabToInstancesLookup[prefab];
        if ( instances.Count > 0 )
        {
            // Pops entries from the front and skips any that compare equal to null or are not of
            // type T, so a destroyed idle instance is discarded rather than returned.
            while ( result == null && instances.Count > 0 )
            {
                result = instances[0] as T;
                instances.RemoveAt(0);
            }
            if ( result != null )
            {
                result.transform.SetParent(null);
                Instance._instanceToPrefabLookup.Add(result, prefab);
            }
        }
        if ( !result )
        {
            result = GameObject.Instantiate(prefab);
            Instance._instanceToPrefabLookup.Add(result, prefab);
        }

        return result;
    }

    // if the object to recycle is inside my list, add it back. otherwise obliterate it
    public static void Recycle<T>( T obj )
        where T : Component
    {
        if ( obj != null )
        {
            if ( obj is UIElement )
                (obj as UIElement).OnRecycled();

            if ( HasInstance && Instance._instanceToPrefabLookup.ContainsKey(obj) )
            {
                Instance._prefabToInstancesLookup[Instance._instanceToPrefabLookup[obj]].Add(obj);
                Instance._instanceToPrefabLookup.Remove(obj);
                obj.transform.SetParent(Instance.transform);
                obj.gameObject.SetActive(false);
            }
            else
                GameObject.Destroy(obj.gameObject);
        }
    }

    // count of pooled instances
    public static int Count<T>(T prefab)
        where T : Component
    {
        if ( Instance._prefabToInstancesLookup.ContainsKey(prefab) )
            return Instance._prefabToInstancesLookup[prefab].Count;
        return 0;
    }
}
