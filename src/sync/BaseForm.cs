/*
 * Hidden tray host form that schedules sync tasks, runs them through a MainForm it creates on
 * Load, and can hold a Windows shutdown or logoff until the shutdown tasks finish. MainForm
 * reports task lists, settings, and task start and finish through events wired in the _MainForm
 * setter. TasksChange turns schedules into thread-pool timers. These timers, like the startup,
 * disk-insert and shutdown triggers, feed ids to _taskqueue through AddToQueue. starttask then
 * passes ids to MainForm.StartTask on the UI thread while fewer than _maxtasks are running. Once a
 * shutdown run's queue drains, MainForm is closed and its FormClosed calls AppClose, which logs
 * off or shuts down.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{
	[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public class BaseForm : System.Windows.Forms.Form
	{
		#region fields

		/// <summary>
		/// Frees the designer container, which owns the tray menu, tray icon and Timer1.
		/// base.Dispose runs in finally, so the form is still released if a component's Dispose
		/// throws.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing && (components != null)) {
					components.Dispose();
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
			this.TrayMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ToolStripMenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemShutDown = new System.Windows.Forms.ToolStripMenuItem();
			this.TrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.ButtonCancelOntop = new System.Windows.Forms.Button();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.TrayMenuStrip.SuspendLayout();
			this.SuspendLayout();
			//
			//TrayMenuStrip
			//
			this.TrayMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ToolStripMenuItemOpen,
			this.ToolStripMenuItemShutDown
		});
			this.TrayMenuStrip.Name = "TrayMenuStrip";
			this.TrayMenuStrip.Size = new System.Drawing.Size(175, 48);
			//
			//ToolStripMenuItemOpen
			//
			this.ToolStripMenuItemOpen.Name = "ToolStripMenuItemOpen";
			this.ToolStripMenuItemOpen.Size = new System.Drawing.Size(174, 22);
			this.ToolStripMenuItemOpen.Text = "Open SyncBack4all";
			//
			//ToolStripMenuItemShutDown
			//
			this.ToolStripMenuItemShutDown.Name = "ToolStripMenuItemShutDown";
			this.ToolStripMenuItemShutDown.Size = new System.Drawing.Size(174, 22);
			this.ToolStripMenuItemShutDown.Text = "Shut Down";
			//
			//TrayIcon
			//
			this.TrayIcon.ContextMenuStrip = this.TrayMenuStrip;
			this.TrayIcon.Icon = (System.Drawing.Icon)resources.GetObject("TrayIcon.Icon");
			this.TrayIcon.Text = "SyncBack4all";
			this.TrayIcon.Visible = true;
			//
			//ButtonCancelOntop
			//
			this.ButtonCancelOntop.Location = new System.Drawing.Point(12, 12);
			this.ButtonCancelOntop.Name = "ButtonCancelOntop";
			this.ButtonCancelOntop.Size = new System.Drawing.Size(108, 33);
			this.ButtonCancelOntop.TabIndex = 1;
			this.ButtonCancelOntop.Text = "Cancel On top";
			this.ButtonCancelOntop.UseVisualStyleBackColor = true;
			this.ButtonCancelOntop.Visible = false;
			//
			//Timer1
			//
			this.Timer1.Interval = 1000;
			//
			//BaseForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(200, 100);
			this.Controls.Add(this.ButtonCancelOntop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.Name = "BaseForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Sync Scheduler";
			this.TransparencyKey = System.Drawing.Color.White;
			this.TrayMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Tray context menu holding the Open and Shut Down items; InitializeComponent attaches it
		/// to TrayIcon.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip _TrayMenuStrip;
		internal virtual System.Windows.Forms.ContextMenuStrip TrayMenuStrip {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return _TrayMenuStrip; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set { _TrayMenuStrip = value; }
		}

		private System.Windows.Forms.ToolStripMenuItem _ToolStripMenuItemOpen;
		internal virtual System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemOpen {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return _ToolStripMenuItemOpen; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				// Each designer-style setter detaches its handler from the old instance and
				// attaches it to the new one, so the event follows whatever is assigned. A freshly
				// built delegate can still unhook the old one because delegates compare equal by
				// target and method.
				System.EventHandler handler = new System.EventHandler(ToolStripMenuItemOpen_Click);
				if (_ToolStripMenuItemOpen != null) {
					_ToolStripMenuItemOpen.Click -= handler;
				}
				_ToolStripMenuItemOpen = value;
				if (_ToolStripMenuItemOpen != null) {
					_ToolStripMenuItemOpen.Click += handler;
				}
			}
		}

		private System.Windows.Forms.ToolStripMenuItem _ToolStripMenuItemShutDown;
		internal virtual System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemShutDown {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return _ToolStripMenuItemShutDown; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler handler = new System.EventHandler(ToolStripMenuItemShutDown_Click);
				if (_ToolStripMenuItemShutDown != null) {
					_ToolStripMenuItemShutDown.Click -= handler;
				}
				_ToolStripMenuItemShutDown = value;
				if (_ToolStripMenuItemShutDown != null) {
					_ToolStripMenuItemShutDown.Click += handler;
				}
			}
		}

		private System.Windows.Forms.NotifyIcon _TrayIcon;
		internal virtual System.Windows.Forms.NotifyIcon TrayIcon {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return _TrayIcon; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.Windows.Forms.MouseEventHandler handler = new System.Windows.Forms.MouseEventHandler(TrayIcon_MouseDoubleClick);
				if (_TrayIcon != null) {
					_TrayIcon.MouseDoubleClick -= handler;
				}
				_TrayIcon = value;
				if (_TrayIcon != null) {
					_TrayIcon.MouseDoubleClick += handler;
				}
			}
		}

		private System.Windows.Forms.Button _ButtonCancelOntop;

		internal virtual System.Windows.Forms.Button ButtonCancelOntop {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return _ButtonCancelOntop; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler handler = new System.EventHandler(ButtonCancelOntop_Click);
				if (_ButtonCancelOntop != null) {
					_ButtonCancelOntop.Click -= handler;
				}
				_ButtonCancelOntop = value;
				if (_ButtonCancelOntop != null) {
					_ButtonCancelOntop.Click += handler;
				}
			}
		}

		private System.Windows.Forms.Timer _Timer1;

		internal virtual System.Windows.Forms.Timer Timer1 {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return _Timer1; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				System.EventHandler handler = new System.EventHandler(Timer1_Tick);
				if (_Timer1 != null) {
					_Timer1.Tick -= handler;
				}
				_Timer1 = value;
				if (_Timer1 != null) {
					_Timer1.Tick += handler;
				}
			}
		}

		/// <summary>
		/// Set by ConfigChange; decides whether past-due OnTime, Day and Week runs start at once,
		/// and whether TaskFinish prunes repeats of a finished id.
		/// </summary>
		private bool _runmissedschedule;
		/// <summary>
		/// True while any task in the current list has ScheduleInfo.OnShutdown. TasksChange
		/// recomputes it and TaskFinish clears it at the end of a shutdown run. It decides whether
		/// session end is held up.
		/// </summary>
		private bool _runonshutdown;
		/// <summary>
		/// True until the first TasksChange, so OnStartup tasks are queued only for the first task
		/// list received.
		/// </summary>
		private bool _startup;
		/// <summary>
		/// Upper bound on concurrent tasks; starts at 1 and is set through MaxTasks, where 0 means
		/// 20.
		/// </summary>
		private int _maxtasks;
		/// <summary>
		/// Dark backdrop colour that ShowBackGround paints during a shutdown run.
		/// </summary>
		private System.Drawing.Color _bgcolour;

		private SimpleDetector.DriveDetector __drivedetector;

		/// <summary>
		/// The setter moves the query-remove, removed and arrived handlers from any old detector to
		/// the new one.
		/// </summary>
		private SimpleDetector.DriveDetector _drivedetector {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return __drivedetector; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (__drivedetector != null) {
					__drivedetector.QueryRemove -= OnQueryRemove;
					__drivedetector.DeviceRemoved -= OnDriveRemoved;
					__drivedetector.DeviceArrived -= OnDriveArrived;
				}
				__drivedetector = value;
				if (__drivedetector != null) {
					__drivedetector.QueryRemove += OnQueryRemove;
					__drivedetector.DeviceRemoved += OnDriveRemoved;
					__drivedetector.DeviceArrived += OnDriveArrived;
				}
			}
		}
		/// <summary>
		/// When true, arriving drives are hooked for query-remove and OnQueryRemove asks the user.
		/// </summary>
		private bool _AskBeforeRemove;

		/// <summary>
		/// Drive strings reported by the detector: added on arrival, removed on removal.
		/// </summary>
		private System.Collections.Generic.List<string> _drives;

		private System.Threading.Thread _ontopThread;

		private MainForm __MainForm;

		/// <summary>
		/// Assigning here subscribes the six MainForm events to this form's handlers and
		/// unsubscribes them from any previous instance. BaseForm_Load makes the only assignment
		/// shown.
		/// </summary>
		private MainForm _MainForm {
			[System.Diagnostics.DebuggerNonUserCode()]
			get { return __MainForm; }
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				MainForm.ClosingFormEventHandler closingHandler = new MainForm.ClosingFormEventHandler(MainFormClosing);
				MainForm.TaskFinishEventHandler taskFinishHandler = new MainForm.TaskFinishEventHandler(TaskFinish);
				MainForm.TaskStartEventHandler taskStartHandler = new MainForm.TaskStartEventHandler(TaskStart);
				MainForm.TasksChangeEventHandler tasksChangeHandler = new MainForm.TasksChangeEventHandler(TasksChange);
				MainForm.ConfigChangeEventHandler configChangeHandler = new MainForm.ConfigChangeEventHandler(ConfigChange);
				System.Windows.Forms.FormClosedEventHandler formClosedHandler = new System.Windows.Forms.FormClosedEventHandler(MainForm_FormClosed);
				if (__MainForm != null) {
					__MainForm.ClosingForm -= closingHandler;
					__MainForm.TaskFinish -= taskFinishHandler;
					__MainForm.TaskStart -= taskStartHandler;
					__MainForm.TasksChange -= tasksChangeHandler;
					__MainForm.ConfigChange -= configChangeHandler;
					__MainForm.FormClosed -= formClosedHandler;
				}
				__MainForm = value;
				if (__MainForm != null) {
					__MainForm.ClosingForm += closingHandler;
					__MainForm.TaskFinish += taskFinishHandler;
					__MainForm.TaskStart += taskStartHandler;
					__MainForm.TasksChange += tasksChangeHandler;
					__MainForm.ConfigChange += configChangeHandler;
					__MainForm.FormClosed += formClosedHandler;
				}
			}
		}
		/// <summary>
		/// Current task list from TasksChange, read both by index and by id.
		/// </summary>
		private TaskList _tasks;
		/// <summary>
		/// FIFO of task ids waiting for a free slot; AddToQueue keeps out ids already queued or
		/// running.
		/// </summary>
		private System.Collections.Generic.List<string> _taskqueue;
		/// <summary>
		/// Ids MainForm reported as started and not yet finished; their count is compared with
		/// _maxtasks.
		/// </summary>
		private System.Collections.Generic.List<string> _runningtasks;
		/// <summary>
		/// Holds one entry per task in _tasks order, null where a task has no timer.
		/// OnTimerCallback finds a task's timer by the task's index in _tasks.
		/// </summary>
		private System.Collections.Generic.List<System.Threading.Timer> _tasktimers;
		/// <summary>
		/// Single delegate shared by every task timer; each timer's state object is its task id.
		/// </summary>
		private System.Threading.TimerCallback _timercallback;
		/// <summary>
		/// Set once MainForm raises ClosingForm; starttask then drops queued ids instead of
		/// starting them.
		/// </summary>
		private bool _closing;
		/// <summary>
		/// Set when a shutdown run starts. Once the queue is empty and no task runs, TaskFinish
		/// closes MainForm and AppClose acts on _closeaction.
		/// </summary>
		private bool _shuttingdown;
		/// <summary>
		/// Recorded by EndSession from the session-end message and carried out by AppClose.
		/// </summary>
		private CloseAction _closeaction;
		/// <summary>
		/// Session-end window messages, plus the lParam flag that marks a logoff rather than a
		/// shutdown.
		/// </summary>
		private const int WM_QUERYENDSESSION = 0x11;
		private const int WM_ENDSESSION = 0x16;
		private const long ENDSESSION_LOGOFF = -2147483648L;
		/// <summary>
		/// Flag values for ExitWindowsEx. AppClose passes EWX_LOGOFF, or a registry value that it
		/// compares with EWX_REBOOT.
		/// </summary>
		private const int EWX_FORCE = 4;
		private const int EWX_LOGOFF = 0;
		private const int EWX_REBOOT = 2;
		private const int EWX_SHUTDOWN = 1;
		/// <summary>
		/// Returns zero on failure, which AppClose answers by running shutdown.exe instead.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", SetLastError = true)]private static extern int ExitWindowsEx(int uFlags, int dwReserved);
		/// <summary>
		/// Process CPU time and wall-clock time, both in milliseconds, stored by Timer1_Tick on
		/// each tick.
		/// </summary>
		private double prev;
		private double prevtime;

		/// <summary>
		/// What to do once the shutdown tasks finish: nothing, shut down, or log off.
		/// </summary>
		private enum CloseAction
		{
			None,
			Shutdown,
			Logoff
		}

		/// <summary>
		/// Used only when UseBlockMessage holds (NT 6 and later). They set and remove the reason
		/// text shown while this window holds up shutdown.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShutdownBlockReasonCreate")]public static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]string pwszReason);
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShutdownBlockReasonDestroy")]public static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);

		#endregion

		public BaseForm()
		{
			MouseDoubleClick += BaseForm_MouseDoubleClick;
			Load += BaseForm_Load;
			MouseClick += BaseForm_MouseClick;
			FormClosing += Form_FormClosing;
			// The tray icon is put away while the window system is still there.
			FormClosed += (s, e) => TrayIcon.Dispose();
			_runmissedschedule = false;
			_runonshutdown = false;
			_startup = true;
			_maxtasks = 1;
			_bgcolour = System.Drawing.Color.FromArgb(255, 29, 29, 29);
			_timercallback = new System.Threading.TimerCallback(this.TimerElapsed);
			prev = 0;
			prevtime = 0;

			// Priority is raised to AboveNormal for setup and lowered to Idle at the end of the
			// constructor, so the process keeps idle priority afterwards.
			System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.AboveNormal;
			InitializeComponent();
			// The handle is created here, before the form is ever shown. This lets WndProc receive
			// session-end and device messages, and makes Handle valid for
			// ShutdownBlockReasonCreate.
			if (!Created)
				CreateHandle();
			_closeaction = CloseAction.None;
			_drives = new System.Collections.Generic.List<string>();
			_AskBeforeRemove = false;
			_taskqueue = new System.Collections.Generic.List<string>();
			_tasks = new TaskList();
			_tasktimers = new System.Collections.Generic.List<System.Threading.Timer>();
			_runningtasks = new System.Collections.Generic.List<string>();
			// Assigned after the handle exists. Messages arriving earlier reach WndProc while
			// _drivedetector is still null, which is why WndProc checks it.
			_drivedetector = new SimpleDetector.DriveDetector(this);
		    System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.Idle;
		}


        /// <summary>
        /// Handles both WM_QUERYENDSESSION and WM_ENDSESSION and returns true for them, so WndProc
        /// stops there. With shutdown tasks, the result is zero, asking Windows not to end the
        /// session yet; OnShutDown starts only on the first such message. Without them, MainForm is
        /// closed and result 1 lets the session end. _MainForm must already be set by
        /// BaseForm_Load.
        /// </summary>
        public bool EndSession(ref System.Windows.Forms.Message aMessage)
		{
			if (aMessage.Msg == WM_QUERYENDSESSION | aMessage.Msg == WM_ENDSESSION)
			{
				if (_runonshutdown)
				{
					IntPtr p = aMessage.LParam;
					// Example: an lParam of 0x80000000 has bit 31 set. ANDed with the constant,
					// sign-extended to 0xFFFFFFFF80000000, it gives a nonzero result, so the
					// action is Logoff. A 32-bit IntPtr holding 0x80000000 sign-extends to a
					// negative long and gives the same result. An lParam of 0 gives Shutdown.
					if ((p.ToInt64() & ENDSESSION_LOGOFF) != 0)
					{
						_closeaction = CloseAction.Logoff;
					}
					else
					{
						_closeaction = CloseAction.Shutdown;
					}
					if (!_shuttingdown)
					{
						_shuttingdown = true;
						OnShutDown();
					}
					aMessage.Result = IntPtr.Zero;
				}
				else
				{
					_closeaction = CloseAction.None;
					_MainForm.Close(true);
					aMessage.Result = new IntPtr(1);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Session-end messages are consumed whole and never reach base.WndProc or the drive
		/// detector. Every other message goes to the base first, then to the detector.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message aMessage)
		{
			if (EndSession(ref aMessage))
			{
				return;
			}
			// During a shutdown run, a 0x1c message with a zero WParam re-applies TopMost, which
			// the property also sets on MainForm, keeping both above other windows.
			if ((aMessage.Msg == 0x1c & aMessage.WParam == IntPtr.Zero & _shuttingdown))
			{
				TopMost = true;
			}
			base.WndProc(ref aMessage);
			if (_drivedetector != null)
			{
				_drivedetector.WndProc(ref aMessage);
			}
		}

		/// <summary>
		/// Reached through MainForm's FormClosed. Outside a shutdown run, or with CloseAction.None,
		/// it only closes this form. Otherwise it shrinks the backdrop, removes the block reason,
		/// and logs off or shuts down before closing.
		/// </summary>
		private void AppClose()
		{
			if (_shuttingdown)
			{
				ShowBackGround = false;
				if (_closeaction != CloseAction.None)
				{
					try
					{
						// An exception from removing the block reason is caught, so the logoff or
						// shutdown still follows.
						if (UseBlockMessage())
						{
							ShutdownBlockReasonDestroy(Handle);
						}
					}
					catch (Exception ex)
					{
						Exception e = ex;
					}
					if (_closeaction == CloseAction.Logoff)
					{
						long result = ExitWindowsEx(EWX_LOGOFF, 0);
						// ExitWindowsEx reports failure as zero; the fallback runs shutdown.exe
						// hidden, with -l to log off.
						if (result == 0)
						{
							System.Diagnostics.Process proc = new System.Diagnostics.Process();
							proc.StartInfo.FileName = "shutdown";
							proc.StartInfo.Arguments = "-l";
							proc.StartInfo.CreateNoWindow = true;
							proc.StartInfo.ErrorDialog = false;
							proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
							proc.Start();
						}
					}
					else
					{
						// Type starts as EWX_SHUTDOWN (1) and is replaced by the user's "Shutdown
						// Settings" value under the Explorer key. If opening or reading the key
						// throws, the exception is caught and 1 stays. A value equal to EWX_REBOOT
						// (2) makes the fallbacks restart instead of shutting down.
						int Type = 1;
						try
						{
							Microsoft.Win32.RegistryKey s = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\", false);
							Type = Conversions.ToInteger(s.GetValue("Shutdown Settings", 1));
							s.Close();
						}
						catch (Exception ex)
						{
						}
						// On NT major version 5 (IsXP), ExitWindowsEx is not tried; shutdown.exe
						// runs directly with a zero-second timeout (-t 00).
						if (!IsXP())
						{
							long result = ExitWindowsEx(Type, 0);
							if (result == 0)
							{
								System.Diagnostics.Process proc = new System.Diagnostics.Process();
								proc.StartInfo.FileName = "shutdown";
								if (Type == EWX_REBOOT)
								{
									proc.StartInfo.Arguments = "-r";
								}
								else
								{
									proc.StartInfo.Arguments = "-s";
								}
								proc.StartInfo.CreateNoWindow = true;
								proc.StartInfo.ErrorDialog = false;
								proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
								proc.Start();
							}
						}
						else
						{
							System.Diagnostics.Process proc = new System.Diagnostics.Process();
							proc.StartInfo.FileName = "shutdown";
							if (Type == EWX_REBOOT)
							{
								proc.StartInfo.Arguments = "-r -t 00";
							}
							else
							{
								proc.StartInfo.Arguments = "-s -t 00";
							}
							proc.StartInfo.CreateNoWindow = true;
							proc.StartInfo.ErrorDialog = false;
							proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
							proc.Start();
						}
					}
				}
			}
			// Reached on every path, including after the logoff or shutdown has been requested.
			Close();
		}

		/// <summary>
		/// Hides Form.TopMost so that this form and MainForm change together. The setter
		/// dereferences _MainForm, so it needs BaseForm_Load to have run, as ShowBackGround does
		/// too.
		/// </summary>
		public new bool TopMost {
			get { return base.TopMost; }
			set {
				base.TopMost = value;
				_MainForm.TopMost = value;
			}
		}

		/// <summary>
		/// Starts the same shutdown run a session end does, but records no CloseAction. Unless
		/// EndSession has set one, AppClose then only closes the form. InitializeComponent creates
		/// the button hidden.
		/// </summary>
		private void ButtonCancelOntop_Click(object sender, System.EventArgs e)
		{
			_shuttingdown = true;
			OnShutDown();
		}

		/// <summary>
		/// TransparencyKey is white, so the idle form's white background is drawn see-through. true
		/// paints _bgcolour, sizes the form to the primary screen and makes it topmost; false
		/// restores white at 200 by 100, not topmost. The property has no getter.
		/// </summary>
		public bool ShowBackGround {
			set {
				if (value)
				{
					BackColor = _bgcolour;
					Show();
					Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
					Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
					TopMost = true;
				}
				else
				{
					BackColor = System.Drawing.Color.White;
					Width = 200;
					Height = 100;
					TopMost = false;
				}
			}
		}

		/// <summary>
		/// Clicking the visible backdrop brings MainForm forward and makes it topmost.
		/// </summary>
		private void BaseForm_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_MainForm.Show();
			_MainForm.TopMost = true;
		}

		/// <summary>
		/// Only a close caused by Windows shutdown is handled. With shutdown tasks, the close is
		/// cancelled and the shutdown run starts once; without them, MainForm is closed. Other
		/// close reasons proceed unchanged.
		/// </summary>
		private void Form_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (e.CloseReason == System.Windows.Forms.CloseReason.WindowsShutDown)
			{
				if (_runonshutdown)
				{
					e.Cancel = true;
					if (!_shuttingdown)
					{
						_shuttingdown = true;
						OnShutDown();
					}
				}
				else
				{
					_MainForm.Close(true);
				}
			}
		}

		/// <summary>
		/// True on NT with major version 6 or later, where the shutdown block reason calls are
		/// used.
		/// </summary>
		public bool UseBlockMessage()
		{
			if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				return System.Environment.OSVersion.Version.Major >= 6;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// True only for NT major version 5; AppClose then skips ExitWindowsEx.
		/// </summary>
		public bool IsXP()
		{
			if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				return System.Environment.OSVersion.Version.Major == 5;
			}
			else
			{
				return false;
			}
		}
		#region "Detect Start/Stop Device"

		/// <summary>
		/// Records the drive and queues every OnDiskInsert task. When asking before removal, it
		/// also sets HookQueryRemove on the event.
		/// </summary>
		private void OnDriveArrived(object sender, SimpleDetector.DriveDetectorEventArgs e)
		{
			_drives.Add(e.Drive);
			OnDiskInsert();
			if (_AskBeforeRemove)
			{
				e.HookQueryRemove = true;
			}
		}

		private void OnDriveRemoved(object sender, SimpleDetector.DriveDetectorEventArgs e)
		{
			_drives.Remove(e.Drive);
		}

		/// <summary>
		/// Asks only when _AskBeforeRemove is set; otherwise e.Cancel keeps the value the detector
		/// supplied.
		/// </summary>
		private void OnQueryRemove(object sender, SimpleDetector.DriveDetectorEventArgs e)
		{
			if (_AskBeforeRemove)
			{
				if (System.Windows.Forms.MessageBox.Show("Allow remove?", "Query remove", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
				{
					e.Cancel = false;
				}
				else
				{
					e.Cancel = true;
				}
			}
		}

		private bool AskBeforeRemove {
			get { return _AskBeforeRemove; }
			set {
				// Enabling, when no hook exists yet, hooks query-remove for every known drive. The
				// root is cut from the letter before the colon: "E:\" gives index 1 and
				// Substring(0, 3) = "E:\". Disabling unhooks only if hooked. Setting the current
				// value again does nothing.
				if (value & !_AskBeforeRemove)
				{
					if ((!_drivedetector.IsQueryHooked & _drives.Count > 0))
					{
						foreach (var drive in _drives)
						{
						    var newDrive = drive;
							bool ok = false;
							int i = newDrive.IndexOf(':');
							if ((i > 0))
							{
								newDrive = newDrive.Substring(i - 1, 3);
								ok = _drivedetector.EnableQueryRemove(newDrive);
							}
						}
					}
					_AskBeforeRemove = true;
				}
				else if (!value & _AskBeforeRemove)
				{
					if (_drivedetector.IsQueryHooked)
					{
						_drivedetector.DisableQueryRemove();
					}
					_AskBeforeRemove = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// A value of 0 is read as 20. The loop then fills free slots, and each starttask call here
		/// removes one queued id. The loop ends when the queue is empty or TaskStart has raised the
		/// running count to the limit.
		/// </summary>
		private int MaxTasks {
			get { return _maxtasks; }
			set {
				if (value == 0)
				{
					value = 20;
				}
				_maxtasks = value;
				while ((_runningtasks.Count < _maxtasks & _taskqueue.Count > 0))
				{
					starttask();
				}
			}
		}

		/// <summary>
		/// Raised by MainForm. A higher limit may start queued tasks at once. domissedtasks takes
		/// effect on the next GetStartTime call and in TaskFinish.
		/// </summary>
		public void ConfigChange(int maxtasks, bool domissedtasks)
		{
			MaxTasks = maxtasks;
			_runmissedschedule = domissedtasks;
		}

		/// <summary>
		/// Rebuilds scheduling from the new list. It disposes the old timers and clears the queue;
		/// running tasks keep running. It then recomputes _runonshutdown, queues OnStartup tasks on
		/// the first call only, and queues RealTime tasks not yet cancelled, before creating the
		/// timers.
		/// </summary>
		public void TasksChange(ref TaskList tasks)
		{
			_tasks = tasks;

			foreach (var timer in _tasktimers)
			{
				if (timer != null)
					timer.Dispose();
			}
			_tasktimers.Clear();
			_taskqueue.Clear();
			_runonshutdown = false;

			foreach (var task in tasks)
			{
				if (task.ScheduleInfo.OnShutdown)
				{
					_runonshutdown = true;
				}
			}
			if (_startup)
			{
				_startup = false;
				for (int i = 0; i <= _tasks.Count - 1; i++)
				{
					if (_tasks[i].ScheduleInfo.OnStartup)
					{
						AddToQueue(_tasks[i].TaskID);
					}
				}
			}
			for (int i = 0; i <= _tasks.Count - 1; i++)
			{
				if (_tasks[i].ScheduleInfo.RealTime & !_tasks[i].RealTimeCancelled)
				{
					AddToQueue(_tasks[i].TaskID);
				}
			}
			// For the frequencies tested here, each task appends exactly one entry, null for
			// Manual or a -1 tick start, keeping _tasktimers[i] aligned with _tasks[i]. The due
			// time comes from GetStartTime. The period is RunPeriod in the task's unit, with weeks
			// as 7 × RunPeriod days.
			for (int i = 0; i <= _tasks.Count - 1; i++)
			{
				if (_tasks[i].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Manual)
				{
					_tasktimers.Add(null);
				}
				else
				{
					System.TimeSpan timeToGo = GetStartTime(_tasks[i]);
					if ((timeToGo.Ticks == -1))
					{
						_tasktimers.Add(null);
					}
					else
					{
						System.TimeSpan period;
						if (_tasks[i].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Minute)
						{
							period = new System.TimeSpan(0, _tasks[i].ScheduleInfo.RunPeriod, 0);
							_tasktimers.Add(new System.Threading.Timer(_timercallback, _tasks[i].TaskID, timeToGo, period));
						}
						else if (_tasks[i].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Hour)
						{
							period = new System.TimeSpan(_tasks[i].ScheduleInfo.RunPeriod, 0, 0);
							_tasktimers.Add(new System.Threading.Timer(_timercallback, _tasks[i].TaskID, timeToGo, period));
						}
						else if (_tasks[i].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Day)
						{
							period = new System.TimeSpan(_tasks[i].ScheduleInfo.RunPeriod, 0, 0, 0);
							_tasktimers.Add(new System.Threading.Timer(_timercallback, _tasks[i].TaskID, timeToGo, period));
						}
						else if (_tasks[i].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Week)
						{
							period = new System.TimeSpan((_tasks[i].ScheduleInfo.RunPeriod * 7), 0, 0, 0);
							_tasktimers.Add(new System.Threading.Timer(_timercallback, _tasks[i].TaskID, timeToGo, period));
						}
						else if (_tasks[i].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.OnTime)
						{
							// A period of -1 tick truncates to 0 milliseconds, which makes the
							// timer fire only once.
							period = new System.TimeSpan(-1);
							_tasktimers.Add(new System.Threading.Timer(_timercallback, _tasks[i].TaskID, timeToGo, period));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the delay until the task's next run, or -1 tick when no timer should be made. A
		/// start date in the future is used as is, whatever the frequency. Past it, Minute and Hour
		/// wait out what remains of RunPeriod since EndTime, or return 0 once it has passed.
		/// Example: RunPeriod 15 with EndTime 10 minutes ago gives 5 minutes.
		/// </summary>
		private System.TimeSpan GetStartTime(TaskInfo task)
		{
			System.DateTime start;
			if (DateTime.Compare(DateAndTime.Now, task.ScheduleInfo.StartDateTime) < 0)
			{
				start = task.ScheduleInfo.StartDateTime;
				return start.Subtract(DateAndTime.Now);
			}
			else
			{
				System.TimeSpan elapsed;
				if (task.ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.OnTime)
				{
					// Once its start has passed, an OnTime task runs at once only if it last ended
					// before that start and missed runs are allowed. Otherwise -1 means no timer.
					if (DateTime.Compare(task.EndTime, task.ScheduleInfo.StartDateTime) < 0 & _runmissedschedule)
					{
						elapsed = new System.TimeSpan(0);
						return elapsed;
					}
					else
					{
						elapsed = new System.TimeSpan(-1);
						return elapsed;
					}
				}
				else if (task.ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Minute)
				{
					start = DateAndTime.Now;
					if (start.Subtract(task.EndTime) < new System.TimeSpan(0, task.ScheduleInfo.RunPeriod, 0))
					{
						var timeTo = new System.TimeSpan(0, task.ScheduleInfo.RunPeriod, 0);
					    start = DateAndTime.Now;
						var timeLeft = (System.TimeSpan) timeTo.Subtract(start.Subtract(task.EndTime));
						return timeLeft;
					}
					else
					{
						elapsed = new System.TimeSpan(0);
						return elapsed;
					}
				}
				else if (task.ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Hour)
				{
					start = DateAndTime.Now;
					if (start.Subtract(task.EndTime) < new System.TimeSpan(task.ScheduleInfo.RunPeriod, 0, 0))
					{
						var timeTo = new System.TimeSpan(task.ScheduleInfo.RunPeriod, 0, 0);
					    start = DateAndTime.Now;
						var timeLeft = (System.TimeSpan) timeTo.Subtract(start.Subtract(task.EndTime));
						return timeLeft;
					}
					else
					{
						elapsed = new System.TimeSpan(0);
						return elapsed;
					}
				}
				else if (task.ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Day)
				{
					start = DateAndTime.Now;
					// Example with RunPeriod 1, now 10:00, EndTime 07:00 and start time 08:00.
					// timeLeft1 is 24 h minus 3 h = 21 h, landing at 07:00 tomorrow. timeLeft3 is
					// 08:00 minus 07:00 = 1 h, giving 22 h, tomorrow at 08:00. A negative
					// timeLeft3 is moved up by one day.
					if (start.Subtract(task.EndTime) < new System.TimeSpan(task.ScheduleInfo.RunPeriod, 0, 0, 0))
					{
						var timeTo = new System.TimeSpan(task.ScheduleInfo.RunPeriod, 0, 0, 0);
						start = DateAndTime.Now;
                        var timeLeft1 = (System.TimeSpan)timeTo.Subtract(start.Subtract(task.EndTime));
                        start = DateAndTime.Now;
						var timeLeft2 =  (start.Add(timeLeft1));
					    var timeLeft3 = new System.TimeSpan(task.ScheduleInfo.StartDateTime.Hour, task.ScheduleInfo.StartDateTime.Minute, task.ScheduleInfo.StartDateTime.Second);
					    timeLeft3 = timeLeft3.Subtract(new System.TimeSpan(timeLeft2.Hour, timeLeft2.Minute, timeLeft2.Second));
					    if (timeLeft3.Ticks < 0)
					    {
					        elapsed = new System.TimeSpan(1, 0, 0, 0);
					        timeLeft3 = timeLeft3.Add(elapsed);
					    }
					    return timeLeft1.Add(timeLeft3);
					}
					else
					{
						// A full period has passed, so the delay runs to today's start time of
						// day. Example: now 10:00 with start 08:00 gives -2 h. That becomes 0 when
						// missed runs are allowed, or 22 h (tomorrow at 08:00) otherwise.
						var dt = new System.TimeSpan(task.ScheduleInfo.StartDateTime.Hour, task.ScheduleInfo.StartDateTime.Minute, task.ScheduleInfo.StartDateTime.Second);
					    var timeLeft = (System.TimeSpan)dt.Subtract(new System.TimeSpan(DateAndTime.Now.Hour, DateAndTime.Now.Minute, DateAndTime.Now.Second));
						if (timeLeft.Ticks < 0)
						{
							if (_runmissedschedule)
							{
								elapsed = new System.TimeSpan(0);
								return elapsed;
							}
							else
							{
								elapsed = new System.TimeSpan(1, 0, 0, 0);
								return timeLeft.Add(elapsed);
							}
						}
						else
						{
							return timeLeft;
						}
					}
				}
				else if (task.ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Week)
				{
					start = DateAndTime.Now;
					// Works like Day with 7 × RunPeriod days. The delay is then stepped a day at a
					// time until the target's weekday equals StartDateTime's weekday.
					if (start.Subtract(task.EndTime) < new System.TimeSpan((task.ScheduleInfo.RunPeriod * 7), 0, 0, 0))
					{
						var timeTo = new System.TimeSpan((task.ScheduleInfo.RunPeriod * 7), 0, 0, 0);
						start = DateAndTime.Now;
						var timeLeft1 = (System.TimeSpan)timeTo.Subtract(start.Subtract(task.EndTime));
                        start = DateAndTime.Now;
						var timeLeft2 =  (start.Add(timeLeft1));
					    var timeLeft3 = new System.TimeSpan(task.ScheduleInfo.StartDateTime.Hour, task.ScheduleInfo.StartDateTime.Minute, task.ScheduleInfo.StartDateTime.Second);
					    timeLeft3 = timeLeft3.Subtract(new System.TimeSpan(timeLeft2.Hour, timeLeft2.Minute, timeLeft2.Second));
					    if (timeLeft3.Ticks < 0)
					    {
					        elapsed = new System.TimeSpan(1, 0, 0, 0);
					        timeLeft3 = timeLeft3.Add(elapsed);
					    }
					    timeLeft1 = (System.TimeSpan)timeLeft1.Add(timeLeft3);
					    while (((System.DateTime) DateAndTime.Now.Add(timeLeft1)).DayOfWeek != task.ScheduleInfo.StartDateTime.DayOfWeek)
					    {
					        elapsed = new System.TimeSpan(1, 0, 0, 0);
					        timeLeft1 = timeLeft1.Add(elapsed);
					    }
					    return timeLeft1;
					}
					else
					{
						var dt = new System.TimeSpan(task.ScheduleInfo.StartDateTime.Hour, task.ScheduleInfo.StartDateTime.Minute, task.ScheduleInfo.StartDateTime.Second);
					    var timeLeft = (System.TimeSpan)dt.Subtract(new System.TimeSpan(DateAndTime.Now.Hour, DateAndTime.Now.Minute, DateAndTime.Now.Second));
						if (timeLeft.Ticks < 0)
						{
							if (_runmissedschedule)
							{
								elapsed = new System.TimeSpan(0);
								return elapsed;
							}
							else
							{
								elapsed = new System.TimeSpan(1, 0, 0, 0);
								timeLeft = timeLeft.Add(elapsed);
							}
						}
						// The 0 return above comes before this loop, so an allowed missed run
						// starts now whatever the day. Example: Wednesday 10:00 with a Monday
						// 12:00 start. timeLeft is 2 h, landing Wednesday 12:00, and the loop adds
						// 5 days to reach Monday.
						while (((System.DateTime) DateAndTime.Now.Add(timeLeft)).DayOfWeek != task.ScheduleInfo.StartDateTime.DayOfWeek)
					    {
					        elapsed = new System.TimeSpan(1, 0, 0, 0);
					        timeLeft = timeLeft.Add(elapsed);
					    }
					    return timeLeft;
					}
				}
				else
				{
					// Any frequency not tested above gets -1 tick, so TasksChange gives it no
					// timer.
					return new System.TimeSpan(-1);
				}
			}
		}

		/// <summary>
		/// Raised by MainForm when a task begins; the id counts against _maxtasks until TaskFinish.
		/// </summary>
		public void TaskStart(string id)
		{
			_runningtasks.Add(id);
		}

		/// <summary>
		/// Frees the slot. When missed runs are off, it also discards a repeat of the same id
		/// queued while the task ran. At the end of a shutdown run it closes MainForm, which leads
		/// to AppClose; otherwise the next queued task is tried.
		/// </summary>
		public void TaskFinish(string id)
		{
			_runningtasks.Remove(id);
			if ((!_runmissedschedule & _taskqueue.Contains(id)))
			{
				_taskqueue.Remove(id);
			}
			// A task removed from the list while it ran is no longer scheduled.
			if (_tasks.Exists(task => task.TaskID == id) && _tasks[id].ScheduleInfo.RealTime)
			{
				// Marking a finished RealTime task cancelled keeps TasksChange from queuing it
				// again.
				_tasks[id].RealTimeCancelled = true;
			}
			if (((_runningtasks.Count == 0 & _taskqueue.Count == 0) & _shuttingdown))
			{
				_runonshutdown = false;
				_MainForm.Close(true);
			}
			else
			{
				starttask();
			}
		}

		/// <summary>
		/// Raised by MainForm as it closes; from then on starttask starts nothing.
		/// </summary>
		public void MainFormClosing()
		{
			_closing = true;
		}
		#region "Shutdown/Streamer"
		/// <summary>
		/// Does work only when shutdown tasks exist. On NT 6 and later it registers the block
		/// reason. It then queues every OnShutdown task and shows MainForm and the full-screen
		/// backdrop. DoEvents pumps messages so both can paint while the session-end message is
		/// still being handled.
		/// </summary>
		public void OnShutDown()
		{
			_shuttingdown = true;
			if (_runonshutdown)
			{
				if (UseBlockMessage())
				{
					ShutdownBlockReasonCreate(Handle, "User scheduled sync");
				}
				for (int i = 0; i <= _tasks.Count - 1; i++)
				{
					if (_tasks[i].ScheduleInfo.OnShutdown)
					{
						AddToQueue(_tasks[i].TaskID);
					}
				}
				_MainForm.Show();
				ShowBackGround = true;
				System.Windows.Forms.Application.DoEvents();
			}
		}

		/// <summary>
		/// Runs on each drive arrival. Every OnDiskInsert task is queued, and AddToQueue skips ids
		/// already queued or running.
		/// </summary>
		public void OnDiskInsert()
		{
			for (int i = 0; i <= _tasks.Count - 1; i++)
			{
				if (_tasks[i].ScheduleInfo.OnDiskInsert)
				{
					AddToQueue(_tasks[i].TaskID);
				}
			}
		}

		/// <summary>
		/// The skip-day check uses the weekday at the moment the timer fires. On a skipped day
		/// nothing is queued, and the timer moves to the next midnight (for daily tasks, to the
		/// next day's start time of day) with its period kept.
		/// Example: firing at 14:30 gives tomorrow 14:30 minus 14:30, which is tomorrow 00:00, so
		/// the delay is 9 h 30 min.
		/// </summary>
		private void OnTimerCallback(string state)
		{
			bool dontsync = false;
            // Runs on a thread-pool thread. The weekday test and the timer change read _tasks
            // directly; only AddToQueue is marshalled to the UI thread.
            switch (DateAndTime.Now.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnSunday;
					break;
				case DayOfWeek.Monday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnMonday;
					break;
				case DayOfWeek.Tuesday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnTuesday;
					break;
				case DayOfWeek.Wednesday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnWednesday;
					break;
				case DayOfWeek.Thursday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnThursday;
					break;
				case DayOfWeek.Friday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnFriday;
					break;
				case DayOfWeek.Saturday:
					dontsync = _tasks[state].ScheduleInfo.DontRunOnSaturday;
					break;
			}
			if (dontsync)
			{
				// The task's position in _tasks is also its timer's position in _tasktimers, as
				// TasksChange built them.
				int index = _tasks.ItemIndex(state);
				if (_tasks[state].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Minute)
				{
				    var t = DateAndTime.Now.AddDays(1);
				    var t2 = new System.TimeSpan(t.Hour, t.Minute, t.Second);
				    t = t.Subtract(t2);
				    var timeTo = t.Subtract(DateAndTime.Now);
				    var period = new System.TimeSpan(0, _tasks[state].ScheduleInfo.RunPeriod, 0);
				    _tasktimers[index].Change(timeTo, period);
				}
				else if (_tasks[state].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Hour)
				{
				    var t = DateAndTime.Now.AddDays(1);
				    var t2 = new System.TimeSpan(t.Hour, t.Minute, t.Second);
				    t = t.Subtract(t2);
				    var timeTo = t.Subtract(DateAndTime.Now);
				    var period = new System.TimeSpan(_tasks[state].ScheduleInfo.RunPeriod, 0, 0);
				    _tasktimers[index].Change(timeTo, period);
				}
				else if (_tasks[state].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Day)
				{
				    var t = DateAndTime.Now.AddDays(1);
				    var t2 = new System.TimeSpan(t.Hour, t.Minute, t.Second);
				    t = t.Subtract(t2).Add(new System.TimeSpan(_tasks[state].ScheduleInfo.StartDateTime.Hour, _tasks[state].ScheduleInfo.StartDateTime.Minute, _tasks[state].ScheduleInfo.StartDateTime.Second));
				    var timeTo = t.Subtract(DateAndTime.Now);
				    var period = new System.TimeSpan(_tasks[state].ScheduleInfo.RunPeriod, 0, 0, 0);
				    _tasktimers[index].Change(timeTo, period);
				}
				else if (_tasks[state].ScheduleInfo.Frequency == TaskScheduleInfo.ScheduleFrequency.Week)
				{
				    var t = DateAndTime.Now.AddDays(1);
				    var t2 = new System.TimeSpan(t.Hour, t.Minute, t.Second);
				    t = t.Subtract(t2);
				    var timeTo = t.Subtract(DateAndTime.Now);
				    var period = new System.TimeSpan((_tasks[state].ScheduleInfo.RunPeriod * 7), 0, 0, 0);
				    _tasktimers[index].Change(timeTo, period);
				}
			}
			else
			{
				AddToQueue(state);
			}
		}

		/// <summary>
		/// Called from timer threads as well as the UI thread, so it re-enters itself through
		/// Invoke to keep _taskqueue on the UI thread. An id already queued or running is not added
		/// twice, but starttask is still tried.
		/// </summary>
		private void AddToQueue(string id)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<string>(AddToQueue), id);
				return;
			}
			if ((!_taskqueue.Contains(id) & !_runningtasks.Contains(id)))
			{
				_taskqueue.Add(id);
			}
			starttask();
		}

		private delegate void Callback();

		/// <summary>
		/// Starts at most one task per call. The queue head is removed first, then passed to
		/// MainForm.StartTask, unless it is already running or MainForm is closing; in that case it
		/// is dropped. Callers that need to fill several slots loop, as MaxTasks does.
		/// </summary>
		private void starttask()
		{
			if (InvokeRequired)
			{
				Callback cb = new Callback(starttask);
				Invoke(cb);
			}
			else if (_runningtasks.Count < _maxtasks & _taskqueue.Count > 0)
			{
				string s = _taskqueue[0];
				_taskqueue.RemoveAt(0);
				if ((!_runningtasks.Contains(s) & !_closing))
				{
					// The last argument passes whether the task is RealTime.
					_MainForm.StartTask(s, true, true, false, false, _tasks[s].ScheduleInfo.RealTime);
				}
			}
		}
		#endregion
		#region "Tray Icon"
		//Exit
		private void ToolStripMenuItemShutDown_Click(System.Object sender, System.EventArgs e)
		{
			// Once MainForm closes, its FormClosed runs AppClose, which closes this form as well.
			_MainForm.Close(true);
		}
		//Open
		private void ToolStripMenuItemOpen_Click(System.Object sender, System.EventArgs e)
		{
			_MainForm.Show();
		}

		private void TrayIcon_MouseDoubleClick(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_MainForm.Show();
		}

		public void ShowMain()
		{
			_MainForm.Show();
		}
		#endregion

		#region "Stop Window Freeze"
		/// <summary>
		/// Each tick stores the process's total CPU time and the current clock time, both in
		/// milliseconds, into prev and prevtime.
		/// </summary>
		private void Timer1_Tick(object sender, System.EventArgs e)
		{
			System.TimeSpan t;
			t = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;

			double ms = t.TotalMilliseconds;

			t = new System.TimeSpan(DateAndTime.Now.Ticks);
			var tt = t.TotalMilliseconds;
			prevtime = tt;
			prev = ms;
		}
		#endregion
		private void BaseForm_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_MainForm.Show();
			_MainForm.TopMost = true;
		}

		private void BaseForm_Load(object sender, System.EventArgs e)
		{
			BaseForm self = this;
			// MainForm receives this form by reference. Assigning _MainForm wires its events
			// before Show, so events raised while it shows are already handled.
			_MainForm = new MainForm(ref self);
			_MainForm.Show();
			// Mono on X11 draws this white form, which Windows keeps see-through, as a white box:
			// there it is hidden while idle, once it has been shown, as a task run at start may
			// pump messages before that.
			if (Type.GetType("Mono.Runtime") != null)
				Shown += (s, a) => BeginInvoke(new Callback(Hide));
		}

		/// <summary>
		/// Under Mono the borderless form is an X11 pop-up (WS_POPUP), which no window manager takes
		/// over, so a window manager that maps it late cannot undo its Hide.
		/// </summary>
		protected override System.Windows.Forms.CreateParams CreateParams {
			get {
				System.Windows.Forms.CreateParams cp = base.CreateParams;
				if (Type.GetType("Mono.Runtime") != null)
					cp.Style |= unchecked((int) 0x80000000);
				return cp;
			}
		}

        private void MainForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            AppClose();
        }
        /// <summary>
        /// Thread-pool entry point for every task timer. The state given at creation is the task
        /// id, converted back to a string here.
        /// </summary>
        private void TimerElapsed(object state)
        {
            OnTimerCallback(Conversions.ToString(state));
        }
    }
}
