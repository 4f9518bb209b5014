/*
 * Renames a file in place, keeping its directory and extension. It validates the inputs, builds
 * the new path, and then moves the file.
 */
using UnityEngine;
using System;
using System.IO;

public class C4_FileUtil
{    
    public static void RenameFile(FileInfo originalFileInfo, string newFileNameOnly)
    {
        if (originalFileInfo == null)
        {
            throw new Exception("originalFileInfo is null.." + originalFileInfo + ".." + newFileNameOnly);
        }

        var sharedDirectory = originalFileInfo.Directory.FullName;
        // Lengths of 0 or 1 fail; for example, a Unix root "/" is rejected.
        if (sharedDirectory.Length <= 1)
        {
            throw new Exception("sharedDirectory is empty.." + originalFileInfo + ".." + newFileNameOnly);
        }

        var originalExtension = originalFileInfo.Extension;
        // Extension includes the dot, so a file with no extension, or one ending in a bare dot,
        // cannot be renamed.
        if (originalExtension.Length <= 1)
        {
            throw new Exception("originalExtension is empty.." + originalFileInfo + ".." + newFileNameOnly);
        }

        // The old extension is appended to the new name. For example, "b" applied to "a.txt" gives
        // "b.txt" in the same folder.
        var newAbsoluteSavePath = Path.Combine(sharedDirectory, newFileNameOnly + originalExtension);
        if (newAbsoluteSavePath.Length <= 1)
        {
            throw new Exception("newAbsoluteSavePath is empty.." + originalFileInfo + ".." + newFileNameOnly);
        }

        if (originalFileInfo.FullName.Length <= 1)
        {
            throw new Exception("originalFileInfoFullLength is empty.." + originalFileInfo + ".." + newFileNameOnly);
        }

        // The test is >= 255, so a path of exactly 255 characters is also refused.
        if (originalFileInfo.FullName.Length >= 255)
        {
            throw new Exception("originalFileInfo.FullName.length > 255, exist window OS limit!");
        }

        if (newAbsoluteSavePath.Length >= 255)
        {
            throw new Exception("newAbsoluteSavePath.Length > 255, exist window OS limit!");
        }

        // File.Move throws if a file already exists at the new path.
        File.Move(originalFileInfo.FullName, newAbsoluteSavePath);
    }
}
