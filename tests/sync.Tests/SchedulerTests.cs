/*
 * Starts the whole program on a test thread and drives it like a user, one step every half second.
 * RunProgram writes the task list and settings where the program reads them, with XDG_DATA_HOME
 * pointed at a test folder, and runs BaseForm. It hands each tick's step to the test's drive
 * function along with the scheduler and the main window, and ends the program once drive returns
 * true. Tests start tasks through MainForm.StartTask, click ribbon buttons by reflection and serve
 * dialogs with Answer. They also raise a volume arrival with VolumeArrives and catch end notices
 * with the small SMTP listener in Receive.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace sync.Tests
{
    /// <summary>
    /// The program as it starts: BaseForm, the tray scheduler, with the main window it opens.
    /// Its settings and task list are kept in a test folder, named as the application data folder.
    /// </summary>
    [Collection("Windows Forms")]
    public class SchedulerTests
    {
        [Fact]
        public void AVolumeArrivalRunsTheTaskSetToRunOnDiskInsertAndMailsItsEnd()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/a.txt", "alpha");
                TaskInfo info = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, left, right).Info;
                // Unlike ManualTask's schedule, the third flag is set here; the volume arrival at
                // step 0 is expected to start the task because of it.
                info.ScheduleInfo = new TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency.Manual, false, false, true, false);
                info.Email = "owner@example.org";
                info.EnableEndNotification = true;
                // Port 0 lets the system pick a free port, which is read back below for the mail
                // settings.
                System.Net.Sockets.TcpListener smtp = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                smtp.Start();
                // Receive waits for one connection on a pool thread, so the UI thread stays free.
                System.Threading.Tasks.Task<string> mail = System.Threading.Tasks.Task.Run(() => Receive(smtp));
                bool tabsclosed = false;
                Config settings = new Config();
                settings.MailSettings.address = "sync@example.org";
                settings.MailSettings.server = "127.0.0.1";
                settings.MailSettings.port = ((System.Net.IPEndPoint)smtp.LocalEndpoint).Port;
                RunProgram(f, new TaskList { info }, settings, (scheduler, main, step) =>
                {
                    if (step == 0)
                        VolumeArrives(scheduler, 'E');
                    else if (mail.IsCompleted || step > 60)
                    {
                        // This runs on the UI thread's own timer, so DoEvents lets the scheduled
                        // tab close before the tabs are counted; one tab left means only Home
                        // remains.
                        Thread.Sleep(500);
                        Application.DoEvents();
                        tabsclosed = PanelTests.Controls(main).OfType<Ribbon>().Single().Tabs.Count == 1;
                        return true;
                    }
                    return false;
                });

                Assert.Equal("alpha", File.ReadAllText(Path.Combine(right, "a.txt")));
                Assert.True(tabsclosed, "the scheduled tab stayed open");
                // mail may already have finished, or the test may have stopped at step 60; the
                // wait gives it ten more seconds.
                Assert.True(mail.Wait(10000), "no mail came");
                Assert.Contains("To: owner@example.org", mail.Result);
                Assert.Contains("finished (Complete)", mail.Result);
                smtp.Stop();
            }
        }

        [Fact]
        public void RunAllRunsATaskWhoseTabIsOpenAfterItsRun()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/a.txt", "alpha");
                f.Write("other/b.txt", "beta");
                TaskInfo first = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, left, right).Info;
                TaskInfo second = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, f.Dir("other"), f.Dir("otherright")).Info;
                // Both tasks share one manual schedule object.
                first.ScheduleInfo = second.ScheduleInfo = new TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency.Manual, false, false, false, false);
                RibbonTab open = null;
                RunProgram(f, new TaskList { first, second }, new Config(), (scheduler, main, step) =>
                {
                    Ribbon ribbon = PanelTests.Controls(main).OfType<Ribbon>().Single();
                    if (step == 0)
                        main.StartTask(first.TaskID, false, true, false, false, false);
                    else if (open == null && Complete(ribbon))
                    {
                        // The task's tab beside Home. c.txt is written after the first run, so it
                        // reaches right only if Run All runs this task again.
                        open = ribbon.Tabs[1];
                        f.Write("left/c.txt", "gamma");
                        RibbonButton runall = ribbon.Tabs[0].Panels.SelectMany(p => p.Items).Single(b => b.Text == "Run All");
                        // PerformClick is not public on RibbonButton, so it is called by
                        // reflection.
                        typeof(RibbonButton).GetMethod("PerformClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(runall, null);
                    }
                    // Stops when the second task has copied b.txt, or after 60 steps, about 30
                    // seconds.
                    return File.Exists(Path.Combine(f.Root, "otherright", "b.txt")) || step > 60;
                });

                Assert.NotNull(open);
                Assert.Equal("gamma", File.ReadAllText(Path.Combine(right, "c.txt")));
                Assert.Equal("beta", File.ReadAllText(Path.Combine(f.Root, "otherright", "b.txt")));
            }
        }

        [Fact]
        public void AOnceAtTaskWhoseTimePassedWhileClosedRunsAtStartWhenMissedRunsAreOn()
        {
            using (Folders f = new Folders())
            {
                string left = f.Dir("left"), right = f.Dir("right");
                f.Write("left/a.txt", "alpha");
                TaskInfo info = f.NewTask(TaskInfo.TaskMethod.OnewayUpdate, left, right).Info;
                info.ScheduleInfo = new TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency.OnTime, false, false, false, false);
                // Five minutes in the past, before the program starts, so the run counts as
                // missed.
                info.ScheduleInfo.StartDateTime = DateTime.Now.AddMinutes(-5);
                Config settings = new Config { RunMissedTaskes = true };
                // Ends as soon as a.txt is copied, or after 30 steps.
                RunProgram(f, new TaskList { info }, settings, (scheduler, main, step) => File.Exists(Path.Combine(right, "a.txt")) || step > 30);

                Assert.True(File.Exists(Path.Combine(right, "a.txt")), "the missed run did not happen");
            }
        }

        [Fact]
        public void AnOpenTabRunsTheTaskAsEditedAndClosesWhenTheTaskIsDeleted()
        {
            using (Folders f = new Folders())
            {
                TaskInfo info = ManualTask(f, TaskInfo.TaskMethod.OnewayMirror);
                string left = f.Dir("left"), right = f.Dir("right");
                int tabs = 0;
                RunProgram(f, new TaskList { info }, new Config(), (scheduler, main, step) =>
                {
                    Ribbon ribbon = PanelTests.Controls(main).OfType<Ribbon>().Single();
                    // The task panel is a private field of MainForm; it supplies the EditTask and
                    // RemoveTask calls a user would make.
                    TaskPanel list = (TaskPanel)typeof(MainForm).GetField("_taskpanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                    if (step == 0)
                        main.StartTask(info.TaskID, false, true, false, false, false);
                    else if (!File.Exists(Path.Combine(left, "b.txt")) && Complete(ribbon))
                    {
                        // Runs once, after the first mirror completes and before b.txt exists. The
                        // old mirror method would remove extra.txt from the right, so if it
                        // survives, the next run used the edited method.
                        f.Write("right/extra.txt", "kept");
                        f.Write("left/b.txt", "beta");
                        // serve checks the one-way update method and presses Next, or Finish at
                        // the end; when neither button is found it returns false and Answer stops
                        // its timer.
                        Answer(() => Application.OpenForms.OfType<Wizard>().FirstOrDefault(), wizard =>
                        {
                            foreach (RadioButton method in wizard.Controls.Find("RadioOWUpdate", true))
                                method.Checked = true;
                            return WizardTests.Press(wizard, "Next") || WizardTests.Press(wizard, "Finish");
                        }, list.EditTask);
                        // Runs the task again from the same open tab after the edit.
                        main.StartTask(info.TaskID, false, true, false, false, false);
                    }
                    else if (File.Exists(Path.Combine(right, "b.txt")) && tabs == 0 && !ribbon.Tabs[1].Text.Contains("Analys"))
                    {
                        // Once b.txt is across and the tab no longer analyses, the task is
                        // removed, answering Yes to the confirmation; DoEvents lets the tab close
                        // before counting.
                        Answer(() => Application.OpenForms.Cast<Form>().FirstOrDefault(box => box.Text == "Confirm Removal"), box => WizardTests.Press(box, "Yes"), list.RemoveTask);
                        Application.DoEvents();
                        tabs = ribbon.Tabs.Count;
                    }
                    return tabs > 0 || step > 60;
                });

                Assert.Equal("beta", File.ReadAllText(Path.Combine(right, "b.txt")));
                Assert.True(File.Exists(Path.Combine(right, "extra.txt")), "the run followed the old method");
                Assert.Equal(1, tabs);
            }
        }

        [Fact]
        public void OpeningARecentListClosesTheOpenTabOfATaskOfTheListBeforeAndKeepsItsTaskFile()
        {
            using (Folders f = new Folders())
            {
                TaskInfo info = ManualTask(f, TaskInfo.TaskMethod.TwowayUpdate);
                // other.lst is an empty list and list.lst holds the task.
                object other = new TaskList(), list = new TaskList { info };
                Serializer.write(Path.Combine(f.Root, "other.lst"), ref other);
                Serializer.write(Path.Combine(f.Root, "list.lst"), ref list);
                Config settings = new Config();
                settings.SetTask(Path.Combine(f.Root, "other.lst"));
                // As SetTask orders them, list.lst ends up current and other.lst the newest recent
                // entry, which the first Recent item below is expected to open.
                settings.SetTask(Path.Combine(f.Root, "list.lst"));
                int tabs = 0;
                RunProgram(f, new TaskList(), settings, (scheduler, main, step) =>
                {
                    Ribbon ribbon = PanelTests.Controls(main).OfType<Ribbon>().Single();
                    if (step == 0)
                        main.StartTask(info.TaskID, false, true, false, false, false);
                    else if (File.Exists(info.TaskFile) && Complete(ribbon))
                    {
                        // Reached only after the task file exists and the task's run is complete.
                        RibbonButton recent = ribbon.Tabs[0].Panels.SelectMany(p => p.Items).Single(b => b.Text == "Recent");
                        typeof(RibbonButton).GetMethod("PerformClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(recent.DropDownItems[0], null);
                        // One tab left, Home, shows that the task's tab was closed; the task file
                        // must still exist afterwards.
                        tabs = ribbon.Tabs.Count;
                    }
                    return tabs > 0 || step > 60;
                });

                Assert.Equal(1, tabs);
                Assert.True(File.Exists(info.TaskFile), "the task file of the list before was deleted");
            }
        }

        [Fact]
        public void TheMiniWindowSnapsBackFromADragToTheTopLeftAndOpensTheMainWindowOnlyWhenMaximizedThere()
        {
            using (Folders f = new Folders())
            {
                TaskInfo info = ManualTask(f, TaskInfo.TaskMethod.OnewayMirror);
                // opened starts true, so only an actual read of the main window's visibility can
                // pass its assert.
                bool dragged = false, opened = true, maximized = false, shown = false;
                // -1 until the main window is closed; then the step at which it was closed.
                int closed = -1;
                RunProgram(f, new TaskList { info }, new Config(), (scheduler, main, step) =>
                {
                    Ribbon ribbon = PanelTests.Controls(main).OfType<Ribbon>().Single();
                    MiniForm mini = Application.OpenForms.OfType<MiniForm>().SingleOrDefault();
                    if (step == 0)
                        main.StartTask(info.TaskID, false, true, false, false, false);
                    else if (closed < 0 && Complete(ribbon))
                    {
                        // Close(false), unlike the Close(true) that RunProgram uses to end the
                        // program.
                        main.Close(false);
                        closed = step;
                    }
                    else if (closed > 0 && step == closed + 2)
                    {
                        // Two steps after closing, a move to the working area's top left is
                        // expected to snap the mini window back to the bottom right without
                        // showing the main window.
                        mini.Location = Screen.PrimaryScreen.WorkingArea.Location;
                        dragged = AtCorner(mini);
                        opened = main.Visible;
                        // A window manager's maximize: the top left, at the most height the window allows.
                        mini.Bounds = new Rectangle(Screen.PrimaryScreen.WorkingArea.Location, mini.MaximumSize);
                        // A maximized mini window is expected to show the main window and hide
                        // itself; main is then closed again for the last check.
                        maximized = main.Visible && !mini.Visible;
                        main.Close(false);
                    }
                    else if (closed > 0 && step == closed + 4)
                    {
                        // Two steps later the mini window should be back at its corner.
                        shown = AtCorner(mini);
                        return true;
                    }
                    return step > 60;
                });

                Assert.True(dragged, "a drag to the top left did not snap back");
                Assert.False(opened, "a drag opened the main window");
                Assert.True(maximized, "a maximize did not open the main window");
                Assert.True(shown, "the mini window showed again away from its corner");
            }
        }

        /// <summary>A manual task from left, holding a.txt, to right.</summary>
        private static TaskInfo ManualTask(Folders f, TaskInfo.TaskMethod method)
        {
            f.Write("left/a.txt", "alpha");
            TaskInfo info = f.NewTask(method, f.Dir("left"), f.Dir("right")).Info;
            info.ScheduleInfo = new TaskScheduleInfo(TaskScheduleInfo.ScheduleFrequency.Manual, false, false, false, false);
            return info;
        }

        /// <summary>The task's tab, the one beside Home, shows its run complete.</summary>
        private static bool Complete(Ribbon ribbon)
        {
            // Two tabs: Home and the task's tab.
            return ribbon.Tabs.Count == 2 && ribbon.Tabs[1].Text.EndsWith("(Complete)");
        }

        /// <summary>The window sits in the working area's bottom-right corner.</summary>
        private static bool AtCorner(Form mini)
        {
            // Exact edges; any offset counts as away from the corner.
            return mini.Bounds.Right == Screen.PrimaryScreen.WorkingArea.Right && mini.Bounds.Bottom == Screen.PrimaryScreen.WorkingArea.Bottom;
        }

        /// <summary>Calls open while a timer serves the dialog it shows, until serve is done with it.</summary>
        private static void Answer(Func<Form> dialog, Func<Form, bool> serve, Action open)
        {
            // A Windows Forms timer on the caller's thread; its ticks run inside the modal loop of
            // the dialog that open shows.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                Form shown = dialog();
                if (shown != null && !serve(shown))
                    timer.Stop();
            };
            timer.Start();
            // open blocks until its dialog closes, and the timer is stopped afterwards.
            open();
            timer.Stop();
        }

        /// <summary>
        /// Starts the program, BaseForm, with the settings and task list written to a test
        /// application data folder. Every half second drive is handed the step's number, until it
        /// says the test is done; the program is then ended as Exit ends it.
        /// </summary>
        private static void RunProgram(Folders f, TaskList tasks, Config settings, Func<BaseForm, MainForm, int, bool> drive)
        {
            // The previous value is put back in the finally so that later tests read the usual
            // folder.
            string appdata = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", f.Dir("appdata"));
            try
            {
                object list = tasks;
                // Written after the variable is set, so the files land in the test appdata folder
                // for BaseForm to load.
                Serializer.write(GlobalMethods.GetFileString("tasks.lst"), ref list);
                object config = settings;
                Serializer.write(GlobalMethods.GetFileString("config.cfg"), ref config);
                Thread ui = new Thread(() =>
                {
                    BaseForm scheduler = new BaseForm();
                    System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer { Interval = 500 };
                    int step = 0;
                    driver.Tick += (s, e) =>
                    {
                        // Single requires exactly one main window to be open at every tick.
                        MainForm main = Application.OpenForms.OfType<MainForm>().Single();
                        if (drive(scheduler, main, step++))
                        {
                            driver.Stop();
                            // Close(true) ends the program, so Application.Run returns and the
                            // thread ends.
                            main.Close(true);
                        }
                    };
                    // The driver starts only once the scheduler has loaded.
                    scheduler.Load += (s, e) => driver.Start();
                    Application.Run(scheduler);
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // The drive functions stop by step 61, about 30 seconds, which is within this
                // 60-second limit.
                Assert.True(ui.Join(60000), "the program did not end");
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", appdata);
            }
        }

        /// <summary>Takes one mail as an SMTP server does and gives its text.</summary>
        private static string Receive(System.Net.Sockets.TcpListener listener)
        {
            using (System.Net.Sockets.TcpClient client = listener.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                // A greeting in SMTP form, then 250 for every command, so a client's HELO or MAIL
                // FROM is accepted without checks.
                writer.WriteLine("220 ready");
                for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                {
                    if (line.StartsWith("DATA"))
                    {
                        // After DATA, the lines up to the lone dot are the mail's headers and
                        // body; the 250 below then accepts the mail.
                        writer.WriteLine("354 go on");
                        for (line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                            text.AppendLine(line);
                    }
                    writer.WriteLine("250 ok");
                }
                // QUIT ends the loop and is answered with 221.
                writer.WriteLine("221 bye");
                return text.ToString();
            }
        }

        /// <summary>Hands the window the notice Windows sends when a volume is mounted at the drive.</summary>
        private static void VolumeArrives(Form form, char drive)
        {
            // Eighteen bytes: four 32-bit fields and one 16-bit field.
            IntPtr volume = Marshal.AllocHGlobal(18);
            try
            {
                Marshal.WriteInt32(volume, 0, 18);
                Marshal.WriteInt32(volume, 4, 2);
                Marshal.WriteInt32(volume, 8, 0);
                // One bit per drive letter: E minus A is 4, so the mask is 1 << 4, which is 16.
                Marshal.WriteInt32(volume, 12, 1 << (drive - 'A'));
                Marshal.WriteInt16(volume, 16, 0);
                Message m = Message.Create(form.Handle, 0x0219, (IntPtr)0x8000, volume);
                // WndProc is protected, so it is called by reflection; the message reaches the
                // form at once, on this thread, without passing through the system queue.
                typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { m });
            }
            finally
            {
                // Freed only after WndProc has returned, so the form reads the buffer while it is
                // still allocated.
                Marshal.FreeHGlobal(volume);
            }
        }
    }
}
