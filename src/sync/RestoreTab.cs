/*
 * Shows a restore task as a ribbon tab that drives a RestorePanel. Assigning the panel hooks its
 * seven events, and each handler relabels the Stop button and tab text, then re-raises the
 * matching IProcessTab event with the same id. InitializeComponent reads the panel's backups to
 * fill a drop-down of restore points. The Stop button cancels a running panel or else closes the
 * tab through the close callback. Kill sets m_close so that a cancellation it starts also ends by
 * closing the tab.
 */
#region "Imports"

using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

#endregion

namespace sync
{
	public class RestoreTab : RibbonTab, IProcessTab
	{
		#region EXPLICIT PROPERTIES
		public string TaskID {
			get {
				return RestorePanel1.TaskID;
			}
		}

		/// <summary>
		/// True only when the last cancellation came from the user. Started clears it again.
		/// </summary>
		public bool Cancelled {
			get {
				return m_Cancelled;
			}
		}

        /// <summary>
        /// A restore tab is never scheduled, run-all or real-time, so these three flags are always
        /// false.
        /// </summary>
        public bool Scheduled {
            get
            {
                return false;
            }
        }
        public bool RunAll {
            get
            {
                return false;
            }
        }
        public bool RealTime {
            get
            {
                return false;
            }
        }
		#endregion

		#region "Events"

		public event IProcessTab.AnalysisFinishedEventHandler AnalysisFinished;
		public event IProcessTab.SyncFinishedEventHandler SyncFinished;
		public event IProcessTab.TaskCancelledEventHandler TaskCancelled;
		public event IProcessTab.SyncStartedEventHandler SyncStarted;
		public event IProcessTab.AnalysisTransitionEventHandler AnalysisTransition;
		public event IProcessTab.AnalysisStartedEventHandler AnalysisStarted;
		#endregion

		#region Methods
		/// <summary>
		/// Assigning through the RestorePanel1 property hooks the panel's events.
		/// InitializeComponent is a separate public call and reads this panel, so the panel must be
		/// set before it runs.
		/// </summary>
		public RestoreTab(ref RestorePanel panel, MainForm.TabCallback closecallback)
		{
			m_Cancelled = false;
			RestorePanel1 = panel;
			this.m_closecallback = closecallback;
		}

