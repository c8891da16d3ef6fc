/*
 * Puts one process panel inside a ribbon tab. Its Analyse, Run and Stop buttons forward to the
 * panel. The panel's start, transition, finish and cancel events come back through private
 * handlers, which update the tab caption and the Stop button and then re-raise matching events to
 * the tab's own subscribers. The constructor only stores the panel, the close callback and the
 * scheduled and run-all flags. InitializeComponent must then be called to create the buttons and
 * set the caption. A scheduled or run-all tab closes itself through the callback when its work
 * ends, while an interactive tab turns Stop into a Close button instead.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using sync.My.Resources;

namespace sync
{
    public class AnalyseTab : RibbonTab, IProcessTab
    {
        // Events
        public event IProcessTab.AnalysisFinishedEventHandler AnalysisFinished
        {
            // Synchronized accessors lock on the tab instance, so adding and removing handlers
            // from different threads are serialized; the same holds for every event below.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { AnalysisFinishedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { AnalysisFinishedEvent -= value; }
        }

        public event IProcessTab.SyncFinishedEventHandler SyncFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { SyncFinishedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { SyncFinishedEvent -= value; }
        }

        public event IProcessTab.TaskCancelledEventHandler TaskCancelled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { TaskCancelledEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { TaskCancelledEvent -= value; }
        }

        public event IProcessTab.SyncStartedEventHandler SyncStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { SyncStartedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { SyncStartedEvent -= value; }
        }

        public event IProcessTab.AnalysisTransitionEventHandler AnalysisTransition
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { AnalysisTransitionEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { AnalysisTransitionEvent -= value; }
        }

        public event IProcessTab.AnalysisStartedEventHandler AnalysisStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { AnalysisStartedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { AnalysisStartedEvent -= value; }
        }

        /// <summary>
        /// Assigning through the AnalysePanel1 property, not the field, subscribes the six panel
        /// events at once. The handlers change RibbonButtonStop, which exists only after
        /// InitializeComponent has run. The panel is taken by ref but only read.
        /// </summary>
        public AnalyseTab(ref IProcessPanel panel, MainForm.TabCallback closecallback, bool scheduled, bool runall)
            : base()
        {
            _cancelled = false;
            AnalysePanel1 = panel;
            _closecallback = closecallback;
            _scheduled = scheduled;
            _runall = runall;
        }

        /// <summary>
        /// The buttons are assigned through their properties, whose setters attach the Click
        /// handlers, so the buttons are live once this returns. The caption comes from the panel's
        /// task name; a scheduled task named Backup shows as "Backup (Scheduled)".
        /// </summary>
        public void InitializeComponent()
        {

            RibbonPanelAction = new RibbonPanel();
            RibbonButtonActionAnalyse = new RibbonButton();
            RibbonButtonActionSync = new RibbonButton();
            RibbonButtonStop = new RibbonButton();
            RibbonPanelAction.ButtonMoreVisible = false;
            RibbonPanelAction.Items.Add(RibbonButtonActionAnalyse);
            RibbonPanelAction.Items.Add(RibbonButtonActionSync);
            RibbonPanelAction.Items.Add(RibbonButtonStop);
            RibbonPanelAction.Tag = null;
            RibbonPanelAction.Text = "Action";
            RibbonButtonActionAnalyse.AltKey = null;
            RibbonButtonActionAnalyse.DropDownArrowDirection = RibbonArrowDirection.Down;
            RibbonButtonActionAnalyse.DropDownArrowSize = new System.Drawing.Size(5, 3);
            RibbonButtonActionAnalyse.Image = My.Resources.Resources.analyse32;
            RibbonButtonActionAnalyse.MinSizeMode = RibbonElementSizeMode.Large;
            RibbonButtonActionAnalyse.Style = RibbonButtonStyle.Normal;
            RibbonButtonActionAnalyse.Tag = null;
            RibbonButtonActionAnalyse.Text = "Analyse";
            RibbonButtonActionAnalyse.ToolTip = "Analyse the task for file changes.";
            RibbonButtonActionAnalyse.ToolTipImage = null;
            RibbonButtonActionAnalyse.ToolTipTitle = null;
            RibbonButtonActionSync.AltKey = null;
            RibbonButtonActionSync.DropDownArrowDirection = RibbonArrowDirection.Down;
            RibbonButtonActionSync.DropDownArrowSize = new System.Drawing.Size(5, 3);
            RibbonButtonActionSync.Image = My.Resources.Resources.sync32;
            RibbonButtonActionSync.MinSizeMode = RibbonElementSizeMode.Large;
            RibbonButtonActionSync.Style = RibbonButtonStyle.Normal;
            RibbonButtonActionSync.Tag = null;
            RibbonButtonActionSync.Text = "Run";
            RibbonButtonActionSync.ToolTip = "Apply the selected actions to synchronize your files.";
            RibbonButtonActionSync.ToolTipImage = null;
            RibbonButtonActionSync.ToolTipTitle = null;
            RibbonButtonStop.AltKey = null;
            RibbonButtonStop.DropDownArrowDirection = RibbonArrowDirection.Down;
            RibbonButtonStop.DropDownArrowSize = new System.Drawing.Size(5, 3);
            RibbonButtonStop.Image = My.Resources.Resources.stop32;
            RibbonButtonStop.MinSizeMode = RibbonElementSizeMode.Large;
            RibbonButtonStop.Style = RibbonButtonStyle.Normal;
            RibbonButtonStop.Tag = null;
            RibbonButtonStop.Text = "Stop";
            RibbonButtonStop.ToolTip = "Stop the current process.";
            RibbonButtonStop.ToolTipImage = null;
            RibbonButtonStop.ToolTipTitle = null;
            Panels.Add(RibbonPanelAction);
            Tag = null;
            if (_scheduled)
            {
                Text = AnalysePanel1.TaskName + " (Scheduled)";
            }
            else
            {
                Text = AnalysePanel1.TaskName;
            }
        }

        /// <summary>
        /// Setting AnalysePanel1 to null runs its setter, which detaches all six panel handlers.
        /// Each button is disposed and then set to null, and that setter removes its Click handler.
        /// The finally block makes sure base.Dispose still runs if any of these steps throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                    AnalysePanel1 = null;
                    _closecallback = null;
                    RibbonButtonActionSync.Dispose();
                    RibbonButtonActionSync = null;
                    RibbonButtonStop.Dispose();
                    RibbonButtonStop = null;
                    RibbonButtonActionAnalyse.Dispose();
                    RibbonButtonActionAnalyse = null;
                    RibbonPanelAction.Dispose();
                    RibbonPanelAction = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        internal virtual RibbonPanel RibbonPanelAction
        {
            get
            {
                return _RibbonPanelAction;
            }

            set
            {
                _RibbonPanelAction = value;
            }
        }

        internal virtual RibbonButton RibbonButtonActionSync
        {
            get
            {
                return _RibbonButtonActionSync;
            }

            set
            {
                // The same pattern is used for all three buttons: detach the handler from the old
                // button, store the new one, then attach the handler to it, so a replaced button
                // never keeps a stale Click.
                EventHandler Activate = RibbonButtonActionSync_Click;
                if (_RibbonButtonActionSync != null)
                {
                    _RibbonButtonActionSync.Click -= Activate;
                }

                _RibbonButtonActionSync = value;
                if (_RibbonButtonActionSync != null)
                {
                    _RibbonButtonActionSync.Click += Activate;
                }
            }
        }

        internal virtual RibbonButton RibbonButtonStop
        {
            get
            {
                return _RibbonButtonStop;
            }

            set
            {
                EventHandler Activate = RibbonButtonStop_Click;
                if (_RibbonButtonStop != null)
                {
                    _RibbonButtonStop.Click -= Activate;
                }

                _RibbonButtonStop = value;
                if (_RibbonButtonStop != null)
                {
                    _RibbonButtonStop.Click += Activate;
                }
            }
        }

        internal virtual RibbonButton RibbonButtonActionAnalyse
        {
            get
            {
                return _RibbonButtonActionAnalyse;
            }

            set
            {
                EventHandler Activate = RibbonButtonActionAnalyse_Click;
                if (_RibbonButtonActionAnalyse != null)
                {
                    _RibbonButtonActionAnalyse.Click -= Activate;
                }

                _RibbonButtonActionAnalyse = value;
                if (_RibbonButtonActionAnalyse != null)
                {
                    _RibbonButtonActionAnalyse.Click += Activate;
                }
            }
        }

        private IProcessPanel AnalysePanel1
        {
            get
            {
                return _AnalysePanel1;
            }

            set
            {
                // These delegates are created anew on every set. Removal still works because
                // delegates to the same method on the same instance compare equal.
                IProcessPanel.CancelledEventHandler CancelledEventHandler1 = Cancel;
                IProcessPanel.SyncStartedEventHandler SyncStartedEventHandler1 = PanelSyncStarted;
                IProcessPanel.AnalysisStartedEventHandler AnalysisStartedEventHandler1 = PanelAnalyseStarted;
                IProcessPanel.AnalysisTransitionEventHandler AnalyseTransitionEventHandler1 = PanelAnalysisTransition;
                IProcessPanel.SyncFinishedEventHandler SyncFinishedEventHandler1 = PanelSyncFinished;
                IProcessPanel.AnalysisFinishedEventHandler AnalyseFinishedEventHandler1 = PanelAnalysisFinished;
                if (_AnalysePanel1 != null)
                {
                    _AnalysePanel1.Cancelled -= CancelledEventHandler1;
                    _AnalysePanel1.SyncStarted -= SyncStartedEventHandler1;
                    _AnalysePanel1.AnalysisStarted -= AnalysisStartedEventHandler1;
                    _AnalysePanel1.AnalysisTransition -= AnalyseTransitionEventHandler1;
                    _AnalysePanel1.SyncFinished -= SyncFinishedEventHandler1;
                    _AnalysePanel1.AnalysisFinished -= AnalyseFinishedEventHandler1;
                }

                _AnalysePanel1 = value;
                if (_AnalysePanel1 != null)
                {
                    _AnalysePanel1.Cancelled += CancelledEventHandler1;
                    _AnalysePanel1.SyncStarted += SyncStartedEventHandler1;
                    _AnalysePanel1.AnalysisStarted += AnalysisStartedEventHandler1;
                    _AnalysePanel1.AnalysisTransition += AnalyseTransitionEventHandler1;
                    _AnalysePanel1.SyncFinished += SyncFinishedEventHandler1;
                    _AnalysePanel1.AnalysisFinished += AnalyseFinishedEventHandler1;
                }
            }
        }

        private void RibbonButtonActionAnalyse_Click(object sender, EventArgs e)
        {
            AnalysePanel1.Analyse(false);
        }

        private void RibbonButtonActionSync_Click(object sender, EventArgs e)
        {
            AnalysePanel1.Sync();
        }

        /// <summary>
        /// One button serves two purposes. While the panel runs it cancels, and the cancel comes
        /// back through the Cancelled event into Cancel. Otherwise it closes the tab.
        /// </summary>
        private void RibbonButtonStop_Click(object sender, EventArgs e)
        {
            if (AnalysePanel1.Running)
            {
                AnalysePanel1.Cancel();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// The callback takes the tab by ref, and `this` cannot be passed by ref, so a local copy
        /// is handed over instead. After Dispose the callback field is null.
        /// </summary>
        private void Close()
        {
            MainForm.TabCallback Callback = _closecallback;
            RibbonTab tab = this;
            Callback.Invoke(ref tab);
        }

        /// <summary>
        /// Subscribers are told first. The tab is marked complete only if the panel no longer
        /// reports Running afterwards. For a scheduled task named Backup the caption becomes
        /// "Backup (Scheduled, Complete)" and the tab closes. For an interactive task it becomes
        /// "Backup (Complete)" and Stop turns into Close.
        /// </summary>
        private void PanelAnalysisFinished(string id)
        {
            IProcessTab.AnalysisFinishedEventHandler AnalyseFinished = AnalysisFinishedEvent;
            if (AnalyseFinished != null)
            {
                AnalyseFinished.Invoke(id);
            }

            if (!AnalysePanel1.Running)
            {
                if (_scheduled == false && _runall == false)
                {
                    RibbonButtonStop.Image = My.Resources.Resources.closeX32;
                    RibbonButtonStop.Text = "Close";
                    RibbonButtonStop.ToolTip = "Close this task.";
                }

                if (_scheduled)
                {
                    Text = AnalysePanel1.TaskName + " (Scheduled, Complete)";
                }
                else
                {
                    Text = AnalysePanel1.TaskName + " (Complete)";
                }

                if (_scheduled || _runall)
                {
                    Close();
                }
            }
        }

        private void PanelAnalysisTransition(string id)
        {
            IProcessTab.AnalysisTransitionEventHandler AnalyseTransition = AnalysisTransitionEvent;
            if (AnalyseTransition != null)
            {
                AnalyseTransition.Invoke(id);
            }
        }

        /// <summary>
        /// Unlike the analysis path, this does not check Running, and it updates the caption and
        /// button before raising SyncFinished, so subscribers already see the finished state.
        /// </summary>
        private void PanelSyncFinished(string id)
        {
            if (_scheduled == false && _runall == false)
            {
                RibbonButtonStop.Image = My.Resources.Resources.closeX32;
                RibbonButtonStop.Text = "Close";
                RibbonButtonStop.ToolTip = "Close this task.";
            }

            if (_scheduled)
            {
                Text = AnalysePanel1.TaskName + " (Scheduled, Complete)";
            }
            else
            {
                Text = AnalysePanel1.TaskName + " (Complete)";
            }

            IProcessTab.SyncFinishedEventHandler SyncFinished = SyncFinishedEvent;
            if (SyncFinished != null)
            {
                SyncFinished.Invoke(id);
            }

            if (_scheduled || _runall)
            {
                Close();
            }
        }

        /// <summary>
        /// byuser separates a user cancel from a failure. The caption ends in Cancelled when byuser
        /// is true and in Error when it is false, with "Scheduled, " in front for scheduled tabs.
        /// Stop always becomes Close here. _close is set only by Kill, and it makes even an
        /// interactive tab close here.
        /// </summary>
        private void Cancel(string id, bool byuser)
        {
            RibbonButtonStop.Image = My.Resources.Resources.closeX32;
            RibbonButtonStop.Text = "Close";
            RibbonButtonStop.ToolTip = "Close this task.";
            if (byuser)
            {
                if (_scheduled)
                {
                    Text = AnalysePanel1.TaskName + " (Scheduled, Cancelled)";
                }
                else
                {
                    Text = AnalysePanel1.TaskName + " (Cancelled)";
                }
            }
            else if (_scheduled)
            {
                Text = AnalysePanel1.TaskName + " (Scheduled, Error)";
            }
            else
            {
                Text = AnalysePanel1.TaskName + " (Error)";
            }

            // Only a user cancel leaves Cancelled true; an error stores false.
            _cancelled = byuser;
            IProcessTab.TaskCancelledEventHandler TaskCancelled = TaskCancelledEvent;
            if (TaskCancelled != null)
            {
                TaskCancelled.Invoke(id, byuser);
            }

            if (_scheduled|| _runall || _close)
            {
                Close();
            }
        }

        /// <summary>
        /// Shared by both start handlers. It clears the cancelled flag and restores the Stop
        /// appearance after an earlier finish or cancel turned it into Close. The text check skips
        /// reassigning the image when the button already says Stop.
        /// </summary>
        private void Started()
        {
            _cancelled = false;
            if (RibbonButtonStop.Text != "Stop")
            {
                RibbonButtonStop.Image = My.Resources.Resources.stop32;
                RibbonButtonStop.Text = "Stop";
                RibbonButtonStop.ToolTip = "Stop the current process.";
            }

            if (_scheduled)
            {
                Text = AnalysePanel1.TaskName + " (Scheduled)";
            }
            else
            {
                Text = AnalysePanel1.TaskName;
            }
        }

        private void PanelAnalyseStarted(string id)
        {
            Started();
            IProcessTab.AnalysisStartedEventHandler AnalyseStarted = AnalysisStartedEvent;
            if (AnalyseStarted != null)
            {
                AnalyseStarted.Invoke(id);
            }
        }

        private void PanelSyncStarted(string id)
        {
            Started();
            IProcessTab.SyncStartedEventHandler SyncStarted = SyncStartedEvent;
            if (SyncStarted != null)
            {
                SyncStarted.Invoke(id);
            }
        }

        /// <summary>
        /// Read straight from the panel, so this needs AnalysePanel1 to still be set, which stops
        /// being true after Dispose.
        /// </summary>
        public string TaskID
        {
            get
            {
                return AnalysePanel1.TaskID;
            }
        }

        public bool Cancelled
        {
            get
            {
                return _cancelled;
            }
        }

        public bool Scheduled
        {
            get
            {
                return _scheduled;
            }
        }

        public bool RunAll
        {
            get
            {
                return _runall;
            }
        }

        /// <summary>
        /// Always false for this tab type.
        /// </summary>
        public bool RealTime
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// _close is set before cancelling so that, when the panel's Cancelled event reaches
        /// Cancel, the tab closes even if it is neither scheduled nor run-all. An idle panel is
        /// closed directly.
        /// </summary>
        public void Kill()
        {
            _close = true;
            if (AnalysePanel1.Running)
            {
                AnalysePanel1.Cancel();
            }
            else
            {
                Close();
            }
        }

        #region private variables
        /// <summary>
        /// These backing fields are reached only through properties whose setters wire or unwire
        /// event handlers. Assigning a field directly would skip that wiring.
        /// </summary>
        [System.Runtime.CompilerServices.AccessedThroughProperty("RibbonPanelAction")]
        private RibbonPanel _RibbonPanelAction;

        [System.Runtime.CompilerServices.AccessedThroughProperty("RibbonButtonActionSync")]
        private RibbonButton _RibbonButtonActionSync;

        [System.Runtime.CompilerServices.AccessedThroughProperty("RibbonButtonStop")]
        private RibbonButton _RibbonButtonStop;

        [System.Runtime.CompilerServices.AccessedThroughProperty("RibbonButtonActionAnalyse")]
        private RibbonButton _RibbonButtonActionAnalyse;

        [System.Runtime.CompilerServices.AccessedThroughProperty("AnalysePanel1")]
        private IProcessPanel _AnalysePanel1;

        /// <summary>
        /// Invoked by Close with this tab; set to null during Dispose.
        /// </summary>
        private MainForm.TabCallback _closecallback;
        private bool _scheduled;
        private bool _runall;
        /// <summary>
        /// Set to a user cancel by Cancel and cleared by Started, so it describes only the most
        /// recent run.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Set only by Kill and never reset, so any cancel that follows a Kill closes the tab.
        /// </summary>
        private bool _close;
        /// <summary>
        /// Backing delegates for the public events. Each one is null while it has no subscribers,
        /// so every raise copies it to a local and checks for null before invoking.
        /// </summary>
        private IProcessTab.AnalysisFinishedEventHandler AnalysisFinishedEvent;
        private IProcessTab.SyncFinishedEventHandler SyncFinishedEvent;
        private IProcessTab.TaskCancelledEventHandler TaskCancelledEvent;
        private IProcessTab.SyncStartedEventHandler SyncStartedEvent;
        private IProcessTab.AnalysisTransitionEventHandler AnalysisTransitionEvent;
        private IProcessTab.AnalysisStartedEventHandler AnalysisStartedEvent;
        #endregion
    }
}
