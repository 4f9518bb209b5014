/*
 * Instantiates a fresh copy of the shared scene graphics setting prefab on every call and returns
 * it.
 */
using UnityEngine;

public class C4_AddPerSceneGraphicsSettingPrefabToScene
{
    public static GameObject Add()
    {
        GameObject prefabGO = C4_GeneralSharedGraphicsResources.ResorucesLoadSelf().SceneGraphicsSettingPrefab;

        return Object.Instantiate(prefabGO);
    }
}
