// Stand-in for the long-path file functions of Microsoft.Experimental.IO, which is not served
// here. It does the work through System.IO, with paths handled as in LongPathDirectory.
using System;
using System.IO;

namespace Microsoft.Experimental.IO
{
    public static class LongPathFile
    {
        public static FileStream Open(string path, FileMode mode, FileAccess access)
        {
            return new FileStream(LongPathDirectory.Native(path), mode, access);
        }

        public static string GetName(string path)
        {
            return LongPathDirectory.Name(path);
        }

        public static void Delete(string path)
        {
            File.Delete(LongPathDirectory.Native(path));
        }

        public static bool Exists(string path)
        {
            return File.Exists(LongPathDirectory.Native(path));
        }

        public static long GetFileLength(string path)
        {
            return new FileInfo(LongPathDirectory.Native(path)).Length;
        }

        public static void Move(string sourcePath, string destinationPath)
        {
            File.Move(LongPathDirectory.Native(sourcePath), LongPathDirectory.Native(destinationPath));
        }

        public static void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            string native = LongPathDirectory.Native(path);
            if (Directory.Exists(native))
                Directory.SetLastWriteTime(native, lastWriteTime);
            else
                File.SetLastWriteTime(native, lastWriteTime);
        }

        /// <summary>
        /// Throws FileNotFoundException when nothing is at the path.
        /// </summary>
        public static FileAttributes GetAttributes(string path)
        {
            string native = LongPathDirectory.Native(path);
            if (!File.Exists(native) && !Directory.Exists(native))
                throw new FileNotFoundException("File not found", path);
            return File.GetAttributes(native);
        }

        public static DateTime GetLastWriteTime(string path)
        {
            string native = LongPathDirectory.Native(path);
            return Directory.Exists(native) ? Directory.GetLastWriteTime(native) : File.GetLastWriteTime(native);
        }

        /// <summary>
        /// A relative path is taken from the current folder. On Unix a rooted path is already full
        /// and keeps its separators, so callers can still cut their own root off it.
        /// </summary>
        public static string GetFullName(string path)
        {
            if (Path.DirectorySeparatorChar == '\\')
                return Path.GetFullPath(path);
            return Path.IsPathRooted(LongPathDirectory.Native(path)) ? path : Path.Combine(Directory.GetCurrentDirectory(), path);
        }
    }
}
