/*
 * Drives the task panels as a user would, each on a new form with its own message loop. OnForm
 * runs the panel code from the form's Load and hands it a done callback. The panel's events then
 * chain the steps, from analysis finishing to sync. SyncFinished or Cancelled calls done, which
 * ends the loop and lets the test check the folders. Controls walks a control tree and is also
 * used by the scheduler tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SynapticEffect.Forms;
using Xunit;

namespace sync.Tests
{
    /// <summary>
    /// The panels that a task's tab shows, driven as their ribbon buttons drive them.
    /// </summary>
    [Collection("Windows Forms")]
    public class PanelTests
    {
        /// <summary>
        /// Runs start on a thread with its own form and message loop, until start's second
        /// argument is called.
        /// </summary>
        private static void OnForm(Action<Form, Action> start)
        {
            Thread ui = new Thread(() =>
            {
                Form form = new Form();
                // Running start from Load means the form's handle exists, which BeginInvoke needs.
                // done posts Close to the loop instead of closing inside a panel event, and
                // closing the form ends Application.Run so that the thread finishes.
                form.Load += (s, e) => start(form, () => form.BeginInvoke((MethodInvoker)form.Close));
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Fails the test instead of hanging when no event ever calls done.
            Assert.True(ui.Join(60000), "the panel did not finish");
        }

        internal static IEnumerable<Control> Controls(Control parent)
        {
            // Depth first: each child comes before its own descendants, and then the next child
            // follows.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        [Fact]
        public void RunCopiesWhatTheAnalysisTreeShowsAfterARowIsChanged()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/x.txt", "x");
                f.Write("right/y.txt", "y");
                Task task = f.NewTask(TaskInfo.TaskMethod.TwowayUpdate, left, right);
                OnForm((form, done) =>
                {
                    AnalysePanel panel = new AnalysePanel { Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    panel.SetTask(ref task);
                    panel.AnalysisFinished += id =>
                    {
                        TreeListView view = Controls(panel).OfType<TreeListView>().Single();
                        // The first node is the root row; exactly one of its children must be
                        // y.txt, or Single throws.
                        TreeListNode row = view.Nodes[0].Nodes.Cast<TreeListNode>().Single(n => n.Text == "y.txt");
                        ((SyncControl)row.SubItems[2].ItemControl).ChangeState(SyncControl.StateChanger.DoNotCopy);
                        panel.Sync();
                    };
                    panel.SyncFinished += id => done();
                    panel.Cancelled += (id, byuser) => done();
                    panel.Analyse();
                });

                Assert.Equal("x", File.ReadAllText(Path.Combine(right, "x.txt")));
                // y.txt, set not to be copied, stays only on the right while x.txt goes across.
                Assert.False(File.Exists(Path.Combine(left, "y.txt")));
            }
        }

        [Fact]
        public void TheRestorePageBringsBackAFileDeletedAfterTheBackup()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left");
                f.Write("left/a.txt", "alpha");
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, left, f.Dir("backup"));
                // The backup must end without errors before a.txt is deleted, so that the restore
                // has something to bring back.
                Assert.False(Folders.Backup(ref task));
                File.Delete(Path.Combine(left, "a.txt"));
                OnForm((form, done) =>
                {
                    RestorePage page = new RestorePage { Dock = DockStyle.Fill };
                    form.Controls.Add(page);
                    RestorePanel panel = Controls(page).OfType<RestorePanel>().Single();
                    panel.SetTask(ref task);
                    // The second NextPage, made once analysis ends, goes on to the restore that
                    // SyncFinished reports.
                    panel.AnalysisFinished += id => panel.NextPage();
                    panel.SyncFinished += id => done();
                    panel.Cancelled += (id, byuser) => done();
                    panel.NextPage();
                });

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(left, "a.txt")));
            }
        }

        [Fact]
        public void ABackupWhoseSourceCannotBeOpenedEndsInAnError()
        {
            using (Folders f = new Folders())
            {
                string blocked = f.Write("blocked", "a file where the source folder should be");
                Task task = f.NewTask(TaskInfo.TaskMethod.BackupCopy, blocked, f.Dir("backup"));
                // Left null so that if AnalysisFinished ends the form instead, Assert.False on
                // null fails; false means Cancelled came, and not from the user.
                bool? byuser = null;
                OnForm((form, done) =>
                {
                    BackupPanel panel = new BackupPanel { Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    panel.SetTask(ref task);
                    panel.Cancelled += (id, user) => { byuser = user; done(); };
                    panel.AnalysisFinished += id => done();
                    panel.Analyse();
                });

                Assert.False(byuser);
            }
        }
    }
}
