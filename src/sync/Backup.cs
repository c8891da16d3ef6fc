/*
 * Assigns a default sync action to every node of a SyncNode tree for backup, where the left side
 * is copied to the right. SetDefault takes a new or given ExcludeFilter, loads its patterns with
 * LoadRegex and then runs Compare once from the root with no inherited skip flags. Compare works
 * bottom-up: the filter marks the node's skip flags, each child is compared with those flags
 * passed down, and a folder's state is then derived from its children's states. Files are decided
 * by existence, size, timestamps compared with a one-minute tolerance, and the record of a
 * previous run.
 */
namespace sync
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Implements BACKUP mode for SyncBack
    /// </summary>
    [Serializable()]
    public class Backup : IComparer
    {
        /// <summary>
        /// Set by either SetDefault overload before Compare starts, and read by every Compare call
        /// in the recursion.
        /// </summary>
        private ExcludeFilter _filter;

        /// <summary>
        /// Builds its own ExcludeFilter; the overload below uses one supplied by the caller, and
        /// both reload its patterns before comparing.
        /// </summary>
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

        /// <summary>
        /// Does not recurse: it counts Equal and Skip among direct children whose states must
        /// already be set. Example: 3 Equal and 1 Skip give Skip, one MoveRight among them gives
        /// MoveRight, and a root with no children gives Equal since 0 equals 0.
        /// </summary>
        public void SetRootDefault(ref SyncNode node)
        {
            SyncNode curnode;
            curnode = node;
            int equal = 0;
            int skipped = 0;
            int children;
            children = checked(curnode.childfiles.Count + curnode.childfolders.Count);
            foreach (SyncNode file in curnode.childfiles)
            {
                if (file.DefaultState == ISyncNode.SyncState.Equal)
                {
                    equal = checked(equal + 1);
                }
                else if (file.DefaultState == ISyncNode.SyncState.Skip)
                {
                    skipped = checked(skipped + 1);
                }
            }
            foreach (SyncNode folder in curnode.childfolders)
            {
                if (folder.DefaultState == ISyncNode.SyncState.Equal)
                {
                    equal = checked(equal + 1);
                }
                else if (folder.DefaultState == ISyncNode.SyncState.Skip)
                {
                    skipped = checked(skipped + 1);
                }
            }
            if (equal == children)
            {
                curnode.DefaultState = ISyncNode.SyncState.Equal;
            }
            else if (checked(equal + skipped) == children)
            {
                curnode.DefaultState = ISyncNode.SyncState.Skip;
            }
            else
            {
                curnode.DefaultState = ISyncNode.SyncState.MoveRight;
            }
            curnode = null;
        }

        /// <summary>
        /// Each child is rated before its folder because the folder's state is derived from the
        /// children's states.
        /// </summary>
        private void Compare(ref SyncNode node, bool leftskip = false, bool rightskip = false)
        {
            SyncNode curnode;
            curnode = node;
            if (curnode.IsFolder)
            {
                // Must run before the child loops, since the leftskip and rightskip flags it
                // leaves on this node are what each child inherits.
                this._filter.SetSkip(ref node, leftskip, rightskip);
                foreach (SyncNode file in curnode.childfiles)
                {
                    // C# does not allow a foreach variable to be passed by ref, so the child is
                    // copied to a local.
                    SyncNode child = file;
                    this.Compare(ref child, curnode.leftskip, curnode.rightskip);
                }
                foreach (SyncNode folder in curnode.childfolders)
                {
                    SyncNode child = folder;
                    this.Compare(ref child, curnode.leftskip, curnode.rightskip);
                }
                // Test order matters: skipped on both sides wins over existence, while a node
                // present only on the left is MoveRight even when only rightskip is set.
                if (curnode.leftskip && curnode.rightskip)
                {
                    curnode.DefaultState = ISyncNode.SyncState.Skip;
                }
                else if (curnode.leftexists && !curnode.rightexists)
                {
                    curnode.DefaultState = ISyncNode.SyncState.MoveRight;
                }
                else if (!curnode.leftexists && !curnode.rightexists)
                {
                    curnode.DefaultState = ISyncNode.SyncState.Equal;
                }
                else if (!curnode.leftexists)
                {
                    // Present only on the right: backup deletes it there unless the right side is
                    // filtered out.
                    if (curnode.rightskip)
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Skip;
                    }
                    else
                    {
                        curnode.DefaultState = ISyncNode.SyncState.DeleteRight;
                    }
                }
                else
                {
                    // Both sides exist, so the folder follows its already-rated children.
                    int equal = 0;
                    int children = checked(curnode.childfiles.Count + curnode.childfolders.Count);
                    int skipped = 0;
                    foreach (SyncNode file in curnode.childfiles)
                    {
                        if (file.DefaultState == ISyncNode.SyncState.Equal)
                        {
                            equal = checked(equal + 1);
                        }
                        else if (file.DefaultState == ISyncNode.SyncState.Skip)
                        {
                            skipped = checked(skipped + 1);
                        }
                    }
                    foreach (SyncNode folder in curnode.childfolders)
                    {
                        if (folder.DefaultState == ISyncNode.SyncState.Equal)
                        {
                            equal = checked(equal + 1);
                        }
                        else if (folder.DefaultState == ISyncNode.SyncState.Skip)
                        {
                            skipped = checked(skipped + 1);
                        }
                    }
                    if (equal == children)
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Equal;
                    }
                    else if (checked(equal + skipped) == children || curnode.rightskip)
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Skip;
                    }
                    else
                    {
                        curnode.DefaultState = ISyncNode.SyncState.MoveRight;
                    }
                }
            }
            else
            {
                // Files have no children, so the filter result is used straight away.
                this._filter.SetSkip(ref node, leftskip, rightskip);
                if (curnode.leftskip && curnode.rightskip)
                {
                    curnode.DefaultState = ISyncNode.SyncState.Skip;
                }
                else if (curnode.leftexists && !curnode.rightexists)
                {
                    curnode.DefaultState = ISyncNode.SyncState.MoveRight;
                }
                else if (!curnode.leftexists && !curnode.rightexists)
                {
                    curnode.DefaultState = ISyncNode.SyncState.Equal;
                }
                else if (!curnode.leftexists)
                {
                    if (curnode.rightskip)
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Skip;
                    }
                    else
                    {
                        curnode.DefaultState = ISyncNode.SyncState.DeleteRight;
                    }
                }
                else if (curnode.hasprevious && curnode.prevleftexists)
                {
                    // With a recorded earlier left file, the file is Equal if curnode[false]
                    // equals get_rightfilesize(false) and the dates are within a minute, or if
                    // curnode[false] also equals prevleftfilesize and leftdate is within a minute
                    // of prevleftfiledate, so a right-side date change alone does not trigger
                    // MoveRight.
                    if ((curnode[false] == curnode.get_rightfilesize(false)) && (this.DateCompare(curnode.leftdate, curnode.rightdate) == 0))
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Equal;
                    }
                    else if (((curnode[false] == curnode.get_rightfilesize(false)) && (curnode[false] == curnode.prevleftfilesize)) && (this.DateCompare(curnode.leftdate, curnode.prevleftfiledate) == 0))
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Equal;
                    }
                    else if (curnode.rightskip)
                    {
                        curnode.DefaultState = ISyncNode.SyncState.Skip;
                    }
                    else
                    {
                        curnode.DefaultState = ISyncNode.SyncState.MoveRight;
                    }
                }
                else if ((curnode[false] == curnode.get_rightfilesize(false)) && (this.DateCompare(curnode.leftdate, curnode.rightdate) == 0))
                {
                    curnode.DefaultState = ISyncNode.SyncState.Equal;
                }
                else if (curnode.rightskip)
                {
                    // Any other difference gives MoveRight unless the right side is filtered out.
                    curnode.DefaultState = ISyncNode.SyncState.Skip;
                }
                else
                {
                    curnode.DefaultState = ISyncNode.SyncState.MoveRight;
                }
            }
            curnode = null;
        }

        /// <summary>
        /// Returns 1, -1 or 0 with a one-minute tolerance either way. Example: left 10:00:50
        /// against right 10:00:00 is 0.83 minutes apart and gives 0; 10:01:30 against 10:00:00
        /// gives 1 and the reverse gives -1; exactly one minute gives 0.
        /// </summary>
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
}
