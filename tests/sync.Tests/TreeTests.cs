/*
 * Builds file trees from real local folders and checks how they are merged and stored. Each folder
 * is walked into a FileNode tree with its connection's include and exclude lists. The two trees
 * are then merged, together with the tree of an earlier run, into one SyncNode tree. The tests
 * check sizes, dates, names, existence flags and the values kept from the previous run. They also
 * check that a task's tree survives a save and a read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using sync;
using Xunit;

namespace sync.Tests
{
    public class TreeTests
    {
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        /// <summary>
        /// The connection and its include and exclude lists are passed by reference to the walker,
        /// which fills Root and Errors only after WalkTree has run.
        /// </summary>
        private static FileNode Walk(string folder, out bool errors)
        {
            ConnectionInfo info = Folders.Local(folder);
            IConnection connection = info.GetConnection();
            List<string> include = info.Include;
            List<string> exclude = info.Exclude;
            FileWalker walker = new FileWalker(ref connection, false, ref include, ref exclude);
            walker.WalkTree();
            errors = walker.Errors;
            return walker.Root;
        }

        /// <summary>
        /// A walk error on either side fails the test at once. Passing null as previous merges with
        /// no history, as on a first run.
        /// </summary>
        private static SyncNode Merge(string left, string right, SyncNode previous)
        {
            bool lefterrors, righterrors;
            FileNode l = Walk(left, out lefterrors);
            FileNode r = Walk(right, out righterrors);
            Assert.False(lefterrors);
            Assert.False(righterrors);
            return new TreeMerger().Merge(ref l, ref r, ref previous, false);
        }

        [Fact]
        public void TwoWalkedFoldersMergeWithThePreviousTree()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/a.txt", "left a", New);
                // The right file differs from the left one only in case, so the merge must pair
                // them in one node keyed "a.txt", while each side keeps its own spelling.
                f.Write("right/A.TXT", "old", Old);
                f.Write("left/sub/b.txt", "bbbb", Old);
                f.Write("left/sub/deep/c.txt", "cc", New);
                f.Dir("right/sub");
                f.Write("left/gone.txt", "soon gone", Old);
                f.Write("right/gone.txt", "soon gone", Old);
                f.Write("right/onlyright.txt", "r", Old);

                // The first merge becomes the previous tree of the second, so the deletion of
                // gone.txt in between shows up as a change from a file that existed on both sides.
                SyncNode first = Merge(left, right, null);
                File.Delete(Path.Combine(left, "gone.txt"));
                SyncNode tree = Merge(left, right, first);

                SyncNode a = (SyncNode)tree.childfiles["a.txt"];
                Assert.True(a.leftexists && a.rightexists);
                // The size is the byte length of the content written: "left a" is 6 and "old" is
                // 3.
                Assert.Equal(6, a[false]);
                Assert.Equal(3, a.get_rightfilesize(false));
                Assert.Equal(New, a.leftdate);
                Assert.Equal(Old, a.rightdate);
                Assert.Equal("\\a.txt", a.leftfullname);
                Assert.Equal("\\A.TXT", a.rightfullname);

                SyncNode sub = (SyncNode)tree.childfolders["sub"];
                Assert.True(sub.IsFolder && sub.leftexists && sub.rightexists);
                // A folder's size is the sum of the files under it: b.txt has 4 bytes and
                // deep/c.txt has 2, giving 6 on the left; the empty right folder gives 0.
                Assert.Equal(6, sub[false]);
                Assert.Equal(0, sub.get_rightfilesize(false));
                SyncNode deep = (SyncNode)sub.childfolders["deep"];
                Assert.False(deep.rightexists);
                SyncNode c = (SyncNode)deep.childfiles["c.txt"];
                Assert.True(c.leftexists && !c.rightexists);
                // A file that exists only on the left still has right-side names, built from the
                // left path, so a copy knows where to put it.
                Assert.Equal("\\sub\\deep\\c.txt", c.rightfullname);
                Assert.Equal("\\sub\\deep\\", c.rightpathname);

                SyncNode onlyright = (SyncNode)tree.childfiles["onlyright.txt"];
                Assert.True(!onlyright.leftexists && onlyright.rightexists);

                SyncNode gone = (SyncNode)tree.childfiles["gone.txt"];
                Assert.False(gone.leftexists);
                Assert.True(gone.hasprevious && gone.prevleftexists && gone.prevrightexists);
                // The size and time kept from the previous run are those of the left file before
                // its deletion: "soon gone" is 9 bytes.
                Assert.Equal(9, gone.prevleftfilesize);
                Assert.Equal(Old, gone.prevleftfiledate);
                Assert.False(((SyncNode)tree.childfiles["onlyright.txt"]).prevleftexists);
                // Looking up a name that is not in the tree gives null rather than throwing.
                Assert.Null(tree.childfiles["missing.txt"]);
            }
        }

        [Fact]
        public void ATaskKeepsItsTreeWhenSavedAndReadBack()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/docs/report.txt", "report", New);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, right);
                task.Tree = Merge(left, right, null);
                task.Save();

                // The task is read back from the stored data as a new object, so the checks below
                // come from the saved tree rather than the one in memory.
                Task back = task.Info.GetTask();

                Assert.NotSame(task, back);
                Assert.Equal(task.Info.TaskID, back.Info.TaskID);
                Assert.Equal(left, back[0].Hostname);
                SyncNode report = (SyncNode)((SyncNode)back.Tree.childfolders["docs"]).childfiles["report.txt"];
                // "report" is 6 bytes, and the right side still has no file after the read back.
                Assert.Equal(6, report[false]);
                Assert.Equal(New, report.leftdate);
                Assert.False(report.rightexists);
                Assert.Equal("\\docs\\report.txt", report.rightfullname);
            }
        }
    }
}
