using UnityEngine;
using UnityEngine.UI;
using System;
using DorvaDex;
using static DorvaDex.AbstractManagers;

public class GenericAsset : MonoBehaviour
{
    public GenericAsset()
    {
    }

    private GameObject prefab = null;
    private string expectedAssetName;
    private string currentAsset = null;
    private Action callback;

    private Image image;
    private GameObject artAsset;

    public void ResetAsset()
    {
        ClearAsset();
        expectedAssetName = string.Empty;
        currentAsset = null;
        callback = null;
    }

    public void SetCallback(Action callback)
    {
        this.callback = callback;
    }

    public void ClearAsset()
    {
        // Detach first because Destroy only takes effect at the end of the frame.
        if (prefab != null)
        {
            prefab.transform.parent = null;
            prefab.SetActive(false);
            Destroy(prefab);
            prefab = null;
            currentAsset = null;
        }
    }

    public bool IsAssetLoaded(string assetName)
    {
        return (currentAsset == assetName);
    }

    public void LoadAsset(string assetName, int bundleID, string localPrefix = "")
    {
        // Only a finished load short-circuits; asking again for an asset still loading starts
        // another load.
        if (currentAsset == assetName)
        {
            return;     // already loaded!
        }

        ClearAsset();
        // OnLoadAsset destroys any result whose name no longer matches this, so slow async loads
        // cannot replace a newer request.
        expectedAssetName = assetName;      // this is used to keep track of async activity

        string localAssetName = localPrefix + assetName;;

        // If we are currently loading another asset...cancel that
        // request so you don't get the wrong asset when it finishes
        if (artAsset != null && expectedAssetName != assetName)
        {
            Destroy(artAsset);
        }

        if (image == null)
        {
            image = gameObject.GetOrAddComponent<Image>();
        }

        // Backwards compatible to when LoadAsset signature was
        // only assetName and could look up on fly if unspecified
        // so don't break what has already been done
        if ( bundleID == 0 )
        {
            // 0 means look up by name; a lookup result of 0 or less loads from Resources instead.
            bundleID = DorvaDex.AbstractManagers.AssetBundles.GetBundleIndex(assetName);
        }
        
        // Tries a prefab first, then a sprite; if neither loads, the Image is hidden and the
        // callback never fires.
        if (bundleID > 0)
        {
            // If it's a prefab, instantiate it. Otherwise, set image sprite and preserve aspect
            AssetManager.Instance.LoadAsset<GameObject>(assetName, bundleID, delegate(GameObject g)
            {
                if (g != null)
                {
                    artAsset = Instantiate(g);
                    image.enabled = false;
                    image.gameObject.SetActive(true);
                    OnLoadAsset(assetName, artAsset.transform);
                }
                else
                {
                    AssetManager.Instance.LoadSprite(assetName, bundleID, delegate(Sprite s)
                    {
                        if (s != null)
                        {
                            image.sprite = s;
                            image.enabled = true;
                            image.preserveAspect = true;
                            if (assetName == expectedAssetName)
                            {
                                currentAsset = assetName;
                                if (callback != null)
                                {
                                    callback();
                                }
                            }
                        }
                        else
                        {
                            image.enabled = false;                            
                        }
                    });
                }
            });
        }
        else
        {
            // Loads by the prefixed name, but the result is still matched against the bare
            // assetName.
            UnityEngine.Object obj = Resources.Load(localAssetName, typeof (Transform));
            Transform t = (Transform) Instantiate(obj, this.transform.position, this.transform.rotation);
            OnLoadAsset(assetName, t);
        }
    }

	private void OnLoadAsset(string assetName, Transform t)
    {
        // Async always returns after sync load in some cases, so we should beware of this possibility
        if (assetName == expectedAssetName)
        {
            // Takes ownership of the new object and puts it at local origin with unit scale and no
            // rotation.
            ClearAsset();
            prefab = t.gameObject;
            t.parent = transform;
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;
            t.localRotation = Quaternion.identity;
            currentAsset = assetName;

            if (callback != null)
            {
                callback();
            }            
        }
        else
        {
            Destroy(t.gameObject);
        }
    }
}
