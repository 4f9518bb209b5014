/*
 * Maps static scene object asset kinds, and batched atlas kinds, to fixed type-name strings. Each
 * request is routed to C4_RegularAssetNamingFormat to build, parse or check names of the form ID,
 * '_', type name, optional '_' parameter. AssetType covers per-object prefabs, opaque materials,
 * meshes and textures in raw and processed stages; CombinedAssetType covers atlas textures and
 * atlas materials shared by a batch. Each method is a switch over one enum, and any kind a method
 * does not list falls to the default branch and throws NotImplementedException, so the supported
 * kinds differ from method to method.
 */
using UnityEngine;
using System;

public class C4_StaticSceneObjAssetNaming
{
	/// <summary>
	/// Per-object asset kinds; the two material members name material files although their names
	/// begin with StaticSceneObjMesh.
	/// </summary>
	public enum AssetType
	{
		StaticSceneObjPrefab_Raw,
		StaticSceneObjPrefab_Processed,
		StaticSceneObjPrefab_ProcessedWithAtla,
	
		StaticSceneObjMesh_Material_Opaque_Raw,
		StaticSceneObjMesh_Material_Opaque_Processed,
	
		StaticSceneObjMesh_Raw,
		StaticSceneObjMesh_Processed,
		StaticSceneObjMesh_ProcessedWithAtla,
	
		StaticSceneObjTex_Raw,
		StaticSceneObjTex_Processed,
	}

/// <summary>
/// Kinds for assets built for a whole batch, named by a combined ID rather than by a single
/// object's ID.
/// </summary>
public enum CombinedAssetType
	{
		StaticSceneBatchAtlaTexRGB,
		StaticSceneBatchAtlaTexRGBA,
	
		StaticSceneBatchAtlaMatOpauqe,
		StaticSceneBatchAtlaMatAlphaTest,
		StaticSceneBatchAtlaMatAlphaBlend,
	}

#region Prefab

/// <summary>
/// Type names go into the check regex unescaped; a hyphen is literal outside a character class, so
/// only parentheses would need the special handling the shared checker applies.
/// </summary>
const string TypeName_Prefab_Raw = "StaticSceneObjPrefab-Raw";
const string TypeName_Prefab_Processed = "StaticSceneObjPrefab-Processed";
const string TypeName_Prefab_ProcessedWithAtla = "StaticSceneObjPrefab-ProcessedWithAtla";

#endregion


#region Material
const string TypeName_Material_Raw = "StaticSceneObjMaterial-Raw";
/// <summary>
/// The trailing hyphen is part of the type name, so in a processed opaque material's name '-' comes
/// directly before the '_' that precedes 'Opaque'.
/// </summary>
const string TypeName_Material_Processed = "StaticSceneObjMaterial-Processed-";
const string TypeName_Material_ProcessedWithAtla = "StaticSceneObjMaterial-ProcessedWithAtla";

/// <summary>
/// Blend-mode parameters appended after the material type name as a third name part.
/// </summary>
const string ParamName_Material_Opaque = "Opaque";
const string ParamName_Material_AlphaTest = "AlphaTest";
const string ParamName_Material_AlphaBlend = "AlphaBlend";
#endregion

#region Mesh
/// <summary>
/// The raw mesh and texture type names have no '-Raw' suffix and are prefixes of the processed and
/// atlas names. Anchored checks still tell them apart, but parsing by IndexOf does not: a raw-mesh
/// parse of 'Rock_StaticSceneObjMesh-Processed' still returns 'Rock'.
/// </summary>
const string TypeName_Mesh_Raw = "StaticSceneObjMesh";
const string TypeName_Mesh_Processed = "StaticSceneObjMesh-Processed";
const string TypeName_Mesh_ProcessedWithAtla = "StaticSceneObjMesh-ProcessedWithAtla";
#endregion

#region Tex
const string TypeName_Tex_Raw = "StaticSceneObjTex";
const string TypeName_Tex_Processed = "StaticSceneObjTex-Processed";
#endregion

/// <summary>
/// The RGB atlas name is a prefix of the RGBA one; only the anchored check separates them.
/// </summary>
const string TypeName_AtlaTexRGB = "StaticSceneObjTexAtla";
const string TypeName_AtlaTexRGBA = "StaticSceneObjTexAtlaRGBA";



/// <summary>
/// Recovers the object ID by locating the kind's type name in the file name; material kinds are not
/// listed and throw. Example: 'Tree02_StaticSceneObjTex-Processed' with StaticSceneObjTex_Processed
/// finds the type at index 7 and returns 'Tree02'.
/// </summary>
public static string getIDFromFileName (string fileNameWithoutExtension, AssetType assetType)
{
switch (assetType) {
case AssetType.StaticSceneObjPrefab_Raw:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Prefab_Raw);
case AssetType.StaticSceneObjPrefab_Processed:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Prefab_Processed);
case AssetType.StaticSceneObjPrefab_ProcessedWithAtla:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Prefab_ProcessedWithAtla);

case AssetType.StaticSceneObjMesh_Raw:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Mesh_Raw);
case AssetType.StaticSceneObjMesh_Processed:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Mesh_Processed);
case AssetType.StaticSceneObjMesh_ProcessedWithAtla:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Mesh_ProcessedWithAtla);

case AssetType.StaticSceneObjTex_Raw:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Tex_Raw);
case AssetType.StaticSceneObjTex_Processed:
return C4_RegularAssetNamingFormat.getIDFromRegularFileName (fileNameWithoutExtension, TypeName_Tex_Processed);
default:
throw new System.NotImplementedException ();
}
}

