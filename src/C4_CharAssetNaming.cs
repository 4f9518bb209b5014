/*
 * Maps each kind of character asset (prefabs, materials, rig meshes, textures with their face and
 * LOD variants, and one JSON define) to a fixed type-name string and an optional suffix parameter.
 * It passes these to C4_RegularAssetNamingFormat to build a file name from a character ID, to test
 * whether a file name fits a kind, or to read the ID back out. The isFileNameCorrect overloads
 * compare a given name with the output of GetFileNameFromID. The isFileNameMatched overloads and
 * GetIDFromFileName call the format helper directly with the same constants. Every method is
 * static and nothing is stored between calls; in each switch, a kind without a case reaches the
 * default and throws NotImplementedException.
 */
using System;

/// <summary>
/// Acts as a naming table: callers pick a kind from one of the three public enums, and every method
/// turns that kind into the same type-name and suffix pair. This keeps building, checking and
/// parsing in agreement.
/// </summary>
public class C4_CharAssetNaming {
    /// <summary>
    /// Lists the base asset kinds, each with a Raw or Processed stage. The face entry here is the
    /// main face texture; faces 2 to 8 and the LOD meshes are in AdditionalAssetType.
    /// </summary>
    public enum AssetType {
        PrefabChar_CAssetPackage,
        PrefabChar_Raw,
        PrefabChar_Processed,
        PrefabChar_ProcessedWithLOD,

        MaterialChar_Opaque_Raw,
        MaterialChar_Transparent_Raw,
        MaterialChar_Opaque_Processed,
        MaterialChar_Transparent_Processed,

        RigMeshChar_Raw,
        RigMeshChar_Processed,

        TexChar_Raw,
        TexChar_Processed,
        TexCharAlpha_Raw,
        TexCharAlpha_Processed,
        TexCharFace_Raw,
        TexCharFace_Processed,
    }

    /// <summary>
    /// Holds the numbered face textures and the LOD1 to LOD5 rig meshes, each in Raw and Processed
    /// form. They are kept apart from AssetType, so each method has its own overload taking this
    /// enum.
    /// </summary>
    public enum AdditionalAssetType {
        TexCharFace2_Raw,
        TexCharFace2_Processed,
        TexCharFace3_Raw,
        TexCharFace3_Processed,
        TexCharFace4_Raw,
        TexCharFace4_Processed,
        TexCharFace5_Raw,
        TexCharFace5_Processed,
        TexCharFace6_Raw,
        TexCharFace6_Processed,
        TexCharFace7_Raw,
        TexCharFace7_Processed,
        TexCharFace8_Raw,
        TexCharFace8_Processed,

        RigMeshChar_RawLOD1,
        RigMeshChar_RawLOD2,
        RigMeshChar_RawLOD3,
        RigMeshChar_RawLOD4,
        RigMeshChar_RawLOD5,
        RigMeshChar_ProcessedLOD1,
        RigMeshChar_ProcessedLOD2,
        RigMeshChar_ProcessedLOD3,
        RigMeshChar_ProcessedLOD4,
        RigMeshChar_ProcessedLOD5,
    }

    /// <summary>
    /// Has one entry, used only by the JsonDefineType overloads of GetFileNameFromID and
    /// isFileNameCorrect.
    /// </summary>
    public enum JsonDefineType {
        CharMaterialShaderNames,
    }

    /// <summary>
    /// The type-name strings passed as the type argument of every C4_RegularAssetNamingFormat call.
    /// Changing one changes every file name built, matched or parsed for that kind, so files
    /// already on disk would stop matching.
    /// </summary>
    const string TypeName_Prefab_CAssetPackage = "PrefabChar";
    const string TypeName_Prefab_Raw = "PrefabChar(Raw)";
    const string TypeName_Prefab_Processed = "PrefabChar(Processed)";
    const string TypeName_Prefab_ProcessedWithLOD = "PrefabChar(ProcessedWithLOD)";

    /// <summary>
    /// Raw and processed rig meshes share these two names with all their LOD variants; the LOD
    /// level shows up only as a suffix parameter.
    /// </summary>
    const string TypeName_RigMesh_Raw = "RigMeshChar";
    const string TypeName_RigMesh_Processed = "RigMeshChar(Processed)";

