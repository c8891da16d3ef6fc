/*
 * Exposes the wizard form's designer-created controls (buttons, tab pages, group boxes, check
 * boxes, radio buttons, list views, labels and a panel) as properties over backing fields. Most
 * setters only store the new control. The setters for nine buttons and three backup-mode radio
 * buttons also move this form's event handlers off the previously stored control and onto the new
 * one, so the handlers always follow whichever instance the property currently holds. Each setter
 * first detaches from the old control, then stores the new value, then attaches, and every setter
 * locks on the form instance while it runs.
 */
using System;

using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.Management;


namespace sync
{
	public partial class Wizard : System.Windows.Forms.Form
	{
		#region Windows Form Designer generated code 
		//Wichtig für die Designerunterstützung - Nicht mit dem Code-Editor bearbeiten
		internal virtual System.Windows.Forms.Button ButtonCancel
		{
			// DebuggerNonUserCode marks the accessor as non-user code, so a debugger using Just My
			// Code steps over these plain field reads and writes instead of stopping in them.
			[DebuggerNonUserCode()]
			get { return _ButtonCancel; }
			// MethodImplOptions.Synchronized makes an instance setter hold a lock on the form
			// object for its whole body, so two threads assigning controls of the same form run
			// one after the other; getters take no lock. The Cancel button's setter wires no event
			// here.
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _ButtonCancel = value; }
		}
		internal virtual System.Windows.Forms.Button ButtonNext
		{
			[DebuggerNonUserCode()]
			get { return _ButtonNext; }
			// The Next button setter keeps exactly one Click subscription to ButtonNext_Click, and
			// only on the control currently stored.
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// A new delegate is built on each call, but delegates compare equal when target
				// and method match, so the later -= still removes the one added by an earlier
				// assignment.
				EventHandler __ButtonNext_Click = this.ButtonNext_Click;
				// On the first assignment the field is still null; without this guard the -= would
				// throw a NullReferenceException.
				if (_ButtonNext != null) {
					// Detaching before the swap matters twice: a replaced button would otherwise
					// keep calling this form's handler, and assigning the same button again would
					// stack a second subscription. Tracing A then A: the second call removes the
					// first subscription and adds one back, leaving one handler.
					_ButtonNext.Click -= __ButtonNext_Click;
				}
				// Store before attaching, so the field already points at the control that raises
				// events once the handler is connected.
				_ButtonNext = value;
				// Assigning null leaves the old button detached and nothing attached, so Click on
				// it no longer reaches this form.
				if (_ButtonNext != null) {
					_ButtonNext.Click += __ButtonNext_Click;
				}
			}
		}
		
		internal virtual System.Windows.Forms.Button ButtonPrevious
		{
			[DebuggerNonUserCode()]
			get { return _ButtonPrevious; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// Same detach, store, attach sequence as the Next button, bound to
				// ButtonPrevious_Click.
				EventHandler __ButtonPrevious_Click = this.ButtonPrevious_Click;
				if (_ButtonPrevious != null) {
					_ButtonPrevious.Click -= __ButtonPrevious_Click;
				}
				_ButtonPrevious = value;
				if (_ButtonPrevious != null) {
					_ButtonPrevious.Click += __ButtonPrevious_Click;
				}
			}
		}
		
		/// <summary>
		/// The tab pages are typed as MyTabPage rather than the stock TabPage, and their setters
		/// only store the value.
		/// </summary>
		internal virtual MyTabPage TabPageAdvanced
		{
			[DebuggerNonUserCode()]
			get { return _TabPageAdvanced; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageAdvanced = value; }
		}
		internal virtual System.Windows.Forms.GroupBox GroupBox7
		{
			[DebuggerNonUserCode()]
			get { return _GroupBox7; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox7 = value; }
		}
		internal virtual System.Windows.Forms.GroupBox GroupBox8
		{
			[DebuggerNonUserCode()]
			get { return _GroupBox8; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox8 = value; }
		}
		/// <summary>
		/// The conflict radio buttons, like the other plain properties, get no event wiring from
		/// their setters.
		/// </summary>
		internal virtual System.Windows.Forms.RadioButton RadioButtonConflictOldest
		{
			[DebuggerNonUserCode()]
			get { return _RadioButtonConflictOldest; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioButtonConflictOldest = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioButtonConflictTarget
		{
			[DebuggerNonUserCode()]
			get { return _RadioButtonConflictTarget; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioButtonConflictTarget = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioButtonConflictSource
		{
			[DebuggerNonUserCode()]
			get { return _RadioButtonConflictSource; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioButtonConflictSource = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioButtonConflictSkip
		{
			[DebuggerNonUserCode()]
			get { return _RadioButtonConflictSkip; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioButtonConflictSkip = value; }
		}
		/// <summary>
		/// The check boxes on the advanced page have plain setters; nothing in this class reacts to
		/// their CheckedChanged events.
		/// </summary>
		internal virtual System.Windows.Forms.CheckBox CheckBoxSavePrevious
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxSavePrevious; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxSavePrevious = value; }
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxCaseSensitive
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxCaseSensitive; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxCaseSensitive = value; }
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxSafeCopy
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxSafeCopy; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxSafeCopy = value; }
		}
		/// <summary>
		/// Buffer is a NumericUpDown whose setter only stores it; its range and value are not
		/// touched here.
		/// </summary>
		internal virtual System.Windows.Forms.NumericUpDown Buffer
		{
			[DebuggerNonUserCode()]
			get { return _Buffer; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _Buffer = value; }
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxEstimate
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxEstimate; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxEstimate = value; }
		}
		internal virtual System.Windows.Forms.Label Label5
		{
			[DebuggerNonUserCode()]
			get { return _Label5; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label5 = value; }
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxLock
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxLock; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxLock = value; }
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxReconnect
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxReconnect; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxReconnect = value; }
		}
		internal virtual MyTabPage TabPageSchedule
		{
			[DebuggerNonUserCode()]
			get { return _TabPageSchedule; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageSchedule = value; }
		}
		internal virtual System.Windows.Forms.GroupBox GroupBox3
		{
			[DebuggerNonUserCode()]
			get { return _GroupBox3; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox3 = value; }
		}
		/// <summary>
		/// The schedule panel is typed as SchedulePanel and stored without wiring any events.
		/// </summary>
		internal virtual SchedulePanel SchedulePanel1
		{
			[DebuggerNonUserCode()]
			get { return _SchedulePanel1; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _SchedulePanel1 = value; }
		}
		
		internal virtual MyTabPage TabPageFilter
		{
			[DebuggerNonUserCode()]
			get { return _TabPageFilter; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageFilter = value; }
		}
		internal virtual System.Windows.Forms.GroupBox GroupBox2
		{
			[DebuggerNonUserCode()]
			get { return _GroupBox2; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox2 = value; }
		}
		internal virtual System.Windows.Forms.Button ButtonAddType
		{
			[DebuggerNonUserCode()]
			get { return _ButtonAddType; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// The add-type button follows the same swap as the Next button, bound to
				// ButtonAddType_Click; the extra semicolon is an empty statement and has no
				// effect.
				EventHandler __ButtonAddType_Click = 	this.ButtonAddType_Click;;
				if (_ButtonAddType != null) {
					_ButtonAddType.Click -= __ButtonAddType_Click;
				}
				_ButtonAddType = value;
				if (_ButtonAddType != null) {
					_ButtonAddType.Click += __ButtonAddType_Click;
				}
			}
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxReadOnly
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxReadOnly; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxReadOnly = value; }
		}
		internal virtual System.Windows.Forms.Button ButtonDeleteFolder
		{
			[DebuggerNonUserCode()]
			get { return _ButtonDeleteFolder; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// The delete-folder button is wired to ButtonDeleteFolder_Click with the same
				// unhook-store-hook sequence.
				EventHandler __ButtonDeleteFolder_Click = this.ButtonDeleteFolder_Click;;
				if (_ButtonDeleteFolder != null) {
					_ButtonDeleteFolder.Click -= __ButtonDeleteFolder_Click;
				}
				_ButtonDeleteFolder = value;
				if (_ButtonDeleteFolder != null) {
					_ButtonDeleteFolder.Click += __ButtonDeleteFolder_Click;
				}
			}
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxHidden
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxHidden; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxHidden = value; }
		}
		internal virtual System.Windows.Forms.Button ButtonFolder
		{
			[DebuggerNonUserCode()]
			get { return _ButtonFolder; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// Folder button: ButtonFolder_Click moves with the stored control using the same
				// sequence.
				EventHandler __ButtonFolder_Click = this.ButtonFolder_Click;
				if (_ButtonFolder != null) {
					_ButtonFolder.Click -= __ButtonFolder_Click;
				}
				_ButtonFolder = value;
				if (_ButtonFolder != null) {
					_ButtonFolder.Click += __ButtonFolder_Click;
				}
			}
		}
		internal virtual System.Windows.Forms.CheckBox CheckBoxSystem
		{
			[DebuggerNonUserCode()]
			get { return _CheckBoxSystem; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _CheckBoxSystem = value; }
		}
		internal virtual System.Windows.Forms.Button ButtonDeleteFile
		{
			[DebuggerNonUserCode()]
			get { return _ButtonDeleteFile; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// The delete-file button carries ButtonDeleteFile_Click, detached from any
				// previous instance before the new one is stored.
				EventHandler __ButtonDeleteFile_Click = this.ButtonDeleteFile_Click;
				if (_ButtonDeleteFile != null) {
					_ButtonDeleteFile.Click -= __ButtonDeleteFile_Click;
				}
				_ButtonDeleteFile = value;
				if (_ButtonDeleteFile != null) {
					_ButtonDeleteFile.Click += __ButtonDeleteFile_Click;
				}
			}
		}
		/// <summary>
		/// The file filter list view gets no event wiring in its setter.
		/// </summary>
		internal virtual System.Windows.Forms.ListView FileFilters
		{
			[DebuggerNonUserCode()]
			get { return _FileFilters; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _FileFilters = value; }
		}
		internal virtual System.Windows.Forms.ColumnHeader ColumnHeader1
		{
			[DebuggerNonUserCode()]
			get { return _ColumnHeader1; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _ColumnHeader1 = value; }
		}
		internal virtual System.Windows.Forms.Button ButtonAddFile
		{
			[DebuggerNonUserCode()]
			get { return _ButtonAddFile; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// The add-file button is wired to ButtonAddFile_Click in the same way as the other
				// filter buttons.
				EventHandler __ButtonAddFile_Click = this.ButtonAddFile_Click;
				if (_ButtonAddFile != null) {
					_ButtonAddFile.Click -= __ButtonAddFile_Click;
				}
				_ButtonAddFile = value;
				if (_ButtonAddFile != null) {
					_ButtonAddFile.Click += __ButtonAddFile_Click;
				}
			}
		}
		/// <summary>
		/// The folder filter list view, like the file filter list, has a plain setter.
		/// </summary>
		internal virtual System.Windows.Forms.ListView FolderFilters
		{
			[DebuggerNonUserCode()]
			get { return _FolderFilters; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _FolderFilters = value; }
		}
		internal virtual System.Windows.Forms.ColumnHeader ColumnHeader2
		{
			[DebuggerNonUserCode()]
			get { return _ColumnHeader2; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _ColumnHeader2 = value; }
		}
		internal virtual MyTabPage TabPageTarget
		{
			[DebuggerNonUserCode()]
			get { return _TabPageTarget; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageTarget = value; }
		}
		internal virtual System.Windows.Forms.Label Label4
		{
			[DebuggerNonUserCode()]
			get { return _Label4; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label4 = value; }
		}
		/// <summary>
		/// The target group box and its labels are stored without events.
		/// </summary>
		internal virtual System.Windows.Forms.GroupBox TargetGroupBox
		{
			[DebuggerNonUserCode()]
			get { return _TargetGroupBox; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TargetGroupBox = value; }
		}
		internal virtual System.Windows.Forms.Label TargetUserLabel
		{
			[DebuggerNonUserCode()]
			get { return _TargetUserLabel; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TargetUserLabel = value; }
		}
		internal virtual System.Windows.Forms.Label TargetFolderLabel
		{
			[DebuggerNonUserCode()]
			get { return _TargetFolderLabel; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TargetFolderLabel = value; }
		}
		internal virtual System.Windows.Forms.Label TargetHostLabel
		{
			[DebuggerNonUserCode()]
			get { return _TargetHostLabel; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TargetHostLabel = value; }
		}
		internal virtual System.Windows.Forms.Label TargetTypeLabel
		{
			[DebuggerNonUserCode()]
			get { return _TargetTypeLabel; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TargetTypeLabel = value; }
		}
		internal virtual System.Windows.Forms.Button TargetButton
		{
			[DebuggerNonUserCode()]
			get { return _TargetButton; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// TargetButton carries TargetButton_Click, which follows the stored instance the
				// same way the navigation buttons' handlers do.
				EventHandler __TargetButton_Click = this.TargetButton_Click;
				if (_TargetButton != null) {
					_TargetButton.Click -= __TargetButton_Click;
				}
				_TargetButton = value;
				if (_TargetButton != null) {
					_TargetButton.Click += __TargetButton_Click;
				}
			}
		}
		internal virtual MyTabPage TabPageSource
		{
			[DebuggerNonUserCode()]
			get { return _TabPageSource; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageSource = value; }
		}
		internal virtual System.Windows.Forms.Label Label3
		{
			[DebuggerNonUserCode()]
			get { return _Label3; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label3 = value; }
		}
		internal virtual System.Windows.Forms.GroupBox SourceGroupBox
		{
			[DebuggerNonUserCode()]
			get { return _SourceGroupBox; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _SourceGroupBox = value; }
		}
		internal virtual System.Windows.Forms.Button SourceAddButton
		{
			[DebuggerNonUserCode()]
			get { return _SourceAddButton; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// SourceAddButton carries SourceAddButton_Click; replacing the button moves that
				// one subscription to the new control.
				EventHandler __SourceAddButton_Click = this.SourceAddButton_Click;
				if (_SourceAddButton != null) {
					_SourceAddButton.Click -= __SourceAddButton_Click;
				}
				_SourceAddButton = value;
				if (_SourceAddButton != null) {
					_SourceAddButton.Click += __SourceAddButton_Click;
				}
			}
		}
		
		internal virtual MyTabPage TabPageSourceKnown
		{
			[DebuggerNonUserCode()]
			get { return _TabPageSourceKnown; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageSourceKnown = value; }
		}
		internal virtual System.Windows.Forms.Label Label2
		{
			[DebuggerNonUserCode()]
			get { return _Label2; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _Label2 = value; }
		}
		internal virtual System.Windows.Forms.GroupBox GroupBox1
		{
			[DebuggerNonUserCode()]
			get { return _GroupBox1; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox1 = value; }
		}
		/// <summary>
		/// The source radio buttons (manual and the folder presets) have plain setters and no
		/// handlers wired here.
		/// </summary>
		internal virtual System.Windows.Forms.RadioButton RadioManual
		{
			[DebuggerNonUserCode()]
			get { return _RadioManual; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioManual = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioLiveMail
		{
			[DebuggerNonUserCode()]
			get { return _RadioLiveMail; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioLiveMail = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioDesktop
		{
			[DebuggerNonUserCode()]
			get { return _RadioDesktop; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioDesktop = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioMail
		{
			[DebuggerNonUserCode()]
			get { return _RadioMail; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioMail = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioFavorites
		{
			[DebuggerNonUserCode()]
			get { return _RadioFavorites; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioFavorites = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioPicture
		{
			[DebuggerNonUserCode()]
			get { return _RadioPicture; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioPicture = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioDocs
		{
			[DebuggerNonUserCode()]
			get { return _RadioDocs; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioDocs = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioMusic
		{
			[DebuggerNonUserCode()]
			get { return _RadioMusic; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _RadioMusic = value; }
		}
		internal virtual MyTabPage TabPageName
		{
			[DebuggerNonUserCode()]
			get { return _TabPageName; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _TabPageName = value; }
		}
		internal virtual System.Windows.Forms.GroupBox GroupBox4
		{
			[DebuggerNonUserCode()]
			get { return _GroupBox4; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _GroupBox4 = value; }
		}
		internal virtual System.Windows.Forms.RadioButton RadioBackupIncremental
		{
			[DebuggerNonUserCode()]
			get { return _RadioBackupIncremental; }
			// This setter manages four subscriptions at once (Click, CheckedChanged, MouseEnter,
			// MouseLeave); all four move together from the old radio button to the new one.
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler __RadioBackupIncremental_Click = this.RadioBackupIncremental_Click;
				EventHandler __RadioBackupIncremental_CheckedChanged = this.RadioBackupIncremental_CheckedChanged;
				EventHandler __RadioBackupIncremental_MouseEnter = this.RadioBackupIncremental_MouseEnter;
                // MouseLeave uses the shared Radio_MouseLeave method rather than a method of its
                // own; removal is per control event, so detaching it here leaves the other radio
                // buttons' subscriptions in place.
                EventHandler __RadioBackupIncremental_MouseLeave = this.Radio_MouseLeave;
				// One null check guards all four removals; if a handler is added later, a matching
				// line is needed in both the detach and the attach block, or the new control would
				// miss it or the old one would keep it.
				if (_RadioBackupIncremental != null) {
					_RadioBackupIncremental.Click -= __RadioBackupIncremental_Click;
					_RadioBackupIncremental.CheckedChanged -= __RadioBackupIncremental_CheckedChanged;
					_RadioBackupIncremental.MouseEnter -= __RadioBackupIncremental_MouseEnter;
					_RadioBackupIncremental.MouseLeave -= __RadioBackupIncremental_MouseLeave;
				}
				_RadioBackupIncremental = value;
				// Attaching in the same order as detaching keeps the two blocks easy to compare;
				// after this the radio raises all four events into this form.
				if (_RadioBackupIncremental != null) {
					_RadioBackupIncremental.Click += __RadioBackupIncremental_Click;
					_RadioBackupIncremental.CheckedChanged += __RadioBackupIncremental_CheckedChanged;
					_RadioBackupIncremental.MouseEnter += __RadioBackupIncremental_MouseEnter;
					_RadioBackupIncremental.MouseLeave += __RadioBackupIncremental_MouseLeave;
				}
			}
		}
		internal virtual System.Windows.Forms.RadioButton RadioBackupZip
		{
			[DebuggerNonUserCode()]
			get { return _RadioBackupZip; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// The Zip backup radio button uses the same four-handler swap, with
				// RadioBackupZip-specific Click, CheckedChanged and MouseEnter handlers and the
				// shared Radio_MouseLeave.
				EventHandler __RadioBackupZip_Click = this.RadioBackupZip_Click;
				EventHandler __RadioBackupZip_CheckedChanged = this.RadioBackupZip_CheckedChanged;
				EventHandler __RadioBackupZip_MouseEnter = this.RadioBackupZip_MouseEnter;
                EventHandler __RadioBackupZip_MouseLeave = this.Radio_MouseLeave;
				if (_RadioBackupZip != null) {
					_RadioBackupZip.Click -= __RadioBackupZip_Click;
					_RadioBackupZip.CheckedChanged -= __RadioBackupZip_CheckedChanged;
					_RadioBackupZip.MouseEnter -= __RadioBackupZip_MouseEnter;
					_RadioBackupZip.MouseLeave -= __RadioBackupZip_MouseLeave;
				}
				_RadioBackupZip = value;
				if (_RadioBackupZip != null) {
					_RadioBackupZip.Click += __RadioBackupZip_Click;
					_RadioBackupZip.CheckedChanged += __RadioBackupZip_CheckedChanged;
					_RadioBackupZip.MouseEnter += __RadioBackupZip_MouseEnter;
					_RadioBackupZip.MouseLeave += __RadioBackupZip_MouseLeave;
				}
			}
		}
		internal virtual System.Windows.Forms.RadioButton RadioBackup
		{
			[DebuggerNonUserCode()]
			get { return _RadioBackup; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set {
				// The plain backup radio button follows the same four-handler swap, again sharing
				// Radio_MouseLeave with the other two backup-mode radio buttons.
				EventHandler __RadioBackup_Click = this.RadioBackup_Click;
				EventHandler __RadioBackup_CheckedChanged = this.RadioBackup_CheckedChanged;
				EventHandler __RadioBackup_MouseEnter = this.RadioBackup_MouseEnter;
                EventHandler __RadioBackup_MouseLeave = this.Radio_MouseLeave;
				if (_RadioBackup != null) {
					_RadioBackup.Click -= __RadioBackup_Click;
					_RadioBackup.CheckedChanged -= __RadioBackup_CheckedChanged;
					_RadioBackup.MouseEnter -= __RadioBackup_MouseEnter;
					_RadioBackup.MouseLeave -= __RadioBackup_MouseLeave;
				}
				_RadioBackup = value;
				if (_RadioBackup != null) {
					_RadioBackup.Click += __RadioBackup_Click;
					_RadioBackup.CheckedChanged += __RadioBackup_CheckedChanged;
					_RadioBackup.MouseEnter += __RadioBackup_MouseEnter;
					_RadioBackup.MouseLeave += __RadioBackup_MouseLeave;
				}
			}
		}
		
		/// <summary>
		/// InfoPanel is stored without any event wiring.
		/// </summary>
		internal virtual System.Windows.Forms.Panel InfoPanel
		{
			[DebuggerNonUserCode()]
			get { return _InfoPanel; }
			[DebuggerNonUserCode(), MethodImpl(MethodImplOptions.Synchronized)]
			set { _InfoPanel = value; }
		}
		#endregion
	}
}