		/// <summary>
		/// Setting RestorePanel1 to null goes through its setter, which unhooks every handler, so
		/// the panel no longer calls into this tab.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing) {
					this.RestorePanel1 = null;
					this.m_closecallback = null;
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		internal virtual RibbonPanel RibbonPanelAction { get; set; }
		internal virtual RibbonPanel RibbonPanelBackup { get; set; }
		private RibbonButton _RibbonButtonActionSync;
		internal virtual RibbonButton RibbonButtonActionSync {
			get {
				return _RibbonButtonActionSync;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// A new delegate is built on each set. Removal still works because delegates to
				// the same method on the same instance compare equal.
				EventHandler __handler = new EventHandler(RibbonButtonActionSync_Click);
				if (_RibbonButtonActionSync != null) {
					_RibbonButtonActionSync.Click -= __handler;
				}
				_RibbonButtonActionSync = value;
				if (_RibbonButtonActionSync != null) {
					_RibbonButtonActionSync.Click += __handler;
				}
				
			}
		}
		private RibbonButton _RibbonButtonStop;
		internal virtual RibbonButton RibbonButtonStop {
			get {
				return _RibbonButtonStop;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler __handler = new EventHandler(RibbonButtonStop_Click);
				if (_RibbonButtonStop != null) {
					_RibbonButtonStop.Click -= __handler;
				}
				_RibbonButtonStop = value;
				if (_RibbonButtonStop != null) {
					_RibbonButtonStop.Click += __handler;
				}
				
			}
		}
		internal virtual RibbonButton RibbonButtonBackupList { get; set; }
		private RestorePanel _RestorePanel1;
		/// <summary>
		/// The old panel is unhooked before the new one is hooked, so swapping panels never leaves
		/// handlers firing twice or from a stale panel.
		/// </summary>
		private RestorePanel RestorePanel1 {
			get { return _RestorePanel1; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { 
				IProcessPanel.SyncFinishedEventHandler __handler1 = PanelSyncFinished;
				IProcessPanel.AnalysisFinishedEventHandler __handler2 = PanelAnalysisFinished;
				RestorePanel.StateChangeEventHandler __handler3 = StateChanged;
				IProcessPanel.CancelledEventHandler __handler4 = Cancel;
				IProcessPanel.SyncStartedEventHandler __handler5 = PanelSyncStarted;
				IProcessPanel.AnalysisStartedEventHandler __handler6 = PanelAnalyseStarted;
				IProcessPanel.AnalysisTransitionEventHandler __handler7 = PanelAnalysisTransition;
				if (_RestorePanel1 != null) {
					_RestorePanel1.SyncFinished -= __handler1;
					_RestorePanel1.AnalysisFinished -= __handler2;
					_RestorePanel1.StateChange -= __handler3;
					_RestorePanel1.Cancelled -= __handler4;
					_RestorePanel1.SyncStarted -= __handler5;
					_RestorePanel1.AnalysisStarted -= __handler6;
					_RestorePanel1.AnalysisTransition -= __handler7;
				}
				_RestorePanel1 = value;
				if (_RestorePanel1 != null) {
					_RestorePanel1.SyncFinished += __handler1;
					_RestorePanel1.AnalysisFinished += __handler2;
					_RestorePanel1.StateChange += __handler3;
					_RestorePanel1.Cancelled += __handler4;
					_RestorePanel1.SyncStarted += __handler5;
					_RestorePanel1.AnalysisStarted += __handler6;
					_RestorePanel1.AnalysisTransition += __handler7;
				}
			}
		}

		/// <summary>
		/// The drop-down is filled from the last backup entry to the first. Each row's Tag holds
		/// that entry's index for BackupItem_Click, and the button text starts as the backups'
		/// BackupDate.
		/// </summary>
		public void InitializeComponent()
		{
            this.RibbonPanelAction = new System.Windows.Forms.RibbonPanel();
            this.RibbonPanelBackup = new System.Windows.Forms.RibbonPanel();
            this.RibbonButtonActionSync = new System.Windows.Forms.RibbonButton();
            this.RibbonButtonStop = new System.Windows.Forms.RibbonButton();
            this.RibbonButtonBackupList = new System.Windows.Forms.RibbonButton();
            // 
            // RibbonPanelAction
            // 
            this.RibbonPanelAction.ButtonMoreVisible = false;
            this.RibbonPanelAction.Items.Add(this.RibbonButtonActionSync);
            this.RibbonPanelAction.Items.Add(this.RibbonButtonStop);
            this.RibbonPanelAction.Tag = null;
            this.RibbonPanelAction.Text = "Action";
            // 
            // RibbonPanelBackup
            // 
            this.RibbonPanelBackup.ButtonMoreVisible = false;
            this.RibbonPanelBackup.Items.Add(this.RibbonButtonBackupList);
            this.RibbonPanelBackup.Tag = null;
            this.RibbonPanelBackup.Text = "Select Backup";
            this.RibbonPanelBackup.FlowsTo = System.Windows.Forms.RibbonPanelFlowDirection.Right;
            // 
            // RibbonButtonActionSync
            // 
            this.RibbonButtonActionSync.AltKey = null;
            this.RibbonButtonActionSync.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
            this.RibbonButtonActionSync.DropDownArrowSize = new System.Drawing.Size(5, 3);
            this.RibbonButtonActionSync.Image = global::sync.My.Resources.Resources.sync32;
            this.RibbonButtonActionSync.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.RibbonButtonActionSync.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
            this.RibbonButtonActionSync.Tag = null;
            this.RibbonButtonActionSync.Text = "Restore";
            this.RibbonButtonActionSync.ToolTip = "Analyse your files for changes.";
            this.RibbonButtonActionSync.ToolTipImage = null;
            this.RibbonButtonActionSync.ToolTipTitle = null;
            // 
            // RibbonButtonStop
            // 
            this.RibbonButtonStop.AltKey = null;
            this.RibbonButtonStop.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
            this.RibbonButtonStop.DropDownArrowSize = new System.Drawing.Size(5, 3);
            this.RibbonButtonStop.Image = global::sync.My.Resources.Resources.closeX32;
            this.RibbonButtonStop.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.RibbonButtonStop.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
            this.RibbonButtonStop.Tag = null;
            this.RibbonButtonStop.Text = "Cancel";
            this.RibbonButtonStop.ToolTip = "Stop the current process.";
            this.RibbonButtonStop.ToolTipImage = null;
            this.RibbonButtonStop.ToolTipTitle = null;
            //
            // RibbonButtonBackupList
            // 
            var itemlist = RestorePanel1.Backups;
            this.RibbonButtonBackupList.AltKey = null;
            this.RibbonButtonBackupList.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
            this.RibbonButtonBackupList.DropDownArrowSize = new System.Drawing.Size(5, 3);
            this.RibbonButtonBackupList.Image = global::sync.My.Resources.Resources.down16;
            this.RibbonButtonBackupList.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.RibbonButtonBackupList.MinSizeMode = this.RibbonButtonBackupList.MaxSizeMode;
            this.RibbonButtonBackupList.SmallImage = global::sync.My.Resources.Resources.down16;
            this.RibbonButtonBackupList.Style = System.Windows.Forms.RibbonButtonStyle.DropDown;
            this.RibbonButtonBackupList.Tag = null;
            this.RibbonButtonBackupList.Text = itemlist.BackupDate.ToString("yyyy/MM/dd HH:mm:ss");
            this.RibbonButtonBackupList.ToolTip = "Select which backup you would like restore from.";
            this.RibbonButtonBackupList.ToolTipImage = null;
            this.RibbonButtonBackupList.ToolTipTitle = null;
			
			for (int i = itemlist.itemlist.Count - 1; i >= 0; i += -1) {
                RibbonButton row = new RibbonButton();
                row.AltKey = null;
                row.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
                row.DropDownArrowSize = new System.Drawing.Size(5, 3);
                row.Image = global::sync.My.Resources.Resources.closeX32;
                row.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
                row.MinSizeMode = row.MaxSizeMode;
                row.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
                row.Tag = null;
                row.Text = itemlist.itemlist[i].backuptime.ToString("yyyy/MM/dd HH:mm:ss  ");
                row.ToolTip = null;
                row.ToolTipImage = null;
                row.ToolTipTitle = null;
				row.Tag = itemlist.itemlist[i].index;
				row.Click += new EventHandler(BackupItem_Click);
				this.RibbonButtonBackupList.DropDownItems.Add(row);
			}
			
			this.Panels.Add(this.RibbonPanelAction);
			this.Panels.Add(this.RibbonPanelBackup);
			this.Tag = null;
            this.Text = this.RestorePanel1.TaskName + " (Restore)";
		}

		/// <summary>
		/// The Tag set in InitializeComponent holds the backup index. It is converted back to an
		/// integer for the panel.
		/// </summary>
		private void BackupItem_Click(object sender, EventArgs e)
		{
			RibbonButton row = (RibbonButton)sender;
			this.RibbonButtonBackupList.Text = row.Text;
			this.RestorePanel1.SetBackupIndex(Conversions.ToInteger(((RibbonButton)sender).Tag));
		}


		private void RibbonButtonActionSync_Click(object sender, EventArgs e)
		{
			// Advancing the panel raises StateChange, and StateChanged then relabels this button.
			this.RestorePanel1.NextPage();
		}

		private void RibbonButtonStop_Click(object sender, EventArgs e)
		{
			// A running panel is only asked to cancel. The tab changes through the panel's
			// Cancelled event, which reaches Cancel.
			if (this.RestorePanel1.Running) {
                this.RestorePanel1.Cancel();
			} else {
				this.Close();
			}
		}

		private void Close()
		{
			// The callback takes its argument by ref, and this cannot be passed by ref, so a local
			// copy is passed.
			RibbonTab tab = this;
            this.m_closecallback(ref tab);
		}


		#region "Events"
		/// <summary>
		/// SelectTarget shows "Restore", and every other state shows "Run".
		/// </summary>
		private void StateChanged(RestorePanel.RestoreState state)
		{
			if (state == RestorePanel.RestoreState.SelectTarget) {
				this.RibbonButtonActionSync.Text = "Restore";
				this.RibbonButtonActionSync.ToolTip = "Analyse your files for changes.";
			} else {
				this.RibbonButtonActionSync.Text = "Run";
				this.RibbonButtonActionSync.ToolTip = "Restore your files to a previously backed up state.";
			}
		}

		private void PanelAnalysisFinished(string id)
		{
			// When analysis ends but the panel is still running, the Stop button is left alone.
			// The event is raised in both cases.
			if (!this.RestorePanel1.Running) {
				this.RibbonButtonStop.Image = global::sync.My.Resources.Resources.closeX32;
				this.RibbonButtonStop.Text = "Close";
				this.RibbonButtonStop.ToolTip = "Close this task.";
                this.Text = this.RestorePanel1.TaskName + " (Restore, Complete)";
			}
			// Copying the event to a local first means a subscriber removed between the null check
			// and the call cannot cause a null invoke.
			IProcessTab.AnalysisFinishedEventHandler AnalysisFinishedEvent = this.AnalysisFinished;
			if (AnalysisFinishedEvent != null)
				AnalysisFinishedEvent(id);
		}

		private void PanelAnalysisTransition(string id)
		{
			IProcessTab.AnalysisTransitionEventHandler AnalysisTransitionEvent = this.AnalysisTransition;
			if (AnalysisTransitionEvent != null)
				AnalysisTransitionEvent(id);
		}

		private void PanelSyncFinished(string id)
		{
			this.RibbonButtonStop.Image = global::sync.My.Resources.Resources.closeX32;
			this.RibbonButtonStop.Text = "Close";
			this.RibbonButtonStop.ToolTip = "Close this task.";
            this.Text = this.RestorePanel1.TaskName + " (Restore, Complete)";
			IProcessTab.SyncFinishedEventHandler SyncFinishedEvent = this.SyncFinished;
			if (SyncFinishedEvent != null)
				SyncFinishedEvent(id);
		}

		/// <summary>
		/// byuser chooses the title: true gives "Cancelled" and false gives "Error". When Kill
		/// started this, the tab closes only after subscribers have been told.
		/// </summary>
		private void Cancel(string id, bool byuser)
		{
			this.RibbonButtonStop.Image = global::sync.My.Resources.Resources.closeX32;
			this.RibbonButtonStop.Text = "Close";
			this.RibbonButtonStop.ToolTip = "Close this task.";
			if (byuser) {
                this.Text = this.RestorePanel1.TaskName + " (Restore, Cancelled)";
			} else {
                this.Text = this.RestorePanel1.TaskName + " (Restore, Error)";
			}
			this.m_Cancelled = byuser;
			IProcessTab.TaskCancelledEventHandler TaskCancelledEvent = this.TaskCancelled;
			if (TaskCancelledEvent != null)
				TaskCancelledEvent(id, byuser);
			if (this.m_close) {
				this.Close();
			}

		}

		/// <summary>
		/// Shared by both start handlers: it resets the cancel flag and turns the Close button back
		/// into Stop.
		/// </summary>
		private void Started()
		{
			this.m_Cancelled = false;
			this.RibbonButtonStop.Image = global::sync.My.Resources.Resources.stop32;
			this.RibbonButtonStop.Text = "Stop";
			this.RibbonButtonStop.ToolTip = "Stop the current process.";
            this.Text = this.RestorePanel1.TaskName + " (Restore)";
		}

		private void PanelAnalyseStarted(string id)
		{
			this.Started();
			IProcessTab.AnalysisStartedEventHandler AnalysisStartedEvent = this.AnalysisStarted;
			if (AnalysisStartedEvent != null)
				AnalysisStartedEvent(id);
		}

		private void PanelSyncStarted(string id)
		{
			this.Started();
			IProcessTab.SyncStartedEventHandler SyncStartedEvent = this.SyncStarted;
			if (SyncStartedEvent != null)
				SyncStartedEvent(id);
		}
		#endregion
		#endregion


		/// <summary>
		/// m_close is set before cancelling, because Cancel checks it when the panel reports the
		/// cancellation and then closes the tab.
		/// </summary>
		public void Kill()
		{
			this.m_close = true;
			if (this.RestorePanel1.Running) {
                this.RestorePanel1.Cancel();
			} else {
				this.Close();
			}
		
		}

		#region "Fields"
		private MainForm.TabCallback m_closecallback;
		private bool m_Cancelled;
		/// <summary>
		/// Only Kill sets this, and nothing resets it.
		/// </summary>
		private bool m_close = false;

		#endregion
	}
}
