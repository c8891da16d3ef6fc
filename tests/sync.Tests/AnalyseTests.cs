/*
 * Checks how the analysis passes decide each file's state and action between a left and a right
 * folder. Most tests first write matching files on both sides with the Old time and run an Analyse
 * or BackupAnalyse once. They then change files with the New time and run a fresh analysis on the
 * same Task, passed by ref each time. Results are read from task.Tree: childfiles and childfolders
 * by name, cast to SyncNode for DefaultState. The exclude test runs only one analysis, on folders
 * that already differ.
 */
using System;
using System.IO;
using sync;
using Xunit;
using State = sync.ISyncNode.SyncState;

namespace sync.Tests
{
    public class AnalyseTests
    {
        /// <summary>
        /// Old lies more than a year before New, so a file rewritten with New after the first run
        /// is the newer copy; the conflict test pushes the right edit one hour past New.
        /// </summary>
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        /// <summary>
        /// Reads only files directly under the tree's root; files in subfolders are reached through
        /// childfolders, as the backup and exclude tests do.
        /// </summary>
        private static State StateOf(Task task, string name)
        {
            return ((SyncNode)task.Tree.childfiles[name]).DefaultState;
        }

        /// <summary>
        /// Each row is one method with the expected states of the file deleted on the left, the
        /// file changed on the right and the file new on the right. For example, TwowayMerge
        /// expects MoveLeft for all three, even the file deleted on the left, while OnewayUpdate
        /// expects Skip for all three. The files changed or added on the left and the untouched
        /// file are checked the same way for every method.
        /// </summary>
        [Theory]
        [InlineData(TaskInfo.TaskMethod.OnewayMirror, State.DeleteRight, State.MoveRight, State.DeleteRight)]
        [InlineData(TaskInfo.TaskMethod.OnewayUpdate, State.Skip, State.Skip, State.Skip)]
        [InlineData(TaskInfo.TaskMethod.OnewayUpdateAndDelete, State.DeleteRight, State.Skip, State.Skip)]
        [InlineData(TaskInfo.TaskMethod.TwowayUpdate, State.DeleteRight, State.MoveLeft, State.MoveLeft)]
        [InlineData(TaskInfo.TaskMethod.TwowayMerge, State.MoveLeft, State.MoveLeft, State.MoveLeft)]
        public void EachSyncMethodGivesEachChangeItsAction(TaskInfo.TaskMethod method, State deletedOnLeft, State changedOnRight, State newOnRight)
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                // All four files start with equal content and the Old time on both sides, so any
                // difference in the second run comes from the edits below.
                foreach (string name in new[] { "equal.txt", "changed.txt", "deleted.txt", "rchanged.txt" })
                {
                    f.Write("left/" + name, "first " + name, Old);
                    f.Write("right/" + name, "first " + name, Old);
                }
                Task task = f.NewTask(method, left, right);
                // The first run's states are not checked; it has to come before the edits so that
                // the second run works on the task as a pass over matching folders left it.
                Assert.True(new Analyse(ref task).db());

                // equal.txt is the only file neither side touches after the first run, so it is
                // the one expected to stay Equal.
                f.Write("left/changed.txt", "second version", New);
                File.Delete(Path.Combine(left, "deleted.txt"));
                f.Write("left/new.txt", "new", New);
                f.Write("right/rchanged.txt", "changed on the right", New);
                f.Write("right/rnew.txt", "new on the right", New);
                // Cancelled has to stay false, so that the states read below come from a pass that
                // ran to the end.
                Analyse analyse = new Analyse(ref task);
                Assert.True(analyse.db());
                Assert.False(analyse.Cancelled);

