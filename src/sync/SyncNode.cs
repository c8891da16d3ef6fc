using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace sync
{
    /// <summary>
    /// One file or folder of a task's tree, with its left (source) and right (target) sides, the
    /// values it had after the previous run, and the state chosen for it. The comparers write
    /// DefaultState, the item controls write the state through the three-flag indexer, and the
    /// engines read and write action, which is the state seen as what to do. Paths are in tree
    /// form, from the tree's root with backslashes, e.g. "\docs\a.txt"; the missing side of a
    /// one-sided node gets the same path as the other side.
    /// </summary>
    [Serializable]
    public class SyncNode : ISyncNode
    {
        public delegate void UpdateCallback();

        private SyncNode _parent;
        private SyncNodeList _childfiles = new SyncNodeList();
        private SyncNodeList _childfolders = new SyncNodeList();
        private bool _isfolder;
        private string _displayname = "";
        private string _leftname = "";
        private string _rightname = "";

        private bool _leftexists;
        private bool _rightexists;
        private long _leftsize;
        private long _rightsize;
        private DateTime _leftdate;
        private DateTime _rightdate;
        private FileAttributes _leftattribute;
        private FileAttributes _rightattribute;
        private bool _leftskip;
        private bool _rightskip;

        private bool _hasprevious;
        private bool _prevsynced;
        private bool _prevleftexists;
        private bool _prevrightexists;
        private long _prevleftfilesize;
        private long _prevrightfilesize;
        private DateTime _prevleftfiledate;
        private DateTime _prevrightfiledate;

        private bool _synced;
        private bool _remember;
        private ISyncNode.SyncState _rememberstate = ISyncNode.SyncState.Unknown;
        private ISyncNode.SyncState _defaultstate = ISyncNode.SyncState.Unknown;
        private ISyncNode.SyncState _state = ISyncNode.SyncState.Unknown;
        private ISyncNode.SyncAction _action = ISyncNode.SyncAction.Done;
        private bool _keepold;

        private int _leftfiles;
        private int _rightfiles;
        private int _totalfiles;
        private int _equalfiles;
        private int _skipfiles;
        private long _needleft;
        private long _needright;

        [NonSerialized]
        private UpdateCallback _callback;

        /// <summary>
        /// An empty folder on both sides, the root above several sources.
        /// </summary>
        public SyncNode()
        {
            _isfolder = true;
            _leftexists = true;
            _rightexists = true;
        }

        /// <summary>
        /// A null side does not exist. The previous node is the one of the same name in the tree
        /// of the last run, or null.
        /// </summary>
        public SyncNode(ref FileNode left, ref FileNode right, SyncNode previous)
        {
            FileNode either = left ?? right;
            _isfolder = either == null || either.IsFolder;
            if (left != null)
            {
                _leftname = left.filename;
                _leftexists = left.exists;
                _leftsize = left.filesize;
                _leftdate = left.filedate;
                _leftattribute = left.attributes;
            }
            if (right != null)
            {
                _rightname = right.filename;
                _rightexists = right.exists;
                _rightsize = right.filesize;
                _rightdate = right.filedate;
                _rightattribute = right.attributes;
            }
            if (left == null)
                _leftname = _rightname;
            if (right == null)
                _rightname = _leftname;
            _displayname = left != null ? _leftname : _rightname;
            if (previous != null)
            {
                _hasprevious = true;
                _prevsynced = previous._synced;
                _prevleftexists = previous._leftexists;
                _prevrightexists = previous._rightexists;
                _prevleftfilesize = previous._leftsize;
                _prevrightfilesize = previous._rightsize;
                _prevleftfiledate = previous._leftdate;
                _prevrightfiledate = previous._rightdate;
                _synced = previous._synced;
                _remember = previous._remember;
                _rememberstate = previous._rememberstate;
            }
        }

        public SyncNode AddChild(ref FileNode left, ref FileNode right, ref SyncNode previous)
        {
            SyncNode child = new SyncNode(ref left, ref right, previous);
            return AddChild(ref child);
        }

        public SyncNode AddChild(ref SyncNode node)
        {
            node._parent = this;
            if (node._isfolder)
                _childfolders.Add(node);
            else
                _childfiles.Add(node);
            return node;
        }

        public void Dispose()
        {
            foreach (SyncNode child in _childfolders)
                child.Dispose();
            foreach (SyncNode child in _childfiles)
                child.Dispose();
            _callback = null;
        }

        public void Sort(bool caseSensitive)
        {
            StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            _childfolders.Sort((a, b) => string.Compare(a.displayname, b.displayname, comparison));
            _childfiles.Sort((a, b) => string.Compare(a.displayname, b.displayname, comparison));
        }

        #region names

        public string displayname
        {
            get { return _displayname; }
            set { _displayname = value; }
        }

        public string leftfilename
        {
            get { return _leftname; }
        }

        public string rightfilename
        {
            get { return _rightname; }
        }

        // The path of the node below its root folder, "" for a root: the tree's root, or in a task
        // of several sources each source's node, whose names are empty as the walked roots' are.
        private string LeftPath
        {
            get { return _parent == null || _leftname == "" ? "" : _parent.LeftPath + "\\" + _leftname; }
        }

        private string RightPath
        {
            get { return _parent == null || _rightname == "" ? "" : _parent.RightPath + "\\" + _rightname; }
        }

        public string leftfullname
        {
            get { return _parent == null || _leftname == "" ? "\\" : LeftPath; }
        }

        public string rightfullname
        {
            get { return _parent == null || _rightname == "" ? "\\" : RightPath; }
        }

        /// <summary>
        /// The folder the node is in, ending with a backslash.
        /// </summary>
        public string leftpathname
        {
            get { return _parent == null ? "\\" : _parent.LeftPath + "\\"; }
        }

        public string rightpathname
        {
            get { return _parent == null ? "\\" : _parent.RightPath + "\\"; }
        }

        #endregion

        #region sides

        public bool IsFolder
        {
            get { return _isfolder; }
        }

        public SyncNodeList childfiles
        {
            get { return _childfiles; }
        }

        public SyncNodeList childfolders
        {
            get { return _childfolders; }
        }

        /// <summary>
        /// The left size. With updateparent, setting it also changes the size of every folder
        /// above by the difference.
        /// </summary>
        [IndexerName("leftsize")]
        public long this[bool updateparent = false]
        {
            get { return _leftsize; }
            set
            {
                long difference = value - _leftsize;
                _leftsize = value;
                if (updateparent)
                {
                    for (SyncNode p = _parent; p != null; p = p._parent)
                        p._leftsize += difference;
                }
            }
        }

        public long get_rightfilesize(bool updateparent)
        {
            return _rightsize;
        }

        public void set_rightfilesize(bool updateparent, long value)
        {
            long difference = value - _rightsize;
            _rightsize = value;
            if (updateparent)
            {
                for (SyncNode p = _parent; p != null; p = p._parent)
                    p._rightsize += difference;
            }
        }

        public long get_rightsize(bool updateparent)
        {
            return get_rightfilesize(updateparent);
        }

        public void set_rightsize(bool updateparent, long value)
        {
            set_rightfilesize(updateparent, value);
        }

        public DateTime leftdate
        {
            get { return _leftdate; }
            set { _leftdate = value; }
        }

        public DateTime rightdate
        {
            get { return _rightdate; }
            set { _rightdate = value; }
        }

        public bool leftexists
        {
            get { return _leftexists; }
            set { _leftexists = value; }
        }

        public bool rightexists
        {
            get { return _rightexists; }
            set { _rightexists = value; }
        }

        public FileAttributes leftattribute
        {
            get { return _leftattribute; }
            set { _leftattribute = value; }
        }

        public FileAttributes rightattribute
        {
            get { return _rightattribute; }
            set { _rightattribute = value; }
        }

        public bool leftskip
        {
            get { return _leftskip; }
            set { _leftskip = value; }
        }

        public bool rightskip
        {
            get { return _rightskip; }
            set { _rightskip = value; }
        }

        #endregion

        #region previous run

        public bool hasprevious
        {
            get { return _hasprevious; }
        }

        public bool prevsynced
        {
            get { return _prevsynced; }
        }

        public bool prevleftexists
        {
            get { return _prevleftexists; }
        }

        public bool prevrightexists
        {
            get { return _prevrightexists; }
        }

        public long prevleftfilesize
        {
            get { return _prevleftfilesize; }
        }

        public long prevrightfilesize
        {
            get { return _prevrightfilesize; }
        }

        public DateTime prevleftfiledate
        {
            get { return _prevleftfiledate; }
        }

        public DateTime prevrightfiledate
        {
            get { return _prevrightfiledate; }
        }

        /// <summary>
        /// Set by the engines when the two sides were made the same.
        /// </summary>
        public bool synced
        {
            get { return _synced; }
            set { _synced = value; }
        }

        #endregion

        #region state

        /// <summary>
        /// The state the comparer recommends. Setting it also makes it the current state.
        /// </summary>
        public ISyncNode.SyncState DefaultState
        {
            get { return _defaultstate; }
            set
            {
                _defaultstate = value;
                _state = value;
                Recount();
            }
        }

        /// <summary>
        /// The current state. Setting Recommended gives the DefaultState. With updatechildren a
        /// folder hands the choice down to everything beneath it (a side that is missing can't
        /// be copied, so it is deleted on the other side instead, and what is equal stays
        /// equal); with updateparent the folders above are rolled up again.
        /// </summary>
        [IndexerName("leftsize")]
        public ISyncNode.SyncState this[bool updatechildren, bool updateparent, bool fromdefault]
        {
            get { return _state; }
            set
            {
                SetState(value, updatechildren);
                if (updateparent && _parent != null)
                    _parent.RollUp();
            }
        }

        private void SetState(ISyncNode.SyncState value, bool updatechildren)
        {
            _state = value == ISyncNode.SyncState.Recommended ? _defaultstate : value;
            if (_remember)
                _rememberstate = _state;
            if (updatechildren)
            {
                foreach (SyncNode child in _childfolders)
                    child.SetState(child.StateForChild(value), true);
                foreach (SyncNode child in _childfiles)
                    child.SetState(child.StateForChild(value), true);
            }
            Recount();
            Changed();
        }

        private ISyncNode.SyncState StateForChild(ISyncNode.SyncState value)
        {
            switch (value)
            {
                case ISyncNode.SyncState.MoveRight:
                    if (!_leftexists)
                        return _rightexists ? ISyncNode.SyncState.DeleteRight : ISyncNode.SyncState.Equal;
                    return _defaultstate == ISyncNode.SyncState.Equal ? ISyncNode.SyncState.Equal : value;
                case ISyncNode.SyncState.MoveLeft:
                    if (!_rightexists)
                        return _leftexists ? ISyncNode.SyncState.DeleteLeft : ISyncNode.SyncState.Equal;
                    return _defaultstate == ISyncNode.SyncState.Equal ? ISyncNode.SyncState.Equal : value;
                case ISyncNode.SyncState.DeleteRight:
                    return _rightexists ? value : ISyncNode.SyncState.Skip;
                case ISyncNode.SyncState.DeleteLeft:
                    return _leftexists ? value : ISyncNode.SyncState.Skip;
                case ISyncNode.SyncState.Skip:
                    return _defaultstate == ISyncNode.SyncState.Equal ? ISyncNode.SyncState.Equal : value;
                default:
                    return value;
            }
        }

        /// <summary>
        /// After a child changed: a folder whose children are all equal is equal, one whose
        /// children are all equal or skipped is skipped, and a folder that was equal or skipped
        /// takes on the change of a child that is neither.
        /// </summary>
        private void RollUp()
        {
            int all = _childfiles.Count + _childfolders.Count;
            int equal = 0;
            int skip = 0;
            ISyncNode.SyncState other = _state;
            foreach (SyncNode child in Children())
            {
                if (child._state == ISyncNode.SyncState.Equal)
                    equal++;
                else if (child._state == ISyncNode.SyncState.Skip)
                    skip++;
                else
                    other = child._state;
            }
            if (equal == all)
                _state = ISyncNode.SyncState.Equal;
            else if (equal + skip == all)
                _state = ISyncNode.SyncState.Skip;
            else if (_state == ISyncNode.SyncState.Equal || _state == ISyncNode.SyncState.Skip)
                _state = other;
            Recount();
            Changed();
            if (_parent != null)
                _parent.RollUp();
        }

        private System.Collections.Generic.IEnumerable<SyncNode> Children()
        {
            foreach (SyncNode child in _childfolders)
                yield return child;
            foreach (SyncNode child in _childfiles)
                yield return child;
        }

        /// <summary>
        /// What the engines do with the node: its state as an action, Done for what needs
        /// nothing. A folder in conflict is walked like one that needs nothing, so that its
        /// children are handled one by one. Setting it marks the node as being done (MovingLeft,
        /// MovingRight, Deleting) or Done.
        /// </summary>
        public ISyncNode.SyncAction action
        {
            get
            {
                switch (_state)
                {
                    case ISyncNode.SyncState.MoveLeft:
                    case ISyncNode.SyncState.MovingLeft:
                        return ISyncNode.SyncAction.MoveLeft;
                    case ISyncNode.SyncState.MoveRight:
                    case ISyncNode.SyncState.MovingRight:
                        return ISyncNode.SyncAction.MoveRight;
                    case ISyncNode.SyncState.DeleteLeft:
                        return ISyncNode.SyncAction.DeleteLeft;
                    case ISyncNode.SyncState.DeleteRight:
                        return ISyncNode.SyncAction.DeleteRight;
                    case ISyncNode.SyncState.Deleting:
                        return _action;
                    case ISyncNode.SyncState.Conflict:
                        return _isfolder ? ISyncNode.SyncAction.Done : ISyncNode.SyncAction.Conflict;
                    default:
                        return ISyncNode.SyncAction.Done;
                }
            }
            set
            {
                _action = value;
                switch (value)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        _state = ISyncNode.SyncState.MovingLeft;
                        break;
                    case ISyncNode.SyncAction.MoveRight:
                        _state = ISyncNode.SyncState.MovingRight;
                        break;
                    case ISyncNode.SyncAction.DeleteLeft:
                    case ISyncNode.SyncAction.DeleteRight:
                        _state = ISyncNode.SyncState.Deleting;
                        break;
                    case ISyncNode.SyncAction.Conflict:
                        _state = ISyncNode.SyncState.Conflict;
                        break;
                    case ISyncNode.SyncAction.Done:
                        _state = ISyncNode.SyncState.Done;
                        break;
                }
                Changed();
            }
        }

        /// <summary>
        /// Whether to keep the user's choice for this node for the next runs (see applyRemember).
        /// </summary>
        public bool remember
        {
            get { return _remember; }
            set
            {
                _remember = value;
                if (value)
                    _rememberstate = _state;
            }
        }

        /// <summary>
        /// Whether replaced and deleted files are kept as previous versions, so that they still
        /// take room; it counts in NeedLeft and NeedRight. Kept by the root for the whole tree.
        /// </summary>
        public bool KeepOld
        {
            get { return _parent == null ? _keepold : _parent.KeepOld; }
            set { _keepold = value; }
        }

        /// <summary>
        /// Sets every node beneath to its DefaultState and counts the tree again.
        /// </summary>
        public void Initialise()
        {
            foreach (SyncNode child in Children())
                child.Initialise();
            _state = _defaultstate;
            Recount();
            Changed();
        }

        /// <summary>
        /// Gives every remembered node beneath the state that was chosen for it before.
        /// </summary>
        public void applyRemember()
        {
            foreach (SyncNode child in Children())
                child.applyRemember();
            if (_remember && _rememberstate != ISyncNode.SyncState.Unknown && _rememberstate != _state)
                this[false, true, false] = _rememberstate;
        }

        public void SetUpdateCallBack(ref UpdateCallback callback)
        {
            _callback = callback;
        }

        private void Changed()
        {
            UpdateCallback callback = _callback;
            if (callback != null)
                callback();
        }

        #endregion

        #region counts

        /// <summary>
        /// Files beneath (or this file) that go to the left.
        /// </summary>
        public int LeftFiles
        {
            get { return _leftfiles; }
        }

        public int RightFiles
        {
            get { return _rightfiles; }
        }

        public int TotalFiles
        {
            get { return _totalfiles; }
        }

        public int EqualFiles
        {
            get { return _equalfiles; }
        }

        public int SkipFiles
        {
            get { return _skipfiles; }
        }

        /// <summary>
        /// Bytes the left side needs for what goes to it, less what deleting and replacing there
        /// frees (nothing is freed when old versions are kept).
        /// </summary>
        public long NeedLeft
        {
            get { return _needleft; }
        }

        public long NeedRight
        {
            get { return _needright; }
        }

        private void Recount()
        {
            if (_isfolder)
            {
                _leftfiles = _rightfiles = _totalfiles = _equalfiles = _skipfiles = 0;
                _needleft = _needright = 0;
                foreach (SyncNode child in Children())
                {
                    _leftfiles += child._leftfiles;
                    _rightfiles += child._rightfiles;
                    _totalfiles += child._totalfiles;
                    _equalfiles += child._equalfiles;
                    _skipfiles += child._skipfiles;
                    _needleft += child._needleft;
                    _needright += child._needright;
                }
                return;
            }
            bool keepold = KeepOld;
            _totalfiles = 1;
            _leftfiles = _state == ISyncNode.SyncState.MoveLeft ? 1 : 0;
            _rightfiles = _state == ISyncNode.SyncState.MoveRight ? 1 : 0;
            _equalfiles = _state == ISyncNode.SyncState.Equal ? 1 : 0;
            _skipfiles = _state == ISyncNode.SyncState.Skip ? 1 : 0;
            _needleft = 0;
            _needright = 0;
            switch (_state)
            {
                case ISyncNode.SyncState.MoveLeft:
                    _needleft = _rightsize - (_leftexists && !keepold ? _leftsize : 0);
                    break;
                case ISyncNode.SyncState.MoveRight:
                    _needright = _leftsize - (_rightexists && !keepold ? _rightsize : 0);
                    break;
                case ISyncNode.SyncState.DeleteLeft:
                    _needleft = keepold ? 0 : -_leftsize;
                    break;
                case ISyncNode.SyncState.DeleteRight:
                    _needright = keepold ? 0 : -_rightsize;
                    break;
            }
        }

        #endregion
    }
}
