using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace sync
{
    /// <summary>
    /// The main window: a ribbon with the Home tab and one tab per open task, over the home page
    /// (the task list) and one page per open task. BaseForm creates it and learns of the tasks,
    /// the settings and each task's start and finish through its events.
    /// </summary>
    public class MainForm : Form
    {
        public delegate void ClosingFormEventHandler();
        public delegate void TaskStartEventHandler(string id);
        public delegate void TaskFinishEventHandler(string id);
        public delegate void TasksChangeEventHandler(ref TaskList tasks);
        public delegate void ConfigChangeEventHandler(int maxtasks, bool domissedtasks);
        public delegate void TabCallback(ref RibbonTab tab);

        public event ClosingFormEventHandler ClosingForm;
        public event TaskStartEventHandler TaskStart;
        public event TaskFinishEventHandler TaskFinish;
        public event TasksChangeEventHandler TasksChange;
        public event ConfigChangeEventHandler ConfigChange;

        private readonly BaseForm _base;
        private readonly FileInfo _configfile = GlobalMethods.GetFileInfo("config.cfg");
        private Config _config;
        private readonly Ribbon _ribbon = new Ribbon();
        private readonly RibbonTab _hometab = new RibbonTab { Text = "Home" };
        private readonly MyTabControl _tabs = new MyTabControl { Dock = DockStyle.Fill };
        private readonly MyTabPage _homepage = new MyTabPage();
        private readonly TaskPanel _taskpanel = new TaskPanel { Dock = DockStyle.Fill };
        private readonly Dictionary<RibbonTab, MyTabPage> _pages = new Dictionary<RibbonTab, MyTabPage>();
        private readonly Dictionary<RibbonTab, IProcessPanel> _panels = new Dictionary<RibbonTab, IProcessPanel>();
        /// <summary>The task that each sync or backup tab runs; it takes the task's settings as the list holds them.</summary>
        private readonly Dictionary<RibbonTab, Task> _tasks = new Dictionary<RibbonTab, Task>();
        /// <summary>The task list that last held each sync or backup tab's task.</summary>
        private readonly Dictionary<RibbonTab, string> _lists = new Dictionary<RibbonTab, string>();
        /// <summary>Tasks whose start was reported and whose finish was not yet.</summary>
        private readonly HashSet<string> _running = new HashSet<string>();
        /// <summary>Real-time tasks, analysed again after every run until they are stopped.</summary>
        private readonly HashSet<string> _realtime = new HashSet<string>();
        /// <summary>Run all: the tasks still to run, and the one running.</summary>
        private readonly Queue<string> _runall = new Queue<string>();
        private string _runallcurrent;
        private readonly MiniForm _mini;
        private RibbonButton _analyse, _run, _restore, _recent;
        private bool _exit;

        public MainForm(ref BaseForm @base)
        {
            _base = @base;
            MainForm self = this;
            _mini = new MiniForm(ref self);
            Text = Application.ProductName;
            Icon = My.Resources.Resources.logo;
            Size = new Size(960, 660);
            _config = ReadConfig();
            ApplyConfig();
            if (!_config.LastSize.IsEmpty)
            {
                StartPosition = FormStartPosition.Manual;
                Size = _config.LastSize;
                Location = _config.LastLocation;
            }
            if (_config.LastWindowsState == FormWindowState.Maximized)
                WindowState = FormWindowState.Maximized;

            BuildHomeTab();
            _ribbon.Tabs.Add(_hometab);
            _ribbon.ActiveTabChanged += (s, e) => _tabs.SelectedTab = _ribbon.ActiveTab == null || _ribbon.ActiveTab == _hometab ? _homepage : _pages[_ribbon.ActiveTab];
            _homepage.Controls.Add(_taskpanel);
            _tabs.AddTab(_homepage);
            _tabs.SelectedTab = _homepage;
            Controls.Add(_tabs);
            Controls.Add(_ribbon);

            _taskpanel.TasksChange += TaskPanelTasksChange;
            _taskpanel.SelectedChange += (id, backup) =>
            {
                _analyse.Enabled = _run.Enabled = id != "";
                _restore.Enabled = id != "" && backup;
            };
            Load += MainForm_Load;
        }

        /// <summary>
        /// BaseForm wires its handlers after the constructor, so the settings and task list are
        /// handed on from here; the settings first, so the scheduler catches up missed runs.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            ConfigChange?.Invoke(_config.MaxRunningTasks, _config.RunMissedTaskes);
            OpenTaskList(_config.LastTaskList ?? GlobalMethods.GetFileString("tasks.lst"));
            if (_config.StartMinimized)
                BeginInvoke((MethodInvoker)Hide);
        }

        #region "Ribbon"
        private RibbonButton Button(RibbonPanel panel, string text, Image image, string tip, EventHandler click)
        {
            RibbonButton button = new RibbonButton { Text = text, Image = image, ToolTip = tip, MinSizeMode = RibbonElementSizeMode.Large };
            button.Click += click;
            panel.Items.Add(button);
            return button;
        }

        private void BuildHomeTab()
        {
            RibbonPanel task = new RibbonPanel { Text = "Task" };
            Button(task, "New", My.Resources.Resources.folder48, "Make a new task with the wizard.", (s, e) => _taskpanel.AddTask());
            Button(task, "Edit", My.Resources.Resources.folder48, "Change the selected task.", (s, e) => _taskpanel.EditTask());
            Button(task, "Delete", My.Resources.Resources.closeX32, "Remove the selected task.", (s, e) => _taskpanel.RemoveTask());
            Button(task, "Schedule", My.Resources.Resources.folder48, "Set when the selected task runs.", (s, e) => _taskpanel.ScheduleTask());
            Button(task, "Import", My.Resources.Resources.down16, "Add a task from a task file.", Import_Click);

            RibbonPanel list = new RibbonPanel { Text = "Task List" };
            Button(list, "Open", My.Resources.Resources.folder48, "Open a task list.", Open_Click);
            Button(list, "Save", My.Resources.Resources.folder48, "Save the task list as a new file.", Save_Click);
            _recent = Button(list, "Recent", My.Resources.Resources.folder48, "Open a task list used before.", null);
            _recent.Style = RibbonButtonStyle.DropDown;

            RibbonPanel action = new RibbonPanel { Text = "Action" };
            _analyse = Button(action, "Analyse", My.Resources.Resources.analyse32, "Analyse the selected task.", (s, e) => StartSelected(false, false));
            _run = Button(action, "Run", My.Resources.Resources.sync32, "Analyse and run the selected task.", (s, e) => StartSelected(true, false));
            _restore = Button(action, "Restore", My.Resources.Resources.folder48, "Restore files from the selected backup task.", (s, e) => StartSelected(false, true));
            Button(action, "Run All", My.Resources.Resources.sync32, "Run every task, one after another.", RunAll_Click);
            _analyse.Enabled = _run.Enabled = _restore.Enabled = false;

            RibbonPanel program = new RibbonPanel { Text = "Program" };
            Button(program, "E-mail", My.Resources.Resources.wmail16, "Settings for the e-mail notices.", Email_Click);
            Button(program, "Options", My.Resources.Resources.folder48, "Program options.", Options_Click);
            Button(program, "Upgrade", My.Resources.Resources.logo.ToBitmap(), "Upgrade or activate this copy.", Upgrade_Click);
            Button(program, "About", My.Resources.Resources.logo.ToBitmap(), "About this program.", (s, e) => My.MyProject.Forms.AboutForm.ShowDialog(this));
            Button(program, "Exit", My.Resources.Resources.closeX32, "Close the program.", (s, e) => Close(true));

            _hometab.Panels.Add(task);
            _hometab.Panels.Add(list);
            _hometab.Panels.Add(action);
            _hometab.Panels.Add(program);
        }

        /// <summary>The recent lists from Config as rows of the Recent drop-down.</summary>
        private void FillRecent()
        {
            _recent.DropDownItems.Clear();
            for (int i = 0; i < _config.RecentTasksCount; i++)
            {
                RibbonButton row = new RibbonButton { Text = _config[i], Tag = _config[i] };
                row.Click += (s, e) => OpenTaskList((string)((RibbonButton)s).Tag);
                _recent.DropDownItems.Add(row);
            }
        }
        #endregion

        #region "Settings and task lists"
        private Config ReadConfig()
        {
            try
            {
                if (_configfile.Exists)
                    return (Config)Serializer.read(_configfile.FullName);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, "");
            }
            return new Config();
        }

        private void SaveConfig()
        {
            if (WindowState == FormWindowState.Normal)
            {
                _config.LastSize = Size;
                _config.LastLocation = Location;
            }
            if (WindowState != FormWindowState.Minimized)
                _config.LastWindowsState = WindowState;
            try
            {
                object config = _config;
                Serializer.write(_configfile.FullName, ref config);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, "");
            }
        }

        /// <summary>Hands the reconnect and log settings and the priority on.</summary>
        private void ApplyConfig()
        {
            GlobalMethods.LogSize = _config.LogSize;
            GlobalMethods.MaxReconnects = _config.MaxReconnects;
            GlobalMethods.ReconnectWait = _config.ReconnectWait;
            try
            {
                _config.Priority = _config.Priority;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, "");
            }
        }

        private void OpenTaskList(string path)
        {
            FileInfo file = new FileInfo(path);
            _config.SetTask(file.FullName);
            _taskpanel.SetTasks(file);
            FillRecent();
            SaveConfig();
        }

        /// <summary>Saves the list and hands it on to BaseForm's scheduler.</summary>
        private void TaskPanelTasksChange(ref TaskList tasks)
        {
            _taskpanel.SaveTaskList();
            FollowList();
            TasksChange?.Invoke(ref tasks);
        }

        private void Import_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Task files (*.tsk)|*.tsk|All files|*.*", Title = "Import a task" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    _taskpanel.AddTask(new FileInfo(dialog.FileName));
            }
        }

        private void Open_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Task lists (*.lst)|*.lst|All files|*.*", Title = "Open a task list" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenTaskList(dialog.FileName);
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Task lists (*.lst)|*.lst|All files|*.*", Title = "Save the task list", DefaultExt = "lst" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _taskpanel.SaveTaskList(new FileInfo(dialog.FileName));
                    OpenTaskList(dialog.FileName);
                }
            }
        }

        private void Email_Click(object sender, EventArgs e)
        {
            using (EmailForm form = new EmailForm())
            {
                form.initialise(_config.MailSettings);
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    _config.MailSettings = form.getSettings();
                    SaveConfig();
                }
            }
        }

        private void Options_Click(object sender, EventArgs e)
        {
            using (OptionsForm form = new OptionsForm(_config))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    ApplyConfig();
                    SaveConfig();
                    ConfigChange?.Invoke(_config.MaxRunningTasks, _config.RunMissedTaskes);
                }
            }
        }

        private void Upgrade_Click(object sender, EventArgs e)
        {
            My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade((Register.main.versiontype)My.MySettingsProperty.Settings.version, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, false, "");
        }
        #endregion

        #region "Task tabs"
        private void StartSelected(bool autosync, bool restore)
        {
            int index = _taskpanel.SelectedIndex();
            if (index >= 0)
                StartTask(_taskpanel.GetTaskID(index), false, autosync, false, restore, false);
        }

        private IEnumerable<IProcessTab> OpenTabs
        {
            get { return _pages.Keys.OfType<IProcessTab>(); }
        }

        /// <summary>
        /// Opens the task in a new page and ribbon tab and starts it: sync methods in an
        /// AnalysePanel, backups in a BackupPanel, a restore in a RestorePage. A task already open
        /// for the same kind of run is brought forward, and run there when its run has ended.
        /// </summary>
        public void StartTask(string id, bool scheduled, bool autosync, bool runall, bool restore, bool realtime)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => StartTask(id, scheduled, autosync, runall, restore, realtime)));
                return;
            }
            RibbonTab open = _pages.Keys.FirstOrDefault(t => ((IProcessTab)t).TaskID == id && t is RestoreTab == restore);
            if (open != null)
            {
                // A tab whose run has ended runs the task again in it; a running one is only shown.
                _ribbon.ActiveTab = open;
                IProcessPanel idle = _panels[open];
                if (!restore && !idle.Running && !_realtime.Contains(id))
                    Begin(idle, id, autosync, realtime);
                return;
            }
            Task task = _taskpanel.GetTask(id);
            MyTabPage page;
            RibbonTab tab;
            IProcessPanel panel;
            if (restore)
            {
                // The restore works on a copy: a target changed for it leaves the task as it is.
                task.Info = (TaskInfo)task.Info.Clone();
                RestorePage restorepage = new RestorePage();
                RestorePanel restorepanel = restorepage.AnalysePanel1;
                restorepanel.SetTask(ref task);
                RestoreTab restoretab = new RestoreTab(ref restorepanel, CloseTab);
                restoretab.InitializeComponent();
                page = restorepage;
                tab = restoretab;
                panel = restorepanel;
            }
            else
            {
                panel = task.Info.Type == TaskInfo.TaskType.Backup ? (IProcessPanel)new BackupPanel() : new AnalysePanel();
                panel.Dock = DockStyle.Fill;
                panel.SetTask(ref task);
                page = new MyTabPage();
                page.Controls.Add((Control)panel);
                // A real-time tab stays open between runs, so it is not a closing scheduled one.
                AnalyseTab analysetab = new AnalyseTab(ref panel, CloseTab, scheduled && !realtime, runall);
                analysetab.InitializeComponent();
                tab = analysetab;
                _tasks[tab] = task;
                _lists[tab] = _config.LastTaskList;
            }
            IProcessTab process = (IProcessTab)tab;
            process.AnalysisStarted += taskid => { Started(taskid); _mini.AnalysisStart(taskid); };
            process.SyncStarted += taskid => { Started(taskid); if (restore) _mini.RestoreStart(taskid); else _mini.SyncStart(taskid); };
            process.AnalysisTransition += taskid => { Started(taskid); _mini.SyncStart(taskid); };
            // A backup panel reports its analysis also when the run goes on to copy.
            process.AnalysisFinished += taskid => { if (!panel.Running) { _mini.AnalysisFinished(taskid); Finished(taskid); } };
            process.SyncFinished += SyncFinished;
            process.TaskCancelled += (taskid, byuser) => { _realtime.Remove(taskid); _mini.Cancelled(taskid, byuser); Finished(taskid, !byuser); };
            _pages[tab] = page;
            _panels[tab] = panel;
            _tabs.AddTab(page);
            _ribbon.Tabs.Add(tab);
            _ribbon.ActiveTab = tab;
            if (!restore)
                Begin(panel, id, autosync, realtime);
        }

        /// <summary>Analyses the task in its panel; a real-time one is analysed again after every run.</summary>
        private void Begin(IProcessPanel panel, string id, bool autosync, bool realtime)
        {
            if (realtime)
            {
                _realtime.Add(id);
                panel.ReAnalyse(true);
            }
            else
                panel.Analyse(autosync);
        }

        /// <summary>A real-time task is analysed again; any other has finished.</summary>
        private void SyncFinished(string id)
        {
            _mini.SyncFinished(id);
            RibbonTab tab = _pages.Keys.FirstOrDefault(t => ((IProcessTab)t).TaskID == id);
            if (_realtime.Contains(id) && tab != null)
                BeginInvoke((MethodInvoker)(() => _panels[tab].ReAnalyse(true)));
            else
                Finished(id);
        }

        private void RunAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _taskpanel.TaskCount(); i++)
                if (!_runall.Contains(_taskpanel.GetTaskID(i)))
                    _runall.Enqueue(_taskpanel.GetTaskID(i));
            RunNext();
        }

        /// <summary>Starts the next task of Run all when none of them is running.</summary>
        private void RunNext()
        {
            while (_runallcurrent == null && _runall.Count > 0)
            {
                string id = _runall.Dequeue();
                if (_running.Contains(id))
                    continue;
                _runallcurrent = id;
                StartTask(id, false, true, true, false, false);
            }
        }

        private void CloseTab(ref RibbonTab tab)
        {
            if (InvokeRequired)
            {
                RibbonTab closing = tab;
                Invoke((MethodInvoker)(() => CloseTab(ref closing)));
                return;
            }
            string id = ((IProcessTab)tab).TaskID;
            MyTabPage page = _pages[tab];
            _pages.Remove(tab);
            _panels.Remove(tab);
            // A task removed from its list while it ran wrote its task file again at its end; a
            // task of another list keeps its file.
            if (_tasks.TryGetValue(tab, out Task closed) && Listed(id) == null && _lists[tab] == _config.LastTaskList)
                File.Delete(closed.Info.TaskFile);
            _tasks.Remove(tab);
            _lists.Remove(tab);
            _realtime.Remove(id);
            _mini.RemoveItem(id);
            tab.Dispose();
            _tabs.RemoveTabAt(_tabs.TabPages.IndexOf(page));
            _ribbon.ActiveTab = _hometab;
            Finished(id);
            if (id == _runallcurrent)
            {
                _runallcurrent = null;
                RunNext();
            }
        }

        private void Started(string id)
        {
            if (!_running.Add(id))
                return;
            if (!Visible)
                _mini.Show();
            TaskInfo info = _taskpanel.GetTask(id).Info;
            if (info.EnableStartNotification)
                Notify(info, "Task " + info.Name + " started", "The task " + info.Name + " started at " + DateTime.Now + ".");
            TaskStart?.Invoke(id);
        }

        /// <summary>
        /// The task list shows the task's new result, the task's e-mail notices go out, and the
        /// scheduler hears of the finish.
        /// </summary>
        private void Finished(string id, bool error = false)
        {
            if (!_running.Remove(id))
                return;
            // After the events of the run's end, as a tab may not be closed from its own.
            if (!_exit)
                BeginInvoke((MethodInvoker)FollowList);
            _taskpanel.RefreshItems();
            _taskpanel.SaveTaskList();
            // A task removed from the list while it ran sends no notices.
            TaskInfo info = Listed(id) ?? new TaskInfo();
            string result = error ? "ended with an error" : "finished (" + info.State + ")";
            if (info.EnableEndNotification || (error && info.EnableErrorNotification))
                Notify(info, "Task " + info.Name + " " + result, "The task " + info.Name + " " + result + " at " + DateTime.Now + ".");
            if (info.EnableSummaryNotification)
                Notify(info, "Task " + info.Name + " summary", "The task " + info.Name + " " + result + ".\r\n\r\n"
                    + "Source: " + info.LeftFiles + " files, " + info.LeftFolders + " folders, " + info.LeftSize + " bytes.\r\n"
                    + "Target: " + info.RightFiles + " files, " + info.RightFolders + " folders, " + info.RightSize + " bytes.\r\n");
            TaskFinish?.Invoke(id);
            if (id == _runallcurrent)
            {
                _runallcurrent = null;
                RunNext();
            }
        }

        /// <summary>
        /// Sends a notice to the task's address through the e-mail settings, away from the
        /// window's thread; a mail that fails is logged.
        /// </summary>
        private void Notify(TaskInfo info, string subject, string body)
        {
            if (string.IsNullOrEmpty(info.Email))
                return;
            MailSettings settings = (MailSettings)_config.MailSettings.Clone();
            string to = info.Email;
            new System.Threading.Thread(() =>
            {
                try
                {
                    using (System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage(settings.address, to, subject, body))
                    using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(settings.server, settings.port))
                    {
                        client.Timeout = settings.timeout * 1000;
                        client.EnableSsl = settings.ssl;
                        if (settings.requireAuthentication)
                            client.Credentials = new System.Net.NetworkCredential(settings.username, settings.password);
                        client.Send(mail);
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleError(ex, "");
                }
            }) { IsBackground = true }.Start();
        }

        public bool GoToTab(string id)
        {
            RibbonTab tab = _pages.Keys.FirstOrDefault(t => ((IProcessTab)t).TaskID == id);
            if (tab == null)
                return false;
            _ribbon.ActiveTab = tab;
            return true;
        }

        public bool GoToHome()
        {
            _ribbon.ActiveTab = _hometab;
            return true;
        }

        public string GetTaskName(string id)
        {
            // A task removed from the list while its tab runs keeps the name its panel shows.
            return Listed(id)?.Name ?? _panels.Values.First(p => p.TaskID == id).TaskName;
        }

        /// <summary>The task's entry in the list, or null when the list no longer holds it.</summary>
        private TaskInfo Listed(string id)
        {
            return Enumerable.Range(0, _taskpanel.TaskCount()).Any(i => _taskpanel.GetTaskID(i) == id) ? _taskpanel.GetTask(id).Info : null;
        }

        /// <summary>
        /// Open tabs follow the list: an idle sync or backup tab takes its task as saved, and the
        /// tab of a task the list no longer holds is stopped and closed.
        /// </summary>
        private void FollowList()
        {
            foreach (RibbonTab tab in _pages.Keys.ToList())
            {
                TaskInfo listed = Listed(((IProcessTab)tab).TaskID);
                if (listed == null)
                    ((IProcessTab)tab).Kill();
                else if (_tasks.ContainsKey(tab))
                {
                    _lists[tab] = _config.LastTaskList;
                    if (!_panels[tab].Running)
                        _tasks[tab].Info = listed;
                }
            }
        }
        #endregion

        #region "Showing and closing"
        public new void Show()
        {
            _mini.Hide();
            base.Show();
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
        }

        /// <summary>Hides the window; the mini window shows the tasks that have a tab.</summary>
        private void HideToTray()
        {
            Hide();
            if (_pages.Count > 0)
                _mini.Show();
        }

        public bool EndSession(ref Message m)
        {
            return _base.EndSession(ref m);
        }

        /// <summary>
        /// Close(false) hides the window to the tray. Close(true) ends the program: with tasks
        /// running it asks first, then stops their tabs and saves the settings.
        /// </summary>
        public void Close(bool exit)
        {
            if (!exit)
            {
                HideToTray();
                return;
            }
            if (_running.Count > 0 && Interaction.MsgBox("Tasks are still running. Stop them and exit?", MsgBoxStyle.YesNo | MsgBoxStyle.Question, "Exit") != MsgBoxResult.Yes)
                return;
            _exit = true;
            SaveConfig();
            ClosingForm?.Invoke();
            foreach (IProcessTab tab in OpenTabs.ToList())
                tab.Kill();
            _mini.Close(true);
            base.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_exit && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                HideToTray();
                return;
            }
            base.OnFormClosing(e);
        }
        #endregion
    }
}
