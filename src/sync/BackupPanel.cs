/*
 * Shows a backup task as a tree of files with progress readouts, and runs its analysis and backup
 * on worker threads. Analyse or ReAnalyse starts RunAnalysis on a background thread, which
 * compares the file structures with BackupAnalyse and turns the task's SyncNode tree into
 * tree-list rows, then hands control back to the UI thread through SetTree. SetTree either raises
 * AnalysisFinished or Cancelled, or chains straight into Sync when autosync was requested. Sync
 * picks a synchroniser by the task's method and runs it on a second thread, whose events drive the
 * progress bars until FinishSync raises SyncFinished or Cancelled. The _running, _cancel and
 * _error flags are shared across these threads and decide every branch, and SetTask must be called
 * before any run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using SynapticEffect.Forms;
using static sync.Theme;

namespace sync
{
	[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class BackupPanel : System.Windows.Forms.UserControl, IProcessPanel
	{
		
		/// <summary>
		/// Backing field for the current analyser; only reach it through the _analyser property so
		/// event wiring stays consistent.
		/// </summary>
		private BackupAnalyse __analyser;
		
		/// <summary>
		/// The setter unhooks LeftStatusChange from the old analyser before hooking the new one, so
		/// a replaced analyser can no longer write to the File Status label.
		/// </summary>
		private BackupAnalyse _analyser {
			get { return __analyser; }
			set {
				if (__analyser != null) {
					__analyser.LeftStatusChange -= LeftStatusChange;
				}
				__analyser = value;
				if (__analyser != null) {
					__analyser.LeftStatusChange += LeftStatusChange;
				}
			}
		}
		
		/// <summary>
		/// Backing field for the synchroniser chosen in Sync; assign it only through _sync so its
		/// events are rewired.
		/// </summary>
		private ISynchronize __sync;
		
		/// <summary>
		/// CopyStatusChange feeds both progress bars and StatusChange feeds the status label and
		/// the SyncFile event; detaching first keeps a previous run's synchroniser from updating
		/// this panel.
		/// </summary>
		private ISynchronize _sync {
			get { return __sync; }
			set {
				if (__sync != null) {
					__sync.CopyStatusChange -= CopyStatusChange;
					__sync.StatusChange -= StatusChange;
				}
				__sync = value;
				if (__sync != null) {
					__sync.CopyStatusChange += CopyStatusChange;
					__sync.StatusChange += StatusChange;
				}
			}
		}

		/// <summary>
		/// Delegate fields behind the IProcessPanel events; they are null while nobody subscribes,
		/// which is why every raise site tests for null first.
		/// </summary>
		private IProcessPanel.AnalysisFinishedEventHandler AnalysisFinishedEvent;
		private IProcessPanel.SyncFinishedEventHandler SyncFinishedEvent;
		private IProcessPanel.CancelledEventHandler CancelledEvent;
		private IProcessPanel.SyncStartedEventHandler SyncStartedEvent;
		private IProcessPanel.AnalysisTransitionEventHandler AnalysisTransitionEvent;
		private IProcessPanel.AnalysisStartedEventHandler AnalysisStartedEvent;
		private IProcessPanel.SyncFileEventHandler SyncFileEvent;
		private IProcessPanel.SyncFileByNameEventHandler SyncFileByNameEvent;

		/// <summary>
		/// Explicit add and remove accessors store handlers in the private fields, so the panel can
		/// invoke those fields directly.
		/// </summary>
		public event IProcessPanel.AnalysisFinishedEventHandler AnalysisFinished {
			add { AnalysisFinishedEvent += value; }
			remove { AnalysisFinishedEvent -= value; }
		}
		public event IProcessPanel.SyncFinishedEventHandler SyncFinished {
			add { SyncFinishedEvent += value; }
			remove { SyncFinishedEvent -= value; }
		}
		
		/// <summary>
		/// Cancelled carries the task ID and the value of !_error, so handlers get true for a plain
		/// cancel and false when an error ended the run.
		/// </summary>
		public event IProcessPanel.CancelledEventHandler Cancelled {
			add { CancelledEvent += value; }
			remove { CancelledEvent -= value; }
		}
		public event IProcessPanel.SyncStartedEventHandler SyncStarted {
			add { SyncStartedEvent += value; }
			remove { SyncStartedEvent -= value; }
		}
		public event IProcessPanel.AnalysisTransitionEventHandler AnalysisTransition {
			add { AnalysisTransitionEvent += value; }
			remove { AnalysisTransitionEvent -= value; }
		}
		public event IProcessPanel.AnalysisStartedEventHandler AnalysisStarted {
			add { AnalysisStartedEvent += value; }
			remove { AnalysisStartedEvent -= value; }
		}
		public event IProcessPanel.SyncFileEventHandler SyncFile {
			add { SyncFileEvent += value; }
			remove { SyncFileEvent -= value; }
		}
		public event IProcessPanel.SyncFileByNameEventHandler SyncFileByName {
			add { SyncFileByNameEvent += value; }
			remove { SyncFileByNameEvent -= value; }
		}
		
		#region " Variables "

        /// <summary>
        /// Set by SetTask and passed by reference to the analyser and to each synchroniser;
        /// RunAnalysis and RunSync write its Tree back after working on a local copy.
        /// </summary>
        private Task _task;

        /// <summary>
        /// Copied from the task's info in SetTask and passed to every event, so listeners can tell
        /// which panel raised it.
        /// </summary>
        private string _taskid;

        /// <summary>
        /// Totals of bytes and files the backup will move, filled by RecursiveCount at the start of
        /// RunSync and read by the progress and speed calculations.
        /// </summary>
        private long _totalbytes = 0L;
		private long _totalfiles = 0L;
		
		/// <summary>
		/// Bytes finished so far, grown by CopyStatusChange from the synchroniser thread and read
		/// by Timer1_Tick on the UI thread.
		/// </summary>
		private long _donebytes = 0L;
		private long _donefiles = 0L;
        /// <summary>
        /// Built on the analysis thread by Convert and added to the view on the UI thread by
        /// SetTree.
        /// </summary>
        private TreeListNode _rootlistnode;

        /// <summary>
        /// File-type icons for the rows; Convert replaces the list on each analysis and fills it
        /// under the keys "logo", "dir" and one key per file extension.
        /// </summary>
        private ImageList _icons;
        /// <summary>
        /// Each Analyse, ReAnalyse and Sync call creates a new thread and stores it in one of these
        /// fields.
        /// </summary>
        private Thread _analysisthread;
        private Thread _syncthread;
		
		/// <summary>
		/// _cancel is raised by Cancel or by an error and polled by DoSleep, the convert loops and
		/// RecursiveCount. _running blocks a second run while one is active. _autosync makes a
		/// finished analysis go straight into Sync. _realtime is set only by ReAnalyse: it delays
		/// the analysis, lowers thread priority and ends the run early when nothing differs.
		/// </summary>
		private bool _cancel = false;
		private bool _running = false;
		private bool _autosync = false;
        private bool _realtime = false;
        private bool _error = false;
		
        /// <summary>
        /// Set when Sync starts; Timer1_Tick measures elapsed time and speed from it.
        /// </summary>
        private DateTime _starttime = new DateTime();

        #endregion
		
        /// <summary>
        /// Delegate types used with Control.Invoke so the setters below can re-run themselves on
        /// the UI thread.
        /// </summary>
        public delegate void Callback();

        public delegate void StringCallback(string value);

        public delegate void IntegerCallback(int value);

        public delegate void RemainingCallback(TimeSpan time, double speed);

        public delegate void TimeCallback(TimeSpan time);

        /// <summary>
        /// Builds the designer controls, applies the theme colours and hides the timing readouts
        /// until a backup starts.
        /// </summary>
        public BackupPanel()
		{
			
			//This call is required by the Windows Form Designer.
			InitializeComponent();

            // Both colours come from Theme's colour table, imported statically above.
            this.BackColor = ColorTable.PanelOverflowBackground;
            this.ForeColor = ColorTable.PanelText;
			
			//Add any initialization after the InitializeComponent() call
			SyncGUI(false);
			
        	// Control.Invoke needs a window handle; creating it here lets worker threads marshal
        	// status updates even if the panel has not been shown yet.
        	if (!this.Created) {
				this.CreateHandle();
			}
		}

        /// <summary>
        /// Null until SetTask is called.
        /// </summary>
        public string TaskID
        {
            get { return _taskid; }
        }

        /// <summary>
        /// Returns an empty string when no task has been set yet.
        /// </summary>
        public string TaskName
        {
            get
            {
                if (_task == null)
                {
                    return "";
                }
                return _task.Name;
            }
        }

        /// <summary>
        /// Must be called before Analyse, ReAnalyse or Sync, since those dereference _task and its
        /// Info, Tree and options without checks.
        /// </summary>
        public void SetTask(ref Task task)
        {
            _task = task;
            _taskid = task.Info.TaskID;
        }
		/// <summary>
		/// Acts only while a run is active and only once per run; it raises _cancel first and then
		/// asks whichever analyser or synchroniser exists to stop. The worker threads notice the
		/// flags, and their completion paths raise Cancelled.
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
		/// <summary>
		/// Starts a fresh analysis; with autosync set, SetTree runs Sync as soon as the analysis
		/// succeeds.
		/// </summary>
		public void Analyse(bool autosync = false)
		{
			
			// All flags are reset here, so a previous cancel or error never carries into the new
			// run.
			if (!_running) {
				SyncGUI(false);
				_cancel = false;
                _autosync = autosync;
                _realtime = false;
                _running = true;
                _error = false;
				
				// Raised before any work, so listeners see AnalysisStarted even if the analysis
				// later fails.
				if (AnalysisStartedEvent != null) {
					AnalysisStartedEvent(_taskid);
				}
                // Marquee style because the total amount of work is unknown until the analysis
                // ends; SetTree switches back to Blocks.
                TotalProgressBar.Style = ProgressBarStyle.Marquee;
                TotalProgressBar.Value = 0;
			    TotalProgressLabel.Text = "Total Status: Analysing source file structures";
			    LeftProgressLabel.Text = "File Status: Connecting to file structure";
			    // Lets the new status text paint before the old rows are cleared and the thread
			    // starts.
			    Application.DoEvents();
			    // The old analyser is disposed before the property setter swaps in the new one and
			    // moves the LeftStatusChange handler.
			    if (_analyser != null) {
			    	_analyser.Dispose();
			    }
			    treeListView1.Nodes.Clear();
			    treeListView1.Refresh();
			    _analyser = new BackupAnalyse(ref _task);
                // A background thread does not keep the process alive when the application closes.
                _analysisthread = new Thread(RunAnalysis);
                _analysisthread.IsBackground = true;
			    _analysisthread.Priority = ThreadPriority.BelowNormal;
			    _analysisthread.Start();
			} else {
				Interaction.MsgBox("Process already running", Constants.vbExclamation, null);
			}
		}
		
        /// <summary>
        /// Sleeps in 100 ms slices so a cancel ends the wait within one slice; for 2000, i takes 1,
        /// 101, ... 1901, giving 20 slices or two seconds, and the default of 100 gives one slice.
        /// </summary>
        private void DoSleep(int milliseconds = 100)
        {
            for (int i = 1; i <= milliseconds; i += 100) {
                Thread.Sleep(100);
                if (_cancel) {
                	break;
                }
            }
        }
        /// <summary>
        /// Runs on the analysis thread; it never touches controls directly and reaches the UI only
        /// through SetTotalStatus and Invoke.
        /// </summary>
        private void RunAnalysis()
        {
        	// Only ReAnalyse sets _realtime, so only those runs wait two seconds first; a cancel
        	// cuts the wait short.
        	if (_realtime) {
        		DoSleep(2000);
        	}
        	// Analyse returns true on success; on failure both _error and _cancel are raised, so
        	// SetTree reports the error and Sync refuses to start.
        	_error = !_analyser.Analyse();
        	if (_error) {
				_cancel = true;
			}
			SetTotalStatus("Total Status: Comparing source file structures");
            if (!_analyser.Cancelled & !_error){
            	// For a ReAnalyse run the tree is initialised and its root state is read through
            	// the three-flag indexer; when that state is Equal or Skip, FinishSync ends the
            	// run at once and, since _cancel is false, raises SyncFinished without building
            	// any rows.
            	if (_realtime) {
            		this._task.Tree.Initialise();
            		if ((this._task.Tree[false, false, false] == ISyncNode.SyncState.Equal) | (this._task.Tree[false, false, false] == ISyncNode.SyncState.Skip)) {
		                FinishSync();
                        return;
            		}
            	}
            	// Convert takes the node by reference, so a local is passed and written back to
            	// the task in case Convert replaced it.
            	SyncNode tree = this._task.Tree;
            	this._rootlistnode = Convert(ref tree);
            	this._task.Tree = tree;
            }
			
            // Control.Invoke blocks until SetTree has run on the UI thread, so this thread ends
            // only after the result is shown.
            Callback d = SetTree;
            this.Invoke(d);
		}
        /// <summary>
        /// Picks the status message and the next step for a finished analysis; the first check
        /// re-enters it on the UI thread if it is called from elsewhere.
        /// </summary>
        private void SetTree()
        {
        	if (treeListView1.InvokeRequired) {
				Callback d = SetTree;
				this.Invoke(d);
				return ;
			}
            // Rows are added only for an analysis that was neither cancelled nor failed; otherwise
            // the list stays empty from the Clear in Analyse.
            if (!_analyser.Cancelled & !_error & !_cancel) {
				treeListView1.Nodes.Add(_rootlistnode);
			    treeListView1.SmallImageList = _icons;
                _rootlistnode.Expand();
                treeListView1.AdjustScrollbars();
                treeListView1.Invalidate();
                treeListView1.Refresh();
                TotalProgressLabel.Text = "Total Status: Analysis Complete";
            } else if (!_error) {
                TotalProgressLabel.Text = "Total Status: Analysis Cancelled";
            } else if (_analyser.LostConnection) {
                TotalProgressLabel.Text = "Total Status: Analysis Cancelled Due To Error - Lost Connection";
            } else {
                TotalProgressLabel.Text = "Total Status: Analysis Cancelled Due To Error";
            }
            
            // Shows the bytes needed on the backup side; for example NeedRight = 2,000,000 gives
            // "File Status: 1.9 MBytes needed".
            if (!_analyser.Cancelled & !_error) {
                LeftProgressLabel.Text = "File Status: " + GetSize(_task.Tree.NeedRight) + " needed";
            } else {
                LeftProgressLabel.Text = "File Status: ";
            }
            TotalProgressBar.Style = ProgressBarStyle.Blocks;
            // Three outcomes: autosync without cancel raises AnalysisFinished and starts Sync; any
            // cancel raises Cancelled with !_error; a manual run without cancel raises
            // AnalysisFinished and waits for the user.
            if (_autosync & !_cancel) {
            	if (AnalysisFinishedEvent != null) {
                    AnalysisFinishedEvent(_taskid);
                }
            	// _running has to be false here, because Sync only starts when no process is
            	// marked as running.
            	_running = false;
                Sync();
            } else if (_cancel) {
                _running = false;
                if (CancelledEvent != null) {
                    CancelledEvent(_taskid, !_error);
                }
            } else if (!_autosync) {
                _running = false;
                if (AnalysisFinishedEvent != null) {
                    AnalysisFinishedEvent(_taskid);
                }
            }
        }
        /// <summary>
        /// Picks the unit so the number stays below 500 of it; negatives show as 0. For example 600
        /// bytes gives "0.6 KBytes" (600/1024 = 0.586) and 2,000,000 gives "1.9 MBytes".
        /// </summary>
        private string GetSize(long bytes)
        {
            if (bytes < 0) {
                return "0 Bytes";
            } else if (bytes < 500) {
                return bytes + " Bytes";
            } else if (bytes < 500 * 1024) {
                return (bytes / 1024.0).ToString("##0.0") + " KBytes";
            } else if (bytes < 500 * 1024 * 1024) {
                return (bytes / (1024.0 * 1024)).ToString("##0.0") + " MBytes";
            } else {
                return (bytes / (1024.0 * 1024 * 1024)).ToString("####0.0") + " GBytes";
            }
        }
        /// <summary>
        /// Safe to call from any thread: off the UI thread it re-runs itself through Invoke. Any
        /// exception is caught and dropped, so a failed label update never reaches the calling
        /// worker thread.
        /// </summary>
        private void SetTotalStatus(string value)
		{
			try {
        		if (TotalProgressLabel.InvokeRequired) {
					StringCallback d = SetTotalStatus;
					this.Invoke(d, new object[] {value});
				} else {
					TotalProgressLabel.Text = value;
				}
        	} catch (Exception ex) {
        	}
        }
		
        /// <summary>
        /// Builds the root row "Backup Job" and only the first level below it; deeper levels are
        /// built on demand when a folder is expanded. Each row's sub-items hold size, date and a
        /// BackupControl, in that order, which is why the menu handlers read SubItems[2].
        /// </summary>
        private TreeListNode Convert(ref SyncNode node)
        {
            // The state-icon list goes only to the root's BackupControl; _icons is a separate list
            // that holds the row icons.
            ImageList stateIcons = this.AddIcons(new Size(16, 16));
            this._icons = new ImageList();
            this._icons.ImageSize = new Size(16, 16);
            this._icons.ColorDepth = ColorDepth.Depth32Bit;

            TreeListNode root = new TreeListNode();
            root.Text = "Backup Job";

            // The node's size comes from its indexer with false; with nothing on the left the size
            // shows "-", and the root's date column stays empty either way.
            if (node.leftexists) {
                root.SubItems.Add(this.FormatSize(node[false]));
                root.SubItems.Add("");
            } else {
                root.SubItems.Add("-");
                root.SubItems.Add("");
            }

            // BackupControl takes the view by reference; writing it back goes through the
            // treeListView1 property, whose setter unhooks and rehooks BeforeExpand, so the
            // handler stays attached exactly once.
            Control view = this.treeListView1;
            // BackupControl reports the bytes needed through this callback, and NeedChange then
            // updates the File Status label.
            BackupControl.NeedCallback needCallback = new BackupControl.NeedCallback(this.NeedChange);
            BackupControl rootControl = new BackupControl(ref node, ref root, ref view, stateIcons, ref needCallback);
            this.treeListView1 = (TreeListView)view;
            root.SubItems.Add(rootControl);
            // "logo" and "dir" must be in _icons before SingleConvert looks up "dir" by key.
            Bitmap bitmap = new Bitmap(sync.My.Resources.Resources.logo.ToBitmap(), _icons.ImageSize);
            _icons.Images.Add("logo", bitmap);
            bitmap = new Bitmap(sync.My.Resources.Resources.folder16.ToBitmap(), _icons.ImageSize);
            _icons.Images.Add("dir", bitmap);
            root.ImageIndex = _icons.Images.IndexOfKey("logo");
            this.SingleConvert(ref node, ref root);
            // After the first level of rows exists, KeepOld is taken from the SavePrevious option
            // before Initialise, and remembered selections are applied last.
            node.KeepOld = _task.AdvancedOptions.SavePrevious;
            node.Initialise();
            node.applyRemember();
            return root;
        }

        /// <summary>
        /// Ignored while a run is active, so selection changes don't overwrite the copy status
        /// shown during a backup.
        /// </summary>
        private void NeedChange(long right)
        {
            if (!this._running) {
                this.SetLeftStatus("File Status: " + this.GetSize(right) + " needed");
            }
        }

        /// <summary>
        /// Adds one level of children under treeroot, folders before files, each with a
        /// BackupControl in the Action column. With update true, which is how BeforeExpand calls
        /// it, Update is called on each new control.
        /// </summary>
        private void SingleConvert(ref SyncNode root, ref TreeListNode treeroot, bool update = false)
        {
            // Sorting follows the task's case-sensitivity setting, so the row order matches the
            // order the node holds.
            root.Sort(_task.CaseSensitive);
            foreach (SyncNode folder in root.childfolders) {
                SyncNode child = folder;
                // A cancel stops adding rows; rows already added stay in place.
                if (_cancel) {
                	break;
				}
                TreeListNode treeChild = new TreeListNode();
                treeChild.Text = child.displayname;
                if (child.leftexists) {
                    treeChild.SubItems.Add(this.FormatSize(child[false]));
                    treeChild.SubItems.Add(child.leftdate.ToString());
                } else {
                    treeChild.SubItems.Add("-");
                    treeChild.SubItems.Add("-");
                }

                Control view = treeListView1;
                BackupControl childBC = new BackupControl(ref child, ref treeChild, ref view);
                treeListView1 = (TreeListView)view;
                if (update) {
                    childBC.Update();
                }
                treeChild.SubItems.Add(childBC);
                treeChild.ImageIndex = this._icons.Images.IndexOfKey("dir");
                treeroot.Nodes.Add(treeChild);

                // A folder with children gets a single "!PH!" placeholder, so the view shows it as
                // expandable without building its subtree; treeListView1_BeforeExpand later swaps
                // it for the real children.
                if (child.childfiles.Count > 0 | child.childfolders.Count > 0) {
                    TreeListNode placeholder = new TreeListNode();
                    placeholder.Text = "!PH!";
                    treeChild.Nodes.Add(placeholder);
                }
            }

            foreach (SyncNode file in root.childfiles) {
                SyncNode child = file;
                if (_cancel) {
                	break;
				}
                TreeListNode treeChild = new TreeListNode();
                treeChild.Text = child.displayname;
                if (child.leftexists) {
                    treeChild.SubItems.Add(this.FormatSize(child[false]));
                    treeChild.SubItems.Add(child.leftdate.ToString());
                } else {
                    treeChild.SubItems.Add("-");
                    treeChild.SubItems.Add("-");
                }

                Control view = treeListView1;
                BackupControl childBC = new BackupControl(ref child, ref treeChild, ref view);
                treeListView1 = (TreeListView)view;
                if (update) {
                    childBC.Update();
                }
                treeChild.SubItems.Add(childBC);
                // The key is the text from the last dot: "report.pdf" gives ".pdf", "a.tar.gz"
                // gives ".gz", and a name with no dot such as "README" uses the single-space key.
                string ext;
                int pos = child.displayname.LastIndexOf(".");
                if (pos < 0) {
                    ext = " ";
                } else {
                    ext = child.displayname.Substring(pos);
                }
                // IndexOfKey returns -1 for a missing key, so each distinct extension fetches its
                // icon once and later files reuse that index.
                int key = this._icons.Images.IndexOfKey(ext);
                if (key == -1) {
                    Bitmap bitmap = this.GetIconForFileType(ext, this._icons.ImageSize);
                    this._icons.Images.Add(ext, bitmap);
                    treeChild.ImageIndex = this._icons.Images.IndexOfKey(ext);
                } else {
                    treeChild.ImageIndex = key;
                }
                treeroot.Nodes.Add(treeChild);
            }
        }

        /// <summary>
        /// Builds the whole subtree in one pass, recursing into each folder, with no placeholders
        /// and no Update calls; a cancel still stops each loop.
        /// </summary>
        private void RecursiveConvert(ref SyncNode root, ref TreeListNode treeroot)
        {
            root.Sort(_task.CaseSensitive);
            foreach (SyncNode folder in root.childfolders) {
                SyncNode child = folder;
                if (_cancel) {
                	break;
				}
                TreeListNode treeChild = new TreeListNode();
                treeChild.Text = child.displayname;
                if (child.leftexists) {
                    treeChild.SubItems.Add(this.FormatSize(child[false]));
                    treeChild.SubItems.Add(child.leftdate.ToString());
                } else {
                    treeChild.SubItems.Add("-");
                    treeChild.SubItems.Add("-");
                }
                Control view = treeListView1;
                BackupControl childBC = new BackupControl(ref child, ref treeChild, ref view);
                treeListView1 = (TreeListView)view;
                treeChild.SubItems.Add(childBC);
                treeChild.ImageIndex = this._icons.Images.IndexOfKey("dir");
                treeroot.Nodes.Add(treeChild);
                RecursiveConvert(ref child, ref treeChild);
            }

            foreach (SyncNode file in root.childfiles) {
                SyncNode child = file;
                if (_cancel) {
                	break;
					}
                TreeListNode treeChild = new TreeListNode();
                treeChild.Text = child.displayname;
                if (child.leftexists) {
                    treeChild.SubItems.Add(this.FormatSize(child[false]));
                    treeChild.SubItems.Add(child.leftdate.ToString());
                } else {
                    treeChild.SubItems.Add("-");
                    treeChild.SubItems.Add("-");
                }

                Control view = treeListView1;
                BackupControl childBC = new BackupControl(ref child, ref treeChild, ref view);
                treeListView1 = (TreeListView)view;
                treeChild.SubItems.Add(childBC);

                string ext;
                int pos = child.displayname.LastIndexOf(".");
                if (pos < 0) {
                    ext = " ";
                } else {
                    ext = child.displayname.Substring(pos);
                }
                int key = this._icons.Images.IndexOfKey(ext);
                if (key == -1) {
                    Bitmap bitmap = this.GetIconForFileType(ext, this._icons.ImageSize);
                    this._icons.Images.Add(ext, bitmap);
                    treeChild.ImageIndex = this._icons.Images.IndexOfKey(ext);
                } else {
                    treeChild.ImageIndex = key;
                }
                treeroot.Nodes.Add(treeChild);
            }
        }

        /// <summary>
        /// Uses a "0,0" custom format, which inserts the current culture's group separator; 1234567
        /// becomes "1,234,567" with a comma separator.
        /// </summary>
        private string FormatSize(long size)
        {
            return string.Format("{0:0,0}", size);
        }

        /// <summary>
        /// Builds a string of characters picked at random from the table below; GetIconForFileType
        /// uses it for temporary file names. A count of 1 or less returns an empty string.
        /// </summary>
        private string GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1) {
                return "";
            }
            string str = "";
            Random RandomClass = new Random();
            char[] strarray = new char[36];
            strarray[0] = 'a';
            strarray[1] = 'b';
            strarray[2] = 'c';
            strarray[3] = 'd';
            strarray[4] = 'e';
            strarray[5] = 'f';
            strarray[6] = 'g';
            strarray[7] = 'h';
            strarray[8] = 'i';
            strarray[9] = 'j';
            strarray[10] = 'k';
            strarray[11] = 'l';
            strarray[12] = 'm';
            strarray[13] = 'n';
            strarray[14] = 'o';
            strarray[15] = 'p';
            strarray[16] = 'q';
            strarray[17] = 'r';
            strarray[18] = 's';
            strarray[19] = 't';
            strarray[20] = 'u';
            strarray[21] = 'v';
            strarray[22] = 'w';
            strarray[23] = 'x';
            strarray[24] = 'y';
            strarray[25] = 'z';
            strarray[26] = '0';
            strarray[27] = '1';
            strarray[28] = '2';
            strarray[29] = '3';
            strarray[30] = '4';
            strarray[31] = '5';
            strarray[32] = '6';
            strarray[33] = '7';
            strarray[34] = '8';
            strarray[35] = '9';
            for (int Cnt = 0; Cnt <= NumberOfChars; Cnt++) {
                str = str + strarray[RandomClass.Next(0, 34)].ToString();
            }
            return str;
        }
        /// <summary>
        /// ExtractAssociatedIcon returns the icon the shell links to the file's type, and the
        /// bitmap is scaled to the requested size.
        /// </summary>
        private Bitmap GetIconFromFile(string FilePath, Size size)
        {
            Icon icon = Icon.ExtractAssociatedIcon(FilePath);
            Bitmap bitmap = new Bitmap(icon.ToBitmap(), size);
            return bitmap;
        }
        /// <summary>
        /// Gets an extension's icon by creating an empty temporary file with that extension and
        /// asking the shell for its associated icon. The loop draws new random names until one is
        /// unused, for example Temp\&lt;random&gt;.pdf, and the file is deleted afterwards.
        /// </summary>
        private Bitmap GetIconForFileType(string FileExt, Size size)
        {
            string str = sync.My.MyProject.Computer.FileSystem.SpecialDirectories.Temp + System.IO.Path.DirectorySeparatorChar + GetRandomString(10) + FileExt;
            while (sync.My.MyProject.Computer.FileSystem.FileExists(str)) {
                str = sync.My.MyProject.Computer.FileSystem.SpecialDirectories.Temp + System.IO.Path.DirectorySeparatorChar + GetRandomString(10) + FileExt;
            }

            // The file is created and closed at once, because ExtractAssociatedIcon needs a path
            // that exists.
            try {
                FileStream fileStream = new FileStream(str, FileMode.Create, FileAccess.Write);
                fileStream.Close();
            } catch (Exception ex) {
            }

            Bitmap bitmap = this.GetIconFromFile(str, size);
            try {
                sync.My.MyProject.Computer.FileSystem.DeleteFile(str);
            } catch (Exception ex2) {
            }

            return bitmap;
        }
        /// <summary>
        /// Loads the state icons, each in a green and a grey variant plus a plain "conflict", under
        /// string keys, all scaled to one size.
        /// </summary>
        private ImageList AddIcons(Size size)
        {
            ImageList imageList = new ImageList();
            imageList.ImageSize = size;
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            Bitmap image = new Bitmap(sync.My.Resources.Resources.conflict_green.ToBitmap(), size);
            imageList.Images.Add("conflict_green", image);

            image = new Bitmap(sync.My.Resources.Resources.equal_green.ToBitmap(), size);
            imageList.Images.Add("equal_green", image);

            image = new Bitmap(sync.My.Resources.Resources.fileleft_green.ToBitmap(), size);
            imageList.Images.Add("fileleft_green", image);

            image = new Bitmap(sync.My.Resources.Resources.fileright_green.ToBitmap(), size);
            imageList.Images.Add("fileright_green", image);

            image = new Bitmap(sync.My.Resources.Resources.folderleft_green.ToBitmap(), size);
            imageList.Images.Add("folderleft_green", image);

            image = new Bitmap(sync.My.Resources.Resources.folderright_green.ToBitmap(), size);
            imageList.Images.Add("folderright_green", image);

            image = new Bitmap(sync.My.Resources.Resources.pause_green.ToBitmap(), size);
            imageList.Images.Add("pause_green", image);

            image = new Bitmap(sync.My.Resources.Resources.processleft_green.ToBitmap(), size);
            imageList.Images.Add("processleft_green", image);

            image = new Bitmap(sync.My.Resources.Resources.processright_green.ToBitmap(), size);
            imageList.Images.Add("processright_green", image);

            image = new Bitmap(sync.My.Resources.Resources.skip_green.ToBitmap(), size);
            imageList.Images.Add("skip_green", image);

            image = new Bitmap(sync.My.Resources.Resources.tick_green.ToBitmap(), size);
            imageList.Images.Add("tick_green", image);

            image = new Bitmap(sync.My.Resources.Resources.conflict_grey.ToBitmap(), size);
            imageList.Images.Add("conflict_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.equal_grey.ToBitmap(), size);
            imageList.Images.Add("equal_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.fileleft_grey.ToBitmap(), size);
            imageList.Images.Add("fileleft_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.fileright_grey.ToBitmap(), size);
            imageList.Images.Add("fileright_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.folderleft_grey.ToBitmap(), size);
            imageList.Images.Add("folderleft_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.folderright_grey.ToBitmap(), size);
            imageList.Images.Add("folderright_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.pause_grey.ToBitmap(), size);
            imageList.Images.Add("pause_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.processleft_grey.ToBitmap(), size);
            imageList.Images.Add("processleft_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.processright_grey.ToBitmap(), size);
            imageList.Images.Add("processright_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.skip_grey.ToBitmap(), size);
            imageList.Images.Add("skip_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.tick_grey.ToBitmap(), size);
            imageList.Images.Add("tick_grey", image);

            image = new Bitmap(sync.My.Resources.Resources.conflict.ToBitmap(), size);
            imageList.Images.Add("conflict", image);

            return imageList;
        }

        /// <summary>
        /// Same marshalling pattern as SetTotalStatus, for the File Status label; exceptions are
        /// swallowed in the same way.
        /// </summary>
        private void SetLeftStatus(string value)
        {
            try {
                if (this.LeftProgressLabel.InvokeRequired) {
                    StringCallback callback = SetLeftStatus;
                    this.Invoke(callback, new object[] { value });
                } else {
                    this.LeftProgressLabel.Text = value;
                }
            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Handler for the analyser's LeftStatusChange event; it arrives on the analysis thread, so
        /// it goes through SetLeftStatus.
        /// </summary>
        private void LeftStatusChange(string status)
        {
            SetLeftStatus("File Status: " + status);
        }

        /// <summary>
        /// Starts the backup of an analysed tree; it refuses while a process is running or after a
        /// cancelled or failed analysis.
        /// </summary>
        public void Sync()
        {
            if (!_running & !_cancel & !_error) {
                // When the stored version setting is 0 and the tree holds more than 100 items, for
                // example 60 left plus 50 right, Upgrade is called, its result is stored and the
                // backup does not start.
                if (sync.My.MySettingsProperty.Settings.version == 0 && (_task.Tree.LeftFiles + _task.Tree.RightFiles) > 100) {
                    sync.My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Free, !sync.My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No more than 100 items in a task" + Constants.vbCrLf + "No more than 3 tasks" + Constants.vbCrLf + Constants.vbCrLf);
                    // A run that was started for the user ends here, so its tab does not wait.
                    if (_autosync && CancelledEvent != null)
                        CancelledEvent(_taskid, false);
                    return ;
				}
                // The start time is set before SyncGUI enables Timer1, so the first tick measures
                // from this moment.
                this._starttime = DateTime.Now;
                this.SyncGUI(true);
                this._running = true;
                this._cancel = false;

                // A manual start raises SyncStarted, while a run chained from analysis raises
                // AnalysisTransition instead.
                if (!_autosync) {
                    if (SyncStartedEvent != null) {
                        SyncStartedEvent(_taskid);
                    }
                } else {
                    if (AnalysisTransitionEvent != null) {
                        AnalysisTransitionEvent(_taskid);
                    }
                }
                TotalProgressLabel.Text = "Total Status: Backing up files.";
                LeftProgressLabel.Text = "Status: ";
                TotalProgressBar.Style = ProgressBarStyle.Blocks;
                Application.DoEvents();
                // BackupCopy and BackupIncremental get their own synchronisers; every other method
                // value falls through to ZipSynchronize.
                if (_task.MethodType == TaskInfo.TaskMethod.BackupCopy) {
                    _sync = new BackupSynchronize(ref _task, _realtime);
                } else if (_task.MethodType == TaskInfo.TaskMethod.BackupIncremental) {
                    _sync = new IncrementalSynchronize(ref _task, _realtime);
                } else {
                    _sync = new ZipSynchronize(ref _task, _realtime);
                }
                _syncthread = new Thread(RunSync);
                _syncthread.IsBackground = true;
                // Runs started by ReAnalyse copy at the lowest thread priority.
                if (_realtime) {
                    _syncthread.Priority = ThreadPriority.Lowest;
                } else {
                    _syncthread.Priority = ThreadPriority.BelowNormal;
                }
                _syncthread.Start();
            } else if (_cancel | _error) {
                Interaction.MsgBox("Please analyse your files before starting a backup.", Constants.vbExclamation, null);
            } else {
                Interaction.MsgBox("Process already running", Constants.vbExclamation, null);
            }
        }
        /// <summary>
        /// Runs on the sync thread: it resets the counters, counts the work, runs the synchroniser,
        /// posts the final status and hands off to FinishSync on the UI thread.
        /// </summary>
        private void RunSync()
        {
            _donebytes = 0L;
            _donefiles = 0L;
            _totalbytes = 0L;
            _totalfiles = 0L;
            SyncNode tree = _task.Tree;
            RecursiveCount(ref tree);
            _task.Tree = tree;
            // A true result from Sync is treated as an error, which also raises _cancel so
            // FinishSync reports a cancel.
            _error = _sync.Sync(true);

            if (_error) {
                _cancel = true;
            }
            // The file bar is reset and the total bar set to 100 whatever the outcome.
            SetProgress(0);
            SetTotalProgress(100);
            SetLeftStatus("Status:");

            string email = "";
            // The note about an email is added only when the task has an address and its
            // notification options call for one; it appears on the error and complete messages but
            // not on the plain cancelled one.
            if (!string.IsNullOrEmpty(_task.Info.Email) && (_task.Info.EnableEndNotification | _task.Info.EnableSummaryNotification | _task.Info.EnableErrorNotification & _error)) {
                email = " (Email notification sent to " + _task.Info.Email + ")";
            }
            if (_error) {
                if (_sync.LostConnection) {
                    SetTotalStatus("Total Status: Backup Cancelled Due To Error - Lost Connection" + email);
                } else {
                    SetTotalStatus("Total Status: Backup Cancelled Due To Error" + email);
                }
            } else if (_cancel) {
                SetTotalStatus("Total Status: Backup Cancelled");
            } else {
                SetTotalStatus("Total Status: Complete" + email);
            }

            Callback d = FinishSync;
            this.Invoke(d);
        }
        /// <summary>
        /// Ends a run on the UI thread: it clears _running, raises Cancelled or SyncFinished and
        /// hides the timing readouts. RunSync calls it, and so does RunAnalysis when a ReAnalyse
        /// run finds nothing to do.
        /// </summary>
        public void FinishSync()
        {
        	if (this.InvokeRequired) {
        		Callback d = FinishSync;
				this.Invoke(d);
				return ;
			}
            _running = false;
        	
            if (_cancel) {
                if (CancelledEvent != null) {
                    CancelledEvent(_taskid, !_error);
                }
            } else {
                if (SyncFinishedEvent != null) {
                    SyncFinishedEvent(_taskid);
                }
            }
            this.SyncGUI(false);
        }
        
        /// <summary>
        /// The file bar is the percentage of the current file, e.g. 250 of 1000 bytes gives 25. The
        /// total bar adds each chunk's newbytes to _donebytes, so 3 MB done of 12 MB also shows 25;
        /// with no total counted, the total bar is left unchanged.
        /// </summary>
        private void CopyStatusChange(long bytesdone, long bytestotal, long newbytes)
        {
            if (bytestotal > 0) {
                SetProgress((int)Math.Round((double)bytesdone / (double)bytestotal * 100));
            } else {
                SetProgress(0);
            }
            _donebytes += newbytes;
            if (_totalbytes > 0) {
                SetTotalProgress((int)Math.Round((double)_donebytes / (double)_totalbytes * 100));
            }
        }

        /// <summary>
        /// Only moves and volume-shadow creation change the label, but every action is forwarded to
        /// SyncFile listeners.
        /// </summary>
        public void StatusChange(FileInformation file, ISyncNode.SyncAction action)
        {
            if (action == ISyncNode.SyncAction.MoveLeft | action == ISyncNode.SyncAction.MoveRight) {
                SetLeftStatus("Status: Copying " + file.Filename);
            } else if (action == ISyncNode.SyncAction.MakeVSS) {
                SetLeftStatus("Status: Creating volume shadow for " + file.Filename);
            }
            if (SyncFileEvent != null) {
                SyncFileEvent(file, action);
            }
        }
        /// <summary>
        /// Adds up the bytes and files that will move. MoveLeft counts the right-side size and
        /// MoveRight counts the node's indexer size; for example, two MoveRight files of 10 and 20
        /// bytes plus one Equal file give 30 bytes and 2 files.
        /// </summary>
        private void RecursiveCount(ref SyncNode root)
        {
            foreach (SyncNode folder in root.childfolders) {
                SyncNode child = folder;
                // A cancel stops the descent into subfolders, but files at the current level are
                // still counted.
                if (!_cancel) {
                    RecursiveCount(ref child);
                }
            }
            foreach (SyncNode child in root.childfiles)
            {
                if (child.action == ISyncNode.SyncAction.MoveLeft) {
                    _totalbytes += child.get_rightfilesize(false);
                    _totalfiles += 1L;
                } else if (child.action == ISyncNode.SyncAction.MoveRight) {
                    _totalbytes += child[false];
                    _totalfiles += 1L;
                }
            }
        }
        /// <summary>
        /// Same Invoke-and-swallow pattern for the file progress bar; a value outside the bar's
        /// range throws and is dropped there as well.
        /// </summary>
        private void SetProgress(int value)
        {
        	try {
        		if (this.FileProgressBar.InvokeRequired) {
					IntegerCallback d = SetProgress;
					this.Invoke(d, new object[] {value});
				} else {
					this.FileProgressBar.Value = value;
				}
        	} catch (Exception ex) {
        	}
        }
        private void SetTotalProgress(int value)
        {
        	try {
        		if (TotalProgressBar.InvokeRequired) {
					IntegerCallback d = SetTotalProgress;
					this.Invoke(d, new object[] {value});
				} else {
					TotalProgressBar.Value = value;
				}
        	} catch (Exception ex) {
        	}
        }

        /// <summary>
        /// True from the start of an analysis or backup until its finishing step clears it.
        /// </summary>
        public bool Running
        {
            get { return _running; }
        }
		
		#region " Auto-generated "
        /// <summary>
        /// Each property in this region hides the base member with new and forwards to it
        /// unchanged, so reads and writes behave exactly as on UserControl.
        /// </summary>
        public new System.Drawing.Color BackColor {
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		
		public new DockStyle Dock {
			get {return base.Dock;}
			set {base.Dock = value;}
		}
		public new System.Drawing.Color ForeColor {
			get {return base.ForeColor;}
			set {base.ForeColor = value;}
		}
		
		public new System.Drawing.Point Location {
			get {return base.Location;}
			set {base.Location = value;}
		}
		
		public new System.Windows.Forms.Padding Margin {
			get {return base.Margin;}
			set {base.Margin = value;}
		}
		
		public new string Name {
			get {return base.Name;}
			set {base.Name = value;}
		}

        public new System.Drawing.Size Size
        {
			get {return base.Size;}
			set {base.Size = value;}
		}
		
		public new int TabIndex {
			get {return base.TabIndex;}
			set {base.TabIndex = value;}
		}
		#endregion

        /// <summary>
        /// Same as Analyse except that it sets _realtime, which adds the two-second delay in
        /// RunAnalysis, uses the lowest thread priority, and lets an unchanged tree end the run
        /// without building rows.
        /// </summary>
        public void ReAnalyse(bool autosync = false)
		{
			if (!_running) {
				_cancel = false;
                _autosync = autosync;
                _realtime = true;
			    _running = true;
				
				if (AnalysisStartedEvent != null) {
					AnalysisStartedEvent(_taskid);
				}
                TotalProgressBar.Style = ProgressBarStyle.Marquee;
                TotalProgressBar.Value = 0;
			    TotalProgressLabel.Text = "Total Status: Analysing source file structures";
			    LeftProgressLabel.Text = "File Status: Connecting to file structure";
			    Application.DoEvents();
			    if (_analyser != null) {
			    	_analyser.Dispose();
			    }
			    treeListView1.Nodes.Clear();
			    treeListView1.Refresh();
			    _analyser = new BackupAnalyse(ref _task);
                _analysisthread = new Thread(RunAnalysis);
                _analysisthread.IsBackground = true;
			    _analysisthread.Priority = ThreadPriority.Lowest;
			    _analysisthread.Start();
			} else {
				Interaction.MsgBox("Process already running", Constants.vbExclamation, null);
			}
		}

        /// <summary>
        /// Reads and writes Visible directly.
        /// </summary>
        public bool Visable
        {
            get { return Visible; }
            set { Visible = value; }
        }
        /// <summary>
        /// Marks the selected row to be backed up; when the task's RememberSelection option is on,
        /// the row also keeps this choice through its Remember flag.
        /// </summary>
        private void MenuItem1_Click(System.Object sender, System.EventArgs e)
        {
            TreeListNode node = treeListView1.SelectedNode;
            // Sub-items hold size, date and then the BackupControl, so index 2 is the row's
            // control.
            BackupControl child = (BackupControl)(node.SubItems[2].ItemControl);

            child.ChangeState(BackupControl.StateChanger.LeftToRight, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                child.Remember = true;
            }
            treeListView1.Refresh();
        }

        /// <summary>
        /// Marks the selected row as not to be copied, with the same remember rule as above.
        /// </summary>
        private void MenuItem3_Click(System.Object sender, System.EventArgs e)
        {
            TreeListNode node = treeListView1.SelectedNode;
            BackupControl child = (BackupControl)(node.SubItems[2].ItemControl);

            child.ChangeState(BackupControl.StateChanger.DoNotCopy, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                child.Remember = true;
            }
            treeListView1.Refresh();
        }

        /// <summary>
        /// Returns the selected row to the recommended action, with the same remember rule.
        /// </summary>
        private void MenuItem4_Click(System.Object sender, System.EventArgs e)
        {
            TreeListNode node = treeListView1.SelectedNode;
            BackupControl child = (BackupControl)(node.SubItems[2].ItemControl);

            child.ChangeState(BackupControl.StateChanger.AsRecommended, true);
            if (_task.Info.AdvancedOptions.RememberSelection) {
                child.Remember = true;
            }
            treeListView1.Refresh();
        }
        /// <summary>
        /// Showing the readouts narrows the total bar by 60 pixels to leave room for TimeLabel,
        /// resets both readouts and starts Timer1, which ticks once a second; hiding reverses all
        /// of this.
        /// </summary>
        private void SyncGUI(bool show)
        {
            if (show) {
                TotalProgressBar.Width = this.Width - 60;
                TimeLabel.Visible = true;
                RemainingLabel.Visible = true;
                this.SetRemainingLabel(new TimeSpan(0L), 0.0);
                this.SetTime(new TimeSpan(0L));
                SetRemainingLocation();
                Timer1.Enabled = true;
            } else {
                TotalProgressBar.Width = this.Width - 5;
                TimeLabel.Visible = false;
                RemainingLabel.Visible = false;
                Timer1.Enabled = false;
            }
        }

        /// <summary>
        /// RemainingLabel auto-sizes as its text changes, so it is moved again to keep its right
        /// edge 3 pixels from the panel edge.
        /// </summary>
        private void RemainingLabel_Resize(object sender, EventArgs e)
        {
            SetRemainingLocation();
        }

        private void SetRemainingLocation()
        {
            // For a panel 855 wide and a label 180 wide, X becomes 855 - 180 - 3 = 672; Y is kept.
            RemainingLabel.Location = new Point(this.Width - RemainingLabel.Width - 3, RemainingLabel.Location.Y);
        }

        /// <summary>
        /// Re-runs itself on the UI thread when needed, then picks the unit so the number stays
        /// below 500 of it; for example 2,000,000 B/s shows "1.9MB/s". Only the Hours, Minutes and
        /// Seconds parts of the time are shown.
        /// </summary>
        private void SetRemainingLabel(TimeSpan time, double speed)
        {
            if (RemainingLabel.InvokeRequired)
            {
                RemainingCallback d = SetRemainingLabel;
                this.Invoke(d, new object[] { time, speed });
            }
            else
            {
                if (speed < 500.0)
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":"
                                + time.Minutes.ToString("00") + ":"
                                + time.Seconds.ToString("00") + ", Speed: "
                                + speed.ToString("##0.0") + "B/s";
                }
                else if (speed < 500.0 * 1024)
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":"
                                + time.Minutes.ToString("00") + ":"
                                + time.Seconds.ToString("00") + ", Speed: "
                                + (speed / 1024.0).ToString("##0.0") + "KB/s";
                }
                else if (speed < 500.0 * 1024 * 1024)
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":"
                                + time.Minutes.ToString("00") + ":"
                                + time.Seconds.ToString("00") + ", Speed: "
                                + (speed / (1024.0 * 1024)).ToString("##0.0") + "MB/s";
                }
                else
                {
                    RemainingLabel.Text = "Remaining: " + time.Hours.ToString("00") + ":"
                                + time.Minutes.ToString("00") + ":"
                                + time.Seconds.ToString("00") + ", Speed: "
                                + (speed / (1024.0 * 1024 * 1024)).ToString("##0.0") + "GB/s";
                }
            }
        }

        /// <summary>
        /// Shows elapsed time as hh:mm:ss from the TimeSpan's Hours, Minutes and Seconds parts.
        /// </summary>
        private void SetTime(TimeSpan time)
        {
            if (TimeLabel.InvokeRequired)
            {
                TimeCallback d = SetTime;
                this.Invoke(d, new object[] { time });
            }
            else
            {
                TimeLabel.Text = time.Hours.ToString("00") + ":"
                + time.Minutes.ToString("00") + ":"
                + time.Seconds.ToString("00");
            }
        }

        /// <summary>
        /// Updates elapsed time every tick; speed is bytes done per elapsed second, and the
        /// remaining time is the bytes left divided by that speed. For example, 3 MB of 12 MB done
        /// after 10 s gives 0.3 MB/s and 30 s remaining. Nothing is estimated until both totals are
        /// above zero.
        /// </summary>
        private void Timer1_Tick(object sender, System.EventArgs e)
        {
            DateTime timenow = DateTime.Now;
            TimeSpan diff = timenow.Subtract(this._starttime);
            SetTime(diff);
            if (this._totalbytes > 0 & this._donebytes > 0)
            {
                double speed = _donebytes / diff.TotalSeconds;
                TimeSpan remainingtime = new TimeSpan(0, 0, (int)Math.Round((this._totalbytes - this._donebytes) / speed));
                SetRemainingLabel(remainingtime, speed);
            }
        }

        /// <summary>
        /// The first expand of a folder finds its lone "!PH!" placeholder, clears it and builds the
        /// real children from the node behind the row's BackupControl; later expands skip this
        /// because the placeholder is gone.
        /// </summary>
        private void treeListView1_BeforeExpand(SynapticEffect.Forms.ItemExpandEventArgs e)
        {
            if (e.Item.Nodes.Count == 1 && e.Item.Nodes[0].Text == "!PH!")
            {
                e.Item.Nodes.Clear();
                BackupControl bc = ((BackupControl)e.Item.SubItems[2].ItemControl);
                SyncNode node = bc.Node;
                this.SingleConvert(ref node, ref e.Item, true);
            }
        }

        /// <summary>
        /// Sets the Remember item's check mark to match the selected row before the menu opens.
        /// </summary>
        private void TreeMenu_Popup(object sender, System.EventArgs e)
        {
            TreeListNode node = treeListView1.SelectedNode;
            IActionControl bc = ((IActionControl)node.SubItems[2].ItemControl);

            MenuItemRemember.Checked = bc.Remember;
        }

        /// <summary>
        /// Flips the row's Remember flag and the menu check mark together, so they stay in step
        /// until the next Popup resyncs them.
        /// </summary>
        private void MenuItemRemember_Click(object sender, System.EventArgs e)
        {
            TreeListNode node = treeListView1.SelectedNode;
            IActionControl bc = ((IActionControl)node.SubItems[2].ItemControl);

            bc.Remember = !bc.Remember;
            MenuItemRemember.Checked = !MenuItemRemember.Checked;
        }
    }
}
#pragma warning restore 1591
