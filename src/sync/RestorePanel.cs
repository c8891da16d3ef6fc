/*
 * Runs a restore wizard as a user control. The user picks a target connection on the first tab;
 * the selected backup is then analysed on a background thread and shown as a tree that fills in as
 * rows are expanded, each row carrying a RestoreControl; finally the chosen restore engine runs on
 * a second background thread. NextPage moves _state from SelectTarget to SelectBackup, which
 * starts analysis, and then calls Sync; FinishSync sets Done. Worker threads reach the UI only
 * through the Set helpers and Invoke, and the shared flags _running, _cancel, _error and _autosync
 * decide which IProcessPanel event ends each phase.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;
using TreeListNode = SynapticEffect.Forms.TreeListNode;

namespace sync
{
    [DesignerGenerated()]
    public partial class RestorePanel : UserControl, IProcessPanel
    {
        /// <summary>
        /// Parameterless delegate passed to Invoke so that SetTree and FinishSync run on the UI
        /// thread.
        /// </summary>
        public delegate void Callback();

        /// <summary>
        /// Wizard steps. _state starts at SelectTarget because an enum field defaults to 0, and
        /// only NextPage, Sync and FinishSync move it forward.
        /// </summary>
        public enum RestoreState
        {
            SelectTarget = 0,
            SelectBackup = 1,
            Backup = 2,
            Done = 3
        }

        /// <summary>
        /// Task being restored. SetTask must be called before NextPage, Analyse or Sync, since they
        /// read it without a null check.
        /// </summary>
        private Task _task;

        /// <summary>
        /// Position of the chosen backup in _backupinfo; Analyse uses it only for incremental
        /// tasks.
        /// </summary>
        private int _backupindex = 0;

        /// <summary>
        /// Backup list taken from the task; for incremental tasks its items supply the archive file
        /// names that Analyse opens.
        /// </summary>
        private PreviousBackupInfo _backupinfo;

        /// <summary>
        /// State read from the selected incremental archive, or null for every other method type;
        /// it is passed by reference to both the analyser and the incremental restorer.
        /// </summary>
        private BackupState _backupstate;

        /// <summary>
        /// Task ID cached by SetTask and passed with every phase event.
        /// </summary>
        private string _taskid;

        /// <summary>
        /// Totals filled by RecursiveCount before copying starts. _donebytes grows in
        /// CopyStatusChange and feeds both the total bar and the speed estimate in Timer1_Tick.
        /// </summary>
        private long _totalbytes;
        private long _totalfiles;
        private long _donebytes;
        private long _donefiles;

        /// <summary>
        /// Root tree row, built on the analysis thread and added to the view later by SetTree on
        /// the UI thread.
        /// </summary>
        private TreeListNode _rootlistnode;
        /// <summary>
        /// Row images keyed by "logo", "dir" or a file extension; a new list is built on every
        /// Convert.
        /// </summary>
        private ImageList _icons;

        private System.Threading.Thread _analysisthread;
        private System.Threading.Thread _syncthread;

        /// <summary>
        /// _running marks an analysis or restore in progress, _cancel a requested or forced stop,
        /// _error a failure, and _autosync that a restore should follow analysis directly.
        /// </summary>
        private bool _cancel;
        private bool _running;
        private bool _autosync;
        private bool _error;

        /// <summary>
        /// Set when Sync starts; Timer1_Tick measures elapsed time and speed from this moment.
        /// </summary>
        private DateTime _starttime;

        /// <summary>
        /// Connection picker dialog; TargetButton_Click disposes it and creates a new one before
        /// each use.
        /// </summary>
        private BrowserForm browser;


        private RestoreAnalyse __analyser;
        /// <summary>
        /// Accessors are synchronized, so the worker and UI threads see one consistent value. The
        /// setter detaches LeftStatusChange from the old analyser before attaching it to the new
        /// one, so a replaced analyser no longer writes to the file status label.
        /// </summary>
        private RestoreAnalyse _analyser {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return __analyser; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (__analyser != null)
                {
                    __analyser.LeftStatusChange -= LeftStatusChange;
                }
                __analyser = value;
                if (__analyser != null)
                {
                    __analyser.LeftStatusChange += LeftStatusChange;
                }
            }
        }


        private ISynchronize __sync;
        /// <summary>
        /// Same pattern as _analyser, for the restore engine: the copy progress and per-file status
        /// handlers follow whichever object is assigned here, including null.
        /// </summary>
        private ISynchronize _sync {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return __sync; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (__sync != null)
                {
                    __sync.CopyStatusChange -= CopyStatusChange;
                    __sync.StatusChange -= StatusChange;
                }
                __sync = value;
                if (__sync != null)
                {
                    __sync.CopyStatusChange += CopyStatusChange;
                    __sync.StatusChange += StatusChange;
                }
            }
        }

        /// <summary>
        /// Phase events carry _taskid; SetTree and FinishSync choose which event ends each run.
        /// </summary>
        public event IProcessPanel.AnalysisFinishedEventHandler AnalysisFinished;

        public event IProcessPanel.SyncFinishedEventHandler SyncFinished;

        public event IProcessPanel.CancelledEventHandler Cancelled;

        public event IProcessPanel.SyncStartedEventHandler SyncStarted;

        public event IProcessPanel.AnalysisStartedEventHandler AnalysisStarted;

        public event IProcessPanel.AnalysisTransitionEventHandler AnalysisTransition;

        public delegate void StateChangeEventHandler(RestoreState state);

        /// <summary>
        /// Raised only by NextPage, when it moves to SelectBackup.
        /// </summary>
        public event StateChangeEventHandler StateChange;

        public event IProcessPanel.SyncFileEventHandler SyncFile;

        public event IProcessPanel.SyncFileByNameEventHandler SyncFileByName;

        private RestoreState _state;


        public RestorePanel()
        {
            browser = new BrowserForm(false);

            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // Add any initialization after the InitializeComponent() call
            BackColor = Theme.ColorTable.PanelOverflowBackground;
            // This property and BackColor above go through the hiding setters below, which also
            // colour TabControl1, so both need InitializeComponent to have run first.
            ForeColor = Theme.ColorTable.PanelText;

            // Hides the elapsed and remaining labels and widens the total bar until a restore
            // starts.
            SyncGUI(false);
            // Forces a window handle to exist now, because worker threads call Invoke on this
            // control and Invoke needs a handle even if the panel has not been shown yet.
            if (!this.Created)
                this.CreateHandle();
        }

        /// <summary>
        /// In SelectBackup a new index re-runs analysis at once; Analyse only shows a message if a
        /// phase is already running. In SelectTarget the index is only stored for the later
        /// analysis. In Backup or Done it is ignored.
        /// </summary>
        public void SetBackupIndex(int index)
        {
            if (_state == RestoreState.SelectBackup)
            {
                _backupindex = index;
                Analyse();
            }
            else if (_state == RestoreState.SelectTarget)
            {
                _backupindex = index;
            }
        }

        public RestoreState State
        {
            get { return _state; }
        }

        /// <summary>
        /// From SelectTarget this requires at least one connection, switches to the backup tab,
        /// raises StateChange and starts analysis; from SelectBackup it starts the restore. In
        /// Backup or Done it does nothing.
        /// </summary>
        public void NextPage()
        {
            if (_state == RestoreState.SelectTarget)
            {
                if (_task.SourceCount == 0)
                {
                    Interaction.MsgBox("Please select a a location to restore your backup to.", MsgBoxStyle.Information, "Select target");
                    return;
                }
                TabControl1.SelectedTab = TabPageBackup;
                _state = RestoreState.SelectBackup;
                if (StateChange != null)
                {
                    StateChange(RestoreState.SelectBackup);
                }
                Analyse();
            }
            else if (_state == RestoreState.SelectBackup)
            {
                Sync();
            }
        }
        /// <summary>
        /// Backup list stored in the task's Info.Tag. When no tag is set, a fresh
        /// PreviousBackupInfo is built from the target hostname and the task's end time, so this
        /// property never returns null.
        /// </summary>
        public PreviousBackupInfo Backups
        {
            get
            {
                if (_task.Info.Tag == null)
                {
                    return new PreviousBackupInfo(0, _task.Target.Hostname, _task.Info.EndTime, null);
                }
                return (PreviousBackupInfo)_task.Info.Tag;
            }
        }
        public string TaskID
        {
            get { return _taskid; }
        }
        /// <summary>
        /// Empty string until a task has been set.
        /// </summary>
        public string TaskName
        {
            get
            {
                if (_task == null)
                    return "";
                return _task.Name;
            }
        }
        /// <summary>
        /// Binds the panel to a task. It caches the task ID, reads the backup list, starts from
        /// that list's own Index and refills the target list.
        /// </summary>
        public void SetTask(ref Task task)
        {
            _task = task;
            _taskid = task.Info.TaskID;
            // Backups gives a single entry when the task holds no backup info.
            _backupinfo = Backups;
            if (_backupinfo != null)
            {
                _backupindex = _backupinfo.Index;
            }
            else
            {
                _backupindex = 0;
            }
            setInfo();
        }

        /// <summary>
        /// Acts only while a phase is running and no cancel is already pending. It sets _cancel and
        /// asks both the analyser and the restorer to stop; the worker threads see the flag and
        /// finish through SetTree or FinishSync.
        /// </summary>
        public void Cancel()
        {
            if (_running & !_cancel)
            {
                _cancel = true;
                if (_analyser != null)
                    _analyser.Cancel();
                if (_sync != null)
                    _sync.Cancel();
            }
        }

        /// <summary>
        /// Starts analysis on a background thread unless a phase is already running. Before the
        /// worker starts it resets the flags, raises AnalysisStarted, shows a marquee bar and
        /// clears the tree.
        /// </summary>
        public void Analyse(bool autosync=false)
        {
            if (!_running)
            {
                SyncGUI(false);
                _cancel = false;
                _autosync = autosync;
                _running = true;
                _error = false;
                if (AnalysisStarted != null)
                {
                    AnalysisStarted(_taskid);
                }
                TotalProgressBar.Style = ProgressBarStyle.Marquee;
                TotalProgressBar.Value = 0;
                TotalProgressLabel.Text = "Total Status: Analysing source file structures";
                LeftProgressLabel.Text = "File Status: Connecting to file structure";
                // Pumps pending messages so the new labels and marquee are painted before the
                // synchronous work below.
                Application.DoEvents();
                // The old analyser is disposed first; assigning the new one below then unhooks the
                // old one's status event through the property setter.
                if (_analyser != null)
                    _analyser.Dispose();
                treeListView1.Nodes.Clear();
                treeListView1.Refresh();

                // Incremental restores read the state stored in the chosen backup archive, opened
                // as a zip connection at "/" using the target's username, password and root.
                if (_task.MethodType == TaskInfo.TaskMethod.BackupIncremental)
                {
                    PreviousBackupInfo.Item backup = _backupinfo.GetBackupItem(_backupindex);
                    ConnectionInfo conn = _task.Target;
                    ZipConnection conn2 = new ZipConnection(backup.filename, "/", conn.Username, conn.Password, conn.Root);
                    conn = null;
                    _backupstate = conn2.GetBackupState();
                }
                else
                {
                    _backupstate = null;
                }

                // The analyser receives these two fields by reference, so it works on the same
                // task and backup state that Sync later hands to the restorer.
                _analyser = new RestoreAnalyse(ref _task, ref _backupstate);
                _analysisthread = new System.Threading.Thread(RunAnalysis);
                // A background thread does not keep the process alive when the application exits.
                _analysisthread.IsBackground = true;
                _analysisthread.Priority = System.Threading.ThreadPriority.BelowNormal;
                _analysisthread.Start();
            }
            else
            {
                Interaction.MsgBox("Process already running", MsgBoxStyle.Exclamation);
            }
        }
        /// <summary>
        /// Worker body for analysis. A false result from Analyse counts as an error and forces
        /// _cancel. Otherwise the analysed tree is converted into list rows here, off the UI
        /// thread, and written back to _task.Tree because Convert takes it by reference. Invoke
        /// then blocks this thread until SetTree has run on the UI thread.
        /// </summary>
        private void RunAnalysis()
        {
            _error = !_analyser.Analyse();
            if (_error)
                _cancel = true;
            SetTotalStatus("Total Status: Comparing source file structures");
            if (!_cancel)
            {
                SyncNode node = _task.Tree;
                _rootlistnode = Convert(ref node);
                _task.Tree = node;
            }
            Callback d = SetTree;
            Invoke(d);
        }
        /// <summary>
        /// Ends the analysis phase on the UI thread, re-invoking itself when called from another
        /// thread. It shows the tree only when nothing cancelled or failed, picks the status text
        /// and raises the matching event.
        /// </summary>
        private void SetTree()
        {
            if (treeListView1.InvokeRequired)
            {
                Callback d = SetTree;
                Invoke(d);
            }
            else
            {
                // & evaluates every operand; all three conditions must be false for the tree to be
                // shown.
                if (!_analyser.Cancelled & !_error & !_cancel)
                {
                    treeListView1.Nodes.Add(_rootlistnode);
                    treeListView1.SmallImageList = _icons;
                    _rootlistnode.Expand();
                    treeListView1.AdjustScrollbars();
                    treeListView1.Invalidate();
                    treeListView1.Refresh();
                    TotalProgressLabel.Text = "Total Status: Analysis Complete";
                }
                else if (!_error)
                {
                    TotalProgressLabel.Text = "Total Status: Analysis Cancelled";
                }
                else if (_analyser.LostConnection)
                {
                    TotalProgressLabel.Text = "Total Status: Analysis Cancelled Due To Error - Lost Connection";
                }
                else
                {
                    TotalProgressLabel.Text = "Total Status: Analysis Cancelled Due To Error";
                }

                // The needed size is the tree's NeedRight total formatted by GetSize, shown only
                // when the analyser was not cancelled and no error occurred.
                if (!_analyser.Cancelled & !_error)
                {
                    LeftProgressLabel.Text = "File Status: " + GetSize(_task.Tree.NeedRight) + " needed";
                }
                else
                {
                    LeftProgressLabel.Text = "File Status: ";
                }
                TotalProgressBar.Style = ProgressBarStyle.Blocks;

                // With autosync, AnalysisFinished fires and _running is cleared before Sync,
                // because Sync refuses to start while _running is set. A cancel or error instead
                // raises Cancelled, whose second argument is true for a user cancel and false for
                // an error.
                if (_autosync & !_cancel)
                {
                    if (AnalysisFinished != null)
                    {
                        AnalysisFinished(_taskid);
                    }
                    _running = false;
                    Sync();
                }
                else if (_cancel)
                {
                    _running = false;
                    if (Cancelled != null)
                    {
                        Cancelled(_taskid, !_error);
                    }
                }
                else if (!_autosync)
                {
                    _running = false;
                    if (AnalysisFinished != null)
                    {
                        AnalysisFinished(_taskid);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a readable size with one decimal, moving to the next unit at 500 of the smaller
        /// one. For example 1536 gives "1.5 KBytes", and 600000 is about 0.57 MiB and gives "0.6
        /// MBytes". Negative values show as 0 Bytes.
        /// </summary>
        private string GetSize(long bytes)
        {
            if (bytes < 0)
            {
                return "0 Bytes";
            }
            if (bytes < 500)
            {
                return bytes.ToString() + " Bytes";
            }
            else if (bytes < 512000)
            {
                double kbytes = bytes / 1024.0;
                return kbytes.ToString("##0.0") + " KBytes";
            }
            else if (bytes < 524288000L)
            {
                double mbytes = bytes / 1048576.0;
                return mbytes.ToString("##0.0") + " MBytes";
            }
            else
            {
                double gbytes = bytes / 1073741824.0;
                return gbytes.ToString("####0.0") + " GBytes";
            }
        }

        public delegate void StringCallback(string value);

        /// <summary>
        /// Sets the total status label from any thread by re-invoking itself on the UI thread. Any
        /// exception, such as one from Invoke once the control is gone, is swallowed through the VB
        /// project error calls.
        /// </summary>
        private void SetTotalStatus(string value)
        {
            try
            {
                if (TotalProgressLabel.InvokeRequired)
                {
                    Invoke(new StringCallback(this.SetTotalStatus), value);
                }
                else
                {
                    TotalProgressLabel.Text = value;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                ProjectData.ClearProjectError();
            }

        }
        /// <summary>
        /// Builds the root row: the size, an empty date, then a RestoreControl for the action
        /// column. Only this root control receives the status icon list and the NeedChange
        /// callback. _icons is rebuilt here with the logo and folder images, then only the root's
        /// direct children are converted, and deeper levels are filled on expand. Last, KeepOld is
        /// copied from the task's SavePrevious option and the node is initialised.
        /// </summary>
        private TreeListNode Convert(ref SyncNode node)
        {
            // Status icons for the RestoreControl, kept apart from _icons, which holds the row
            // images.
            ImageList icons = AddIcons(new Size(16, 16));

            _icons = new ImageList();
            _icons.ImageSize = new Size(16, 16);
            _icons.ColorDepth = ColorDepth.Depth32Bit;

            TreeListNode newitem = new TreeListNode();
            newitem.Text = "Restore Job";
            if (node.rightexists)
            {
                newitem.SubItems.Add(FormatSize(node[false]));
                newitem.SubItems.Add("");
            }
            else
            {
                newitem.SubItems.Add("-");
                newitem.SubItems.Add("");
            }
            // Copied into locals because the RestoreControl constructor takes its arguments by
            // reference.
            Control listcontrol = treeListView1;
            RestoreControl.NeedCallback needcallback = NeedChange;
            RestoreControl rec = new RestoreControl(ref node, ref newitem, ref listcontrol, icons, ref needcallback);
            newitem.SubItems.Add(rec);

            Bitmap nextico = new Bitmap(sync.My.Resources.Resources.logo.ToBitmap(), _icons.ImageSize);
            _icons.Images.Add("logo", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.folder16.ToBitmap(), _icons.ImageSize);
            _icons.Images.Add("dir", nextico);
            newitem.ImageIndex = _icons.Images.IndexOfKey("logo");

            SingleConvert(ref node, ref newitem);
            node.KeepOld = _task.AdvancedOptions.SavePrevious;
            node.Initialise();
            return newitem;
        }
        /// <summary>
        /// Called by the root RestoreControl with the new needed byte count. It is ignored while a
        /// phase runs, so the live status text is not replaced.
        /// </summary>
        private void NeedChange(long right)
        {
            if (!_running)
                SetLeftStatus("File Status: " + GetSize(right) + " needed");
        }
        /// <summary>
        /// Adds one level of rows under treeroot: folders first, then files, after sorting with the
        /// task's case rule. A folder with any children gets a single "!PH!" placeholder row so the
        /// view shows an expander. With update set, each new RestoreControl refreshes its state.
        /// Returns early once _cancel is set, leaving the level partly filled.
        /// </summary>
        private void SingleConvert(ref SyncNode root, ref TreeListNode treeroot, bool update = false)
        {
            root.Sort(_task.CaseSensitive);
            foreach (ISyncNode n in root.childfolders)
            {
                SyncNode node = (SyncNode)n;
                if (_cancel)
                    return;

                TreeListNode newitem = new TreeListNode();
                newitem.Text = node.displayname;
                if (node.leftexists)
                {
                    newitem.SubItems.Add(FormatSize(node[false]));
                    newitem.SubItems.Add(node.leftdate.ToString());
                }
                else
                {
                    newitem.SubItems.Add("-");
                    newitem.SubItems.Add("-");
                }
                Control listcontrol = treeListView1;
                RestoreControl rc = new RestoreControl(ref node, ref newitem, ref listcontrol);
                if (update)
                    rc.Update();
                newitem.SubItems.Add(rc);
                newitem.ImageIndex = _icons.Images.IndexOfKey("dir");
                treeroot.Nodes.Add(newitem);
                if ((node.childfiles.Count > 0) | (node.childfolders.Count > 0))
                {
                    TreeListNode dummy = new TreeListNode();
                    dummy.Text = "!PH!";
                    newitem.Nodes.Add(dummy);
                }
            }
            foreach (ISyncNode n in root.childfiles)
            {
                SyncNode node = (SyncNode)n;
                if (_cancel)
                    return;

                TreeListNode newitem = new TreeListNode();
                newitem.Text = node.displayname;
                if (node.leftexists)
                {
                    newitem.SubItems.Add(FormatSize(node[false]));
                    newitem.SubItems.Add(node.leftdate.ToString());
                }
                else
                {
                    newitem.SubItems.Add("-");
                    newitem.SubItems.Add("-");
                }
                Control listcontrol = treeListView1;
                RestoreControl rc = new RestoreControl(ref node, ref newitem, ref listcontrol);
                if (update)
                    rc.Update();
                newitem.SubItems.Add(rc);

                // Icons are cached per extension key: "report.pdf" uses ".pdf", and a name with no
                // dot uses " ". Each distinct extension is therefore looked up only once per
                // _icons list.
                int lastdot = node.displayname.LastIndexOf(".");
                string ext;
                if (lastdot < 0)
                {
                    ext = " ";
                }
                else
                {
                    ext = node.displayname.Substring(lastdot);
                }
                int iconindex = _icons.Images.IndexOfKey(ext);
                if (iconindex == -1)
                {
                    Bitmap nextico = GetIconForFileType(ext, _icons.ImageSize);
                    _icons.Images.Add(ext, nextico);
                    newitem.ImageIndex = _icons.Images.IndexOfKey(ext);
                }
                else
                {
                    newitem.ImageIndex = iconindex;
                }



                treeroot.Nodes.Add(newitem);
            }
        }
        /// <summary>
        /// Converts a whole subtree at once, recursing into every folder without placeholders; the
        /// rows it builds match those from SingleConvert.
        /// </summary>
        private void RecursiveConvert(ref SyncNode root, ref TreeListNode treeroot)
        {
            root.Sort(_task.CaseSensitive);
            foreach (ISyncNode n in root.childfolders)
            {
                SyncNode node = (SyncNode)n;
                if (_cancel)
                    return;

                TreeListNode newitem = new TreeListNode();
                newitem.Text = node.displayname;
                if (node.leftexists)
                {
                    newitem.SubItems.Add(FormatSize(node[false]));
                    newitem.SubItems.Add(node.leftdate.ToString());
                }
                else
                {
                    newitem.SubItems.Add("-");
                    newitem.SubItems.Add("-");
                }
                Control listcontrol = treeListView1;
                RestoreControl rc = new RestoreControl(ref node, ref newitem, ref listcontrol);
                newitem.SubItems.Add(rc);
                newitem.ImageIndex = _icons.Images.IndexOfKey("dir");
                treeroot.Nodes.Add(newitem);
                RecursiveConvert(ref node, ref newitem);
            }
            foreach (ISyncNode n in root.childfiles)
            {
                SyncNode node = (SyncNode)n;
                if (_cancel)
                    return;

                TreeListNode newitem = new TreeListNode();
                newitem.Text = node.displayname;
                if (node.leftexists)
                {
                    newitem.SubItems.Add(FormatSize(node[false]));
                    newitem.SubItems.Add(node.leftdate.ToString());
                }
                else
                {
                    newitem.SubItems.Add("-");
                    newitem.SubItems.Add("-");
                }

                Control listcontrol = treeListView1;
                RestoreControl rc = new RestoreControl(ref node, ref newitem, ref listcontrol);
                newitem.SubItems.Add(rc);

                int lastdot = node.displayname.LastIndexOf(".");
                string ext;
                if (lastdot < 0)
                {
                    ext = " ";
                }
                else
                {
                    ext = node.displayname.Substring(lastdot);
                }
                int iconindex = _icons.Images.IndexOfKey(ext);
                if (iconindex == -1)
                {
                    Bitmap nextico = GetIconForFileType(ext, _icons.ImageSize);
                    _icons.Images.Add(ext, nextico);
                    newitem.ImageIndex = _icons.Images.IndexOfKey(ext);
                }
                else
                {
                    newitem.ImageIndex = iconindex;
                }


                treeroot.Nodes.Add(newitem);
            }
        }
        /// <summary>
        /// Groups digits with the current culture's separator, e.g. 1234567 gives "1,234,567"; the
        /// two zero placeholders pad small values, so 5 shows as "05".
        /// </summary>
        private string FormatSize(long size)
        {
            return String.Format("{0:0,0}", size);
        }
        /// <summary>
        /// Random name of lowercase letters and digits, used for temp files in GetIconForFileType.
        /// A count of 1 or less gives an empty string.
        /// </summary>
        private string GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1)
                return "";
            string result = "";
            Random random = new Random();
            char[] chars = "abcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();
            for (int i = 0; i <= NumberOfChars; i++)
            {
                result = result + Conversions.ToString(chars[random.Next(0, 34)]);
            }
            return result;
        }
        /// <summary>
        /// Loads the green, grey and plain conflict status images at the given size, each keyed by
        /// its resource name.
        /// </summary>
        private ImageList AddIcons(Size size)
        {
            ImageList icons = new ImageList();
            icons.ImageSize = size;
            icons.ColorDepth = ColorDepth.Depth32Bit;

            Bitmap nextico = new Bitmap(sync.My.Resources.Resources.conflict_green.ToBitmap(), size);
            icons.Images.Add("conflict_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.equal_green.ToBitmap(), size);
            icons.Images.Add("equal_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.fileleft_green.ToBitmap(), size);
            icons.Images.Add("fileleft_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.fileright_green.ToBitmap(), size);
            icons.Images.Add("fileright_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.folderleft_green.ToBitmap(), size);
            icons.Images.Add("folderleft_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.folderright_green.ToBitmap(), size);
            icons.Images.Add("folderright_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.pause_green.ToBitmap(), size);
            icons.Images.Add("pause_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.processleft_green.ToBitmap(), size);
            icons.Images.Add("processleft_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.processright_green.ToBitmap(), size);
            icons.Images.Add("processright_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.skip_green.ToBitmap(), size);
            icons.Images.Add("skip_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.tick_green.ToBitmap(), size);
            icons.Images.Add("tick_green", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.conflict_grey.ToBitmap(), size);
            icons.Images.Add("conflict_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.equal_grey.ToBitmap(), size);
            icons.Images.Add("equal_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.fileleft_grey.ToBitmap(), size);
            icons.Images.Add("fileleft_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.fileright_grey.ToBitmap(), size);
            icons.Images.Add("fileright_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.folderleft_grey.ToBitmap(), size);
            icons.Images.Add("folderleft_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.folderright_grey.ToBitmap(), size);
            icons.Images.Add("folderright_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.pause_grey.ToBitmap(), size);
            icons.Images.Add("pause_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.processleft_grey.ToBitmap(), size);
            icons.Images.Add("processleft_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.processright_grey.ToBitmap(), size);
            icons.Images.Add("processright_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.skip_grey.ToBitmap(), size);
            icons.Images.Add("skip_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.tick_grey.ToBitmap(), size);
            icons.Images.Add("tick_grey", nextico);
            nextico = new Bitmap(sync.My.Resources.Resources.conflict.ToBitmap(), size);
            icons.Images.Add("conflict", nextico);

            return icons;
        }
        /// <summary>
        /// Same pattern as SetTotalStatus, applied to the file status label.
        /// </summary>
        private void SetLeftStatus(string value)
        {
            try
            {
                if (LeftProgressLabel.InvokeRequired)
                {
                    Invoke(new StringCallback(this.SetLeftStatus), value);
                }
                else
                {
                    LeftProgressLabel.Text = value;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                ProjectData.ClearProjectError();
            }

        }

        /// <summary>
        /// Handler for the analyser's LeftStatusChange event. It can run on the analysis thread, so
        /// it goes through SetLeftStatus.
        /// </summary>
        private void LeftStatusChange(string status)
        {
            SetLeftStatus("File Status: " + status);
        }

        /// <summary>
        /// Icon the shell associates with the file, scaled to the requested size.
        /// </summary>
        private Bitmap GetIconFromFile(string FilePath, Size size)
        {
            Icon newico = Icon.ExtractAssociatedIcon(FilePath);
            Bitmap result = new Bitmap(newico.ToBitmap(), size);
            return result;
        }

        /// <summary>
        /// Gets the icon for an extension by creating an empty temp file with a random name and
        /// that extension, reading its associated icon, then deleting the file. A failed delete is
        /// ignored and leaves the file behind.
        /// </summary>
        private Bitmap GetIconForFileType(string FileExt, Size size)
        {
            string fileName = My.MyProject.Computer.FileSystem.SpecialDirectories.Temp + System.IO.Path.DirectorySeparatorChar + GetRandomString(10) + FileExt;
            while (My.MyProject.Computer.FileSystem.FileExists(fileName))
                fileName = My.MyProject.Computer.FileSystem.SpecialDirectories.Temp + System.IO.Path.DirectorySeparatorChar + GetRandomString(10) + FileExt;
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fs.Close();
            Bitmap result = GetIconFromFile(fileName, size);
            try
            {
                My.MyProject.Computer.FileSystem.DeleteFile(fileName);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        #region "Part 12"
        /// <summary>
        /// Starts the restore on a background thread, but only after a successful analysis and
        /// while nothing else runs. It records the start time for Timer1_Tick, shows the timer
        /// labels, and raises SyncStarted, or AnalysisTransition when called from an automatic
        /// analysis.
        /// </summary>
        public void Sync()
        {
            if (!_running & !_cancel & !_error)
            {
                _starttime = DateAndTime.Now;
                SyncGUI(true);
                _running = true;
                _cancel = false;
                if (!_autosync)
                {
                    if (SyncStarted != null)
                    {
                        SyncStarted(_taskid);
                    }
                }
                else
                {
                    if (AnalysisTransition != null)
                    {
                        AnalysisTransition(_taskid);
                    }
                }


                _state = RestoreState.Backup;
                TotalProgressLabel.Text = "Total Status: Restoring files.";
                LeftProgressLabel.Text = "Status: ";
                TotalProgressBar.Style = ProgressBarStyle.Blocks;
                Application.DoEvents();

                // Chooses the restorer by method type; any method other than BackupCopy or
                // BackupIncremental is handled as a zip restore. If the zip password check fails,
                // _cancel is set, so RunSync skips copying and the run ends as cancelled.
                if (_task.MethodType == TaskInfo.TaskMethod.BackupCopy)
                {
                    _sync = new BackupRestore(ref _task, false);
                }
                else if (_task.MethodType == TaskInfo.TaskMethod.BackupIncremental)
                {
                    // The incremental restorer reuses the backup state read by Analyse and the
                    // same backup list.
                    _sync = new IncrementalRestore(ref _task, ref _backupstate, ref _backupinfo);
                }
                else
                {
                    ZipRestore zip = new ZipRestore(ref _task);
                    if (!zip.checkPassword())
                    {
                        _cancel = true;
                    }
                    _sync = zip;
                }

                _syncthread = new System.Threading.Thread(RunSync);
                _syncthread.IsBackground = true;
                _syncthread.Priority = System.Threading.ThreadPriority.BelowNormal;
                _syncthread.Start();
            }
            else if (_cancel | _error)
            {
                Interaction.MsgBox("Please analyse your files before starting a restore.", MsgBoxStyle.Exclamation);
            }
            else
            {
                Interaction.MsgBox("Process already running", MsgBoxStyle.Exclamation);
            }
        }
        /// <summary>
        /// Worker body for the restore. RecursiveCount sets the totals the progress bars use, then
        /// the engine's Sync result is stored in _error, so true marks a failure. Whatever the
        /// outcome, the file bar then resets to 0 and the total bar fills to 100. The status text
        /// reports an error, a cancel or completion, and Invoke hands control to FinishSync.
        /// </summary>
        private void RunSync()
        {
            _donebytes = 0;
            _donefiles = 0;
            _totalbytes = 0;
            _totalfiles = 0;
            if (!(_cancel | _error))
            {
                SyncNode node = _task.Tree;
                RecursiveCount(ref node);
                _task.Tree = node;
                _error = _sync.Sync(false);
            }
            if (_error)
                _cancel = true;
            SetProgress(0);
            SetTotalProgress(100);
            SetLeftStatus("Status:");
            if (_error)
            {
                if (_sync.LostConnection)
                {
                    SetTotalStatus("Total Status: Restore Cancelled Due To Error - Lost Connection");
                }
                else
                {
                    SetTotalStatus("Total Status: Restore Cancelled Due To Error");
                }
            }
            else if (_cancel)
            {
                SetTotalStatus("Total Status: Restore Cancelled");
            }
            else
            {
                SetTotalStatus("Total Status: Complete");
            }
            Callback d = FinishSync;
            Invoke(d);
        }

        /// <summary>
        /// Ends the restore on the UI thread. It clears _running, sets Done, raises Cancelled (true
        /// for a user cancel, false for an error) or SyncFinished, and stops the timer display.
        /// </summary>
        public void FinishSync()
        {
            if (InvokeRequired)
            {
                Callback d = FinishSync;
                Invoke(d);
            }
            else
            {
                _running = false;
                _state = RestoreState.Done;
                if (_cancel)
                {
                    if (Cancelled != null)
                    {
                        Cancelled(_taskid, !_error);
                    }
                }
                else
                {
                    if (SyncFinished != null)
                    {
                        SyncFinished(_taskid);
                    }
                }
                SyncGUI(false);
            }
        }

        /// <summary>
        /// Copy progress from the restorer. The file bar shows bytesdone out of bytestotal, e.g.
        /// 250 of 1000 gives 25. newbytes is added to _donebytes and shown against _totalbytes. A
        /// zero total leaves the file bar at 0 and the total bar unchanged, so nothing is divided
        /// by zero.
        /// </summary>
        private void CopyStatusChange(long bytesdone, long bytestotal, long newbytes)
        {
            if ((bytestotal > 0))
            {
                SetProgress(System.Convert.ToInt32(Math.Round(bytesdone / (double)bytestotal * 100)));
            }
            else
            {
                SetProgress(0);
            }
            _donebytes += newbytes;
            if ((_totalbytes > 0))
            {
                SetTotalProgress(System.Convert.ToInt32(Math.Round(_donebytes / (double)_totalbytes * 100)));
            }
        }

        /// <summary>
        /// Only copies in either direction and volume shadow creation update the status label; all
        /// other actions are ignored.
        /// </summary>
        public void StatusChange(FileInformation file, ISyncNode.SyncAction action)
        {
            if ((action == ISyncNode.SyncAction.MoveLeft) | (action == ISyncNode.SyncAction.MoveRight))
            {
                SetLeftStatus("Status: Copying " + file.Filename);
            }
            else if (action == ISyncNode.SyncAction.MakeVSS)
            {
                SetLeftStatus("Status: Creating volume shadow for " + file.Filename);
            }
        }

        /// <summary>
        /// Adds up what the restore will copy. Files marked MoveLeft count their right-side size,
        /// MoveRight files count node[false], and folders and other actions add nothing. Once
        /// _cancel is set, no further folders are entered.
        /// </summary>
        private void RecursiveCount(ref SyncNode root)
        {
            foreach (ISyncNode n in root.childfolders)
            {
                SyncNode node = (SyncNode)n;
                if (!_cancel)
                    RecursiveCount(ref node);
            }
            foreach (ISyncNode n in root.childfiles)
            {
                SyncNode node = (SyncNode)n;
                if (node.action == ISyncNode.SyncAction.MoveLeft)
                {
                    _totalbytes += node.get_rightfilesize(false);
                    _totalfiles += 1;
                }
                else if (node.action == ISyncNode.SyncAction.MoveRight)
                {
                    _totalbytes += node[false];
                    _totalfiles += 1;
                }
            }
        }
        #endregion

        public delegate void IntegerCallback(int value);

        /// <summary>
        /// Sets the file bar from any thread by re-invoking itself on the UI thread; exceptions are
        /// swallowed.
        /// </summary>
        private void SetProgress(int value)
        {
            try
            {
                if (FileProgressBar.InvokeRequired)
                {
                    Invoke(new IntegerCallback(this.SetProgress), value);
                }
                else
                {
                    FileProgressBar.Value = value;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                ProjectData.ClearProjectError();
            }

        }
        /// <summary>
        /// Same as SetProgress, applied to the total bar.
        /// </summary>
        private void SetTotalProgress(int value)
        {
            try
            {
                if (TotalProgressBar.InvokeRequired)
                {
                    Invoke(new IntegerCallback(this.SetTotalProgress), value);
                }
                else
                {
                    TotalProgressBar.Value = value;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                ProjectData.ClearProjectError();
            }

        }


        public bool Running
        {
            get { return _running; }
        }

        /// <summary>
        /// Also colours TabControl1, so this must not be set before InitializeComponent creates it.
        /// </summary>
        public new Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                TabControl1.BackColor = value;
            }
        }

        /// <summary>
        /// This hiding property and those below pass values unchanged to the base control.
        /// </summary>
        public new DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        public new Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                TabControl1.ForeColor = value;
            }
        }

        public new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        public new Padding Margin
        {
            get { return base.Margin; }
            set { base.Margin = value; }
        }

        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        public new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        public new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }





        /// <summary>
        /// Replaces the selected connection with the first one picked in a newly created browser
        /// dialog. If CheckConnections rejects the result, the previous connection is restored and
        /// a warning is shown; after OK the list is refreshed either way. Exactly one row must be
        /// selected.
        /// </summary>
        private void TargetButton_Click(object sender, EventArgs e)
        {
            if (SourceListView.SelectedItems.Count == 1)
            {
                browser.Dispose();
                browser = new BrowserForm(false);
                if (browser.ShowDialog() == DialogResult.OK)
                {
                    ConnectionInfo info = _task[SourceListView.SelectedIndices[0]];
                    _task[SourceListView.SelectedIndices[0]] = browser.Connections[0];
                    if (!CheckConnections())
                    {
                        _task[SourceListView.SelectedIndices[0]] = info;
                        Interaction.MsgBox("The connections interfere with each other.\r\nPlease ensure you have not selected the same or sub directory for source and target.", MsgBoxStyle.Exclamation, "Connection Conflict");
                    }
                    setInfo();
                    TargetGroupBox.Refresh();
                }
            }
            else
            {
                Interaction.MsgBox("Please select an entry to change.", MsgBoxStyle.Information, "Select entry");
            }

        }
        /// <summary>
        /// Refills the list with every task connection, labelled "(0)", "(1)" and so on. Each
        /// connection is written back because GetListViewItem takes it by reference.
        /// </summary>
        private void setInfo()
        {
            SourceListView.Items.Clear();
            int n = _task.SourceCount - 1;
            for (int i = 0; i <= n; i++)
            {
                ConnectionInfo info = _task[i];
                ListViewItem item = GetListViewItem(ref info, ("(" + Conversions.ToString(i)) + ")");
                _task[i] = info;
                SourceListView.Items.Add(item);
            }
        }
        /// <summary>
        /// Subitems follow the list headers: type, host, directory, username. A Local connection
        /// shows this machine's name as host and its display name as directory; any other
        /// connection shows its display name as host and its root as directory.
        /// </summary>
        private ListViewItem GetListViewItem(ref ConnectionInfo info, string name)
        {
            ListViewItem item = new ListViewItem();
            item.Text = name;
            switch (info.Type)
            {
                case IConnection.ConnectionType.FTP:
                    item.SubItems.Add("FTP");
                    break;
                case IConnection.ConnectionType.Local:
                    item.SubItems.Add("Local");
                    break;
                case IConnection.ConnectionType.Mobile:
                    item.SubItems.Add("Mobile");
                    break;
                case IConnection.ConnectionType.Network:
                    item.SubItems.Add("Network");
                    break;
                case IConnection.ConnectionType.SFTP:
                    item.SubItems.Add("SFTP");
                    break;
                case IConnection.ConnectionType.Removable:
                    item.SubItems.Add("Removable");
                    break;
                case IConnection.ConnectionType.Zip:
                    item.SubItems.Add("Zip");
                    break;
            }
            if (info.Type == IConnection.ConnectionType.Local)
            {
                item.SubItems.Add(Environment.MachineName);
                item.SubItems.Add(info.Displayname);
            }
            else
            {
                item.SubItems.Add(info.Displayname);
                item.SubItems.Add(info.Root);
            }
            item.SubItems.Add(info.Username);

            return item;
        }
        private bool CheckConnections_old()
        {
            int n = _task.SourceCount - 1;
            for (int i = 0; i <= n; i++)
            {
                if (!(_task[i] == null) && !(_task.Target == null) && _task[i].Type == _task.Target.Type)
                {
                    if (Operators.CompareString(_task[i].Hostname, _task.Target.Hostname, false) == 0)
                    {
                        if (Operators.CompareString(_task[i].Root, _task.Target.Root, false) == 0)
                        {
                            return false;
                        }
                        else if (_task[i].Root.StartsWith(_task.Target.Root + _task.Target.DirectorySeperator))
                        {
                            return false;
                        }
                        else if (_task.Target.Root.StartsWith(_task[i].Root + _task[i].DirectorySeperator))
                        {
                            return false;
                        }
                    }
                    if (_task[i].Type == IConnection.ConnectionType.Local)
                    {
                        if (_task[i].Hostname.StartsWith(_task.Target.Hostname + _task.Target.DirectorySeperator))
                        {
                            return false;
                        }
                        else if (_task.Target.Hostname.StartsWith(_task[i].Hostname + _task[i].DirectorySeperator))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when a task connection of the same type as the target overlaps it. When
        /// the hostnames match (compared case-sensitively), equal roots conflict, and so does a
        /// connection root nested under the target root, e.g. target "/data" and connection
        /// "/data/sub" with "/" as separator. Local connections also compare their hostname paths
        /// the same way.
        /// </summary>
        private bool CheckConnections()
        {
            int n = _task.SourceCount - 1;
            for (int i = 0; i <= n; i++)
            {
                if (!(_task[i] == null) && !(_task.Target == null) && _task[i].Type == _task.Target.Type)
                {
                    if (Operators.CompareString(_task[i].Hostname, _task.Target.Hostname, false) == 0)
                    {
                        if (Operators.CompareString(_task[i].Root, _task.Target.Root, false) == 0)
                        {
                            return false;
                        }
                        else if (_task[i].Root.StartsWith(_task.Target.Root + _task.Target.DirectorySeperator))
                        {
                            return false;
                        }
                        else if (_task.Target.Root.StartsWith(_task[i].Root + _task[i].DirectorySeperator))
                        {
                            string path = _task.Target.Root.Substring(_task[i].Root.Length);
                            if (!path.EndsWith(_task.Target.DirectorySeperator))
                                path = path + _task.Target.DirectorySeperator;
                            if (!path.StartsWith(_task.Target.DirectorySeperator))
                                path = _task.Target.DirectorySeperator + path;
                            foreach (string item in _task[i].Include)
                            {
                                if (item.StartsWith(path))
                                {
                                    return false;
                                }
                            }
                            return false;
                        }
                    }
                    if (_task[i].Type == IConnection.ConnectionType.Local)
                    {
                        if (_task[i].Hostname.StartsWith(_task.Target.Hostname + _task.Target.DirectorySeperator))
                        {
                            return false;
                        }
                        else if (_task.Target.Hostname.StartsWith(_task[i].Hostname + _task[i].DirectorySeperator))
                        {
                            // Relative path of the target under the connection, with a separator
                            // at both ends: connection "C:\a" and target "C:\a\b" give "\b\". A
                            // conflict is reported only if an included path starts with it.
                            string path = _task.Target.Hostname.Substring(_task[i].Hostname.Length);
                            if (!path.EndsWith(_task.Target.DirectorySeperator))
                                path = path + _task.Target.DirectorySeperator;
                            if (!path.StartsWith(_task.Target.DirectorySeperator))
                                path = _task.Target.DirectorySeperator + path;
                            foreach (string item in _task[i].Include)
                            {
                                if (item.StartsWith(path))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Exposes Visible under this spelling.
        /// </summary>
        public bool Visable
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }
        /// <summary>
        /// Restore tasks offer no re-analysis, so this always throws.
        /// </summary>
        public void ReAnalyse(bool autosync = false)
        {
            throw new Exception("Reanalyse not supported for restore tasks");
        }

        #region TreeList Items

        /// <summary>
        /// Context menu "Restore". Every row built by Convert and SingleConvert holds its
        /// RestoreControl in sub-item 2, after size and date; the view is refreshed so the changed
        /// action repaints.
        /// </summary>
        private void MenuItem1_Click(object sender, EventArgs e)
        {
            TreeListNode item = treeListView1.SelectedNode;
            RestoreControl rec = (RestoreControl)item.SubItems[2].ItemControl;
            rec.ChangeState(RestoreControl.StateChanger.LeftToRight, true);
            treeListView1.Refresh();
        }

        private void MenuItem3_Click(object sender, EventArgs e)
        {
            TreeListNode item = treeListView1.SelectedNode;
            RestoreControl rec = (RestoreControl)item.SubItems[2].ItemControl;
            rec.ChangeState(RestoreControl.StateChanger.DoNotCopy, true);
            treeListView1.Refresh();
        }

        private void MenuItem4_Click(object sender, EventArgs e)
        {
            TreeListNode item = treeListView1.SelectedNode;
            RestoreControl rec = (RestoreControl)item.SubItems[2].ItemControl;
            rec.ChangeState(RestoreControl.StateChanger.AsRecommended, true);
            treeListView1.Refresh();
        }
        #endregion


        #region "progress bars"
        /// <summary>
        /// Showing narrows the total bar by 58 pixels to leave room for the elapsed time label on
        /// its right (855 wide gives the designer's 797), resets both labels and starts the
        /// one-second timer. Hiding widens the bar back and stops the timer. checked makes an
        /// overflow throw.
        /// </summary>
        private void SyncGUI(bool show)
        {
            if (show)
            {
                TotalProgressBar.Width = checked(TabPageBackup.Width - 58);
                TimeLabel.Visible = true;
                RemainingLabel.Visible = true;
                SetRemainingLabel(new TimeSpan(0), 0);
                SetTime(new TimeSpan(0));
                SetRemainingLocation();
                Timer1.Enabled = true;
            }
            else
            {
                TotalProgressBar.Width = checked(TabPageBackup.Width - 4);
                TimeLabel.Visible = false;
                RemainingLabel.Visible = false;
                Timer1.Enabled = false;
            }
        }

        private void RemainingLabel_Resize(object sender, EventArgs e)
        {
            SetRemainingLocation();
        }

        /// <summary>
        /// Right-aligns the label with a 3 pixel gap; AutoSize changes its width as the text
        /// changes.
        /// </summary>
        private void SetRemainingLocation()
        {
            RemainingLabel.Location = new Point(checked(TabPageBackup.Width - (RemainingLabel.Width + 3)), RemainingLabel.Location.Y);
        }

        public delegate void RemainingCallback(TimeSpan time, double speed);

        /// <summary>
        /// Applies the same unit thresholds as GetSize to bytes per second, e.g. 5242880 gives
        /// "5.0MB/s". Re-invokes itself when called off the UI thread.
        /// </summary>
        private void SetRemainingLabel(TimeSpan time, double speed)
        {
            if (RemainingLabel.InvokeRequired)
            {
                Invoke(new RemainingCallback(this.SetRemainingLabel), time, speed);
            }
            else
            {
                if (speed < 500)
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + speed.ToString("##0.0") + "B/s";
                }
                else if (speed < 512000)
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + (speed / 1024).ToString("##0.0") + "KB/s";
                }
                else if (speed < 524288000L)
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + (speed / 1048576).ToString("##0.0") + "MB/s";
                }
                else
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + (speed / 1073741824L).ToString("##0.0") + "GB/s";
                }
            }
        }

        public delegate void TimeCallback(TimeSpan time);

        private void SetTime(TimeSpan time)
        {
            if (TimeLabel.InvokeRequired)
            {
                Invoke(new TimeCallback(this.SetTime), time);
            }
            else
            {
                TimeLabel.Text = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            }
        }

        /// <summary>
        /// Runs every second. It shows the elapsed time and, once bytes have moved, the average
        /// speed (_donebytes / elapsed seconds) and time left (remaining bytes / speed). For
        /// example, 50 MiB done in 10 s gives 5 MiB/s, and 150 MiB left then gives 30 s.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            DateTime d = DateAndTime.Now;
            TimeSpan dt = d.Subtract(_starttime);
            SetTime(dt);

            if ((_totalbytes > 0) & (_donebytes > 0))
            {
                double speed = (_donebytes / dt.TotalSeconds);
                TimeSpan remain = new TimeSpan(0, 0, System.Convert.ToInt32(Math.Round((_totalbytes - _donebytes) / (double)speed)));
                SetRemainingLabel(remain, speed);
            }
        }
        #endregion

        #region "TreeviewStuff"
        /// <summary>
        /// Loads rows on demand. A row whose only child is the "!PH!" placeholder loses it, and its
        /// real children are built from the SyncNode held by its RestoreControl, with update set.
        /// </summary>
        private void treeListView1_BeforeExpand(SynapticEffect.Forms.ItemExpandEventArgs e)
        {
            if ((e.Item.Nodes.Count == 1) && (Operators.CompareString(e.Item.Nodes[0].Text, "!PH!", false) == 0))
            {
                e.Item.Nodes.Clear();
                RestoreControl rc = (RestoreControl)e.Item.SubItems[2].ItemControl;
                SyncNode node = rc.Node;
                SingleConvert(ref node, ref e.Item, true);
            }
        }
        #endregion
    }
}