/// <summary>
/// Builds a per-object file name, and every AssetType member has a case here. The two opaque
/// material kinds add 'Opaque' as a parameter, so the builder receives ID, '_', type name, '_',
/// 'Opaque'.
/// </summary>
public static string GetFileNameFromID (string staticSceneObjID, AssetType assetType)
{
switch (assetType) {
case AssetType.StaticSceneObjPrefab_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Prefab_Raw);
case AssetType.StaticSceneObjPrefab_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Prefab_Processed);
case AssetType.StaticSceneObjPrefab_ProcessedWithAtla:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Prefab_ProcessedWithAtla);

case AssetType.StaticSceneObjMesh_Material_Opaque_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Material_Raw,ParamName_Material_Opaque);
case AssetType.StaticSceneObjMesh_Material_Opaque_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Material_Processed, ParamName_Material_Opaque);


case AssetType.StaticSceneObjMesh_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Mesh_Raw);
case AssetType.StaticSceneObjMesh_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Mesh_Processed);
case AssetType.StaticSceneObjMesh_ProcessedWithAtla:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Mesh_ProcessedWithAtla);

case AssetType.StaticSceneObjTex_Raw:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Tex_Raw);
case AssetType.StaticSceneObjTex_Processed:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (staticSceneObjID, TypeName_Tex_Processed);
default:
throw new System.NotImplementedException ();
}
}

/// <summary>
/// Builds a batch asset name from a combined ID. The three atlas material kinds share one type name
/// and differ only by the blend-mode parameter, for example ID, '_',
/// 'StaticSceneObjMaterial-ProcessedWithAtla', '_', 'AlphaTest'.
/// </summary>
public static string GetFileNameFromID (string combinedID, CombinedAssetType assetType)
{
switch (assetType) {
case CombinedAssetType.StaticSceneBatchAtlaTexRGB:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (combinedID, TypeName_AtlaTexRGB);
case CombinedAssetType.StaticSceneBatchAtlaTexRGBA:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (combinedID, TypeName_AtlaTexRGBA);

case CombinedAssetType.StaticSceneBatchAtlaMatOpauqe:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (combinedID, TypeName_Material_ProcessedWithAtla, ParamName_Material_Opaque);
case CombinedAssetType.StaticSceneBatchAtlaMatAlphaTest:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (combinedID, TypeName_Material_ProcessedWithAtla, ParamName_Material_AlphaTest);
case CombinedAssetType.StaticSceneBatchAtlaMatAlphaBlend:
return C4_RegularAssetNamingFormat.getRegularFileNameFromID (combinedID, TypeName_Material_ProcessedWithAtla, ParamName_Material_AlphaBlend);
default:
throw new System.NotImplementedException ();
}
}


#region file name validate and utilties
/// <summary>
/// Checks a name against one specific object ID. A null or empty objectID falls back to accepting
/// any ID of letters, digits and underscores, while a non-empty ID containing none of those
/// characters throws. Only raw and processed prefabs, meshes and textures are listed; atlas and
/// material kinds throw NotImplementedException.
/// </summary>
public static bool isFileNameCorrect (string fileNameWithOutExtension, AssetType assetType, string objectID)
{
switch (assetType) {
case AssetType.StaticSceneObjPrefab_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Raw, objectID);
case AssetType.StaticSceneObjPrefab_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Processed, objectID);

case AssetType.StaticSceneObjMesh_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Raw, objectID);
case AssetType.StaticSceneObjMesh_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Processed, objectID);

case AssetType.StaticSceneObjTex_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Raw, objectID);
case AssetType.StaticSceneObjTex_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Processed, objectID);
default:
throw new System.NotImplementedException ();
}
}

/// <summary>
/// Runs the same checks without an expected ID, so any ID of letters, digits and underscores
/// passes. For example, 'Rock_01_StaticSceneObjMesh' matches StaticSceneObjMesh_Raw but not
/// StaticSceneObjMesh_Processed; the six kinds handled are the same as in isFileNameCorrect.
/// </summary>
public static bool isFileNameMatched (string fileNameWithOutExtension, AssetType assetType)
{
switch (assetType) {
case AssetType.StaticSceneObjPrefab_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Raw);
case AssetType.StaticSceneObjPrefab_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Prefab_Processed);

case AssetType.StaticSceneObjMesh_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Raw);
case AssetType.StaticSceneObjMesh_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Mesh_Processed);

case AssetType.StaticSceneObjTex_Raw:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Raw);
case AssetType.StaticSceneObjTex_Processed:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_Tex_Processed);
default:
throw new System.NotImplementedException ();
}
}

/// <summary>
/// Only the two atlas texture kinds are checked here; the atlas material kinds throw, even though
/// GetFileNameFromID can build their names.
/// </summary>
public static bool isFileNameMatched (string fileNameWithOutExtension, CombinedAssetType assetType)
{
switch (assetType) {
case CombinedAssetType.StaticSceneBatchAtlaTexRGB:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_AtlaTexRGB);
case CombinedAssetType.StaticSceneBatchAtlaTexRGBA:
return C4_RegularAssetNamingFormat.isRegularFileNameCorrect (fileNameWithOutExtension, TypeName_AtlaTexRGBA);
default:
throw new System.NotImplementedException ();
}
}
#endregion
}
