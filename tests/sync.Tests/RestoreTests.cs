/*
 * Restores backups over a damaged source and checks contents, times and error states. Each test
 * backs up a source laid out by Damage, changes or deletes files, and runs RestoreAnalyse through
 * Analyse. It then runs a restore engine: BackupRestore for a copy backup, ZipRestore for a
 * password-protected archive, or IncrementalRestore for one chosen of two incremental backups.
 * Incremental tests take the backups list from task.Info.Tag and the chosen backup's state from
 * its archive with State; the same state goes to the analysis and to the restore. One test toggles
 * rows through RestoreControl before restoring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using sync;
using Xunit;

namespace sync.Tests
{
    [Collection("Windows Forms")]
    public class RestoreTests
    {
        /// <summary>
        /// Fixed times: Old for the state the backup saves, New for the damage done after it; Read
        /// compares times to the second.
        /// </summary>
        private static readonly DateTime Old = new DateTime(2024, 3, 1, 10, 0, 0);
        private static readonly DateTime New = new DateTime(2025, 6, 1, 12, 30, 0);

        private static void Backup(ref Task task)
        {
            Assert.False(Folders.Backup(ref task));
        }

        private static void Analyse(ref Task task, BackupState state = null)
        {
            // state stays null for copy and zip restores; incremental tests pass the state of the
            // backup to restore.
            RestoreAnalyse analyse = new RestoreAnalyse(ref task, ref state);
            Assert.True(analyse.Analyse());
            Assert.False(analyse.Cancelled);
        }

        private static string Read(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            // Content plus write time in sortable form, so a restored file must match both, as
            // "alpha " followed by Old in the same format.
            return File.ReadAllText(path) + " " + File.GetLastWriteTime(path).ToString("s");
        }

        // The source as the backup will find it: a.txt and docs/b.txt, both dated Old.
        private static string Damage(Folders f, string left)
        {
            f.Write("left/a.txt", "alpha", Old);
            f.Write("left/docs/b.txt", "bravo", Old);
            // Returns left unchanged so that a caller can lay out and name the folder in one
            // expression.
            return left;
        }

        /// <summary>An incremental backup task of left into a backups folder, backed up once.</summary>
        private static Task BackedUpIncrementally(Folders f, string left)
        {
            string folder = f.Dir("backups");
            Task task = f.NewTask(TaskInfo.TaskMethod.BackupIncremental, left, left);
            // NewTask points both sides at left; the target is swapped for the backups folder,
            // where the incremental backups are kept.
            task.Target = new ConnectionInfo(folder, "\\", "", "", "", IConnection.ConnectionType.Local, folder, 0, null, null, null);
            Backup(ref task);
            return task;
        }

        /// <summary>The state of the backup with that index, as its archive holds it.</summary>
        private static BackupState State(PreviousBackupInfo backups, int index)
        {
            // The backup at that index in the list; its file is opened as an archive with "/" as
            // the separator to read the state it stored.
            return new ZipConnection(backups.GetBackupItem(index).filename, "/").GetBackupState();
        }

        [Fact]
        public void ACopyBackupIsRestoredOverChangedAndDeletedFiles()
        {
            using (Folders f = new Folders())
            {
                string left = Damage(f, f.Dir("left")), backup = Path.Combine(f.Root, "backup");
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, left, backup);
                Backup(ref task);
                f.Write("left/a.txt", "damaged", New);
                Directory.Delete(Path.Combine(left, "docs"), true);
                // After the backup: a.txt is changed, docs is removed, and later.txt is added,
                // which the backup never held.
                f.Write("left/later.txt", "made after the backup", New);

                Analyse(ref task);
                // false means the restore had no errors; compare the true result and
                // CompleteWithErrors in the next test.
                Assert.False(new BackupRestore(ref task, false).Sync(false));

                Assert.Equal("alpha " + Old.ToString("s"), Read(left, "a.txt"));
                Assert.Equal("bravo " + Old.ToString("s"), Read(left, "docs/b.txt"));
                // The restore leaves in place a file the backup never held.
                Assert.True(File.Exists(Path.Combine(left, "later.txt")));
            }
        }

        [Fact]
        public void AFileOfOneSourceThatCantBeRestoredLeavesTheNextSourceRestored()
        {
            using (Folders f = new Folders())
            {
                string left = Damage(f, f.Dir("left")), more = f.Dir("more"), backup = Path.Combine(f.Root, "backup");
                f.Write("more/c.txt", "charlie", Old);
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, left, backup);
                task.SourceList.Add(Folders.Local(more));
                Backup(ref task);
                File.Delete(Path.Combine(left, "a.txt"));
                // A folder now stands where a.txt was, so that file cannot be restored, while
                // c.txt of the second source is missing and can be.
                f.Dir("left/a.txt");
                File.Delete(Path.Combine(more, "c.txt"));

                Analyse(ref task);
                Assert.True(new BackupRestore(ref task, false).Sync(false));

                Assert.Equal("charlie " + Old.ToString("s"), Read(more, "c.txt"));
                // The run goes on past the failed file and records CompleteWithErrors.
                Assert.Equal(TaskInfo.TaskState.CompleteWithErrors, task.Info.State);
            }
        }

        [Fact]
        public void AZipRestoreRefusesTheWrongPasswordAndTakesTheRightOne()
        {
            using (Folders f = new Folders())
            {
                string left = Damage(f, f.Dir("left")), archive = Path.Combine(f.Root, "backup.zip");
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupZip, left, left);
                task.Target = new ConnectionInfo(archive, "/", "", "secret", "", IConnection.ConnectionType.Zip, archive, 0, null, null, null);
                Backup(ref task);
                f.Write("left/docs/b.txt", "damaged", New);
                File.Delete(Path.Combine(left, "a.txt"));
                // The password is blanked after the backup, so checkPassword must ask for it.
                task.Target.Password = "";

                Analyse(ref task);
                ZipRestore restore = new ZipRestore(ref task);
                Queue<string> answers = new Queue<string>(new[] { "wrong", "secret" });
                int asked = 0;
                bool accepted = false;
                Thread ui = new Thread(() =>
                {
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        PasswordEnterDialog dialog = Application.OpenForms.OfType<PasswordEnterDialog>().FirstOrDefault();
                        // Tag marks a dialog that has already been answered; asked++ stores 0 for
                        // the first dialog, which is still a non-null boxed value.
                        if (dialog == null || !dialog.Visible || dialog.Tag != null)
                            return;
                        dialog.Tag = asked++;
                        dialog.Password.Text = answers.Count > 0 ? answers.Dequeue() : "";
                        // Once the queue is empty the answer is empty and cancels, so a dialog
                        // that keeps asking cannot hold the thread forever.
                        dialog.DialogResult = dialog.Password.Text != "" ? DialogResult.OK : DialogResult.Cancel;
                    };
                    timer.Start();
                    // Called on an STA thread so that its dialog has a message loop for the timer
                    // to tick in.
                    accepted = restore.checkPassword();
                    timer.Stop();
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                Assert.True(ui.Join(60000));

                Assert.True(accepted);
                // Two dialogs: the wrong password was refused and the right one accepted.
                Assert.Equal(2, asked);
                Assert.False(restore.Sync(false));
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(left, "a.txt")));
                Assert.Equal("bravo", File.ReadAllText(Path.Combine(left, "docs", "b.txt")));
            }
        }

        [Fact]
        public void AnIncrementalRestoreOfTheOlderBackupGivesTheOlderContents()
        {
            using (Folders f = new Folders())
            {
                string left = Damage(f, f.Dir("left"));
                Task task = BackedUpIncrementally(f, left);
                // Keeps more than a second between the two backup runs; backups 0 and 1 below are
                // the first run and the second.
                Thread.Sleep(1100);
                f.Write("left/a.txt", "alpha two", New);
                Backup(ref task);
                f.Write("left/a.txt", "damaged", New.AddDays(1));
                File.Delete(Path.Combine(left, "docs", "b.txt"));

                PreviousBackupInfo backups = (PreviousBackupInfo)task.Info.Tag;
                // Index 0 is the first backup, holding alpha and bravo; the analysis and the
                // restore share this state.
                BackupState older = State(backups, 0);
                Analyse(ref task, older);
                Assert.False(new IncrementalRestore(ref task, ref older, ref backups).Sync(false));

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(left, "a.txt")));
                Assert.Equal("bravo", File.ReadAllText(Path.Combine(left, "docs", "b.txt")));

                BackupState newer = State(backups, 1);
                Analyse(ref task, newer);
                // Restoring the newer backup afterwards gives that backup's content for a.txt.
                Assert.False(new IncrementalRestore(ref task, ref newer, ref backups).Sync(false));
                Assert.Equal("alpha two", File.ReadAllText(Path.Combine(left, "a.txt")));
            }
        }

        [Fact]
        public void AnIncrementalRestoreOfTheOlderBackupBringsBackAFileDeletedBeforeTheNewer()
        {
            using (Folders f = new Folders())
            {
                string left = Damage(f, f.Dir("left"));
                Task task = BackedUpIncrementally(f, left);
                Thread.Sleep(1100);
                f.Write("left/a.txt", "alpha two", New);
                // docs is gone before the second backup, so only the first backup holds b.txt.
                Directory.Delete(Path.Combine(left, "docs"), true);
                Backup(ref task);
                File.Delete(Path.Combine(left, "a.txt"));

                PreviousBackupInfo backups = (PreviousBackupInfo)task.Info.Tag;
                BackupState older = State(backups, 0);
                Analyse(ref task, older);
                // The analysis shows the date held in the older backup, Old, not New from the
                // second run.
                Assert.Equal(Old, ((SyncNode)task.Tree.childfiles["a.txt"]).leftdate);
                Assert.False(new IncrementalRestore(ref task, ref older, ref backups).Sync(false));

                Assert.Equal("alpha " + Old.ToString("s"), Read(left, "a.txt"));
                Assert.Equal("bravo " + Old.ToString("s"), Read(left, "docs/b.txt"));
            }
        }

        [Fact]
        public void AnIncrementalRestoreFollowsTheRowsClickedOutAndBackOnThePage()
        {
            using (Folders f = new Folders())
            {
                string left = Damage(f, f.Dir("left"));
                Task task = BackedUpIncrementally(f, left);
                File.Delete(Path.Combine(left, "a.txt"));
                Directory.Delete(Path.Combine(left, "docs"), true);

                PreviousBackupInfo backups = (PreviousBackupInfo)task.Info.Tag;
                BackupState state = State(backups, 0);
                Analyse(ref task, state);
                // 10 matches the five characters each of alpha and bravo, both missing. Taking
                // b.txt out drops it to 5, while a.txt, clicked twice, stays in.
                Assert.Equal(10, task.Tree.NeedRight);
                // A click on a row's icon takes it out; a second one puts it back.
                Click((SyncNode)task.Tree.childfiles["a.txt"], 2);
                Click((SyncNode)((SyncNode)task.Tree.childfolders["docs"]).childfiles["b.txt"], 1);
                Assert.Equal(5, task.Tree.NeedRight);
                Assert.False(new IncrementalRestore(ref task, ref state, ref backups).Sync(false));

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(left, "a.txt")));
                // b.txt was taken out, so it stays missing.
                Assert.False(File.Exists(Path.Combine(left, "docs", "b.txt")));
            }
        }

        private static void Click(SyncNode node, int times)
        {
            SynapticEffect.Forms.TreeListNode row = new SynapticEffect.Forms.TreeListNode();
            Control parent = new Control();
            RestoreControl.NeedCallback need = null;
            // The row, parent, image list and callback exist only so that a RestoreControl can be
            // built around the node.
            SynapticEffect.Forms.IListViewControl control = new RestoreControl(ref node, ref row, ref parent, new ImageList(), ref need);
            // Each left press at 8,12 toggles the row, so two presses leave it as it was.
            for (int i = 0; i < times; i++)
                control.MouseDown(parent, new MouseEventArgs(MouseButtons.Left, 1, 8, 12, 0));
        }
    }
}