    /// <summary>
    /// All texture kinds (plain, alpha and every face) use one of these two type names. They are
    /// told apart only by the suffix parameter: none for plain textures, Alpha, or a Face value.
    /// </summary>
    const string TypeName_RawTex = "TexChar";
    const string TypeName_ProcessedTex = "TexChar(Processed)";
    /// <summary>
    /// Base text for the face suffix; getFaceTexSuffixParam appends a digit for every face but the
    /// main one.
    /// </summary>
    const string ParamName_Face = "Face";
    const string ParamName_Alpha = "Alpha";

    /// <summary>
    /// Raw material names have no Raw marker; only the processed names below add a further
    /// (Processed) part.
    /// </summary>
    const string TypeName_Material_Opaque = "MaterialChar(Opaque)";
    const string TypeName_Material_Transparent = "MaterialChar(Transparent)";

    const string TypeName_Material_Opaque_Processed = "MaterialChar(Opaque)(Processed)";
    const string TypeName_Material_Transparent_Processed = "MaterialChar(Transparent)(Processed)";

    /// <summary>
    /// Type name used only for the character material shader-name JSON define.
    /// </summary>
    const string TypeName_Json_CharMaterialShaderNamesDefine = "JsonCharMaterialShaderNamesDefine";

    /// <summary>
    /// Checks whether a file name has the general form of the given kind, without knowing a
    /// character ID. It passes the type name, plus a one-element suffix array for alpha and face
    /// textures, to isRegularFileNameCorrect. PrefabChar_CAssetPackage and both processed material
    /// kinds have no case here and throw.
    /// </summary>
    public static bool isFileNameMatched(string fileName, AssetType expectedAssetType) {
        switch (expectedAssetType) {
            case AssetType.PrefabChar_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_Prefab_Raw);

            case AssetType.PrefabChar_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_Prefab_Processed);

