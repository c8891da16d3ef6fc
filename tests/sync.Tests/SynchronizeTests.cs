/*
 * Tests the analyse-then-synchronize path on local folders: mirroring, two-way updates, conflicts,
 * safe copy with previous versions, failing writes and cancelling. Run joins Analyse.db and
 * Synchronize.Sync, and Sync returns true when the run had errors. Listing reduces a tree to
 * comparable lines, so two equal listings mean the same paths, contents and write times. Several
 * tests also read the task log to check how each file was reported.
 */
using System;
using System.IO;
using System.Linq;
using sync;
using Xunit;

namespace sync.Tests
{
    public class SynchronizeTests
    {
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        // Analyse, then carry out the recommended actions, as AnalysePanel joins the two.
        private static bool Run(ref Task task)
        {
            Assert.True(new Analyse(ref task).db());
            return new Synchronize(ref task, false).Sync();
        }

        /// <summary>
        /// Each line is the path with the root cut off, so trees under different roots compare;
        /// files add their content and write time to the second ("s" format), folders appear bare,
        /// and the lines are sorted ordinally.
        /// </summary>
        private static string[] Listing(string folder)
        {
            return Directory.GetFileSystemEntries(folder, "*", SearchOption.AllDirectories)
                .Select(p => p.Substring(folder.Length) + (File.Exists(p) ? " " + File.ReadAllText(p) + " " + File.GetLastWriteTime(p).ToString("s") : ""))
                .OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void AOneWayMirrorMakesTheRightFolderEqualToTheLeft()
        {
            using (Folders f = new Folders())
            {
                // The right side starts with a stale a.txt dated later than the left one, an extra
                // file and an extra folder, all of which the mirror has to overwrite or remove.
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/a.txt", "alpha", Old);
                f.Write("left/docs/b.txt", "bravo", New);
                f.Write("left/docs/deep/c.txt", "charlie", Old);
                f.Dir("left/empty");
                f.Write("right/a.txt", "stale", New);
                f.Write("right/extra.txt", "extra", Old);
                f.Write("right/olddir/d.txt", "delta", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, right);
                Assert.True(new Analyse(ref task).db());
                Synchronize sync = new Synchronize(ref task, false);
                var copied = new System.Collections.Generic.List<string>();
                long bytes = 0;
                // Records each reported action with its file's path; b.txt is expected as
                // "MoveRight \docs\b.txt".
                sync.StatusChange += (file, action) => copied.Add(action + " " + file.FullName);
                // The third argument is summed, which must come to 5 + 5 + 7 = 17 bytes: each of
                // the three files once, including a.txt although its right copy was newer.
                sync.CopyStatusChange += (done, total, added) => bytes += added;

                Assert.False(sync.Sync());

                Assert.Equal(Listing(left), Listing(right));
                Assert.Contains("MoveRight \\docs\\b.txt", copied);
                Assert.Equal("alpha".Length + "bravo".Length + "charlie".Length, bytes);
                Assert.Equal(TaskInfo.TaskState.Complete, task.Info.State);
                // RightFiles counts the files on the right after the run, here three.
                Assert.Equal(3, task.Info.RightFiles);
                string log = File.ReadAllText(task.LogFile);
                Assert.Contains("[Copy to Target] [OK] \\docs\\deep\\c.txt", log);
                Assert.Contains("[Delete from Target] [OK] \\extra.txt", log);
                // A run also saves the task to its TaskFile.
                Assert.True(File.Exists(task.Info.TaskFile));
            }
        }

        [Fact]
        public void ATwoWayRunBringsAChangeFromEachSideAcross()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/fromleft.txt", "one", Old);
                f.Write("right/fromright.txt", "two", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.TwowayUpdate, left, right);
                // The first run sends each side's file across; the second, after an edit on each
                // side, has to carry both edits the other way.
                Assert.False(Run(ref task));
                Assert.Equal(Listing(left), Listing(right));

                f.Write("left/fromleft.txt", "one, edited on the left", New);
                f.Write("right/fromright.txt", "two, edited on the right", New);
                Assert.False(Run(ref task));

                Assert.Equal(Listing(left), Listing(right));
                Assert.Equal("one, edited on the left", File.ReadAllText(Path.Combine(right, "fromleft.txt")));
                Assert.Equal("two, edited on the right", File.ReadAllText(Path.Combine(left, "fromright.txt")));
            }
        }

