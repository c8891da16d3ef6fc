using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace sync.Tests
{
    /// <summary>
    /// The task list's Edit opens the wizard on the selected task; these tests click through it.
    /// </summary>
    [Collection("Windows Forms")]
    public class WizardTests
    {
        [Fact]
        public void AnEditFinishedInTheWizardIsSavedInTheTaskList()
        {
            using (Folders folders = new Folders())
            {
                string listfile = SavedList(folders, out TaskInfo task);
                string shown = EditWith(listfile, (wizard, step, messages) =>
                {
                    if (step == 0)
                        wizard.Controls.Find("NameBox", true)[0].Text = "Renamed";
                    return Press(wizard, "Next") || Press(wizard, "Finish");
                });

                TaskInfo saved = ((TaskList)Serializer.read(listfile))[0];
                Assert.Equal("Renamed", saved.Name);
                Assert.Equal(task[0].Hostname, saved[0].Hostname);
                Assert.Equal(new List<string> { "\\skip\\" }, saved[0].Exclude);
                Assert.Equal(task.Target.Hostname, saved.Target.Hostname);
                Assert.Equal(task.TaskFile, saved.TaskFile);
                Assert.Contains("Task Name: Renamed", shown);
            }
        }

        [Fact]
        public void ATargetInsideASourceIsRefused()
        {
            using (Folders folders = new Folders())
            {
                string listfile = SavedList(folders, out TaskInfo task);
                List<string> messages = new List<string>();
                EditWith(listfile, (wizard, step, seen) =>
                {
                    Form browser = Application.OpenForms.OfType<BrowserForm>().FirstOrDefault();
                    if (seen.Count > 0)
                        return Press(wizard, "Cancel") || true;
                    if (browser != null)
                    {
                        PanelTests.Controls(browser).OfType<TextBox>().First(box => box.Visible).Text = task[0].Hostname + "\\inner";
                        return Press(browser, "OK") || true;
                    }
                    return Press(wizard, "Select") || Press(wizard, "Next");
                }, messages);

                Assert.Contains("Connection Conflict", messages);
                Assert.Equal(task.Target.Hostname, ((TaskList)Serializer.read(listfile))[0].Target.Hostname);
            }
        }

        /// <summary>A two-way task of two local folders, the first with an excluded sub-folder, alone in a task list.</summary>
        private static string SavedList(Folders folders, out TaskInfo task)
        {
            task = folders.NewTask(TaskInfo.TaskMethod.TwowayUpdate, folders.Dir("left"), folders.Dir("right")).Info;
            task[0].Exclude.Add("\\skip\\");
            task.ScheduleInfo = new TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency.Manual, false, false, false, false);
            object list = new TaskList { task };
            string listfile = Path.Combine(folders.Root, "tasks.lst");
            Serializer.write(listfile, ref list);
            return listfile;
        }

        /// <summary>
        /// Shows a TaskPanel on the list and runs its Edit while timers call step with the open
        /// wizard until it returns false; message boxes are closed and their titles kept. Gives
        /// what the Task Info box shows after the edit.
        /// </summary>
        private static string EditWith(string listfile, Func<Form, int, List<string>, bool> step, List<string> messages = null)
        {
            messages = messages ?? new List<string>();
            string shown = null;
            Thread ui = new Thread(() =>
            {
                TaskPanel panel = new TaskPanel { Dock = DockStyle.Fill };
                Form form = new Form();
                form.Controls.Add(panel);
                form.Show();
                panel.SetTasks(new FileInfo(listfile));
                int count = 0;
                // A timer waits while a dialog that its own tick opened is shown, so a second one
                // serves the dialogs that the wizard opens.
                System.Windows.Forms.Timer[] drivers = { new System.Windows.Forms.Timer { Interval = 300 }, new System.Windows.Forms.Timer { Interval = 300 } };
                EventHandler tick = (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is Wizard) && !(f is BrowserForm) && f != form).ToList())
                    {
                        messages.Add(box.Text);
                        box.Close();
                    }
                    Form wizard = Application.OpenForms.OfType<Wizard>().FirstOrDefault();
                    if (wizard != null && !step(wizard, count++, messages))
                        ((System.Windows.Forms.Timer)s).Stop();
                };
                foreach (System.Windows.Forms.Timer driver in drivers)
                {
                    driver.Tick += tick;
                    driver.Start();
                }
                panel.EditTask();
                shown = panel.Controls.Find("TaskInfoBox", true)[0].Text;
                foreach (System.Windows.Forms.Timer driver in drivers)
                    driver.Stop();
                form.Close();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(60000), "the wizard did not close");
            return shown;
        }

        /// <summary>Clicks the shown and enabled button with that text, if there is one.</summary>
        internal static bool Press(Form form, string text)
        {
            Button button = PanelTests.Controls(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text && b.Visible && b.Enabled);
            button?.PerformClick();
            return button != null;
        }
    }
}
