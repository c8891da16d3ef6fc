using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{
    /// <summary>
    /// The entries of one folder as a connection lists them.
    /// </summary>
    public class DirectoryList : IEnumerable<FileInformation>
    {
        private List<FileInformation> _entries = new List<FileInformation>();

        public void Add(FileInformation entry)
        {
            _entries.Add(entry);
        }

        public int Count
        {
            get { return _entries.Count; }
        }

        public List<FileInformation> GetDirectories()
        {
            return _entries.FindAll(e => e.IsDirectory);
        }

        /// <summary>
        /// The files whose name matches filter, a pattern such as "*.txt"; an empty filter gives
        /// every file.
        /// </summary>
        public List<FileInformation> GetFiles(string filter)
        {
            return _entries.FindAll(e => !e.IsDirectory && (string.IsNullOrEmpty(filter) || LikeOperator.LikeString(e.Filename, filter, CompareMethod.Text)));
        }

        public IEnumerator<FileInformation> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _entries.GetEnumerator();
        }
    }

    /// <summary>
    /// A folder's listing together with the entry of the folder itself.
    /// </summary>
    public class DirectoryInformation : DirectoryList
    {
        private FileInformation _self;

        public DirectoryInformation(FileInformation self)
        {
            _self = self;
        }

        public FileInformation Self
        {
            get { return _self; }
        }

        public bool Exists
        {
            get { return _self.Exists; }
        }
    }
}
