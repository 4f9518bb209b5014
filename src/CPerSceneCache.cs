/*
 * Stores Unity objects by string id on a singleton. The static wrappers return null or false, or
 * do nothing, when the instance or its gameObject is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPerSceneCache : CSingleton<CPerSceneCache>
{
    Dictionary<string, UnityEngine.Object> Cache = new Dictionary<string, UnityEngine.Object>();

    void ClearCache() {
        Cache.Clear();
    }
    public T getObject<T>(string id) where T : UnityEngine.Object {
        if (Cache.ContainsKey(id)) {
            // Throws InvalidCastException if the stored object is not a T.
            return (T)Cache[id];
        }
        return null;
    }
    public void setObject(string id, UnityEngine.Object obj) {
        // Replaces any object already stored under the same id.
        Cache[id] = obj;
    }
    public bool contain(string id) {
        return Cache.ContainsKey(id);
    }
    // インスタンスにアクセス
    public static T GetObject<T>(string id) where T : UnityEngine.Object {
        if (Instance == null || Instance.gameObject == null) {
            return null;
        }
        return Instance.getObject<T>(id);
    }
    public static void SetObject(string id, UnityEngine.Object obj) {
        if (Instance == null || Instance.gameObject == null) {
            return;
        }
        Instance.setObject(id, obj);
    }
    public static bool Contain(string id) {
        if (Instance == null || Instance.gameObject == null) {
            return false;
        }
        return Instance.contain(id);
    }
}
