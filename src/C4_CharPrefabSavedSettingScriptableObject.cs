/*
 * Asset storing a character prefab's animator controller, unit view asset and ground shadow circle
 * size.
 */
using UnityEngine;

public class C4_CharPrefabSavedSettingScriptableObject : ScriptableObject
{
public RuntimeAnimatorController animatorController;
public CB_UnitViewAsset unitViewAsset;
public float circleGroundShadowSize;
}
