using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.VisualBasic.CompilerServices;
using sync;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
namespace sync
{
	public partial class Wizard : System.Windows.Forms.Form
	{
		[DebuggerNonUserCode()]
		internal virtual Label InfoLabel
		{
			get
			{
				return _InfoLabel;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_InfoLabel = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual RadioButton RadioTWMerge
		{
			get
			{
				return _RadioTWMerge;
			}

			// Synchronized locks this instance for the whole setter, so two swaps on the same form
			// cannot interleave between unhooking and hooking. The getter takes no lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				// The old control is captured before the field is replaced so its handlers can be
				// removed. Without this, a replaced control would keep raising events into this
				// form.
				var withEventsField_RadioTWMerge = _RadioTWMerge;
				if (withEventsField_RadioTWMerge != null)
				{
					// Radio_MouseLeave is shared by all five method radios. MouseEnter and
					// CheckedChanged use one handler per radio.
					withEventsField_RadioTWMerge.MouseLeave -= Radio_MouseLeave;
					withEventsField_RadioTWMerge.MouseEnter -= RadioTWMerge_MouseEnter;
					withEventsField_RadioTWMerge.CheckedChanged -= RadioTWMerge_CheckedChanged;
				}
				_RadioTWMerge = value;
				withEventsField_RadioTWMerge = _RadioTWMerge;
				// When the new value is null, the property ends up with no control and no
				// handlers, and nothing is rewired.
				if (withEventsField_RadioTWMerge != null)
				{
					withEventsField_RadioTWMerge.MouseLeave += Radio_MouseLeave;
					withEventsField_RadioTWMerge.MouseEnter += RadioTWMerge_MouseEnter;
					withEventsField_RadioTWMerge.CheckedChanged += RadioTWMerge_CheckedChanged;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual RadioButton RadioTWUpdate
		{
			get
			{
				return _RadioTWUpdate;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_RadioTWUpdate = _RadioTWUpdate;
				if (withEventsField_RadioTWUpdate != null)
				{
					withEventsField_RadioTWUpdate.MouseLeave -= Radio_MouseLeave;
					withEventsField_RadioTWUpdate.MouseEnter -= RadioTWUpdate_MouseEnter;
					withEventsField_RadioTWUpdate.CheckedChanged -= RadioTWUpdate_CheckedChanged;
				}
				_RadioTWUpdate = value;
				withEventsField_RadioTWUpdate = _RadioTWUpdate;
				if (withEventsField_RadioTWUpdate != null)
				{
					withEventsField_RadioTWUpdate.MouseLeave += Radio_MouseLeave;
					withEventsField_RadioTWUpdate.MouseEnter += RadioTWUpdate_MouseEnter;
					withEventsField_RadioTWUpdate.CheckedChanged += RadioTWUpdate_CheckedChanged;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual RadioButton RadioOWMirror
		{
			get
			{
				return _RadioOWMirror;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_RadioOWMirror = _RadioOWMirror;
				if (withEventsField_RadioOWMirror != null)
				{
					withEventsField_RadioOWMirror.MouseLeave -= Radio_MouseLeave;
					withEventsField_RadioOWMirror.MouseEnter -= RadioOWMirror_MouseEnter;
					withEventsField_RadioOWMirror.CheckedChanged -= RadioOWMirror_CheckedChanged;
				}
				_RadioOWMirror = value;
				withEventsField_RadioOWMirror = _RadioOWMirror;
				if (withEventsField_RadioOWMirror != null)
				{
					withEventsField_RadioOWMirror.MouseLeave += Radio_MouseLeave;
					withEventsField_RadioOWMirror.MouseEnter += RadioOWMirror_MouseEnter;
					withEventsField_RadioOWMirror.CheckedChanged += RadioOWMirror_CheckedChanged;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual RadioButton RadioOWUpdateAndDelete
		{
			get
			{
				return _RadioOWUpdateAndDelete;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_RadioOWUpdateAndDelete = _RadioOWUpdateAndDelete;
				if (withEventsField_RadioOWUpdateAndDelete != null)
				{
					withEventsField_RadioOWUpdateAndDelete.CheckedChanged -= RadioOWUpdateAndDelete_CheckedChanged;
					withEventsField_RadioOWUpdateAndDelete.MouseLeave -= Radio_MouseLeave;
					withEventsField_RadioOWUpdateAndDelete.MouseEnter -= RadioOWUpdateAndDelete_MouseEnter;
				}
				_RadioOWUpdateAndDelete = value;
				withEventsField_RadioOWUpdateAndDelete = _RadioOWUpdateAndDelete;
				if (withEventsField_RadioOWUpdateAndDelete != null)
				{
					withEventsField_RadioOWUpdateAndDelete.CheckedChanged += RadioOWUpdateAndDelete_CheckedChanged;
					withEventsField_RadioOWUpdateAndDelete.MouseLeave += Radio_MouseLeave;
					withEventsField_RadioOWUpdateAndDelete.MouseEnter += RadioOWUpdateAndDelete_MouseEnter;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual RadioButton RadioOWUpdate
		{
			get
			{
				return _RadioOWUpdate;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_RadioOWUpdate = _RadioOWUpdate;
				if (withEventsField_RadioOWUpdate != null)
				{
					withEventsField_RadioOWUpdate.CheckedChanged -= RadioOWUpdate_CheckedChanged;
					withEventsField_RadioOWUpdate.MouseLeave -= Radio_MouseLeave;
					withEventsField_RadioOWUpdate.MouseEnter -= RadioOWUpdate_MouseEnter;
				}
				_RadioOWUpdate = value;
				withEventsField_RadioOWUpdate = _RadioOWUpdate;
				if (withEventsField_RadioOWUpdate != null)
				{
					withEventsField_RadioOWUpdate.CheckedChanged += RadioOWUpdate_CheckedChanged;
					withEventsField_RadioOWUpdate.MouseLeave += Radio_MouseLeave;
					withEventsField_RadioOWUpdate.MouseEnter += RadioOWUpdate_MouseEnter;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual GroupBox NameGroupBox
		{
			get
			{
				return _NameGroupBox;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_NameGroupBox = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Label NameLabel
		{
			get
			{
				return _NameLabel;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_NameLabel = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Label Label1
		{
			get
			{
				return _Label1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_Label1 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual TextBox NameBox
		{
			get
			{
				return _NameBox;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_NameBox = _NameBox;
				if (withEventsField_NameBox != null)
				{
					withEventsField_NameBox.KeyPress -= NameBox_KeyPress;
					withEventsField_NameBox.TextChanged -= NameBox_TextChanged;
				}
				_NameBox = value;
				withEventsField_NameBox = _NameBox;
				if (withEventsField_NameBox != null)
				{
					withEventsField_NameBox.KeyPress += NameBox_KeyPress;
					withEventsField_NameBox.TextChanged += NameBox_TextChanged;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual MyTabControl TabControler
		{
			get
			{
				return _TabControler;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_TabControler = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual sync.MyTabPage TabPageTargetBackup
		{
			get
			{
				return _TabPageTargetBackup;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_TabPageTargetBackup = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Label Label6
		{
			get
			{
				return _Label6;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_Label6 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual GroupBox GroupBox5
		{
			get
			{
				return _GroupBox5;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_GroupBox5 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ExplorerTree.ExplorerTreeView ExplorerTreeView1
		{
			get
			{
				return _ExplorerTreeView1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_ExplorerTreeView1 = _ExplorerTreeView1;
				if (withEventsField_ExplorerTreeView1 != null)
				{
					withEventsField_ExplorerTreeView1.AfterSelect -= ExplorerTreeView1_AfterSelect;
				}
				_ExplorerTreeView1 = value;
				withEventsField_ExplorerTreeView1 = _ExplorerTreeView1;
				if (withEventsField_ExplorerTreeView1 != null)
				{
					withEventsField_ExplorerTreeView1.AfterSelect += ExplorerTreeView1_AfterSelect;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ListView SourceListView
		{
			get
			{
				return _SourceListView;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_SourceListView = _SourceListView;
				if (withEventsField_SourceListView != null)
				{
					withEventsField_SourceListView.SelectedIndexChanged -= SourceListView_SelectedIndexChanged;
				}
				_SourceListView = value;
				withEventsField_SourceListView = _SourceListView;
				if (withEventsField_SourceListView != null)
				{
					withEventsField_SourceListView.SelectedIndexChanged += SourceListView_SelectedIndexChanged;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ColumnHeader TypeColumnHeader
		{
			get
			{
				return _TypeColumnHeader;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_TypeColumnHeader = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ColumnHeader HostColumnHeader
		{
			get
			{
				return _HostColumnHeader;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_HostColumnHeader = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ColumnHeader DirectoryColumnHeader
		{
			get
			{
				return _DirectoryColumnHeader;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_DirectoryColumnHeader = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ColumnHeader UserColumnHeader
		{
			get
			{
				return _UserColumnHeader;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_UserColumnHeader = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Button SourceRemoveButton
		{
			get
			{
				return _SourceRemoveButton;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_SourceRemoveButton = _SourceRemoveButton;
				if (withEventsField_SourceRemoveButton != null)
				{
					withEventsField_SourceRemoveButton.Click -= SourceRemoveButton_Click;
				}
				_SourceRemoveButton = value;
				withEventsField_SourceRemoveButton = _SourceRemoveButton;
				if (withEventsField_SourceRemoveButton != null)
				{
					withEventsField_SourceRemoveButton.Click += SourceRemoveButton_Click;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ToolTip ToolTip1
		{
			get
			{
				return _ToolTip1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ToolTip1 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Button ButtonNewFolder
		{
			get
			{
				return _ButtonNewFolder;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_ButtonNewFolder = _ButtonNewFolder;
				if (withEventsField_ButtonNewFolder != null)
				{
					withEventsField_ButtonNewFolder.Click -= ButtonNewFolder_Click;
				}
				_ButtonNewFolder = value;
				withEventsField_ButtonNewFolder = _ButtonNewFolder;
				if (withEventsField_ButtonNewFolder != null)
				{
					withEventsField_ButtonNewFolder.Click += ButtonNewFolder_Click;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual GroupBox GroupBox6
		{
			get
			{
				return _GroupBox6;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_GroupBox6 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Label Label7
		{
			get
			{
				return _Label7;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_Label7 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual TextBox email
		{
			get
			{
				return _email;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_email = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Panel ZipPasswordPanel
		{
			get
			{
				return _ZipPasswordPanel;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ZipPasswordPanel = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Label Label9
		{
			get
			{
				return _Label9;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_Label9 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual CheckBox emailSummary
		{
			get
			{
				return _emailSummary;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_emailSummary = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual CheckBox emailError
		{
			get
			{
				return _emailError;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_emailError = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual CheckBox emailEnd
		{
			get
			{
				return _emailEnd;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_emailEnd = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual CheckBox emailStart
		{
			get
			{
				return _emailStart;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_emailStart = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual CheckBox UsePassword
		{
			get
			{
				return _UsePassword;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_UsePassword = _UsePassword;
				if (withEventsField_UsePassword != null)
				{
					withEventsField_UsePassword.CheckedChanged -= UsePassword_CheckedChanged;
				}
				_UsePassword = value;
				withEventsField_UsePassword = _UsePassword;
				if (withEventsField_UsePassword != null)
				{
					withEventsField_UsePassword.CheckedChanged += UsePassword_CheckedChanged;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Button PasswordButton
		{
			get
			{
				return _PasswordButton;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				var withEventsField_PasswordButton = _PasswordButton;
				if (withEventsField_PasswordButton != null)
				{
					withEventsField_PasswordButton.Click -= PasswordButton_Click;
				}
				_PasswordButton = value;
				withEventsField_PasswordButton = _PasswordButton;
				if (withEventsField_PasswordButton != null)
				{
					withEventsField_PasswordButton.Click += PasswordButton_Click;
				}
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ListView SelectionsListView
		{
			get
			{
				return _SelectionsListView;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_SelectionsListView = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual GroupBox GroupBox9
		{
			get
			{
				return _GroupBox9;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_GroupBox9 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ColumnHeader ColumnHeader3
		{
			get
			{
				return _ColumnHeader3;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ColumnHeader3 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual ColumnHeader ColumnHeader4
		{
			get
			{
				return _ColumnHeader4;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ColumnHeader4 = value;
			}
		}
		[DebuggerNonUserCode()]
		internal virtual Label Label8
		{
			get
			{
				return _Label8;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_Label8 = value;
			}
		}
		/// <summary>
		/// This chains with an empty name, so NameBox starts empty and the task name is "".
		/// </summary>
		public Wizard() : this("")
		{
		}
		public Wizard(string name)
		{
			// _Task is created before InitializeComponent, so it is already non-null for any
			// handler raised while the designer sets control state.
			_Task = new Task();
			// This call is required by the designer.
			InitializeComponent();

			// One-way update is the default method, and the label text and task method are set
			// together to match.
			InfoLabel.Text = _owupdate;
			_Task.MethodType = TaskInfo.TaskMethod.OnewayUpdate;

			_Task.Name = name;
			// Each new task gets a fresh ID. The edit constructor keeps the ID carried by info
			// instead.
			_Task.Info.TaskID = System.Guid.NewGuid().ToString();

			NameBox.Text = name;

			// The tab control is given the form's colour.
			TabControler.BackColor = this.BackColor;

			// The key is opened read-only and only its presence is tested. An absent key disables
			// the option.
			var RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Live Mail", false);
			if (RegKey == null)
			{
				RadioLiveMail.Enabled = false;
			}
			RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Mail", false);
			if (RegKey == null)
			{
				RadioMail.Enabled = false;
			}
			// & evaluates both operands, and for bools the result equals &&. Manual is the
			// fallback when neither mail option is checked.
			if (!RadioMail.Checked & !RadioLiveMail.Checked)
			{
				RadioManual.Checked = true;
			}
			// false marks this form as creating a task. The info constructor sets true.
			_edit = false;
			_ZipPassword = "";
			UsePassword.Checked = false;
			PasswordButton.Enabled = false;

			// The wizard always opens on the name tab, and SetButtons runs after the tab is
			// chosen.
			TabControler.SelectedTab = TabPageName;
			SetButtons();
		}
		public Wizard(TaskInfo info)
		{
			// _Task is created before InitializeComponent for the same reason as in the other
			// constructor.
			_Task = new Task();
			// This call is required by the designer.
			InitializeComponent();

			// The loaded info replaces the info of the fresh task, including its ID and name.
			_Task.Info = info;
			NameBox.Text = info.Name;
			// An unmatched MethodType checks no radio and leaves InfoLabel with its designer text.
			switch (info.MethodType)
			{
				case TaskInfo.TaskMethod.OnewayMirror:
					RadioOWMirror.Checked = true;
					InfoLabel.Text = _owmirror;
					break;
				case TaskInfo.TaskMethod.OnewayUpdate:
					RadioOWUpdate.Checked = true;
					InfoLabel.Text = _owupdate;
					break;
				case TaskInfo.TaskMethod.OnewayUpdateAndDelete:
					RadioOWUpdateAndDelete.Checked = true;
					InfoLabel.Text = _owupdateanddelete;
					break;
				case TaskInfo.TaskMethod.TwowayMerge:
					RadioTWMerge.Checked = true;
					InfoLabel.Text = _twmerge;
					break;
				case TaskInfo.TaskMethod.TwowayUpdate:
					RadioTWUpdate.Checked = true;
					InfoLabel.Text = _twupdate;
					break;
				case TaskInfo.TaskMethod.BackupCopy:
					RadioBackup.Checked = true;
					// Only the backup cases uncheck RadioOWUpdate explicitly, so it cannot stay
					// checked next to the chosen backup radio.
					RadioOWUpdate.Checked = false;
					InfoLabel.Text = _bcopy;
					break;
				case TaskInfo.TaskMethod.BackupZip:
					RadioBackupZip.Checked = true;
					RadioOWUpdate.Checked = false;
					InfoLabel.Text = _bcompress;
					break;
				case TaskInfo.TaskMethod.BackupIncremental:
					RadioBackupIncremental.Checked = true;
					RadioOWUpdate.Checked = false;
					InfoLabel.Text = _bincremental;
					break;
			}
			// With zero or several sources, no preset source radio is chosen, and the mail radios
			// are not disabled until the later check.
			if (info.SourceCount == 1)
			{
				string tmpstr = info[0].Hostname;
				// This is an exact, case-sensitive string comparison. A path that differs only in
				// case or a trailing separator will not select the preset radio. Hostname must be
				// non-null here, or Equals throws.
				if (tmpstr.Equals(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)))
				{
					RadioDesktop.Checked = true;
				}
				else if (tmpstr.Equals(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
				{
					RadioDocs.Checked = true;
				}
				else if (tmpstr.Equals(Environment.GetFolderPath(Environment.SpecialFolder.Favorites)))
				{
					RadioFavorites.Checked = true;
				}
				else if (tmpstr.Equals(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic)))
				{
					RadioMusic.Checked = true;
				}
				else if (tmpstr.Equals(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)))
				{
					RadioPicture.Checked = true;
				}
				else
				{
					var RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Live Mail", false);
					if (RegKey != null)
					{
						// "Store Root" is read with as string, so a missing or non-string value
						// gives null, and tmpstr.Equals(null) is false. The key is closed right
						// after the read.
						string MailFolder = RegKey.GetValue("Store Root") as string;
						RegKey.Close();
						if (tmpstr.Equals(MailFolder))
						{
							RadioLiveMail.Checked = true;
						}
					}
					else
					{
						RadioLiveMail.Enabled = false;
					}
					RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Mail", false);
					if (RegKey != null)
					{
						string MailFolder = RegKey.GetValue("Store Root") as string;
						RegKey.Close();
						if (tmpstr.Equals(MailFolder))
						{
							RadioMail.Checked = true;
						}
					}
					else
					{
						RadioMail.Enabled = false;
					}
					// Manual is selected only inside this branch. When a special folder matched
					// above, that radio stays checked and Manual is left alone.
					if (!RadioMail.Checked & !RadioLiveMail.Checked)
					{
						RadioManual.Checked = true;
					}
				}
			}
			foreach (ConnectionInfo conn in _Task.SourceList)
			{
				// A foreach iteration variable cannot be passed by ref, so each entry is copied to
				// a local first. Anything GetListViewItem writes back through the ref reaches only
				// this copy.
				ConnectionInfo item = conn;
				SourceListView.Items.Add(GetListViewItem(ref item));
			}
			// The password state is reset first. Only a Zip target below turns it back on, so
			// every other target type leaves the password off and the button disabled.
			_ZipPassword = "";
			UsePassword.Checked = false;
			PasswordButton.Enabled = false;
			switch (_Task.Target.Type)
			{
				case IConnection.ConnectionType.FTP:
					TargetTypeLabel.Text = "Connection Type: FTP";
					break;
				case IConnection.ConnectionType.Local:
					TargetTypeLabel.Text = "Connection Type: Local";
					break;
				case IConnection.ConnectionType.Mobile:
					TargetTypeLabel.Text = "Connection Type: Mobile";
					break;
				case IConnection.ConnectionType.Network:
					TargetTypeLabel.Text = "Connection Type: Network";
					break;
				case IConnection.ConnectionType.SFTP:
					TargetTypeLabel.Text = "Connection Type: SFTP";
					break;
				case IConnection.ConnectionType.Removable:
					TargetTypeLabel.Text = "Connection Type: Removable";
					break;
				case IConnection.ConnectionType.Zip:
					TargetTypeLabel.Text = "Connection Type: Zip";
					_ZipPassword = _Task.Target.Password;
					// The checkbox follows whether a password is stored, and the button follows
					// the checkbox. For example, a null or "" password leaves both off.
					UsePassword.Checked = !string.IsNullOrEmpty(_ZipPassword);
					PasswordButton.Enabled = UsePassword.Checked;
					// Only the Zip case enables the panel. Other target types leave it as the
					// designer set it.
					ZipPasswordPanel.Enabled = true;
					break;
				case IConnection.ConnectionType.Server:
					TargetTypeLabel.Text = "Connection Type: SyncBack4all File Server";
					break;
			}
			// For a local target the machine name is shown as host and Displayname as directory.
			// Other targets show Displayname as host and Root as directory.
			if (_Task.Target.Type == IConnection.ConnectionType.Local)
			{
				TargetHostLabel.Text = "Host: " + Environment.MachineName;
				TargetFolderLabel.Text = "Directory: " + _Task.Target.Displayname;
			}
			else
			{
				TargetHostLabel.Text = "Host: " + _Task.Target.Displayname;
				TargetFolderLabel.Text = "Directory: " + _Task.Target.Root;
			}
			// Concatenating a null Username yields just "Username: ".
			TargetUserLabel.Text = "Username: " + _Task.Target.Username;
			ExcludeFilter Filter = info.Filter;
			CheckBoxReadOnly.Checked = Filter.SkipReadOnly;
			CheckBoxHidden.Checked = Filter.SkipHidden;
			CheckBoxSystem.Checked = Filter.SkipSystem;
			// Items are appended to whatever the list already holds. A null Filter or null
			// Files/Folders collection would throw here.
			foreach (string FileItem in Filter.Files)
			{
				FileFilters.Items.Add(FileItem);
			}
			foreach (string FolderItem in Filter.Folders)
			{
				FolderFilters.Items.Add(FolderItem);
			}
			SchedulePanel1.SetScheduleInfo(info.ScheduleInfo);
			// An unmatched conflict action leaves the conflict radios at their designer state.
			switch (_Task.AdvancedOptions.OnConflict)
			{
				case AdvancedOptions.ConflictAction.Skip:
					RadioButtonConflictSkip.Checked = true;
					break;
				case AdvancedOptions.ConflictAction.CopyToSource:
					RadioButtonConflictSource.Checked = true;
					break;
				case AdvancedOptions.ConflictAction.CopyToTarget:
					RadioButtonConflictTarget.Checked = true;
					break;
				case AdvancedOptions.ConflictAction.OverwriteOldest:
					RadioButtonConflictOldest.Checked = true;
					break;
			}
			CheckBoxSavePrevious.Checked = _Task.AdvancedOptions.SavePrevious;
			CheckBoxSafeCopy.Checked = _Task.AdvancedOptions.SafeCopy;
			CheckBoxEstimate.Checked = _Task.AdvancedOptions.EstimateDiskSpace;
			CheckBoxLock.Checked = _Task.AdvancedOptions.CopyLockedFiles;
			CheckBoxReconnect.Checked = _Task.AdvancedOptions.Reconnect;
			CheckBoxCaseSensitive.Checked = _Task.AdvancedOptions.CaseSensitive;
			Buffer.Value = _Task.AdvancedOptions.BufferSize;
			TabControler.BackColor = this.BackColor;
			// true marks this form as editing an existing task.
			_edit = true;
			// This check repeats the mail checks because the branch above runs them only when
			// there is exactly one source and it matched no special folder. This pass disables
			// missing mail options in every other case too.
			var MailKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Live Mail", false);
			if (MailKey == null)
			{
				RadioLiveMail.Enabled = false;
			}
			MailKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Mail", false);
			if (MailKey == null)
			{
				RadioMail.Enabled = false;
			}
			email.Text = info.Email;
			emailStart.Checked = info.EnableStartNotification;
			emailEnd.Checked = info.EnableEndNotification;
			emailError.Checked = info.EnableErrorNotification;
			emailSummary.Checked = info.EnableSummaryNotification;
			// As with a new task, editing starts on the name tab and SetButtons runs last.
			TabControler.SelectedTab = TabPageName;
			SetButtons();
		}
	}
}
