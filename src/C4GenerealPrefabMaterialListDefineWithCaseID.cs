/*
 * Asset holding a case ID and an array of material arrays, marked serializable so it can be edited
 * and saved.
 */
using UnityEngine;

[System.Serializable]
public class C4GenerealPrefabMaterialListDefineWithCaseID : ScriptableObject
{
public string caseID;
public MaterialList[] arrayOfMaterialList;

[System.Serializable]
public class MaterialList
{
public Material[] materialList;
}
}
