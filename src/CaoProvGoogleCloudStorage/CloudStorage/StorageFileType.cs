/*
 * Chooses a cloud object's content type from the extension of its path, and tests a FileSystemType
 * value for the file or directory kind.
 */
using System;
using System.IO;

namespace CaoProvGoogleCloudStorage.CloudStorage
{
    /// <summary>
    /// Content types of the files put in cloud storage.
    /// </summary>
    internal static class StorageFileType
    {
        public static bool IsTypeText(string cloudPath)
        {
            // Case is ignored, so "/a/B.TXT" is text, while "/a/b.txt.bak" has the extension
            // ".bak" and is not.
            return string.Equals(Path.GetExtension(cloudPath), ".txt", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetContentType(string cloudPath)
        {
            return IsTypeText(cloudPath) ? "text/plain" : "application/octet-stream";
        }
    }

    internal static class FileSystemTypeUtility
    {
        public static bool IsFile(FileSystemType type)
        {
            return type == FileSystemType.File;
        }

        public static bool IsDirectory(FileSystemType type)
        {
            return type == FileSystemType.Directory;
        }
    }
}
