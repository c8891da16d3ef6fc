/*
 * Decides the default action of a one-way run from left to right for every node of a compared
 * folder tree. SetDefault loads the exclusion filter and then walks the tree depth first through
 * Compare, so each node's children get their DefaultState before the node itself does. GoneOnLeft
 * and FolderState then build on those child states. Files are judged by size and by time, with the
 * one-minute tolerance of DateCompare, and also by the sizes and times the previous run recorded
 * when the node has them. Skip flags worked out by the filter pass from each folder down to its
 * contents.
 */
namespace sync
{
    using System;

    /// <summary>
    /// One-way update and delete: what is new or newer on the left goes to the right, as with
    /// the one-way update (a newer copy on the right is left alone), and what was deleted on the
    /// left since the last run is deleted on the right. A file that only the right side has ever
    /// had is left alone.
    /// </summary>
    [Serializable()]
    public class OnewayUpdateAndDelete : IComparer
    {
        /// <summary>
        /// Set by each SetDefault overload before Compare runs; Compare calls SetSkip on it for
        /// every node.
        /// </summary>
        private ExcludeFilter _filter;

        public void SetDefault(ref SyncNode node)
        {
            this._filter = new ExcludeFilter();
            // The filter's patterns are loaded before the walk, so the SetSkip calls in Compare
            // can use them.
            this._filter.LoadRegex();
            // The root starts with neither side skipped; from here down, skip flags come only from
            // the filter.
            this.Compare(ref node, false, false);
        }

        public void SetDefault(ref SyncNode node, ExcludeFilter filter)
        {
            this._filter = filter;
            // LoadRegex is run on the caller's filter as well, before the walk.
            this._filter.LoadRegex();
            this.Compare(ref node, false, false);
        }

        public void SetRootDefault(ref SyncNode node)
        {
            // Recomputes the root purely from its children's DefaultState and ignores whether the
            // root exists on either side, so the children must already be set, as SetDefault does.
            node.DefaultState = this.FolderState(node);
        }

        private void Compare(ref SyncNode node, bool leftskip = false, bool rightskip = false)
        {
            SyncNode curnode = node;
            // SetSkip works out this node's leftskip and rightskip from the parent's flags and the
            // filter; the children are then passed this node's flags, not the parent's.
            this._filter.SetSkip(ref node, leftskip, rightskip);
            // Children are settled first, because GoneOnLeft and FolderState below read their
            // DefaultState.
            foreach (SyncNode file in curnode.childfiles)
            {
                // A foreach variable can't be passed by ref, so it is copied to a local first.
                SyncNode child = file;
                this.Compare(ref child, curnode.leftskip, curnode.rightskip);
            }
            foreach (SyncNode folder in curnode.childfolders)
            {
                SyncNode child = folder;
                this.Compare(ref child, curnode.leftskip, curnode.rightskip);
            }
            ISyncNode.SyncState state;
            // The order of checks matters: skipping on both sides wins, then existence decides,
            // and only nodes present on both sides reach the folder and file rules.
            if (curnode.leftskip && curnode.rightskip)
            {
                state = ISyncNode.SyncState.Skip;
            }
            else if (!curnode.leftexists && !curnode.rightexists)
            {
                state = ISyncNode.SyncState.Equal;
            }
            else if (curnode.leftexists && !curnode.rightexists)
            {
                state = ISyncNode.SyncState.MoveRight;
            }
            else if (!curnode.leftexists)
            {
                state = this.GoneOnLeft(curnode);
            }
            else if (curnode.IsFolder)
            {
                state = this.FolderState(curnode);
            }
            else
            {
                state = this.FileState(curnode);
            }
            // Nothing is written to a skipped right side, so a copy or a deletion there becomes
            // Skip; Equal and Conflict are kept.
            if (curnode.rightskip && (state == ISyncNode.SyncState.MoveRight || state == ISyncNode.SyncState.DeleteRight))
            {
                state = ISyncNode.SyncState.Skip;
            }
            curnode.DefaultState = state;
        }

