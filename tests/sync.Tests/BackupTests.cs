/*
 * Runs each backup method end to end on temporary local folders: a test lays out files with fixed
 * write times through Folders, builds a task, runs it with Folders.Backup and checks the target,
 * the archives or the task state. Folders.Backup analyses first and then runs the engine that
 * matches the task's method. It returns true when the run had errors, so Assert.False marks a
 * clean run. Tests that run twice reuse the same Task, so the second run starts from the state the
 * first one left.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using sync;
using Xunit;

namespace sync.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// Fixed times with Old before New, so an edited file is always dated later than its
        /// earlier copy and copied times can be compared exactly.
        /// </summary>
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        /// <summary>
        /// Runs with no change between analysis and sync; the theory at the end uses Folders.Backup
        /// directly to delete a file in that gap.
        /// </summary>
        private static bool Run(ref Task task)
        {
            return Folders.Backup(ref task);
        }

        /// <summary>
        /// The default empty password is what the last theory uses; it then reads the archive back
        /// with a null password.
        /// </summary>
        private static ConnectionInfo Zip(string path, string password = "")
        {
            return new ConnectionInfo(path, "/", "", password, "", IConnection.ConnectionType.Zip, path, 0, null, null, null);
        }

        /// <summary>
        /// Opens the archive with the given password and turns it into sorted "name content"
        /// strings, so a whole archive compares as one array, for example "docs/b.txt bravo". Only
        /// file entries are kept, and backupstate.dat is skipped. Sorting is ordinal, so the order
        /// of entries inside the archive doesn't matter. Reading an entry with a wrong password
        /// throws ZipException, which the zip test relies on.
        /// </summary>
        private static string[] Entries(string archive, string password = null)
        {
            using (ZipFile zip = new ZipFile(archive))
            {
                zip.Password = password;
                return zip.Cast<ZipEntry>().Where(e => e.IsFile && e.Name != "backupstate.dat").Select(e => e.Name + " " + new StreamReader(zip.GetInputStream(e)).ReadToEnd()).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }

        [Fact]
        public void ACopyBackupFollowsChangesAndDeletions()
        {
            using (Folders f = new Folders())
            {
                // right is not created beforehand, so the first run has to create the backup
                // folder itself.
                string left = f.Dir("left"), right = Path.Combine(f.Root, "backup");
                f.Write("left/a.txt", "alpha", Old);
                f.Write("left/docs/b.txt", "bravo", Old);
                f.Write("left/docs/c.txt", "charlie", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, left, right);
                Assert.False(Run(ref task));
                Assert.Equal("bravo", File.ReadAllText(Path.Combine(right, "docs", "b.txt")));
                // The backup copy keeps the source's write time, not the time of copying.
                Assert.Equal(Old, File.GetLastWriteTime(Path.Combine(right, "docs", "c.txt")));

                // The new content is dated New, later than the copy, so the second analysis sees
                // b.txt as changed; c.txt's deletion has to be carried over to the backup.
                f.Write("left/docs/b.txt", "bravo two", New);
                File.Delete(Path.Combine(left, "docs", "c.txt"));
                Assert.False(Run(ref task));

                Assert.Equal("bravo two", File.ReadAllText(Path.Combine(right, "docs", "b.txt")));
                Assert.False(File.Exists(Path.Combine(right, "docs", "c.txt")));
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(right, "a.txt")));
                Assert.Equal(TaskInfo.TaskState.Complete, task.Info.State);
            }
        }

        [Fact]
        public void AZipBackupIsUpdatedInPlaceWithItsPassword()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), archive = Path.Combine(f.Root, "backup.zip");
                f.Write("left/a.txt", "alpha", Old);
                f.Write("left/docs/b.txt", "bravo", Old);
                f.Write("left/old/x.txt", "x-ray", Old);
                // The target passed here is replaced on the next line by the archive; the advanced
                // options come from the parameterless constructor, not the all-false one NewTask
                // would use.
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupZip, left, left, new AdvancedOptions());
                task.Target = Zip(archive, "secret");
                Assert.False(Run(ref task));
                Assert.Equal(new[] { "a.txt alpha", "docs/b.txt bravo", "old/x.txt x-ray" }, Entries(archive, "secret"));
                // Proves the archive is really encrypted: the same entries read with another
                // password fail.
                Assert.Throws<ZipException>(() => Entries(archive, "wrong"));

                // Covers an edit, a deleted file, a deleted folder and a new file before the
                // second run writes into the same archive.
                f.Write("left/docs/b.txt", "bravo two", New);
                File.Delete(Path.Combine(left, "a.txt"));
                Directory.Delete(Path.Combine(left, "old"), true);
                f.Write("left/new.txt", "new", New);
                Assert.False(Run(ref task));

                // Exactly two entries remain, readable with the same password, so the update
                // removed stale entries and kept the encryption.
                Assert.Equal(new[] { "docs/b.txt bravo two", "new.txt new" }, Entries(archive, "secret"));
                // No directory entry for the removed folder remains either.
                using (ZipFile zip = new ZipFile(archive))
                    Assert.Null(zip.GetEntry("old/"));
            }
        }

        [Fact]
        public void IncrementalRunsWriteAnArchiveEachAndKeepTheChain()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), folder = f.Dir("backups");
                f.Write("left/a.txt", "alpha", Old);
                f.Write("left/b.txt", "bravo", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupIncremental, left, left);
                // The target is a local folder, where each run adds a separate .sxp archive.
                task.Target = new ConnectionInfo(folder, "\\", "", "", "", IConnection.ConnectionType.Local, folder, 0, null, null, null);

                Assert.False(Run(ref task));
                // The pauses of just over a second separate the runs in time; the test expects
                // three archives whose ordinal name order matches the run order.
                System.Threading.Thread.Sleep(1100);
                f.Write("left/b.txt", "bravo two", New);
                Assert.False(Run(ref task));
                System.Threading.Thread.Sleep(1100);
                f.Write("left/c.txt", "charlie", New);
                Assert.False(Run(ref task));

                string[] archives = Directory.GetFiles(folder, "*.sxp").OrderBy(n => n, StringComparer.Ordinal).ToArray();
                Assert.Equal(3, archives.Length);
                // The first archive is full; each later one holds only what changed since the run
                // before: b.txt in the second, c.txt in the third.
                Assert.Equal(new[] { "a.txt alpha", "b.txt bravo" }, Entries(archives[0]));
                Assert.Equal(new[] { "b.txt bravo two" }, Entries(archives[1]));
                Assert.Equal(new[] { "c.txt charlie" }, Entries(archives[2]));

                // The task's Tag carries the chain: Index 2 is the third run counted from zero.
                // The items list the archives in order, with backslashes turned to "/" to match
                // the paths from Directory.GetFiles.
                PreviousBackupInfo chain = (PreviousBackupInfo)task.Info.Tag;
                Assert.Equal(2, chain.Index);
                Assert.Equal(new[] { 0, 1, 2 }, chain.itemlist.Select(i => i.index));
                Assert.Equal(archives, chain.itemlist.Select(i => i.filename.Replace('\\', '/')).ToArray());

                // The last archive's state gives each file the index of the archive holding its
                // current version: a.txt is unchanged since run 0, b.txt was rewritten in run 1
                // and c.txt was added in run 2.
                BackupState state = new ZipConnection(archives[2], "/").GetBackupState();
                Assert.Equal(0, state.GetFile("a.txt").Index);
                Assert.Equal(1, state.GetFile("b.txt").Index);
                Assert.Equal(2, state.GetFile("c.txt").Index);
            }
        }

        [Theory]
        [InlineData(TaskInfo.TaskMethod.BackupCopy)]
        [InlineData(TaskInfo.TaskMethod.BackupZip)]
        [InlineData(TaskInfo.TaskMethod.BackupIncremental)]
        public void AFileOfOneSourceGoneBeforeTheRunLeavesTheNextSourceBackedUp(TaskInfo.TaskMethod method)
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), more = f.Dir("more"), folder = f.Dir("backups");
                f.Write("left/a.txt", "alpha", Old);
                f.Write("more/c.txt", "charlie", Old);
                Task task = f.NewTask(method, left, folder);
                task.SourceList.Add(Folders.Local(more));
                if (method == TaskInfo.TaskMethod.BackupZip)
                    task.Target = Zip(Path.Combine(folder, "backup.zip"));
                // With more than one source, each is placed under a "(n) FolderName" folder in the
                // target, numbered by its position in SourceList.
                string c = "(1) " + task[1].FolderName + "/c.txt";

                Assert.True(Folders.Backup(ref task, () => File.Delete(Path.Combine(left, "a.txt"))));

                // A copy backup has no archive, so only the copied file is checked.
                if (method == TaskInfo.TaskMethod.BackupCopy)
                {
                    Assert.Equal("charlie", File.ReadAllText(Path.Combine(folder, c)));
                    return;
                }
                // Zip and incremental runs each leave a single file in the backups folder.
                string archive = Directory.GetFiles(folder).Single();
                // Writes the archive path, its size and the task log to the console; nothing is
                // asserted on it.
                System.Console.WriteLine("DBG " + archive + " " + new FileInfo(archive).Length + File.ReadAllText(task.LogFile));
                // Only c.txt is stored; the vanished a.txt left no entry.
                Assert.Equal(new[] { c + " charlie" }, Entries(archive));
                if (method == TaskInfo.TaskMethod.BackupIncremental)
                {
                    // The incremental state has no record of a.txt under the first source's folder
                    // but does record c.txt under the second's.
                    BackupState state = new ZipConnection(archive, "/").GetBackupState();
                    Assert.Null(state.GetFolder("(0) " + task[0].FolderName).GetFile("a.txt"));
                    Assert.NotNull(state.GetFolder("(1) " + task[1].FolderName).GetFile("c.txt"));
                }
            }
        }
    }
}
