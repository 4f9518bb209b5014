/*
 * Asset bundling shared graphics resources: prefabs, character and environment shaders and
 * materials, per-case material lists, a default animator controller and a list of prefabs that
 * must exist in a scene. Callers such as the graphics debugger spawner reach it through
 * ResorucesLoadSelf rather than through a serialized reference.
 */
using UnityEngine;

public class C4_GeneralSharedGraphicsResources : ScriptableObject
{
public GameObject CircularVertexShadowPrefab;
public GameObject GraphicsSettingDebugger;
public GameObject SceneGraphicsSettingPrefab;

public Shader CharOpaqueStandard, CharAlphaCutoutStadard, CharTransparentStandard;
public Shader EnviromentOpaqueStandard, EnviromentAlphaCutoutStandard, EnviromentAlphaBlendStandard;
public Material EnviromentOpaqueStandardMat_NoEdge, EnviromentOpaqueStandardMat_WithEdge, EnviromentAlphaTestStandardMat, EnviromentAlphaBlendStandardMat;

public C4GenerealPrefabMaterialListDefineWithCaseID[] AllMaterialListDefineByCaseID;

public RuntimeAnimatorController SwordDefaultAnimationController;
public C4MustExistInScenePrefabList mustExistInScenePrefabList;

public GameObject spawnWeaponParticleEffect;

public static C4_GeneralSharedGraphicsResources ResorucesLoadSelf ()
{
// Every call loads all instances of this type from all Resources folders, with no caching, and
// throws unless exactly one is found, so a second copy anywhere under Resources breaks every
// caller.
C4_GeneralSharedGraphicsResources[] resourceLoaders = Resources.LoadAll<C4_GeneralSharedGraphicsResources> (string.Empty);
if (resourceLoaders.Length != 1)
throw new System.Exception ("C4_GeneralSharedGraphicsResources Resoruces load number not equals 1");
return resourceLoaders [0];
}
}
