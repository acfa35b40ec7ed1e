namespace System.IO
{
    /// <summary>
    /// Path operations for the host's file paths. The separator of the host is used for the paths themselves;
    /// PathSeparatorChar is the Windows separator, which is refused in cloud names.
    /// </summary>
    public static class WindowsPath
    {
        public const char PathSeparatorChar = '\\';

        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static string AddEndSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        public static string DelEndSeparator(string path)
        {
            return (path.Length > 1 && path.EndsWith(Path.DirectorySeparatorChar.ToString())) ? path.Substring(0, path.Length - 1) : path;
        }

        public static bool ContainInvalidChar(string path)
        {
            return path.IndexOfAny(Path.GetInvalidPathChars()) != -1;
        }
    }

    public static class InternalFileAttributes
    {
        public static bool IsFile(FileAttributes attributes)
        {
            return (attributes & FileAttributes.Directory) == 0;
        }
    }
}