        [Fact]
        public void AConflictFollowsTheRuleOfTheAdvancedOptions()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/both.txt", "first", Old);
                f.Write("right/both.txt", "first", Old);
                AdvancedOptions options = new AdvancedOptions(false, false, false, false, false);
                // Both sides are edited after a shared first run; with OverwriteOldest, the left
                // copy, two hours newer, must replace the right one along with its write time.
                options.OnConflict = AdvancedOptions.ConflictAction.OverwriteOldest;
                Task task = f.NewTask(TaskInfo.TaskMethod.TwowayUpdate, left, right, options);
                Assert.False(Run(ref task));
                f.Write("left/both.txt", "the newer edit", New.AddHours(2));
                f.Write("right/both.txt", "older edit", New);

                Assert.False(Run(ref task));

                Assert.Equal("the newer edit", File.ReadAllText(Path.Combine(right, "both.txt")));
                Assert.Equal(File.GetLastWriteTime(Path.Combine(left, "both.txt")), File.GetLastWriteTime(Path.Combine(right, "both.txt")));
            }
        }

        [Fact]
        public void SafeCopyWithSavePreviousKeepsTheOldVersion()
        {
            using (Folders f = new Folders())
            {
                // The left folder is "Docs" and the right one "docs"; the new version lands in the
                // existing "docs", and the old one is moved under _PreviousVersions.
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/Docs/report.txt", "version two", New);
                f.Write("right/docs/report.txt", "version one", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayMirror, left, right, new AdvancedOptions(true, true, false, false, false));

                Assert.False(Run(ref task));

                Assert.Equal("version two", File.ReadAllText(Path.Combine(right, "docs", "report.txt")));
                string previous = Path.Combine(right, "_PreviousVersions", "docs", "report.txt");
                Assert.Equal("version one", File.ReadAllText(previous));
                // Only report.txt remains in docs, so no extra file is left beside it after the
                // safe copy.
                Assert.Equal(new[] { "report.txt" }, Directory.GetFiles(Path.Combine(right, "docs")).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void AFileThatCantBeWrittenFailsAndTheRunGoesOn()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/blocked.txt", "can't go", New);
                // A folder with the file's name on the right makes copying blocked.txt fail.
                f.Dir("right/blocked.txt");
                f.Write("left/fine.txt", "goes", New);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, left, right);

                // True means errors; fine.txt is still copied and logged OK, and the task ends
                // CompleteWithErrors.
                Assert.True(Run(ref task));

                Assert.Equal("goes", File.ReadAllText(Path.Combine(right, "fine.txt")));
                string log = File.ReadAllText(task.LogFile);
                Assert.Contains("[Copy to Target] [FAILED] \\blocked.txt", log);
                Assert.Contains("[Copy to Target] [OK] \\fine.txt", log);
                Assert.Equal(TaskInfo.TaskState.CompleteWithErrors, task.Info.State);
            }
        }

        [Fact]
        public void AFileOfOneSourceThatCantBeWrittenLeavesTheNextSourceSynced()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), more = f.Dir("more"), right = f.Dir("right");
                f.Write("left/blocked.txt", "can't go", New);
                f.Write("more/c.txt", "charlie", New);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, left, right);
                task.SourceList.Add(Folders.Local(more));
                // With two sources the target holds "(0) name" and "(1) name" folders, so the
                // blocking folder is made inside the first source's folder.
                f.Dir("right/(0) " + task[0].FolderName + "/blocked.txt");

                Assert.True(Run(ref task));

                Assert.Equal("charlie", File.ReadAllText(Path.Combine(right, "(1) " + task[1].FolderName, "c.txt")));
                Assert.Equal(TaskInfo.TaskState.CompleteWithErrors, task.Info.State);
            }
        }

        [Fact]
        public void ACopyCancelledOnItsWayIsNotLoggedAsCopied()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/a.txt", "alpha", New);
                Task task = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, left, right);
                Assert.True(new Analyse(ref task).db());
                Synchronize sync = new Synchronize(ref task, false);
                // Cancels at the first progress report, while a.txt is still being copied.
                sync.CopyStatusChange += (done, total, added) => sync.Cancel();

                // A cancelled run is not an error run, so Sync returns false.
                Assert.False(sync.Sync());

                // The node isn't marked synced, no file is left on the right, and no OK line is
                // logged for a.txt.
                Assert.False(task.Tree.childfiles["a.txt"].synced);
                Assert.False(File.Exists(Path.Combine(right, "a.txt")));
                Assert.DoesNotContain("[OK] \\a.txt", File.ReadAllText(task.LogFile));
            }
        }
    }
}
