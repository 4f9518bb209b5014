/*
 * Builds and parses animation file names of the form type name, '_@', clip ID, for example
 * 'Sword_@Attack01'.
 */
using UnityEngine;
using System;

public class C4_AnimAssetNamingFormat
{
const string animationAssetNamingSplitString = "_@";

public static string getAnimationFileNameFromID (string clipID, string animTypeName)
{
return animTypeName + animationAssetNamingSplitString + clipID;
}

public static string GetIDFromFileName (string animFileName, string animTypeName)
{	
// LastIndexOf takes the final separator, so the clip ID is everything after its two characters; if
// the separator is absent, idx is -1 and the name minus its first character comes back.
int idx = animFileName.LastIndexOf (animationAssetNamingSplitString);
string clipID = animFileName.Substring (idx + 2);

return clipID;
}

public static bool isAnimationFileNameCorrect (string fileNameWithOutExtension, string animTypeName)
{
// Only the text before the first separator is compared, ignoring case; the clip part is not
// checked, so 'Sword_@' passes.
int idx = fileNameWithOutExtension.IndexOf (animationAssetNamingSplitString);
if (idx == -1) {
return false;
}

string typeString = fileNameWithOutExtension.Substring (0, idx);
if (!String.Equals (typeString, animTypeName, StringComparison.OrdinalIgnoreCase)) {
return false;
}

return true;
}


}
