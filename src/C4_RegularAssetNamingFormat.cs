/*
 * Shared naming scheme for regular assets: ID, '_', type name, then optional '_'-separated
 * parameters. The build overloads pass those pieces in order to C4_StaticStringBuilder.Append. The
 * check builds an anchored, case-insensitive regex of the same shape, and the parse recovers the
 * ID by locating the type name.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class C4_RegularAssetNamingFormat
{
const char RegularAssetNamingSplitChar = '_';
const string REGEX_LetterAndNumberAndUnderscoreOnly_AtleastLengthOne = @"[a-zA-Z0-9_]+";

public static string getRegularFileNameFromID (string ID, string typeName)
{
return C4_StaticStringBuilder.Append (ID, RegularAssetNamingSplitChar, typeName);
}

public static string getRegularFileNameFromID (string ID, string typeName, string param_1)
{
return C4_StaticStringBuilder.Append (ID, RegularAssetNamingSplitChar, typeName, RegularAssetNamingSplitChar, param_1);
}

public static string getRegularFileNameFromID (string ID, string typeName, string param_1, string param_2)
{
return C4_StaticStringBuilder.Append (ID, RegularAssetNamingSplitChar, typeName, RegularAssetNamingSplitChar, param_1, RegularAssetNamingSplitChar, param_2);
}

public static string getIDFromRegularFileName (string regularFileName, string typeName)
{
// IndexOf finds the first occurrence of typeName, case-sensitively, and the character before it is
// dropped as the separator, so IDs may contain underscores: 'Big_Rock_StaticSceneObjMesh' gives
// idx 9 and ID 'Big_Rock'. A missing type name, or one at index 0, makes the length negative and
// Substring throws.
int idx = regularFileName.IndexOf (typeName);
string ID = regularFileName.Substring (0, idx - 1);

return ID;
}

public static bool isRegularFileNameCorrect (string fileNameWithOutExtension, string expectdAssetTypeName, string expectedID = null, string[] paramList = null)
{
// With no expected ID, the ID slot becomes a pattern of one or more letters, digits or
// underscores. A given ID is tested against that pattern unanchored, so it passes if any one
// character qualifies, and it then goes into the regex unescaped.
if (string.IsNullOrEmpty (expectedID)) {
expectedID = REGEX_LetterAndNumberAndUnderscoreOnly_AtleastLengthOne;
} else if (!Regex.IsMatch (expectedID, REGEX_LetterAndNumberAndUnderscoreOnly_AtleastLengthOne)) {
throw new System.Exception ("input ID not letter nor number, or is it empty");
}

string regex = getCheckRegex (expectedID, expectdAssetTypeName, paramList);

// Parentheses become one-character classes so that type names such as 'WeaponPrefab(Raw)' match
// literally instead of forming groups; this also applies to the ID and the parameters.
regex = regex.Replace ("(", @"[(]");
regex = regex.Replace (")", @"[)]");

bool matched = Regex.IsMatch (fileNameWithOutExtension, regex, RegexOptions.IgnoreCase);

return matched;
}

static string getCheckRegex (string expectedID, string assetType, string[] paramList)
{
string paramString = string.Empty;
if (paramList != null) {
foreach (var param in paramList) {
paramString += "_" + param;
}
}
// For ID 'Sword01', type 'WeaponMesh' and parameters {'A'} the result is '^Sword01_WeaponMesh_A$';
// the anchors stop 'WeaponMesh' from matching 'Sword01_WeaponMesh(Processed)'.
return "^" + expectedID + "_" + assetType + paramString + "$";
}


}