        /// <summary>
        /// On the right only: deleted there when the last run saw it on the left (a folder only
        /// when all in it goes too), otherwise left alone.
        /// </summary>
        private ISyncNode.SyncState GoneOnLeft(SyncNode curnode)
        {
            // Without a record of a left copy from the last run, the node is one only the right
            // has had, so it stays.
            if (!(curnode.hasprevious && curnode.prevleftexists))
            {
                return ISyncNode.SyncState.Skip;
            }
            // A folder is deleted only when every child is, checking files and then folders; an
            // empty folder passes and is deleted.
            foreach (ISyncNode child in curnode.childfiles)
            {
                if (((SyncNode)child).DefaultState != ISyncNode.SyncState.DeleteRight)
                {
                    return ISyncNode.SyncState.Skip;
                }
            }
            foreach (ISyncNode child in curnode.childfolders)
            {
                if (((SyncNode)child).DefaultState != ISyncNode.SyncState.DeleteRight)
                {
                    return ISyncNode.SyncState.Skip;
                }
            }
            return ISyncNode.SyncState.DeleteRight;
        }

        private ISyncNode.SyncState FileState(SyncNode curnode)
        {
            // curnode[false] is set against the right size; the same size with times within a
            // minute counts as equal, whatever the previous run saw.
            if ((curnode[false] == curnode.get_rightfilesize(false)) && (this.DateCompare(curnode.leftdate, curnode.rightdate) == 0))
            {
                return ISyncNode.SyncState.Equal;
            }
            // When the last run recorded both sides, a side counts as changed when its size
            // differs or its time moved by more than a minute.
            if (curnode.hasprevious && curnode.prevleftexists && curnode.prevrightexists)
            {
                bool leftchanged = curnode[false] != curnode.prevleftfilesize || this.DateCompare(curnode.leftdate, curnode.prevleftfiledate) != 0;
                bool rightchanged = curnode.get_rightfilesize(false) != curnode.prevrightfilesize || this.DateCompare(curnode.rightdate, curnode.prevrightfiledate) != 0;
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
                    // Only the right changed, so its newer copy is left alone; when neither side
                    // changed, the times below decide.
                    return ISyncNode.SyncState.Skip;
                }
            }
            // Left more than a minute later copies: left 10:05 against right 10:00 gives 1 and
            // MoveRight. Sizes that differ with times within a minute give 0 and Conflict.
            switch (this.DateCompare(curnode.leftdate, curnode.rightdate))
            {
                case 1:
                    return ISyncNode.SyncState.MoveRight;
                case -1:
                    return ISyncNode.SyncState.Skip;
                default:
                    return ISyncNode.SyncState.Conflict;
            }
        }

        /// <summary>
        /// From the children: equal when they all are, skipped when all are equal or skipped, a
        /// conflict when one of them is, otherwise copied.
        /// </summary>
        private ISyncNode.SyncState FolderState(SyncNode curnode)
        {
            // An empty folder has all = 0, which matches equal = 0, so it counts as Equal.
            int all = curnode.childfiles.Count + curnode.childfolders.Count;
            int equal = 0;
            int skip = 0;
            int conflict = 0;
            foreach (ISyncNode child in curnode.childfiles)
            {
                this.Count(((SyncNode)child).DefaultState, ref equal, ref skip, ref conflict);
            }
            foreach (ISyncNode child in curnode.childfolders)
            {
                this.Count(((SyncNode)child).DefaultState, ref equal, ref skip, ref conflict);
            }
            // With three children, Equal, Equal, Skip gives Skip; Equal, Conflict, MoveRight gives
            // Conflict; Equal, DeleteRight, Equal gives MoveRight, because Count tallies neither
            // MoveRight nor DeleteRight.
            if (equal == all)
            {
                return ISyncNode.SyncState.Equal;
            }
            if (equal + skip == all)
            {
                return ISyncNode.SyncState.Skip;
            }
            if (conflict > 0)
            {
                return ISyncNode.SyncState.Conflict;
            }
            return ISyncNode.SyncState.MoveRight;
        }

        /// <summary>
        /// Any state other than these three, such as MoveRight or DeleteRight, leaves all three
        /// counters alone.
        /// </summary>
        private void Count(ISyncNode.SyncState state, ref int equal, ref int skip, ref int conflict)
        {
            if (state == ISyncNode.SyncState.Equal)
            {
                equal++;
            }
            else if (state == ISyncNode.SyncState.Skip)
            {
                skip++;
            }
            else if (state == ISyncNode.SyncState.Conflict)
            {
                conflict++;
            }
        }

        private int DateCompare(DateTime left, DateTime right)
        {
            // The tolerance is strict: 90 seconds apart gives TotalMinutes 1.5 and a result of 1
            // or -1, while exactly 60 seconds gives 0.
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
}
