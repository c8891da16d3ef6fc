using System;
using System.Collections;
using System.Collections.Generic;

namespace sync
{
    /// <summary>
    /// The child files or folders of a tree node, found by position or by display name.
    /// </summary>
    [Serializable]
    public class SyncNodeList : IEnumerable<ISyncNode>
    {
        private List<ISyncNode> _nodes = new List<ISyncNode>();

        public void Add(ISyncNode node)
        {
            _nodes.Add(node);
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        public ISyncNode this[int index]
        {
            get { return _nodes[index]; }
        }

        /// <summary>
        /// Null when no node has that name.
        /// </summary>
        public ISyncNode this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : _nodes[index];
            }
        }

        public int IndexOf(string name)
        {
            return _nodes.FindIndex(n => string.Equals(n.displayname, name, StringComparison.Ordinal));
        }

        internal void Sort(Comparison<ISyncNode> comparison)
        {
            _nodes.Sort(comparison);
        }

        public IEnumerator<ISyncNode> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }
    }
}
