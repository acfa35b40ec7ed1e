namespace System.IO
{
    using System.Linq;

    /// <summary>
    /// Path operations for cloud storage paths: '/' separated, rooted at "/", folders end with '/'.
    /// </summary>
    public static class UnixPath
    {
        public const char PathSeparatorChar = '/';

        /// <summary>
        /// Characters that a cloud file name may not hold, since it must also be a file name on the controller.
        /// </summary>
        private static readonly char[] InvalidChars = "\"*:<>?|\\".ToCharArray();

        public static string Combine(string path1, string path2)
        {
            // An absolute path2 replaces path1, so ("/a", "/b") gives "/b"; an empty path1 returns
            // path2 even when that is empty.
            if (string.IsNullOrEmpty(path1) || IsPathRooted(path2))
                return path2;
            if (string.IsNullOrEmpty(path2))
                return path1;
            // A separator is added only when path1 lacks one, so ("/a", "b") and ("/a/", "b") both
            // give "/a/b".
            return AddEndSeparator(path1) + path2;
        }

        /// <summary>
        /// Get the absolute path of path; a relative path is taken from basePath ("" is the root).
        /// </summary>
        public static string GetAbsolutePath(string basePath, string path)
        {
            // An empty basePath becomes "/", so ("", "a.txt") gives "/a.txt".
            return IsPathRooted(path) ? path : AddEndSeparator(basePath) + path;
        }

        /// <summary>
        /// Get the folder part of path without its end separator: "/dir/a.txt" -> "/dir", "/a.txt" -> "/", "a.txt" -> "".
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            var pos = path.LastIndexOf(PathSeparatorChar);
            if (pos < 0)
                return "";
            return pos == 0 ? PathSeparatorChar.ToString() : path.Substring(0, pos);
        }

        public static string GetFileName(string path)
        {
            // With no separator, LastIndexOf gives -1, so the whole path is the name; "/dir/"
            // gives "".
            return path.Substring(path.LastIndexOf(PathSeparatorChar) + 1);
        }

        public static bool IsPathRooted(string path)
        {
            return !string.IsNullOrEmpty(path) && path[0] == PathSeparatorChar;
        }

        public static bool IsFolderString(this string path)
        {
            return !string.IsNullOrEmpty(path) && path[path.Length - 1] == PathSeparatorChar;
        }

        public static string AddEndSeparator(this string path)
        {
            return IsFolderString(path) ? path : path + PathSeparatorChar;
        }

        public static string DelEndSeparator(string path)
        {
            // The root "/" keeps its separator, so it never turns into "".
            return (IsFolderString(path) && path.Length > 1) ? path.Substring(0, path.Length - 1) : path;
        }

        /// <summary>
        /// Arrange a path given by a user as an absolute cloud path; "" where nothing is given.
        /// </summary>
        public static string ArrangeCloudPath(string path)
        {
            // Spaces around the path are trimmed before it is rooted: " a.txt " becomes "/a.txt".
            return string.IsNullOrWhiteSpace(path) ? "" : GetAbsolutePath("", path.Trim());
        }

        public static bool ContainInvalidChar(string path)
        {
            return path.IndexOfAny(InvalidChars) != -1 || path.Any(c => char.IsControl(c));
        }

        public static bool IsValidPathChar(string path)
        {
            return !ContainInvalidChar(path);
        }

        /// <summary>
        /// Convert a '/' separated path into a path of the host.
        /// </summary>
        public static string ToWindowsPath(string path)
        {
            // Only separators change; on a host whose separator is '/', the path comes back as it
            // was.
            return path.Replace(PathSeparatorChar, Path.DirectorySeparatorChar);
        }
    }
}
