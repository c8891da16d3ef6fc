/*
 * Keeps an in-memory tree of path segments, one node per folder or file name, under a root whose
 * value is the separator. AddNode, GetNode and RemoveNode each trim leading and trailing
 * separators, split on the separator and walk down from the root, matching each segment exactly
 * and case-sensitively. AddNode creates missing segments, while GetNode and RemoveNode throw
 * FileNotFoundException when a segment is absent. Children are searched one by one, so lookup time
 * grows with the number of siblings.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Collections.Generic;

namespace sync
{
    public class ZipTree
    {
        public class ZipNode
        {
            public string Value;
            public List<ZipNode> Children; // Subnodes
            public ZipNode()
            {
                Children = new List<ZipNode>();
            }
        }

        private ZipNode _root;
        /// <summary>
        /// Conversions.ToChar takes its first character for every trim and split, so only that
        /// character acts as a separator.
        /// </summary>
        private string _directorySeperator;

        public ZipTree(string seperator = "/")
        {
            _root = new ZipNode();
            _root.Value = seperator;
            _directorySeperator = seperator;
        }

        public ZipNode GetNode(string value)
        {
            // Example: "/docs/a.txt/" trims to "docs/a.txt" and splits into "docs" and "a.txt"; an
            // empty or separator-only path returns the root.
            value = value.Trim(Conversions.ToChar(_directorySeperator));
            if (value == "")
                return _root;

            string[] dirs = value.Split(Conversions.ToChar(_directorySeperator));
            ZipNode currentnode = _root;
            foreach (string s in dirs)
            {
                ZipNode foundnode = null;
                foreach (ZipNode n in currentnode.Children)
                {
                    if (n.Value == s)
                    {
                        foundnode = n;
                        break;
                    }
                }
                if (foundnode == null)
                    throw new System.IO.FileNotFoundException("Node not found", value);
                currentnode = foundnode;
            }
            return currentnode;
        }

        public void RemoveNode(string value)
        {
            value = value.Trim(Conversions.ToChar(_directorySeperator));
            // An empty path clears all children but keeps the root itself.
            if (value == "")
            {
                _root.Children.Clear();
                return;
            }

            string[] dirs = value.Split(Conversions.ToChar(_directorySeperator));
            ZipNode currentnode = _root;
            ZipNode parentnode = _root;
            foreach (string s in dirs)
            {
                ZipNode foundnode = null;
                foreach (ZipNode n in currentnode.Children)
                {
                    if (n.Value == s)
                    {
                        foundnode = n;
                        break;
                    }
                }
                if (foundnode == null)
                    throw new System.IO.FileNotFoundException("Node not found, cannot remove", value);
                // parentnode trails one step behind currentnode, so the last node found can be
                // detached from its parent.
                parentnode = currentnode;
                currentnode = foundnode;
            }
            // Removing a node drops its whole subtree with it.
            parentnode.Children.Remove(currentnode);
        }

        public void AddNode(string value)
        {
            value = value.Trim(Conversions.ToChar(_directorySeperator));
            string[] dirs = value.Split(Conversions.ToChar(_directorySeperator));
            ZipNode currentnode = _root;
            foreach (string s in dirs)
            {
                ZipNode foundnode = null;
                foreach (ZipNode n in currentnode.Children)
                {
                    if (n.Value == s)
                    {
                        foundnode = n;
                        break;
                    }
                }
                // Existing segments are reused, so adding the same path twice, or a child of a
                // folder already present, creates no duplicate nodes. AddNode returns nothing; use
                // GetNode to reach the node afterwards.
                if (foundnode == null)
                {
                    foundnode = new ZipNode();
                    foundnode.Value = s;
                    currentnode.Children.Add(foundnode);
                }
                currentnode = foundnode;
            }
        }
    }
}