            case AssetType.PrefabChar_ProcessedWithLOD:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_Prefab_ProcessedWithLOD);

            case AssetType.MaterialChar_Opaque_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_Material_Opaque);

            case AssetType.MaterialChar_Transparent_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_Material_Transparent);

            case AssetType.RigMeshChar_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Raw);

            case AssetType.RigMeshChar_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Processed);

            case AssetType.TexChar_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex);

            case AssetType.TexChar_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex);

            case AssetType.TexCharAlpha_Raw:
                // Passes null as the third argument and gives the suffix as a one-element array.
                // The face cases below follow the same shape, so the suffix must equal the one
                // GetFileNameFromID uses for the same kind.
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { ParamName_Alpha });

            case AssetType.TexCharAlpha_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { ParamName_Alpha });

            case AssetType.TexCharFace_Raw:
                // For the main face, getFaceTexSuffixParam gives plain Face with no digit, so this
                // checks for the same suffix that GetFaceTextureFileName writes.
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Main) });

            case AssetType.TexCharFace_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Main) });

            // Reached for PrefabChar_CAssetPackage, MaterialChar_Opaque_Processed and
            // MaterialChar_Transparent_Processed, which have no case in this switch.
            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// The same check for the numbered face textures and the LOD meshes. Each case uses the shared
    /// texture or rig-mesh type name with a Face or LOD suffix. Every member of AdditionalAssetType
    /// has a case, so the default is reached only by a value cast from an undefined number.
    /// </summary>
    public static bool isFileNameMatched(string fileName, AdditionalAssetType expectedAssetType) {
        switch (expectedAssetType) {
            // FaceTextureIndex.Index2 has the numeric value 1, and getFaceTexSuffixParam adds one,
            // so this case checks for the suffix Face2.
            case AdditionalAssetType.TexCharFace2_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index2) });

            case AdditionalAssetType.TexCharFace3_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index3) });

            case AdditionalAssetType.TexCharFace4_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index4) });

            case AdditionalAssetType.TexCharFace5_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index5) });

            case AdditionalAssetType.TexCharFace6_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index6) });

            case AdditionalAssetType.TexCharFace7_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index7) });

            case AdditionalAssetType.TexCharFace8_Raw:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RawTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index8) });

            case AdditionalAssetType.TexCharFace2_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index2) });

            case AdditionalAssetType.TexCharFace3_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index3) });

            case AdditionalAssetType.TexCharFace4_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index4) });

            case AdditionalAssetType.TexCharFace5_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index5) });

            case AdditionalAssetType.TexCharFace6_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index6) });

            case AdditionalAssetType.TexCharFace7_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index7) });

            case AdditionalAssetType.TexCharFace8_Processed:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_ProcessedTex, null, new string[] { getFaceTexSuffixParam(FaceTextureIndex.Index8) });

            // LODIndex.LOD1 is 0, and getLODSuffixParam adds one, giving LOD1. The suffix digit
            // therefore matches the digit in the enum name for each of these ten cases.
            case AdditionalAssetType.RigMeshChar_RawLOD1:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Raw, null, new string[] { getLODSuffixParam(LODIndex.LOD1) });
            case AdditionalAssetType.RigMeshChar_RawLOD2:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Raw, null, new string[] { getLODSuffixParam(LODIndex.LOD2) });
            case AdditionalAssetType.RigMeshChar_RawLOD3:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Raw, null, new string[] { getLODSuffixParam(LODIndex.LOD3) });
            case AdditionalAssetType.RigMeshChar_RawLOD4:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Raw, null, new string[] { getLODSuffixParam(LODIndex.LOD4) });
            case AdditionalAssetType.RigMeshChar_RawLOD5:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Raw, null, new string[] { getLODSuffixParam(LODIndex.LOD5) });

            case AdditionalAssetType.RigMeshChar_ProcessedLOD1:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Processed, null, new string[] { getLODSuffixParam(LODIndex.LOD1) });
            case AdditionalAssetType.RigMeshChar_ProcessedLOD2:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Processed, null, new string[] { getLODSuffixParam(LODIndex.LOD2) });
            case AdditionalAssetType.RigMeshChar_ProcessedLOD3:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Processed, null, new string[] { getLODSuffixParam(LODIndex.LOD3) });
            case AdditionalAssetType.RigMeshChar_ProcessedLOD4:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Processed, null, new string[] { getLODSuffixParam(LODIndex.LOD4) });
            case AdditionalAssetType.RigMeshChar_ProcessedLOD5:
                return C4_RegularAssetNamingFormat.isRegularFileNameCorrect(fileName, TypeName_RigMesh_Processed, null, new string[] { getLODSuffixParam(LODIndex.LOD5) });

            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Builds the expected name for the ID and kind with GetFileNameFromID and compares it to
    /// fileName with string.Equals. That compare is ordinal and case-sensitive, so any difference
    /// in letter case gives false. A kind GetFileNameFromID does not handle throws instead of
    /// returning false.
    /// </summary>
    public static bool isFileNameCorrect(string fileName, AssetType expectedAssetType, string expectedID) {
        return string.Equals(fileName, GetFileNameFromID(expectedID, expectedAssetType));
    }

    /// <summary>
    /// Same exact comparison for the face and LOD kinds; each of them has a case in
    /// GetFileNameFromID.
    /// </summary>
    public static bool isFileNameCorrect(string fileName, AdditionalAssetType expectedAssetType, string expectedID) {
        return string.Equals(fileName, GetFileNameFromID(expectedID, expectedAssetType));
    }

    /// <summary>
    /// Same exact comparison for the JSON define kind.
    /// </summary>
    public static bool isFileNameCorrect(string fileName, JsonDefineType expectedJsonDefineType, string expectedID) {
        return string.Equals(fileName, GetFileNameFromID(expectedID, expectedJsonDefineType));
    }

    /// <summary>
    /// Builds the file name for a character ID and a base kind. Every AssetType member has a case
    /// here, including the package prefab and the processed materials that the other two AssetType
    /// methods do not accept.
    /// </summary>
    public static string GetFileNameFromID(string charID, AssetType assetType) {
        switch (assetType) {
            // Uses the bare PrefabChar type name, which no other method in this class matches or
            // parses.
            case AssetType.PrefabChar_CAssetPackage:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Prefab_CAssetPackage);

            case AssetType.PrefabChar_Raw:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Prefab_Raw);

            case AssetType.PrefabChar_Processed:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Prefab_Processed);

            case AssetType.PrefabChar_ProcessedWithLOD:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Prefab_ProcessedWithLOD);

            case AssetType.MaterialChar_Opaque_Raw:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Material_Opaque);

            case AssetType.MaterialChar_Transparent_Raw:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Material_Transparent);

            case AssetType.MaterialChar_Opaque_Processed:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Material_Opaque_Processed);

            case AssetType.MaterialChar_Transparent_Processed:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Material_Transparent_Processed);

            case AssetType.RigMeshChar_Raw:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_RigMesh_Raw);

            case AssetType.RigMeshChar_Processed:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_RigMesh_Processed);

            case AssetType.TexChar_Raw:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_RawTex);

            case AssetType.TexChar_Processed:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_ProcessedTex);

            // Alpha textures keep the plain texture type name and add Alpha as the third argument,
            // the same suffix that isFileNameMatched checks in its array.
            case AssetType.TexCharAlpha_Raw:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_RawTex, ParamName_Alpha);

            case AssetType.TexCharAlpha_Processed:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_ProcessedTex, ParamName_Alpha);

            // Main face textures go through GetFaceTextureFileName, so their Face suffix comes
            // from the same helper used for faces 2 to 8.
            case AssetType.TexCharFace_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Main);

            case AssetType.TexCharFace_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Main);

            // Reached only by a value outside AssetType, since every defined member has a case
            // above.
            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Builds names for the numbered faces and LOD meshes. The Raw or Processed choice and the
    /// index are passed to the private helpers, which pick the type name and build the suffix.
    /// </summary>
    public static string GetFileNameFromID(string charID, AdditionalAssetType additionalAssetType) {
        switch (additionalAssetType) {
            case AdditionalAssetType.TexCharFace2_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index2);

            case AdditionalAssetType.TexCharFace2_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index2);

            case AdditionalAssetType.TexCharFace3_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index3);

            case AdditionalAssetType.TexCharFace3_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index3);

            case AdditionalAssetType.TexCharFace4_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index4);

            case AdditionalAssetType.TexCharFace4_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index4);

            case AdditionalAssetType.TexCharFace5_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index5);

            case AdditionalAssetType.TexCharFace5_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index5);

            case AdditionalAssetType.TexCharFace6_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index6);

            case AdditionalAssetType.TexCharFace6_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index6);

            case AdditionalAssetType.TexCharFace7_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index7);

            case AdditionalAssetType.TexCharFace7_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index7);

            case AdditionalAssetType.TexCharFace8_Raw:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Raw, FaceTextureIndex.Index8);

            case AdditionalAssetType.TexCharFace8_Processed:
                return GetFaceTextureFileName(charID, AssetProcessedOrRaw.Processed, FaceTextureIndex.Index8);

            // GetRigMeshLODsFileName uses the RigMeshChar type name for Raw and
            // RigMeshChar(Processed) for Processed, each with the suffix LOD1 to LOD5.
            case AdditionalAssetType.RigMeshChar_RawLOD1:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Raw, LODIndex.LOD1);

            case AdditionalAssetType.RigMeshChar_RawLOD2:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Raw, LODIndex.LOD2);

            case AdditionalAssetType.RigMeshChar_RawLOD3:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Raw, LODIndex.LOD3);

            case AdditionalAssetType.RigMeshChar_RawLOD4:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Raw, LODIndex.LOD4);

            case AdditionalAssetType.RigMeshChar_RawLOD5:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Raw, LODIndex.LOD5);

            case AdditionalAssetType.RigMeshChar_ProcessedLOD1:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Processed, LODIndex.LOD1);

            case AdditionalAssetType.RigMeshChar_ProcessedLOD2:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Processed, LODIndex.LOD2);

            case AdditionalAssetType.RigMeshChar_ProcessedLOD3:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Processed, LODIndex.LOD3);

            case AdditionalAssetType.RigMeshChar_ProcessedLOD4:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Processed, LODIndex.LOD4);

            case AdditionalAssetType.RigMeshChar_ProcessedLOD5:
                return GetRigMeshLODsFileName(charID, AssetProcessedOrRaw.Processed, LODIndex.LOD5);

            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Builds the JSON define file name from the ID and the define type name, with no suffix.
    /// </summary>
    public static string GetFileNameFromID(string charID, JsonDefineType jsonDefineType) {
        switch (jsonDefineType) {
            case JsonDefineType.CharMaterialShaderNames:
                return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, TypeName_Json_CharMaterialShaderNamesDefine);

            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Asks C4_RegularAssetNamingFormat to read the character ID out of a file name, given the type
    /// name of the kind. TexCharAlpha_Raw, PrefabChar_CAssetPackage and both processed material
    /// kinds have no case and throw.
    /// </summary>
    public static string GetIDFromFileName(string fileName, AssetType assetType) {
        switch (assetType) {
            case AssetType.PrefabChar_Raw:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_Prefab_Raw);

            case AssetType.PrefabChar_Processed:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_Prefab_Processed);

            case AssetType.PrefabChar_ProcessedWithLOD:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_Prefab_ProcessedWithLOD);

            case AssetType.MaterialChar_Opaque_Raw:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_Material_Opaque);

            case AssetType.MaterialChar_Transparent_Raw:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_Material_Transparent);

            case AssetType.RigMeshChar_Raw:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_RigMesh_Raw);

            case AssetType.RigMeshChar_Processed:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_RigMesh_Processed);

            case AssetType.TexChar_Raw:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_RawTex);

            case AssetType.TexChar_Processed:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_ProcessedTex);

            // The alpha and face cases here pass only the shared texture type name, with no Alpha
            // or Face suffix argument.
            case AssetType.TexCharAlpha_Processed:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_ProcessedTex);

            case AssetType.TexCharFace_Raw:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_RawTex);

            case AssetType.TexCharFace_Processed:
                return C4_RegularAssetNamingFormat.getIDFromRegularFileName(fileName, TypeName_ProcessedTex);

            // Besides the kinds left out above, any value outside AssetType also lands here.
            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// True if the name fits the raw main face texture or any raw face 2 to 8. The checks run in
    /// order and stop at the first match. Every kind tested has a case in isFileNameMatched, so
    /// this never reaches a NotImplementedException.
    /// </summary>
    public static bool isRawFaceTexture(string fileName) {
        return isFileNameMatched(fileName, C4_CharAssetNaming.AssetType.TexCharFace_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace2_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace3_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace4_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace5_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace6_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace7_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace8_Raw);
    }

    /// <summary>
    /// Processed counterpart of isRawFaceTexture: main face first, then faces 2 to 8, stopping at
    /// the first match.
    /// </summary>
    public static bool isProcessedFaceTexture(string fileName) {
        return isFileNameMatched(fileName, C4_CharAssetNaming.AssetType.TexCharFace_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace2_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace3_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace4_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace5_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace6_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace7_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.TexCharFace8_Processed);
    }

    /// <summary>
    /// True for a raw rig mesh with no suffix or with any suffix from LOD1 to LOD5, tested in that
    /// order with short-circuit evaluation.
    /// </summary>
    public static bool isRawRigMesh(string fileName) {
        return isFileNameMatched(fileName, C4_CharAssetNaming.AssetType.RigMeshChar_Raw) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_RawLOD1) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_RawLOD2) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_RawLOD3) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_RawLOD4) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_RawLOD5);
    }

    /// <summary>
    /// Processed counterpart of isRawRigMesh, built on the RigMeshChar(Processed) type name.
    /// </summary>
    public static bool isProcessedRigMesh(string fileName) {
        return isFileNameMatched(fileName, C4_CharAssetNaming.AssetType.RigMeshChar_Processed) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_ProcessedLOD1) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_ProcessedLOD2) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_ProcessedLOD3) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_ProcessedLOD4) ||
                isFileNameMatched(fileName, C4_CharAssetNaming.AdditionalAssetType.RigMeshChar_ProcessedLOD5);
    }

    /// <summary>
    /// Private selector that the helpers below turn into the raw or processed type name for
    /// textures and rig meshes.
    /// </summary>
    enum AssetProcessedOrRaw {
        Raw,
        Processed,
    }
    /// <summary>
    /// The numeric order matters: getFaceTexSuffixParam uses the numeric value plus one as the face
    /// digit. Main must stay first, because it alone gets no digit. Inserting or reordering members
    /// would shift every numbered face suffix.
    /// </summary>
    enum FaceTextureIndex {
        Main,
        Index2,
        Index3,
        Index4,
        Index5,
        Index6,
        Index7,
        Index8,
    }
    /// <summary>
    /// Numeric order matters as it does for FaceTextureIndex: LOD1 is 0 and becomes the suffix
    /// LOD1, up to LOD5, which is 4 and becomes LOD5.
    /// </summary>
    enum LODIndex {
        LOD1,
        LOD2,
        LOD3,
        LOD4,
        LOD5,
    }

    /// <summary>
    /// Combines the texture type name for the stage with the face suffix and passes both, with the
    /// ID, to getRegularFileNameFromID. For Processed and Index3 this gives the type
    /// TexChar(Processed) with the suffix Face3.
    /// </summary>
    static string GetFaceTextureFileName(string charID, AssetProcessedOrRaw processedOrRaw, FaceTextureIndex faceTextureIndex) {
        return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, getTextureTypeName(processedOrRaw), getFaceTexSuffixParam(faceTextureIndex));
    }

    /// <summary>
    /// Same shape for LOD meshes: the rig-mesh type name for the stage plus an LOD suffix. For Raw
    /// and LOD4 this gives the type RigMeshChar with the suffix LOD4.
    /// </summary>
    static string GetRigMeshLODsFileName(string charID, AssetProcessedOrRaw processedOrRaw, LODIndex lodIndex) {
        return C4_RegularAssetNamingFormat.getRegularFileNameFromID(charID, getRigMeshTypeName(processedOrRaw), getLODSuffixParam(lodIndex));
    }

    /// <summary>
    /// Only Raw and Processed exist; the default is reached only by a value cast from an undefined
    /// number.
    /// </summary>
    static string getTextureTypeName(AssetProcessedOrRaw processedOrRaw) {
        switch (processedOrRaw) {
            case AssetProcessedOrRaw.Raw:
                return TypeName_RawTex;

            case AssetProcessedOrRaw.Processed:
                return TypeName_ProcessedTex;

            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Rig-mesh version of getTextureTypeName, with the same two cases and the same default.
    /// </summary>
    static string getRigMeshTypeName(AssetProcessedOrRaw processedOrRaw) {
        switch (processedOrRaw) {
            case AssetProcessedOrRaw.Raw:
                return TypeName_RigMesh_Raw;

            case AssetProcessedOrRaw.Processed:
                return TypeName_RigMesh_Processed;

            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Builds the face suffix from the enum value. Main returns Face unchanged; any other index
    /// appends its numeric value plus one. Index2 (1) gives Face2 and Index8 (7) gives Face8, so no
    /// face ever gets Face1.
    /// </summary>
    static string getFaceTexSuffixParam(FaceTextureIndex faceTextureIndex) {
        string retFaceTexSuffixParam = ParamName_Face;
        if (faceTextureIndex != FaceTextureIndex.Main) {
            // Adding an int to a string concatenates its decimal digits; it does not add
            // numerically.
            retFaceTexSuffixParam += (int)faceTextureIndex + 1;
        }

        return retFaceTexSuffixParam;
    }

    /// <summary>
    /// Always appends a digit: the numeric value plus one after LOD. LOD1 (0) gives LOD1 and LOD5
    /// (4) gives LOD5.
    /// </summary>
    static string getLODSuffixParam(LODIndex lodIndex) {
        string retLODParam = "LOD";
        retLODParam += (int)lodIndex + 1;

        return retLODParam;
    }
}
