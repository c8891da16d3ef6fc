using System.Collections.Generic;

namespace sync
{
    /// <summary>
    /// Orders files by full path with every separator turned into a backslash, so "a/b" and "a\b"
    /// compare equal.
    /// </summary>
    public class FileCompare : IComparer<FileInformation>
    {
        public int Compare(FileInformation x, FileInformation y)
        {
            string _source = x.FullName;
            string _target = y.FullName;
            // Convert directory seperators to backslash for proper compare
            _source = _source.Replace(x.Connection.DirectorySeperator, @"\");
            _target = _target.Replace(y.Connection.DirectorySeperator, @"\");
            // Return: below 0 for less, 0 for same, above 0 if more
            return string.Compare(_source, _target);
        }
    }
}
