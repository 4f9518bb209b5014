/*
 * Asset that lists prefabs a scene must contain, split by whether they carry per-scene settings.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "ZOSceneMustExistPrefabList", menuName = "ZOSceneMustExistPrefabList", order = 1)]
public class C4MustExistInScenePrefabList : ScriptableObject {
    [SerializeField]
    public GameObject[] mustExistInScenePrefabs_NoPerSceneSetting;
    [SerializeField]
    public GameObject[] mustExistInScenePrefabs_HavePerSceneSetting;
}
