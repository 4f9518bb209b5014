/*
 * Creates one instance of targetPrefabToSpawn as a child the first time this object is enabled,
 * resetting its local position, rotation and scale so it sits exactly on the parent.
 */
using UnityEngine;

public class C4SpawnPrefab_GraphicsSettingForPlayer : MonoBehaviour
{
    GameObject spawnedGO;
    public GameObject targetPrefabToSpawn;

    private void OnEnable()
    {
        if (!spawnedGO)
        {
            spawnedGO = GameObject.Instantiate(targetPrefabToSpawn);
            spawnedGO.transform.parent = transform;
            spawnedGO.transform.localPosition = Vector3.zero;
            spawnedGO.transform.localRotation = Quaternion.identity;
            spawnedGO.transform.localScale = Vector3.one;
        }
    }
}
