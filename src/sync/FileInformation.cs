/*
 * Holds one entry of a connection's listing. The last path part is split off using the
 * connection's separator, or a backslash when no connection is given. The second constructor joins
 * a folder path and a name first, then hands the result to the first constructor, so both build
 * the same fields.
 */
using System;
using System.IO;

namespace sync
{
    /// <summary>
    /// One entry of a connection's listing. FullName is the path on the connection from its root,
    /// in the connection's separator, e.g. "\docs\a.txt"; Filename and NameOnly are the last part
    /// of it, e.g. "a.txt". Downloads go through Connection.
    /// </summary>
    [Serializable]
    public class FileInformation
    {
        public enum DirectoryEntryTypes
        {
            File,
            Directory
        }

        private string _fullname;
        private string _name;
        private DirectoryEntryTypes _type;
        private long _size;
        private DateTime _date;
        private bool _exists;
        private FileAttributes _attributes;
        /// <summary>
        /// Not serialized, so an entry that is read back has a null Connection.
        /// </summary>
        [NonSerialized]
        private IConnection _connection;

        public FileInformation(string fullPath, DirectoryEntryTypes type, long size, DateTime date, bool exists, FileAttributes attributes, ref IConnection connection)
        {
            _fullname = fullPath;
            string separator = connection != null ? connection.DirectorySeperator : "\\";
            // Trailing separators are cut first, so a folder path keeps its name: "\docs\sub\"
            // trims to "\docs\sub", the last separator is at index 5, and Substring(6) gives
            // "sub". FullName keeps the trailing separator.
            string trimmed = fullPath.TrimEnd(separator.ToCharArray());
            // When the path has no separator, LastIndexOf gives -1, so the whole trimmed path
            // becomes the name, e.g. "a.txt".
            _name = trimmed.Substring(trimmed.LastIndexOf(separator, StringComparison.Ordinal) + 1);
            _type = type;
            _size = size;
            _date = date;
            _exists = exists;
            _attributes = attributes;
            _connection = connection;
        }

        public FileInformation(string dirPath, string name, DirectoryEntryTypes type, long size, DateTime date, bool exists, FileAttributes attributes, ref IConnection connection)
            : this(JoinPath(dirPath, name, connection), type, size, date, exists, attributes, ref connection)
        {
        }

        private static string JoinPath(string dirPath, string name, IConnection connection)
        {
            string separator = connection != null ? connection.DirectorySeperator : "\\";
            // An empty folder path stands for the root: "" and "a.txt" give "\a.txt".
            if (string.IsNullOrEmpty(dirPath))
                return separator + name;
            // A separator already at the end is not doubled: "\docs\" and "\docs" both give
            // "\docs\a.txt".
            return dirPath.EndsWith(separator) ? dirPath + name : dirPath + separator + name;
        }

        public string FullName
        {
            get { return _fullname; }
        }

        public string Filename
        {
            get { return _name; }
        }

        /// <summary>
        /// Same value as Filename, with any extension included.
        /// </summary>
        public string NameOnly
        {
            get { return _name; }
        }

        public bool IsDirectory
        {
            get { return _type == DirectoryEntryTypes.Directory; }
        }

        public long Size
        {
            get { return _size; }
        }

        public DateTime FileDateTime
        {
            get { return _date; }
        }

        public bool Exists
        {
            get { return _exists; }
        }

        public FileAttributes Attributes
        {
            get { return _attributes; }
        }

        public IConnection Connection
        {
            get { return _connection; }
        }
    }
}