                Assert.Equal(State.Equal, StateOf(task, "equal.txt"));
                Assert.Equal(State.MoveRight, StateOf(task, "changed.txt"));
                Assert.Equal(State.MoveRight, StateOf(task, "new.txt"));
                Assert.Equal(deletedOnLeft, StateOf(task, "deleted.txt"));
                Assert.Equal(changedOnRight, StateOf(task, "rchanged.txt"));
                Assert.Equal(newOnRight, StateOf(task, "rnew.txt"));
                // For two files the action is checked besides the state: MoveRight for the new
                // left file and Done for the untouched one.
                Assert.Equal(ISyncNode.SyncAction.MoveRight, task.Tree.childfiles["new.txt"].action);
                Assert.Equal(ISyncNode.SyncAction.Done, task.Tree.childfiles["equal.txt"].action);
            }
        }

        /// <summary>
        /// Both sides edit both.txt after the first run, with different contents ("left edit" is 9
        /// characters, "the right edit" 14) and the right one an hour newer; TwowayUpdate still
        /// gives Conflict in both state and action instead of taking the newer side.
        /// </summary>
        [Fact]
        public void BothSidesChangedSinceTheLastRunIsAConflictInTwoWay()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/both.txt", "first", Old);
                f.Write("right/both.txt", "first", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.TwowayUpdate, left, right);
                Assert.True(new Analyse(ref task).db());
                f.Write("left/both.txt", "left edit", New);
                f.Write("right/both.txt", "the right edit", New.AddHours(1));
                Assert.True(new Analyse(ref task).db());

                Assert.Equal(State.Conflict, StateOf(task, "both.txt"));
                Assert.Equal(ISyncNode.SyncAction.Conflict, task.Tree.childfiles["both.txt"].action);
            }
        }

        // What a finished backup records: the right side as the left side was.
        private static void MarkBackedUp(SyncNode node)
        {
            // Only nodes present on the left are changed: right existence, size and date are
            // copied from the left fields, the size read with node[false] and stored by
            // set_rightfilesize(false, …). Right-only nodes keep what they had. The walk recurses
            // through childfolders and childfiles, so every node in the tree is visited.
            if (node.leftexists)
            {
                node.rightexists = true;
                node.set_rightfilesize(false, node[false]);
                node.rightdate = node.leftdate;
            }
            foreach (ISyncNode child in node.childfolders)
                MarkBackedUp((SyncNode)child);
            foreach (ISyncNode child in node.childfiles)
                MarkBackedUp((SyncNode)child);
        }

        /// <summary>
        /// Three BackupAnalyse passes share one task: the first against a right folder nothing was
        /// written to, the second after MarkBackedUp has made the tree look copied, and the third
        /// after a second source folder is added.
        /// </summary>
        [Fact]
        public void ABackupAnalysisTakesTheTargetFromThePreviousRun()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/same/kept.txt", "kept", Old);
                f.Write("left/changed.txt", "first", Old);
                f.Write("left/deleted.txt", "deleted", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, left, right);
                Assert.True(new BackupAnalyse(ref task).Analyse());
                Assert.Equal(State.MoveRight, StateOf(task, "changed.txt"));
                // Nothing is copied on disk, so the second pass's results, such as the folder same
                // being Equal and deleted.txt being DeleteRight, can only come from the right side
                // stored in this tree.
                MarkBackedUp(task.Tree);

                f.Write("left/changed.txt", "second", New);
                File.Delete(Path.Combine(left, "deleted.txt"));
                f.Write("left/new.txt", "new", New);
                Assert.True(new BackupAnalyse(ref task).Analyse());

                Assert.Equal(State.Equal, ((SyncNode)task.Tree.childfolders["same"]).DefaultState);
                Assert.Equal(State.MoveRight, StateOf(task, "changed.txt"));
                Assert.Equal(State.DeleteRight, StateOf(task, "deleted.txt"));
                Assert.Equal(State.MoveRight, StateOf(task, "new.txt"));
                Assert.Equal(2, task.Tree.RightFiles);

                // added.txt is written outside both left and right, in a folder that becomes a
                // second entry of SourceList; its file is read under childfolders[1] and, being
                // new to the target, is MoveRight.
                f.Write("more/added.txt", "added", New);
                task.SourceList.Add(Folders.Local(f.Dir("more")));
                Assert.True(new BackupAnalyse(ref task).Analyse());
                Assert.Equal(State.MoveRight, ((SyncNode)task.Tree.childfolders[1].childfiles["added.txt"]).DefaultState);
            }
        }

        /// <summary>
        /// The filter also applies to right-only files (old.tmp). It matches *.tmp against junk.TMP
        /// regardless of case. The Skip on the cache folder carries down to inside.txt within it.
        /// </summary>
        [Fact]
        public void AnExcludeFilterKeepsWhatItNamesOut()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/keep.txt", "keep", New);
                f.Write("left/junk.TMP", "junk", New);
                f.Write("left/.hidden", "hidden", New);
                f.Write("left/cache/inside.txt", "cached", New);
                f.Write("right/old.tmp", "old", Old);
                // docs holds an a.txt that is identical on both sides plus an excluded b.tmp, and
                // the folder still ends up Skip rather than Equal or MoveRight.
                f.Write("left/docs/a.txt", "same", Old);
                f.Write("right/docs/a.txt", "same", Old);
                f.Write("left/docs/b.tmp", "temp", New);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, right);
                ExcludeFilter filter = new ExcludeFilter();
                filter.AddFileFilter("*.tmp");
                filter.AddFolderFilter("cache");
                filter.SkipHidden = true;
                task.ExcludeFilter = filter;

                // Only one analysis runs here, with the filter set on the task before it.
                Assert.True(new Analyse(ref task).db());

                Assert.Equal(State.MoveRight, StateOf(task, "keep.txt"));
                Assert.Equal(State.Skip, StateOf(task, "junk.TMP"));
                Assert.Equal(State.Skip, StateOf(task, ".hidden"));
                Assert.Equal(State.Skip, StateOf(task, "old.tmp"));
                SyncNode cache = (SyncNode)task.Tree.childfolders["cache"];
                Assert.Equal(State.Skip, cache.DefaultState);
                Assert.Equal(State.Skip, ((SyncNode)cache.childfiles["inside.txt"]).DefaultState);
                Assert.Equal(State.Skip, ((SyncNode)task.Tree.childfolders["docs"]).DefaultState);
            }
        }
    }
}
