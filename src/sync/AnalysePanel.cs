/*
 * Runs one sync task in two stages, each on its own background thread, and shows the progress in
 * the panel. Analyse or ReAnalyse starts RunAnalysis, which hands its result to SetTree on the GUI
 * thread; SetTree either fills the tree or reports a cancel or error, then raises a finished event
 * or goes straight into Sync. Sync starts RunSync, whose callbacks update the progress bars
 * through Invoke-marshalling setters, and FinishSync closes the run. The flags _running, _cancel
 * and _error are shared by both threads and decide which step may start and which event fires at
 * the end. The tree is built one level at a time, with deeper folders filled in when they are
 * expanded.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Management;
using System.Runtime.CompilerServices;
using SynapticEffect.Forms;
using System.Threading;
using System.Windows.Forms;
using sync.My.Resources;

namespace sync
{
    public partial class AnalysePanel : UserControl, IProcessPanel
    {
        /// <summary>
        /// Task being analysed and synchronised; SetTask must be called before Analyse, Sync or any
        /// use of TaskID.
        /// </summary>
        private Task _task;
        private string _taskid;
        public string TaskID {
            get { return _taskid; }
        }
        public string TaskName {
            get
            {
                // Before SetTask has been called the name is empty rather than a null reference.
                if (_task == null) {
                    return "";
                } else {
                    return _task.Name;
                }
            }
        }

        /// <summary>
        /// Keeps the caller's task object and caches its TaskID, which every panel event passes on;
        /// _task.Info must not be null.
        /// </summary>
        public void SetTask(ref Task task)
        {
            _task = task;
            _taskid = _task.Info.TaskID;
        }

        /// <summary>
        /// Only a running process that is not already cancelling is stopped. Setting _cancel is
        /// what DoSleep, the tree-building loops and RecursiveCount check; the analyser and
        /// synchroniser are told directly so their own work stops.
        /// </summary>
        public void Cancel()
        {
            if (_running & !_cancel) {
                _cancel = true;
                if (_analyser != null) {
                    _analyser.Cancel();
                }
                if (_sync != null) {
                    _sync.Cancel();
                }
            }
        }

        public delegate void Callback();

        private Analyse __analyser;
        /// <summary>
        /// Assigning a new analyser unhooks the status events from the old one and hooks them to
        /// the new one, so only the current analyser can write to the left and right status labels.
        /// </summary>
        private Analyse _analyser
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return __analyser; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                Analyse.RightStatusChangeEventHandler rightchange = RightStatusChange;
                Analyse.LeftStatusChangeEventHandler leftchange = LeftStatusChange;
                if (__analyser != null) {
                    __analyser.RightStatusChange -= rightchange;
                    __analyser.LeftStatusChange -= leftchange;
                }
                __analyser = value;
                if (__analyser != null) {
                    __analyser.RightStatusChange += rightchange;
                    __analyser.LeftStatusChange += leftchange;
                }
            }
        }

        private Synchronize __sync;
        /// <summary>
        /// Same rewiring as _analyser: the previous synchroniser loses its three handlers before
        /// the new one gets them, so a finished sync cannot report into the next run.
        /// </summary>
        private Synchronize _sync
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return __sync; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                Synchronize.StatusChangeEventHandler statuschange = StatusChange;
                Synchronize.StatusChangeByNameEventHandler byname = StatusChangeByName;
                Synchronize.CopyStatusChangeEventHandler copystatuschange = CopyStatusChange;
                if (__sync != null) {
                    __sync.StatusChange -= statuschange;
                    __sync.StatusChangeByName -= byname;
                    __sync.CopyStatusChange -= copystatuschange;
                }
                __sync = value;
                if (__sync != null) {
                    __sync.StatusChange += statuschange;
                    __sync.StatusChangeByName += byname;
                    __sync.CopyStatusChange += copystatuschange;
                }
            }
        }

        /// <summary>
        /// Byte and file totals for the files to copy are set by RecursiveCount before the copy
        /// starts; done counters grow as copy callbacks arrive. Timer1_Tick and CopyStatusChange
        /// divide by the totals.
        /// </summary>
        private long _totalbytes;
        private long _totalfiles;
        private long _donebytes;
        private long _donefiles;
        /// <summary>
        /// Root tree row built on the worker thread by Convert and added to the view later by
        /// SetTree on the GUI thread.
        /// </summary>
        TreeListNode _rootlistnode;
        /// <summary>
        /// Image list for the tree rows, rebuilt by each Convert call; file-type icons are added to
        /// it by extension as they are first met.
        /// </summary>
        ImageList _icons;
        Thread _analysisthread;
        Thread _syncthread;
        /// <summary>
        /// Set by Cancel or when analysis or sync fails; checked by loops and by SetTree and
        /// FinishSync to choose the Cancelled event.
        /// </summary>
        bool _cancel;
        /// <summary>
        /// True from the start of Analyse, ReAnalyse or Sync until the GUI thread handles the
        /// result; blocks a second start and keeps NeedChange from overwriting status text.
        /// </summary>
        bool _running;
        /// <summary>
        /// When true, SetTree goes straight into Sync after a clean analysis instead of raising
        /// AnalysisFinished.
        /// </summary>
        private bool _autosync;
        /// <summary>
        /// True only for ReAnalyse runs: analysis waits two seconds first, an already equal tree
        /// ends the run without syncing, and the sync thread gets the lowest priority.
        /// </summary>
        private bool _realtime;
        bool _error;

        /// <summary>
        /// Set when a sync starts; Timer1_Tick measures elapsed time and speed from it.
        /// </summary>
        DateTime _starttime = new DateTime();

        public event IProcessPanel.AnalysisFinishedEventHandler AnalysisFinished;
        public event IProcessPanel.SyncFinishedEventHandler SyncFinished;
        public event IProcessPanel.CancelledEventHandler Cancelled;
        public event IProcessPanel.SyncStartedEventHandler SyncStarted;
        public event IProcessPanel.AnalysisTransitionEventHandler AnalysisTransition;
        public event IProcessPanel.AnalysisStartedEventHandler AnalysisStarted;
        public event IProcessPanel.SyncFileEventHandler SyncFile;
        public event IProcessPanel.SyncFileByNameEventHandler SyncFileByName;

        public AnalysePanel()
        {
            // The controls and their event wiring must exist before the theme colours and the
            // SyncGUI call touch them.
            InitializeComponent();
            BackColor = Theme.ColorTable.PanelOverflowBackground;
            ForeColor = Theme.ColorTable.PanelText;

            //force handle creation
            if (!this.Created) {
                // Invoke needs a window handle, and the worker threads marshal through Invoke;
                // creating the handle here lets that work even if the panel has never been shown.
                this.CreateHandle();
            }

            // Hides the elapsed and remaining time labels and stops the timer until a sync starts.
            SyncGUI(false);
        }

        /// <summary>
        /// Starts an analysis run requested by the user; with autosync true, a successful analysis
        /// is followed by a sync without a second call.
        /// </summary>
        public void Analyse(bool autosync = false)
        {
            if (!_running) {
                //set to analysing
                SyncGUI(false);
                _cancel = false;
                _autosync = autosync;
                _realtime = false;
                _running = true;
                // Clears any earlier error so the Sync check and the final event reflect this run
                // only.
                _error = false;
                if (AnalysisStarted != null) {
                    AnalysisStarted(_taskid);
                }
                TotalProgressBar.Style = ProgressBarStyle.Marquee;
                TotalProgressBar.Value = 0;
                TotalProgressLabel.Text = "Total Status: Analysing source and target file structures";
                RightProgressLabel.Text = "Right Status: Connecting to file structure";
                LeftProgressLabel.Text = "Left Status: Connecting to file structure";
                // Lets the new status text and marquee paint before the tree is cleared and the
                // thread starts.
                Application.DoEvents();
                if (_analyser != null) {
                    // The previous analyser is disposed before a new one replaces it and takes
                    // over the status events.
                    _analyser.Dispose();
                }
                treeListView1.Nodes.Clear();
                treeListView1.Refresh();
                _analyser = new Analyse(ref _task);
                // Analysis runs on a background thread so the window stays responsive; as a
                // background thread it will not keep the process alive on exit.
                _analysisthread = new Thread(new ThreadStart(RunAnalysis));
                _analysisthread.IsBackground = true;
                _analysisthread.Priority = ThreadPriority.BelowNormal;
                _analysisthread.Start();
            } else {
                Interaction.MsgBox("Process already running", MsgBoxStyle.Exclamation);
            }
        }

        //sleep in small increments allowing to cancel
        private void DoSleep(int milliseconds = 100)
        {
            // Sleeps in 100 ms steps and checks _cancel after each, so 2000 ms is 20 steps and a
            // cancel is seen within about 100 ms; any positive value under 100 still sleeps one
            // step, and zero or less sleeps none.
            int i = 0;
            for (i = 1; i <= milliseconds; i += 100) {
                Thread.Sleep(100);
                if (_cancel) return;
            }
        }

        /// <summary>
        /// Worker-thread body: reads both file structures, builds the first tree level off the GUI
        /// thread, and always ends by invoking SetTree on the GUI thread, except for the equal
        /// real-time case, which ends through FinishSync.
        /// </summary>
        private void RunAnalysis()
        {
            //if not started by user, sleep before running analysis, allowing file transfers to finish
            if (_realtime) {
                DoSleep(2000);
            }

            // A false result from db counts as an error; _cancel is set too, so SetTree and the
            // tree-building loops treat the run as stopped.
            _error = !_analyser.db();
            if (_error) {
                _cancel = true;
            }
            SetTotalStatus("Total Status: Comparing source and target file structures");
            if (!_analyser.Cancelled & !_error) {
                SyncNode tree = _task.Tree;
                // Convert takes the tree by ref, so it is copied into a local and written back to
                // the task afterwards.
                this._rootlistnode = this.Convert(ref tree);
                _task.Tree = tree;

                // In real-time mode a tree whose state is Equal has nothing to copy, so the run
                // ends through FinishSync without building the view or syncing; FinishSync moves
                // itself to the GUI thread.
                if (_realtime) {
                    //check for equality - if equal state in changed cells, dont sync
                    if (_task.Tree[false,false,false] == ISyncNode.SyncState.Equal) {
                        FinishSync();
                        return;
                    }
                }
            }
            Callback e = SetTree;

            // Invoke blocks this thread until SetTree has run on the GUI thread.
            this.Invoke(e);
        }

        /// <summary>
        /// GUI-thread step after analysis: shows the tree or the reason it stopped, fills the
        /// needed-size labels, then picks one ending: start Sync, raise Cancelled, or raise
        /// AnalysisFinished.
        /// </summary>
        private void SetTree()
        {
            //ensure code is executed on the GUI thread
            if ((this.InvokeRequired)) {
                Callback callback = SetTree;
                this.Invoke(callback);
            } else {
                // The tree is shown only when neither the analyser, an error nor a user cancel
                // stopped the run.
                if (!_analyser.Cancelled & !_error & !_cancel) {
                    treeListView1.Nodes.Add(_rootlistnode);
                    treeListView1.SmallImageList = _icons;
                    _rootlistnode.Expand();
                    //refresh treeview
                    treeListView1.AdjustScrollbars();
                    treeListView1.Invalidate();
                    treeListView1.Refresh();
                    TotalProgressLabel.Text = "Total Status: Analysis Complete";
                } else {
                    if (!_error) {
                        TotalProgressLabel.Text = "Total Status: Analysis Cancelled";
                    } else {
                        // An error while the analyser reports a lost connection gets its own
                        // message; any other error gets the generic one.
                        if (_analyser.LostConnection) {
                            TotalProgressLabel.Text = "Total Status: Analysis Cancelled Due To Error - Lost Connection";
                        } else {
                            TotalProgressLabel.Text = "Total Status: Analysis Cancelled Due To Error";
                        }
                    }
                }
                if (!_analyser.Cancelled & !_error) {
                    // NeedLeft and NeedRight are byte counts shown through GetSize, e.g. 1536
                    // becomes "1.5 KBytes".
                    LeftProgressLabel.Text = "Left Status: " + GetSize(_task.Tree.NeedLeft) + " needed";
                    RightProgressLabel.Text = "Right Status: " + GetSize(_task.Tree.NeedRight) + " needed";
                } else {
                    LeftProgressLabel.Text = "Left Status: ";
                    RightProgressLabel.Text = "Right Status: ";
                }
                TotalProgressBar.Style = ProgressBarStyle.Blocks;

                //start copy if set to autosync
                if (_autosync & !_cancel) {
                    // _running is cleared first because Sync refuses to start while a process is
                    // marked running.
                    _running = false;
                    Sync();
                } else if (_cancel) {
                    _running = false;
                    //indicate analysis cancelled
                    if (Cancelled != null) {
                        // The second argument is true for a user cancel and false when an error
                        // stopped the analysis.
                        Cancelled(_taskid, !_error);
                    }
                } else if (!_autosync) {
                    _running = false;
                    //indicate analysis finished
                    if (AnalysisFinished != null) {
                        AnalysisFinished(_taskid);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a unit by thresholds: below 500 in bytes, below 512000 (500 KB) in KBytes, below
        /// 524288000 (500 MB) in MBytes, else GBytes; e.g. 600000 bytes is 600000 / 1048576 = 0.57,
        /// shown as "0.6 MBytes". Negative input shows as 0 Bytes.
        /// </summary>
        private string GetSize(long bytes)
        {
            if (bytes < 0) {
                return "0 Bytes";
            } else if (bytes < 500) {
                return bytes.ToString() + " Bytes";
            } else if (bytes < 512000) {
                double value = bytes / 1024d;
                return value.ToString("##0.0") + " KBytes";
            } else if (bytes < 524288000) {
                double value = bytes / 1048576d;
                return value.ToString("##0.0") + " MBytes";
            } else {
                //GB
                double value = bytes / 1073741824d;
                return value.ToString("####0.0") + " GBytes";
            }
        }


        public delegate void StringCallback(string value);
        /// <summary>
        /// Called from worker threads; when off the GUI thread it re-invokes itself through Invoke,
        /// and any exception from marshalling or setting the text is discarded so a status update
        /// cannot stop the worker.
        /// </summary>
        private void SetTotalStatus(string value)
        {
            //ensure code is executed on the GUI thread
            try {
                if (this.TotalProgressLabel.InvokeRequired) {
                    StringCallback callback = SetTotalStatus;
                    this.Invoke(callback, new object[] { value });
                } else {
                    TotalProgressLabel.Text = value;
                }
            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Builds the root row and the first level of child rows for the view. The root row's
        /// Action cell is a SyncControl that uses the action icon list and reports needed sizes
        /// back through NeedChange; deeper levels are added later by treeListView1_BeforeExpand.
        /// </summary>
        private TreeListNode Convert(ref SyncNode node)
        {
            // Action icons are used by the SyncControl cells; _icons holds the row icons for the
            // tree, so the two lists stay separate.
            ImageList actionicons = AddIcons(new Size(16, 16));
            _icons = new ImageList();
            _icons.ImageSize = new Size(16, 16);
            _icons.ColorDepth = ColorDepth.Depth32Bit;
            TreeListNode treeroot = new TreeListNode();

            treeroot.Text = "Sync Job";
            // Row cells follow the column order: left size, left date, action control, right size,
            // right date; the menu handlers rely on the action control being SubItems[2]. The root
            // row leaves its date cells empty.
            if (node.leftexists) {
                treeroot.SubItems.Add(FormatSize(node[false]));
                treeroot.SubItems.Add("");
            } else {
                treeroot.SubItems.Add("-");
                treeroot.SubItems.Add("");
            }
            ref SyncNode argnode = ref node;
            Control argcontrol = treeListView1;
            ImageList argi = actionicons;
            SyncControl.NeedCallback needchange = NeedChange;
            var newcontrol = new SyncControl(ref argnode, ref treeroot, ref argcontrol, argi, ref needchange);
            // The SyncControl constructor takes the view by ref, so it is written back; this
            // assignment goes through the property setter, which unhooks and rehooks the
            // BeforeExpand handler.
            treeListView1 = (TreeListView)argcontrol;
            SyncControl syncControl = newcontrol;
            treeroot.SubItems.Add(syncControl);
            if (node.rightexists) {
                treeroot.SubItems.Add(FormatSize(node.get_rightfilesize(false)));
                treeroot.SubItems.Add("");
            } else {
                treeroot.SubItems.Add("-");
                treeroot.SubItems.Add("");
            }

            ImageList.ImageCollection images = _icons.Images;
            // The logo and folder icons are added before any file icons, so they can be found by
            // the keys "logo" and "dir".
            var applogo = new Bitmap(sync.My.Resources.Resources.logo.ToBitmap(), _icons.ImageSize);
            images.Add("logo", applogo);

            //insert folders
            applogo = new Bitmap(sync.My.Resources.Resources.folder16.ToBitmap(), _icons.ImageSize);
            images.Add("dir", applogo);

            treeroot.ImageIndex = _icons.Images.IndexOfKey("logo");

            // The first level of rows must exist before the node settings below are applied.
            SingleConvert(ref node, ref treeroot);
            node.KeepOld = _task.AdvancedOptions.SavePrevious;
            node.Initialise();
            node.applyRemember();

            return treeroot;
        }

        /// <summary>
        /// Callback from the root SyncControl with the bytes needed on each side; ignored while a
        /// process runs so it does not overwrite progress text.
        /// </summary>
        private void NeedChange(long left, long right)
        {
            if (!_running) {
                SetLeftStatus("Left Status: " + GetSize(left) + " needed");
                SetRightStatus("Right Status: " + GetSize(right) + " needed");
            }
        }

        /// <summary>
        /// Adds one row per direct child folder and file of root, folders first. A folder with any
        /// children gets a single "!PH!" placeholder row so the view shows an expander;
        /// treeListView1_BeforeExpand swaps it for real rows. With update true, each new action
        /// control is refreshed, as done when rows are added on expand.
        /// </summary>
        private void SingleConvert(ref SyncNode root, ref TreeListNode treeroot, bool update = false)
        {
            foreach (ISyncNode child in root.childfolders) {
                //cancel check
                var childfolder = ((SyncNode)child);
                // A cancel stops adding rows; rows already added stay.
                if (_cancel)
                    break;
                TreeListNode newnode = new TreeListNode();
                newnode.Text = childfolder.displayname;
                if (childfolder.leftexists) {
                    newnode.SubItems.Add(FormatSize(childfolder[false]));
                    newnode.SubItems.Add(childfolder.leftdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                ref SyncNode arg1 = ref childfolder;
                Control arg2 = treeListView1;
                var control = new SyncControl(ref arg1, ref newnode, ref arg2);
                treeListView1 = (TreeListView)arg2;
                newnode.SubItems.Add(control);
                if (childfolder.rightexists) {
                    newnode.SubItems.Add(FormatSize(childfolder.get_rightfilesize(false)));
                    newnode.SubItems.Add(childfolder.rightdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }

                newnode.ImageIndex = _icons.Images.IndexOfKey("dir");
                if (update) {
                    control.Update();
                }
                treeroot.Nodes.Add(newnode);

                //if needed add folders that need populating
                if (childfolder.childfiles.Count > 0 | childfolder.childfolders.Count > 0) {
                    TreeListNode ph = new TreeListNode();
                    ph.Text = "!PH!";
                    newnode.Nodes.Add(ph);
                }
            }
            foreach (ISyncNode child in root.childfiles) {
                //cancel check
                var childfile = ((SyncNode)child);
                if (_cancel)
                    break;
                TreeListNode newnode = new TreeListNode();
                newnode.Text = childfile.displayname;
                if (childfile.leftexists) {
                    newnode.SubItems.Add(FormatSize(childfile[false]));
                    newnode.SubItems.Add(childfile.leftdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                ref SyncNode arg1 = ref childfile;
                Control arg2 = treeListView1;
                var control = new SyncControl(ref arg1, ref newnode, ref arg2);
                treeListView1 = (TreeListView)arg2;
                newnode.SubItems.Add(control);
                if (childfile.rightexists) {
                    newnode.SubItems.Add(FormatSize(childfile.get_rightfilesize(false)));
                    newnode.SubItems.Add(childfile.rightdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                // The icon key is the extension including its dot, e.g. ".txt" from "notes.txt"; a
                // name with no dot uses a single space as key, so all such files share one icon.
                int pos = childfile.displayname.LastIndexOf(".");
                string extension;
                if (pos < 0) {
                    extension = " ";
                } else {
                    extension = childfile.displayname.Substring(pos);
                }
                // Each extension's icon is fetched once and then reused from _icons by key.
                int iconindex = _icons.Images.IndexOfKey(extension);
                if (iconindex == -1) {
                    Bitmap icon = GetIconForFileType(extension, _icons.ImageSize);
                    _icons.Images.Add(extension, icon);
                    newnode.ImageIndex = _icons.Images.IndexOfKey(extension);
                } else {
                    newnode.ImageIndex = iconindex;
                }

                if (update) {
                    control.Update();
                }
                treeroot.Nodes.Add(newnode);
            }
        }

        /// <summary>
        /// Builds the whole subtree at once, recursing into every folder, with the same row layout
        /// and icon lookup as SingleConvert but without placeholders or control updates.
        /// </summary>
        private void RecursiveConvert(ref SyncNode root, ref TreeListNode treeroot)
        {
            foreach (ISyncNode child in root.childfolders) {
                //cancel check
                var childfolder = ((SyncNode)child);
                if (_cancel) break;
                TreeListNode newnode = new TreeListNode();
                newnode.Text = childfolder.displayname;
                if (childfolder.leftexists) {
                    newnode.SubItems.Add(FormatSize(childfolder[false]));
                    newnode.SubItems.Add(childfolder.leftdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                ref SyncNode arg1 = ref childfolder;
                Control arg2 = treeListView1;
                var control = new SyncControl(ref arg1, ref newnode, ref arg2);
                treeListView1 = (TreeListView)arg2;
                newnode.SubItems.Add(control);
                if (childfolder.rightexists) {
                    newnode.SubItems.Add(FormatSize(childfolder.get_rightfilesize(false)));
                    newnode.SubItems.Add(childfolder.rightdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                newnode.ImageIndex = _icons.Images.IndexOfKey("dir");
                treeroot.Nodes.Add(newnode);

                RecursiveConvert(ref childfolder, ref newnode);
            }
            foreach (ISyncNode child in root.childfiles) {
                //cancel check
                var childfile = ((SyncNode)child);
                if (_cancel) break;
                TreeListNode newnode = new TreeListNode();
                newnode.Text = childfile.displayname;
                if (childfile.leftexists) {
                    newnode.SubItems.Add(FormatSize(childfile[false]));
                    newnode.SubItems.Add(childfile.leftdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                ref SyncNode arg1 = ref childfile;
                Control arg2 = treeListView1;
                var control = new SyncControl(ref arg1, ref newnode, ref arg2);
                treeListView1 = (TreeListView)arg2;
                newnode.SubItems.Add(control);
                if (childfile.rightexists) {
                    newnode.SubItems.Add(FormatSize(childfile.get_rightfilesize(false)));
                    newnode.SubItems.Add(childfile.rightdate.ToString());
                } else {
                    newnode.SubItems.Add("-");
                    newnode.SubItems.Add("-");
                }
                int pos = childfile.displayname.LastIndexOf(".");
                string extension;
                if (pos < 0) {
                    extension = " ";
                } else {
                    extension = childfile.displayname.Substring(pos);
                }
                int iconindex = _icons.Images.IndexOfKey(extension);
                if (iconindex == -1) {
                    Bitmap icon = GetIconForFileType(extension, _icons.ImageSize);
                    _icons.Images.Add(extension, icon);
                    newnode.ImageIndex = _icons.Images.IndexOfKey(extension);
                } else {
                    newnode.ImageIndex = iconindex;
                }
                treeroot.Nodes.Add(newnode);
            }
        }

        /// <summary>
        /// Custom format with digit grouping: 1234567 shows as "1,234,567" with a comma separator,
        /// and a value under 10 gets a leading zero, so 5 shows as "05"; the separator follows the
        /// current culture.
        /// </summary>
        private string FormatSize(long size)
        {
            return string.Format("{0:0,0}", size);
        }

        /// <summary>
        /// Builds a name of characters picked from the letter and digit table; a request of 1 or
        /// less returns an empty string.
        /// </summary>
        private string GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1) {
                return "";
            } else {
                string outputstr = "";
                // A new Random is made on each call.
                Random random = new Random();
                char[] chars = {
				'a',
				'b',
				'c',
				'd',
				'e',
				'f',
				'g',
				'h',
				'i',
				'j',
				'k',
				'l',
				'm',
				'n',
				'o',
				'p',
				'q',
				'r',
				's',
				't',
				'u',
				'v',
				'w',
				'x',
				'y',
				'z',
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9'
			};
                int count = 0;
                int loopTo = NumberOfChars;
                for (count = 0; count <= loopTo; count++) {
                    outputstr = outputstr + Conversions.ToString(chars[random.Next(0, 34)]);
                }
                return outputstr;
            }
        }

        private Bitmap GetIconFromFile(string FilePath, Size size)
        {
            // Asks the shell for the icon associated with the file at that path and scales it to
            // the requested size.
            Icon IconToRetrieve = Icon.ExtractAssociatedIcon(FilePath);
            Bitmap bm = new Bitmap(IconToRetrieve.ToBitmap(), size);
            return bm;
        }

        /// <summary>
        /// Gets the system icon for an extension by creating an empty file with a random name and
        /// that extension in the temp folder, reading its associated icon, then deleting the file;
        /// the loop picks a new name while the chosen one already exists.
        /// </summary>
        private Bitmap GetIconForFileType(string FileExt, Size size)
        {
            string filepath = My.MyProject.Computer.FileSystem.SpecialDirectories.Temp + System.IO.Path.DirectorySeparatorChar + GetRandomString(10) + FileExt;
            while (My.MyProject.Computer.FileSystem.FileExists(filepath)) {
                filepath = My.MyProject.Computer.FileSystem.SpecialDirectories.Temp + System.IO.Path.DirectorySeparatorChar + GetRandomString(10) + FileExt;
            }
            System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fs.Close();
            Bitmap icon = GetIconFromFile(filepath, size);
            try {
                // A failed delete is ignored, since the icon has already been read.
                My.MyProject.Computer.FileSystem.DeleteFile(filepath);
            } catch (Exception ex) {
            }
            return icon;
        }

        /// <summary>
        /// Builds the image list for the action cells, keyed by name: a green and a grey version of
        /// each state icon plus one plain conflict icon.
        /// </summary>
        private ImageList AddIcons(Size size)
        {
            ImageList iconList = new ImageList();
            iconList.ImageSize = size;
            iconList.ColorDepth = ColorDepth.Depth32Bit;


            //add green icons
            Bitmap appLogo = new Bitmap(Resources.conflict_green.ToBitmap(), size);
            iconList.Images.Add("conflict_green", appLogo);

            appLogo = new Bitmap(Resources.equal_green.ToBitmap(), size);
            iconList.Images.Add("equal_green", appLogo);

            appLogo = new Bitmap(Resources.fileleft_green.ToBitmap(), size);
            iconList.Images.Add("fileleft_green", appLogo);

            appLogo = new Bitmap(Resources.fileright_green.ToBitmap(), size);
            iconList.Images.Add("fileright_green", appLogo);

            appLogo = new Bitmap(Resources.folderleft_green.ToBitmap(), size);
            iconList.Images.Add("folderleft_green", appLogo);

            appLogo = new Bitmap(Resources.folderright_green.ToBitmap(), size);
            iconList.Images.Add("folderright_green", appLogo);

            appLogo = new Bitmap(Resources.pause_green.ToBitmap(), size);
            iconList.Images.Add("pause_green", appLogo);

            appLogo = new Bitmap(Resources.processleft_green.ToBitmap(), size);
            iconList.Images.Add("processleft_green", appLogo);

            appLogo = new Bitmap(Resources.processright_green.ToBitmap(), size);
            iconList.Images.Add("processright_green", appLogo);

            appLogo = new Bitmap(Resources.skip_green.ToBitmap(), size);
            iconList.Images.Add("skip_green", appLogo);

            appLogo = new Bitmap(Resources.tick_green.ToBitmap(), size);
            iconList.Images.Add("tick_green", appLogo);

            //add grey icons
            appLogo = new Bitmap(Resources.conflict_grey.ToBitmap(), size);
            iconList.Images.Add("conflict_grey", appLogo);

            appLogo = new Bitmap(Resources.equal_grey.ToBitmap(), size);
            iconList.Images.Add("equal_grey", appLogo);

            appLogo = new Bitmap(Resources.fileleft_grey.ToBitmap(), size);
            iconList.Images.Add("fileleft_grey", appLogo);

            appLogo = new Bitmap(Resources.fileright_grey.ToBitmap(), size);
            iconList.Images.Add("fileright_grey", appLogo);

            appLogo = new Bitmap(Resources.folderleft_grey.ToBitmap(), size);
            iconList.Images.Add("folderleft_grey", appLogo);

            appLogo = new Bitmap(Resources.folderright_grey.ToBitmap(), size);
            iconList.Images.Add("folderright_grey", appLogo);

            appLogo = new Bitmap(Resources.pause_grey.ToBitmap(), size);
            iconList.Images.Add("pause_grey", appLogo);

            appLogo = new Bitmap(Resources.processleft_grey.ToBitmap(), size);
            iconList.Images.Add("processleft_grey", appLogo);

            appLogo = new Bitmap(Resources.processright_grey.ToBitmap(), size);
            iconList.Images.Add("processright_grey", appLogo);

            appLogo = new Bitmap(Resources.skip_grey.ToBitmap(), size);
            iconList.Images.Add("skip_grey", appLogo);

            appLogo = new Bitmap(Resources.tick_grey.ToBitmap(), size);
            iconList.Images.Add("tick_grey", appLogo);

            appLogo = new Bitmap(Resources.conflict.ToBitmap(), size);
            iconList.Images.Add("conflict", appLogo);
            return iconList;
        }

        /// <summary>
        /// Sets the selected row's action to left-to-right through its SyncControl in column 2;
        /// when the task's RememberSelection option is on, the choice is also marked to be
        /// remembered, and the view is repainted to show the new icon.
        /// </summary>
        private void MenuItem1_Click(object sender, EventArgs e)
        {
            TreeListNode selectednode = treeListView1.SelectedNode;
            SyncControl syncControl = (SyncControl)selectednode.SubItems[2].ItemControl;
            syncControl.ChangeState(SyncControl.StateChanger.LeftToRight, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                syncControl.Remember = true;
            }
            treeListView1.Refresh();
        }

        /// <summary>
        /// Same as MenuItem1_Click but sets right-to-left.
        /// </summary>
        private void MenuItem2_Click(object sender, EventArgs e)
        {
            TreeListNode selectednode = treeListView1.SelectedNode;
            SyncControl syncControl = (SyncControl)selectednode.SubItems[2].ItemControl;
            syncControl.ChangeState(SyncControl.StateChanger.RightToLeft, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                syncControl.Remember = true;
            }
            treeListView1.Refresh();
        }

        /// <summary>
        /// Same as MenuItem1_Click but marks the row not to be copied.
        /// </summary>
        private void MenuItem3_Click(object sender, EventArgs e)
        {
            TreeListNode selectednode = treeListView1.SelectedNode;
            SyncControl syncControl = (SyncControl)selectednode.SubItems[2].ItemControl;
            syncControl.ChangeState(SyncControl.StateChanger.DoNotCopy, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                syncControl.Remember = true;
            }
            treeListView1.Refresh();
        }

        /// <summary>
        /// Same as MenuItem1_Click but puts the row back to its recommended action.
        /// </summary>
        private void MenuItem4_Click(object sender, EventArgs e)
        {
            TreeListNode selectednode = treeListView1.SelectedNode;
            SyncControl syncControl = (SyncControl)selectednode.SubItems[2].ItemControl;
            syncControl.ChangeState(SyncControl.StateChanger.AsRecommended, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                syncControl.Remember = true;
            }
            treeListView1.Refresh();
        }

        /// <summary>
        /// Same GUI-thread marshalling and exception handling as SetTotalStatus, for the left
        /// label.
        /// </summary>
        private void SetLeftStatus(string value)
        {
            //ensure code is executed on the GUI thread
            try {
                if (this.LeftProgressLabel.InvokeRequired) {
                    StringCallback callback = SetLeftStatus;
                    this.Invoke(callback, new object[] { value });
                } else {
                    LeftProgressLabel.Text = value;
                }
            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Same GUI-thread marshalling and exception handling as SetTotalStatus, for the right
        /// label.
        /// </summary>
        private void SetRightStatus(string value)
        {
            //ensure code is executed on the GUI thread
            try {
                if (this.RightProgressLabel.InvokeRequired) {
                    StringCallback callback = SetRightStatus;
                    this.Invoke(callback, new object[] { value });
                } else {
                    RightProgressLabel.Text = value;
                }

            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Analyser event handlers run on the analysis thread, so they go through the marshalling
        /// setters.
        /// </summary>
        private void LeftStatusChange(string status)
        {
            SetLeftStatus("Left Status: " + status);
        }

        private void RightStatusChange(string status)
        {
            SetRightStatus("Right Status: " + status);
        }

        /// <summary>
        /// Starts copying after a completed analysis. It needs no running process, no cancel and no
        /// error; a cancelled or failed analysis must be followed by a new analysis first.
        /// </summary>
        public void Sync()
        {
            if (!_running & !_cancel & !_error) {
                //limit task if free version
                if (My.MySettingsProperty.Settings.version == 0 && (_task.Tree.LeftFiles + _task.Tree.RightFiles) > 100) {
                    // Version 0 is the free edition here. Left plus right file counts over 100,
                    // e.g. 60 + 50 = 110, open the upgrade dialog, and its result is stored as the
                    // new version. This call returns without syncing even after an upgrade, so
                    // Sync must be started again; an automatic run ends as an error.
                    My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Free, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No more than 100 items in a task\r\nNo more than 3 tasks\r\n\r\n");
                    // A run that was started for the user ends here, so its tab does not wait.
                    if (_autosync && Cancelled != null)
                        Cancelled(_taskid, false);
                    // _running is still false here, so Sync can be called again.
                    return;
                }

                // Start time for the elapsed and remaining time shown by Timer1_Tick.
                _starttime = DateAndTime.Now;
                SyncGUI(true);
                _running = true;
                _cancel = false;
                // A sync started directly raises SyncStarted; one that follows an automatic
                // analysis raises AnalysisTransition instead.
                if (!_autosync) {
                    if (SyncStarted != null) {
                        SyncStarted(_taskid);
                    }
                } else {
                    if (AnalysisTransition != null) {
                        AnalysisTransition(_taskid);
                    }
                }
                TotalProgressLabel.Text = "Total Status: Synchronizing files.";
                RightProgressLabel.Text = "";
                LeftProgressLabel.Text = "Status: ";
                TotalProgressBar.Style = ProgressBarStyle.Blocks;
                Application.DoEvents();
                // The synchroniser gets the real-time flag; a real-time sync thread runs at the
                // lowest priority to stay in the background.
                _sync = new Synchronize(ref _task, _realtime);
                _syncthread = new Thread(new ThreadStart(RunSync));
                _syncthread.IsBackground = true;
                if (_realtime) {
                    _syncthread.Priority = ThreadPriority.Lowest;
                } else {
                    _syncthread.Priority = ThreadPriority.BelowNormal;
                }
                _syncthread.Start();
            } else if (_cancel | _error) {
                Interaction.MsgBox("Please analyse your files before starting a sync.", MsgBoxStyle.Exclamation);
            } else {
                Interaction.MsgBox("Process already running", MsgBoxStyle.Exclamation);
            }
        }

        /// <summary>
        /// Worker-thread body of a sync: counts what will be copied, runs the copy, sets the final
        /// bars and text, then hands off to FinishSync on the GUI thread.
        /// </summary>
        private void RunSync()
        {
            _donebytes = 0;
            _donefiles = 0;
            _totalbytes = 0;
            _totalfiles = 0;
            //recursively count totals
            SyncNode tree = _task.Tree;
            // Totals must be counted before the copy so CopyStatusChange and Timer1_Tick have a
            // denominator.
            this.RecursiveCount(ref tree);
            _task.Tree = tree;

            // A true result from Sync is taken as an error, and an error also marks the run as
            // cancelled.
            _error = _sync.Sync();
            if (_error) {
                _cancel = true;
            }
            // At the end the file bar is cleared and the total bar is shown full, whether the sync
            // completed or not.
            SetProgress(0);
            SetTotalProgress(100);
            SetLeftStatus("Status:");
            if (_error) {
                if (_sync.LostConnection) {
                    SetTotalStatus("Total Status: Sync Cancelled Due To Error - Lost Connection");
                } else {
                    SetTotalStatus("Total Status: Sync Cancelled Due To Error");
                }
            } else if (_cancel) {
                SetTotalStatus("Total Status: Sync Cancelled");
            } else {
                SetTotalStatus("Total Status: Complete");
            }

            //event must be on GUI thread
            Callback finish = FinishSync;
            this.Invoke(finish);
        }
        /// <summary>
        /// Ends a sync or an equal real-time analysis on the GUI thread: clears _running, hides the
        /// timer labels, and raises Cancelled, with true for a user cancel and false for an error,
        /// or SyncFinished.
        /// </summary>
        public void FinishSync()
        {
            //event must be on GUI thread
            if (this.InvokeRequired) {
                Callback finish = FinishSync;
                this.Invoke(finish);
            } else {
                _running = false;
                SyncGUI(false);
                if (_cancel) {
                    if (Cancelled != null) {
                        Cancelled(_taskid, !_error);
                    }
                } else {
                    //indicate sync finished
                    if (SyncFinished != null) {
                        SyncFinished(_taskid);
                    }
                }
            }
        }

        /// <summary>
        /// Copy progress callback: the file bar shows bytesdone of bytestotal, e.g. 256 of 1024 is
        /// 25; newbytes is added to the run total, and the total bar shows its share of
        /// _totalbytes, e.g. 30 MB of 120 MB is 25. A zero file total shows 0, and a zero run total
        /// leaves the total bar as it is.
        /// </summary>
        private void CopyStatusChange(long bytesdone, long bytestotal, long newbytes)
        {
            if (bytestotal > 0) {
                SetProgress((int)Math.Round(bytesdone / (double)bytestotal * 100));
            } else {
                SetProgress(0);
            }
            _donebytes += newbytes;
            if (_totalbytes > 0) {
                SetTotalProgress((int)Math.Round(_donebytes / (double)_totalbytes * 100));
            }
        }

        /// <summary>
        /// Only copy actions and volume-shadow creation change the status text; every action,
        /// including those, is passed on through SyncFile.
        /// </summary>
        public void StatusChange(FileInformation file, ISyncNode.SyncAction action)
        {
            if (action == ISyncNode.SyncAction.MoveLeft | action == ISyncNode.SyncAction.MoveRight) {
                SetLeftStatus("Status: Copying " + file.Filename);
            } else if (action == ISyncNode.SyncAction.MakeVSS) {
                SetLeftStatus("Status: Creating volume shadow for " + file.Filename);
            }
            //allow external monitoring
            if (SyncFile != null) {
                SyncFile(file, action);
            }
        }

        /// <summary>
        /// Forwards name-only notifications to SyncFileByName without touching the display.
        /// </summary>
        public void StatusChangeByName(string file, ISyncNode.SyncAction action)
        {
            //allow external monitoring
            if (SyncFileByName != null) {
                SyncFileByName(file, action);
            }
        }

        /// <summary>
        /// Adds up the size and count of files that will be copied: a MoveLeft file counts its
        /// right-side size, a MoveRight file its left-side size, and other actions add nothing.
        /// Once _cancel is set, no further subfolders are entered.
        /// </summary>
        private void RecursiveCount(ref SyncNode root)
        {
            foreach (ISyncNode child in root.childfolders) {
                //cancel check
                var childfolder = ((SyncNode)child);
                if (!_cancel) {
                    RecursiveCount(ref childfolder);
                }
            }
            foreach (ISyncNode child in root.childfiles) {
                var childfile = ((SyncNode)child);
                if (childfile.action == ISyncNode.SyncAction.MoveLeft) {
                    _totalbytes += childfile.get_rightfilesize(false);
                    _totalfiles += 1;
                } else if (childfile.action == ISyncNode.SyncAction.MoveRight) {
                    _totalbytes += childfile[false];
                    _totalfiles += 1;
                }
            }
        }

        public delegate void IntegerCallback(int value);
        /// <summary>
        /// Same GUI-thread marshalling as SetTotalStatus; any exception, including a value outside
        /// the bar's range, is discarded.
        /// </summary>
        private void SetProgress(int value)
        {
            //ensure code is executed on the GUI thread
            try {
                if (FileProgressBar.InvokeRequired) {
                    IntegerCallback callback = SetProgress;
                    this.Invoke(callback, new object[] { value });
                } else {
                    FileProgressBar.Value = value;
                }
            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Same as SetProgress, for the total bar.
        /// </summary>
        private void SetTotalProgress(int value)
        {
            //ensure code is executed on the GUI thread
            try {
                if (TotalProgressBar.InvokeRequired) {
                    IntegerCallback callback = SetTotalProgress;
                    this.Invoke(callback, new object[] { value });
                } else {
                    TotalProgressBar.Value = value;
                }
            } catch (Exception ex) {
            }
        }

        public bool Running {
            get { return _running; }
        }

        /// <summary>
        /// These members forward to the inherited ones unchanged.
        /// </summary>
        public new Color BackColor {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        public new DockStyle Dock {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        public new Color ForeColor {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        public new Point Location {
            get { return base.Location; }
            set { base.Location = value; }
        }

        public new Padding Margin {
            get { return base.Margin; }
            set { base.Margin = value; }
        }

        public new string Name {
            get { return base.Name; }
            set { base.Name = value; }
        }
        public new Size Size {
            get { return base.Size; }
            set { base.Size = value; }
        }

        public new int TabIndex {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        /// <summary>
        /// Starts a real-time analysis: like Analyse, but with _realtime set, so RunAnalysis first
        /// waits two seconds and then ends without a sync if both sides are already equal; the
        /// thread gets the lowest priority.
        /// </summary>
        public void ReAnalyse(bool autosync = false)
        {
            if (!_running) {
                //set to analysing
                _cancel = false;
                _autosync = autosync;
                _realtime = true;
                _running = true;
                if (AnalysisStarted != null) {
                    AnalysisStarted(_taskid);
                }
                TotalProgressBar.Style = ProgressBarStyle.Marquee;
                TotalProgressBar.Value = 0;
                TotalProgressLabel.Text = "Total Status: Analysing source and target file structures";
                RightProgressLabel.Text = "Right Status: Connecting to file structure";
                LeftProgressLabel.Text = "Left Status: Connecting to file structure";
                Application.DoEvents();
                if (_analyser != null) {
                    _analyser.Dispose();
                }
                treeListView1.Nodes.Clear();
                treeListView1.Refresh();
                _analyser = new Analyse(ref _task);
                _analysisthread = new Thread(new ThreadStart(RunAnalysis));
                _analysisthread.IsBackground = true;
                _analysisthread.Priority = ThreadPriority.Lowest;
                _analysisthread.Start();
            } else {
                Interaction.MsgBox("Process already running", MsgBoxStyle.Exclamation);
            }
        }

        public bool Visable {
            get { return Visible; }
            set { Visible = value; }
        }

        /// <summary>
        /// Show is used while syncing: the total bar is narrowed to leave room for the elapsed time
        /// label, the time labels are reset to zero, and the timer runs. Hiding widens the bar to
        /// nearly the full panel and stops the timer.
        /// </summary>
        private void SyncGUI(bool show)
        {
            if (show) {
                TotalProgressBar.Width = this.Width - 63;
                TimeLabel.Visible = true;
                RemainingLabel.Visible = true;
                SetRemainingLabel(new TimeSpan(0), 0);
                SetTime(new TimeSpan(0));
                SetRemainingLocation();
                Timer1.Enabled = true;
            } else {
                TotalProgressBar.Width = this.Width - 4;
                TimeLabel.Visible = false;
                RemainingLabel.Visible = false;
                Timer1.Enabled = false;
            }
        }

        /// <summary>
        /// The label sizes itself to its text, so each resize keeps its right edge pinned.
        /// </summary>
        private void RemainingLabel_Resize(object sender, EventArgs e)
        {
            SetRemainingLocation();
        }

        private void SetRemainingLocation()
        {
            // Keeps the label 3 px from the right edge: a 180 px label in an 855 px panel goes to
            // x = 855 - 183 = 672.
            RemainingLabel.Location = new Point(this.Width - (RemainingLabel.Width + 3), RemainingLabel.Location.Y);
        }

        public delegate void RemainingCallback(TimeSpan time, double speed);
        /// <summary>
        /// Same marshalling as SetTime; the speed unit follows GetSize's thresholds in bytes per
        /// second, e.g. 2097152 B/s shows as "2.0MB/s".
        /// </summary>
        private void SetRemainingLabel(TimeSpan time, double speed)
        {
            //ensure code is executed on the GUI thread
            if (this.RemainingLabel.InvokeRequired) {
                RemainingCallback callback = SetRemainingLabel;
                this.Invoke(callback, new object[] { time, speed });
            } else {
                if (speed < 500) {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + speed.ToString("##0.0") + "B/s";
                } else if (speed < 512000) {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + (speed / 1024).ToString("##0.0") + "KB/s";
                } else if (speed < 524288000) {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + (speed / 1048576).ToString("##0.0") + "MB/s";
                } else {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + ", Speed: " + (speed / 1073741824).ToString("##0.0") + "GB/s";
                }
            }
        }
        public delegate void TimeCallback(TimeSpan time);
        private void SetTime(TimeSpan time)
        {
            //ensure code is executed on the GUI thread
            if (this.TimeLabel.InvokeRequired) {
                TimeCallback callback = SetTime;
                this.Invoke(callback, new object[] { time });
            } else {
                // Shows only the hours, minutes and seconds parts of the span, each as two digits.
                TimeLabel.Text = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            }
        }

        /// <summary>
        /// Runs once a second while syncing. Speed is bytes done over seconds since the start, and
        /// remaining time is bytes left over that speed: 50 MB done in 10 s gives 5 MB/s, so 150 MB
        /// left gives 30 s. Nothing is estimated until some bytes have been copied.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            var diff = DateAndTime.Now.Subtract(_starttime);
            SetTime(diff);
            if (_totalbytes > 0 & _donebytes > 0) {
                double speed = _donebytes / diff.TotalSeconds;
                var remaining = new TimeSpan(0, 0, (int)Math.Round((_totalbytes - _donebytes) / speed));
                SetRemainingLabel(remaining, speed);
            }
        }

        //populate tree on expand
        private void treeListView1_BeforeExpand(ItemExpandEventArgs e)
        {
            // Only a row that still holds the single "!PH!" placeholder is filled in; the
            // placeholder is removed and the real children are added from the row's SyncNode, so a
            // folder is filled only once.
            if (e.Item.Nodes.Count == 1 && Operators.CompareString(e.Item.Nodes[0].Text, "!PH!", false) == 0) {
                e.Item.Nodes.Clear();
                SyncControl control = (SyncControl)e.Item.SubItems[2].ItemControl;
                var node = control.Node;
                // With update true, each new row's action control is refreshed after it is
                // created.
                SingleConvert(ref node, ref e.Item, true);
            }
        }

        /// <summary>
        /// Toggles remembering on the selected row's action control and flips the menu tick to
        /// match it.
        /// </summary>
        private void MenuItemRemember_Click(object sender, EventArgs e)
        {
            TreeListNode selectednode = treeListView1.SelectedNode;
            IActionControl control = (IActionControl)selectednode.SubItems[2].ItemControl;
            control.Remember = !control.Remember;
            MenuItemRemember.Checked = !MenuItemRemember.Checked;
        }

        /// <summary>
        /// Before the menu opens, the Remember tick is set from the selected row's control, so the
        /// toggle above starts from the row's real state.
        /// </summary>
        private void TreeMenu_Popup(object sender, EventArgs e)
        {
            TreeListNode selectednode = treeListView1.SelectedNode;
            IActionControl control = (IActionControl)selectednode.SubItems[2].ItemControl;
            MenuItemRemember.Checked = control.Remember;
        }
    }
}
