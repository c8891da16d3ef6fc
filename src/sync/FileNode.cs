using System;
using System.Collections.Generic;
using System.IO;

namespace sync
{
    /// <summary>
    /// One side's entry in a walked tree: a file or folder with its size, date and children. A
    /// folder's size is the sum of what lies beneath it.
    /// </summary>
    public class FileNode
    {
        private string _filename;
        private long _filesize;
        private DateTime _filedate;
        private bool _exists;
        private bool _isfolder;
        private FileAttributes _attributes;
        private List<FileNode> _childfolders = new List<FileNode>();
        private List<FileNode> _childfiles = new List<FileNode>();

        /// <summary>
        /// An empty folder, e.g. a destination that has nothing in it yet.
        /// </summary>
        public FileNode()
        {
            _filename = "";
            _exists = true;
            _isfolder = true;
        }

        public FileNode(ref FileInformation info)
        {
            _filename = info.Filename;
            _filesize = info.Size;
            _filedate = info.FileDateTime;
            _exists = info.Exists;
            _isfolder = info.IsDirectory;
            _attributes = info.Attributes;
        }

        /// <summary>
        /// The right side of a node of an earlier tree, as it stood after that run.
        /// </summary>
        public FileNode(ref SyncNode node)
        {
            _filename = node.rightfilename;
            _filesize = node.get_rightfilesize(false);
            _filedate = node.rightdate;
            _exists = node.rightexists;
            _isfolder = node.IsFolder;
            _attributes = node.rightattribute;
        }

        public FileNode AddChild(ref FileInformation info)
        {
            return Add(new FileNode(ref info));
        }

        public FileNode AddChild(ref SyncNode node)
        {
            return Add(new FileNode(ref node));
        }

        private FileNode Add(FileNode child)
        {
            if (child._isfolder)
                _childfolders.Add(child);
            else
                _childfiles.Add(child);
            return child;
        }

        public void Sort(bool caseSensitive)
        {
            NodeCompare comparer = new NodeCompare(caseSensitive);
            _childfolders.Sort(comparer.Compare);
            _childfiles.Sort(comparer.Compare);
        }

        public List<FileNode> childfolders
        {
            get { return _childfolders; }
        }

        public List<FileNode> childfiles
        {
            get { return _childfiles; }
        }

        public string filename
        {
            get { return _filename; }
        }

        public long filesize
        {
            get { return _filesize; }
            set { _filesize = value; }
        }

        public DateTime filedate
        {
            get { return _filedate; }
            set { _filedate = value; }
        }

        public bool exists
        {
            get { return _exists; }
        }

        public bool IsFolder
        {
            get { return _isfolder; }
        }

        public FileAttributes attributes
        {
            get { return _attributes; }
        }
    }

    /// <summary>
    /// Orders file nodes by name, with or without regard to case; FileNode.Sort and TreeMerger use
    /// the same order.
    /// </summary>
    public class NodeCompare : IComparer<FileNode>
    {
        private StringComparison _comparison;

        public NodeCompare(bool caseSensitive)
        {
            _comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }

        public int Compare(FileNode x, FileNode y)
        {
            return string.Compare(x.filename, y.filename, _comparison);
        }
    }
}
