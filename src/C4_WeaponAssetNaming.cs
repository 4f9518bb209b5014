/*
 * Maps weapon asset kinds to type names and hands the building and checking of 'ID_type' file
 * names to C4_RegularAssetNamingFormat. Each of the three methods switches over the same six
 * kinds, prefab, mesh and texture, each raw or processed, so every AssetType member is handled by
 * every method.
 */
using UnityEngine;
using System;

public class C4_WeaponAssetNaming
{
#region Model
public enum AssetType
{
WeaponPrefab_Raw,
WeaponPrefab_Processed,
WeaponMesh_Raw,
WeaponMesh_Processed,
WeaponTex_Raw,
WeaponTex_Processed,
}

/// <summary>
/// Processed names carry '(Processed)' and the prefab names carry '(Raw)'. The checker turns the
/// parentheses into literal character classes, so 'Axe_WeaponPrefab(Raw)' matches
/// '^Axe_WeaponPrefab[(]Raw[)]$', ignoring case.
/// </summary>
const string TypeName_Prefab_Raw = "WeaponPrefab(Raw)";
const string TypeName_Prefab_Processed = "WeaponPrefab(Processed)";
/// <summary>
/// Raw mesh and texture names have no suffix, so 'WeaponMesh' is a prefix of
/// 'WeaponMesh(Processed)'; the anchored check keeps the two apart.
/// </summary>
const string TypeName_Mesh_Raw = "WeaponMesh";
const string TypeName_Mesh_Processed = "WeaponMesh(Processed)";
const string TypeName_Tex_Raw = "WeaponTex";
const string TypeName_Tex_Processed = "WeaponTex(Processed)";
#endregion



/// <summary>
/// Passes the weapon ID and the kind's type name to the shared builder; for example, ID 'Axe' with
/// WeaponTex_Processed gives the pieces 'Axe', '_', 'WeaponTex(Processed)'.
/// </summary>
public static string GetFileNameFromID (string weaponID, AssetType assetType)
{
switch (assetType) {
case AssetType.WeaponPrefab_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (weaponID, TypeName_Prefab_Raw);
case AssetType.WeaponPrefab_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (weaponID, TypeName_Prefab_Processed);
case AssetType.WeaponMesh_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (weaponID, TypeName_Mesh_Raw);
case AssetType.WeaponMesh_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (weaponID, TypeName_Mesh_Processed);
case AssetType.WeaponTex_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (weaponID, TypeName_Tex_Raw);
case AssetType.WeaponTex_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (weaponID, TypeName_Tex_Processed);
default:
throw new System.NotImplementedException ();
}
}


/// <summary>
/// A null or empty weaponID accepts any ID of letters, digits and underscores; a non-empty ID with
/// none of those characters throws before any matching takes place.
/// </summary>
public static bool isFileNameCorrect (string fileNameWithOutExtension, AssetType assetType, string weaponID)
{
switch (assetType) {
case AssetType.WeaponPrefab_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Raw, weaponID);
case AssetType.WeaponPrefab_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Processed, weaponID);
case AssetType.WeaponMesh_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Raw, weaponID);
case AssetType.WeaponMesh_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Processed, weaponID);
case AssetType.WeaponTex_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Raw, weaponID);
case AssetType.WeaponTex_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Processed, weaponID);
default:
throw new System.NotImplementedException ();
}
}

/// <summary>
/// Checks only the type part: 'Great_Axe_WeaponMesh' matches WeaponMesh_Raw because the ID pattern
/// also accepts underscores.
/// </summary>
public static bool isFileNameMatched (string fileNameWithOutExtension, AssetType assetType)
{
switch (assetType) {
case AssetType.WeaponPrefab_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Raw);
case AssetType.WeaponPrefab_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Processed);
case AssetType.WeaponMesh_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Raw);
case AssetType.WeaponMesh_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Processed);
case AssetType.WeaponTex_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Raw);
case AssetType.WeaponTex_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Processed);
default:
throw new System.NotImplementedException ();
}
}
}
