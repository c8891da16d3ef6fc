namespace sync
{
    using System;

    /// <summary>
    /// Two-way update: changes flow both ways. What was changed on one side since the last run
    /// goes to the other; without a last run, or when neither side changed, the newer copy wins,
    /// and a file changed on both sides is a conflict. A file or folder on one side only is
    /// copied to the other when it is new, and deleted when the last run saw it on the other side
    /// and it has not changed since (it was deleted there).
    /// </summary>
    [Serializable()]
    public class TwowayUpdate : IComparer
    {
        private ExcludeFilter _filter;

        /// <summary>
        /// Whether what was deleted on one side is deleted on the other.
        /// </summary>
        protected virtual bool Deletes
        {
            get { return true; }
        }

        public void SetDefault(ref SyncNode node)
        {
            this._filter = new ExcludeFilter();
            this._filter.LoadRegex();
            this.Compare(ref node, false, false);
        }

        public void SetDefault(ref SyncNode node, ExcludeFilter filter)
        {
            this._filter = filter;
            this._filter.LoadRegex();
            this.Compare(ref node, false, false);
        }

        public void SetRootDefault(ref SyncNode node)
        {
            node.DefaultState = this.FolderState(node);
        }

        private void Compare(ref SyncNode node, bool leftskip = false, bool rightskip = false)
        {
            SyncNode curnode = node;
            this._filter.SetSkip(ref node, leftskip, rightskip);
            foreach (SyncNode file in curnode.childfiles)
            {
                SyncNode child = file;
                this.Compare(ref child, curnode.leftskip, curnode.rightskip);
            }
            foreach (SyncNode folder in curnode.childfolders)
            {
                SyncNode child = folder;
                this.Compare(ref child, curnode.leftskip, curnode.rightskip);
            }
            ISyncNode.SyncState state;
            if (curnode.leftskip && curnode.rightskip)
            {
                state = ISyncNode.SyncState.Skip;
            }
            else if (!curnode.leftexists && !curnode.rightexists)
            {
                state = ISyncNode.SyncState.Equal;
            }
            else if (curnode.IsFolder)
            {
                state = this.FolderState(curnode);
            }
            else
            {
                state = this.FileState(curnode);
            }
            // A side that is left out is not written to.
            if ((curnode.rightskip && (state == ISyncNode.SyncState.MoveRight || state == ISyncNode.SyncState.DeleteRight)) || (curnode.leftskip && (state == ISyncNode.SyncState.MoveLeft || state == ISyncNode.SyncState.DeleteLeft)))
            {
                state = ISyncNode.SyncState.Skip;
            }
            curnode.DefaultState = state;
        }

        private ISyncNode.SyncState FileState(SyncNode curnode)
        {
            if (curnode.leftexists && curnode.rightexists)
            {
                if ((curnode[false] == curnode.get_rightfilesize(false)) && (this.DateCompare(curnode.leftdate, curnode.rightdate) == 0))
                {
                    return ISyncNode.SyncState.Equal;
                }
                if (curnode.hasprevious && curnode.prevleftexists && curnode.prevrightexists)
                {
                    bool leftchanged = this.LeftChanged(curnode);
                    bool rightchanged = this.RightChanged(curnode);
                    if (leftchanged && rightchanged)
                    {
                        return ISyncNode.SyncState.Conflict;
                    }
                    if (leftchanged)
                    {
                        return ISyncNode.SyncState.MoveRight;
                    }
                    if (rightchanged)
                    {
                        return ISyncNode.SyncState.MoveLeft;
                    }
                }
                switch (this.DateCompare(curnode.leftdate, curnode.rightdate))
                {
                    case 1:
                        return ISyncNode.SyncState.MoveRight;
                    case -1:
                        return ISyncNode.SyncState.MoveLeft;
                    default:
                        return ISyncNode.SyncState.Conflict;
                }
            }
            if (curnode.leftexists)
            {
                if (this.Deletes && curnode.hasprevious && curnode.prevrightexists && !this.LeftChanged(curnode))
                {
                    return ISyncNode.SyncState.DeleteLeft;
                }
                return ISyncNode.SyncState.MoveRight;
            }
            if (this.Deletes && curnode.hasprevious && curnode.prevleftexists && !this.RightChanged(curnode))
            {
                return ISyncNode.SyncState.DeleteRight;
            }
            return ISyncNode.SyncState.MoveLeft;
        }

        /// <summary>
        /// From the children: equal when they all are, skipped when they are all equal or
        /// skipped, one direction when all that moves goes that way, a conflict when both ways.
        /// A folder on one side only is deleted when it was on the other side at the last run and
        /// everything in it is deleted too; otherwise it is copied.
        /// </summary>
        private ISyncNode.SyncState FolderState(SyncNode curnode)
        {
            int all = curnode.childfiles.Count + curnode.childfolders.Count;
            int equal = 0;
            int skip = 0;
            int toright = 0;
            int toleft = 0;
            int deleteleft = 0;
            int deleteright = 0;
            foreach (ISyncNode child in curnode.childfiles)
            {
                this.Count(((SyncNode)child).DefaultState, ref equal, ref skip, ref toright, ref toleft, ref deleteleft, ref deleteright);
            }
            foreach (ISyncNode child in curnode.childfolders)
            {
                this.Count(((SyncNode)child).DefaultState, ref equal, ref skip, ref toright, ref toleft, ref deleteleft, ref deleteright);
            }
            if (curnode.leftexists && !curnode.rightexists)
            {
                if (this.Deletes && curnode.hasprevious && curnode.prevrightexists && deleteleft == all)
                {
                    return ISyncNode.SyncState.DeleteLeft;
                }
                return ISyncNode.SyncState.MoveRight;
            }
            if (!curnode.leftexists && curnode.rightexists)
            {
                if (this.Deletes && curnode.hasprevious && curnode.prevleftexists && deleteright == all)
                {
                    return ISyncNode.SyncState.DeleteRight;
                }
                return ISyncNode.SyncState.MoveLeft;
            }
            if (equal == all)
            {
                return ISyncNode.SyncState.Equal;
            }
            if (equal + skip == all)
            {
                return ISyncNode.SyncState.Skip;
            }
            if (toright + deleteright + equal + skip == all)
            {
                return ISyncNode.SyncState.MoveRight;
            }
            if (toleft + deleteleft + equal + skip == all)
            {
                return ISyncNode.SyncState.MoveLeft;
            }
            return ISyncNode.SyncState.Conflict;
        }

        private void Count(ISyncNode.SyncState state, ref int equal, ref int skip, ref int toright, ref int toleft, ref int deleteleft, ref int deleteright)
        {
            switch (state)
            {
                case ISyncNode.SyncState.Equal:
                    equal++;
                    break;
                case ISyncNode.SyncState.Skip:
                    skip++;
                    break;
                case ISyncNode.SyncState.MoveRight:
                    toright++;
                    break;
                case ISyncNode.SyncState.MoveLeft:
                    toleft++;
                    break;
                case ISyncNode.SyncState.DeleteLeft:
                    deleteleft++;
                    break;
                case ISyncNode.SyncState.DeleteRight:
                    deleteright++;
                    break;
            }
        }

        private bool LeftChanged(SyncNode curnode)
        {
            return !curnode.prevleftexists || curnode[false] != curnode.prevleftfilesize || this.DateCompare(curnode.leftdate, curnode.prevleftfiledate) != 0;
        }

        private bool RightChanged(SyncNode curnode)
        {
            return !curnode.prevrightexists || curnode.get_rightfilesize(false) != curnode.prevrightfilesize || this.DateCompare(curnode.rightdate, curnode.prevrightfiledate) != 0;
        }

        private int DateCompare(DateTime left, DateTime right)
        {
            TimeSpan span = left.Subtract(right);
            if (span.TotalMinutes > 1.0)
            {
                return 1;
            }
            if (span.TotalMinutes < -1.0)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Two-way merge: like the two-way update, but nothing is deleted; what is on one side only
    /// is copied to the other.
    /// </summary>
    [Serializable()]
    public class TwowayMerge : TwowayUpdate
    {
        protected override bool Deletes
        {
            get { return false; }
        }
    }
}
