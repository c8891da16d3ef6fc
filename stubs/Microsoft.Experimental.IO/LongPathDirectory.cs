// Stand-in for the long-path folder functions of Microsoft.Experimental.IO, which is not served
// here. It does the work through System.IO. Paths are taken as the program writes them, with
// backslashes; on Unix they are turned into the system's separator before use, and names that
// come back keep the caller's form (the folder as given, then the name).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Experimental.IO
{
    public static class LongPathDirectory
    {
        internal static string Native(string path)
        {
            return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        internal static string Join(string folder, string name)
        {
            string separator = folder.Contains("\\") || !folder.Contains("/") ? "\\" : "/";
            return (folder.EndsWith("\\") || folder.EndsWith("/") ? folder : folder + separator) + name;
        }

        internal static string Name(string path)
        {
            string trimmed = path.TrimEnd('\\', '/');
            int slash = trimmed.LastIndexOfAny(new[] { '\\', '/' });
            return trimmed.Substring(slash + 1);
        }

        public static bool Exists(string path)
        {
            return Directory.Exists(Native(path));
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Native(path));
        }

        public static IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(Native(path)).Select(d => Join(path, Path.GetFileName(d))).ToList();
        }

        public static IEnumerable<string> EnumerateFiles(string path)
        {
            return Directory.EnumerateFiles(Native(path)).Select(f => Join(path, Path.GetFileName(f))).ToList();
        }

        public static string GetName(string path)
        {
            return Name(path);
        }

        /// <summary>
        /// Deletes an empty folder; a folder with contents is refused.
        /// </summary>
        public static void Delete(string path)
        {
            Directory.Delete(Native(path), false);
        }

        public static void Move(string sourcePath, string destinationPath)
        {
            Directory.Move(Native(sourcePath), Native(destinationPath));
        }

        /// <summary>
        /// A relative path is taken from the current folder. On Unix a rooted path is already full
        /// and keeps its separators, so callers can still cut their own root off it.
        /// </summary>
        public static string GetFullName(string path)
        {
            if (Path.DirectorySeparatorChar == '\\')
                return Path.GetFullPath(path);
            return Path.IsPathRooted(Native(path)) ? path : Path.Combine(Directory.GetCurrentDirectory(), path);
        }
    }
}
