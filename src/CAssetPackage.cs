/*
 * Loads Resources assets that are stored either directly or wrapped in a CAssetPackage, whose
 * m_object holds the real asset. LoadOnCache fills a static cache with packages, and only
 * GetAsset<T> reads that cache; CleanCache empties it. ObjectLoader offers the same package lookup
 * as a coroutine whose result is read from obj after it finishes. The type-based GetAsset always
 * loads from Resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CAssetLoader : MonoBehaviour
{
    public class ObjectLoader<T> where T : UnityEngine.Object
    {
        public T obj;

        public IEnumerator GetAsset(string AssetID)
        {
            if (string.IsNullOrEmpty(AssetID))
            {
                yield break;
            }

            ResourceRequest load = Resources.LoadAsync<CAssetPackage>(AssetID);
            if (load != null)
            {
                // Suspends the caller's coroutine until the asynchronous load completes; obj keeps
                // its previous value if nothing is found.
                yield return load;
                if (load.asset != null)
                {
                    CAssetPackage pkg = (CAssetPackage)load.asset;
                    if (pkg != null)
                    {
                        obj = (T)pkg.m_object;
                        load = null;
                    }
                    else
                    {
                        obj = (T)load.asset;
                        load = null;
                    }
                }
            }
            yield break;
        }
    }

    static Dictionary<string, CAssetPackage> cache = new Dictionary<string, CAssetPackage>();
    public static IEnumerator LoadOnCache(string AssetID)
    {
        if (string.IsNullOrEmpty(AssetID))
        {
            yield break;
        }

        // An ID that is already cached is not reloaded, so repeated calls cost nothing until
        // CleanCache.
        if (cache.ContainsKey(AssetID))
        {
            yield break;
        }

        ResourceRequest load = Resources.LoadAsync<CAssetPackage>(AssetID);
        yield return load;

        CAssetPackage pkg = (CAssetPackage)load.asset;
        // A missing path gives a null asset, so nothing is cached for it and GetAsset<T> falls
        // back to Resources.
        if (pkg != null && pkg.m_object != null)
        {
            cache[AssetID] = pkg;
        }
    }

    public static void CleanCache()
    {
        cache.Clear();
    }

    /// <summary>
    /// Cache first, then the asset at the path if it is a T, then a package at the same path; a
    /// cached m_object that is not a T fails the cast.
    /// </summary>
    public static T GetAsset<T>(string AssetID) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(AssetID))
        {
            return null;
        }

        if (cache.ContainsKey(AssetID))
        {
            return (T)cache[AssetID].m_object;
        }

        UnityEngine.Object _object = Resources.Load(AssetID);
        if (_object != null)
        {
            T obj = _object as T;
            if (obj != null)
            {
                return (T)_object;
            }

            // The package is only tried when something exists at the path but is not a T.
            CAssetPackage pkg = Resources.Load<CAssetPackage>(AssetID);
            if (pkg != null && pkg.m_object != null)
            {
                return (T)pkg.m_object;
            }
        }

        return null;
    }

    public static UnityEngine.Object GetAsset(string AssetID, System.Type type)
    {
        if (string.IsNullOrEmpty(AssetID))
        {
            return null;
        }

        UnityEngine.Object _object = Resources.Load(AssetID);
        if (_object != null)
        {
            // Exact type match, so a subclass does not count: asking for UnityEngine.Object when
            // the asset is a Texture2D returns null.
            if (_object.GetType() == type)
            {
                return _object;
            }

            CAssetPackage pkg = Resources.Load<CAssetPackage>(AssetID);
            if (pkg != null && pkg.m_object != null && pkg.m_object.GetType() == type)
            {
                return pkg.m_object;
            }
        }

        return null;
    }
}

public class CAssetPackage : CScriptableObject
{
    [SerializeField]
    public UnityEngine.Object m_object;

    public override List<UnityEngine.Object> getSubObject()
    {
        return null;
    }
}
