/*
 * Keeps a ListView of tasks in step with an in-memory TaskList that is read from and written to a
 * tasks file, and shows the selected task's settings and last-run figures in the two read-only
 * info boxes. SetTasks must run first: it fills _tasks and _tasksfile, which the add, edit, remove
 * and schedule methods then change by position, relying on row i of the ListView matching entry i
 * of _tasks. After a change these methods raise TasksChange through UpdateScheduler, and the add,
 * edit and remove methods also write the list back with SaveTaskList. Selection changes pass
 * through TaskList_ItemSelectionChanged, which fills the info boxes and raises SelectedChange
 * unless _refreshing is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace sync
{
	public partial class TaskPanel
	{
		/// <summary>
		/// Entries are kept in the same order as the ListView rows, so index i here is row i there;
		/// null until SetTasks runs.
		/// </summary>
		private TaskList _tasks;
		/// <summary>
		/// Target of the parameterless SaveTaskList; set to null when the file could not be read,
		/// so that save then does nothing.
		/// </summary>
		private FileInfo _tasksfile;
		/// <summary>
		/// True while rows are rebuilt or updated in bulk, so the selection handler ignores the
		/// selection events this causes.
		/// </summary>
		private bool _refreshing;
		
		/// <summary>
		/// This will be fired when a Task is changed
		/// </summary>
		/// <param name="tasks"></param>
		public delegate void TasksChangeEventHandler(ref TaskList tasks);
		/// <summary>
		/// Backing delegate for TasksChange; it is null while no handler is attached.
		/// </summary>
		private TasksChangeEventHandler TasksChangeEvent;
		
		public event TasksChangeEventHandler TasksChange
		{
			// Synchronized locks the panel instance, so concurrent add and remove calls cannot
			// lose a handler; Combine with a null field simply returns the new handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				TasksChangeEventHandler tasksChangeEventHandler = TasksChangeEvent;
				TasksChangeEvent = (TasksChangeEventHandler) Delegate.Combine(tasksChangeEventHandler, value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
 				TasksChangeEventHandler tasksChangeEventHandler = TasksChangeEvent;
				// Delegate.Remove gives null once the last handler is gone, which is why
				// UpdateScheduler checks for null before calling.
				TasksChangeEvent = (TasksChangeEventHandler) Delegate.Remove(tasksChangeEventHandler, value);
			}
		}

		/// <summary>
		/// This will be fired when the selected task is changed
		/// Returns the new selected taskID
		/// No selection returns empty string
		/// </summary>
		/// <param name="id"></param>
		public delegate void SelectedChangeEventHandler(string id, bool backup);
		/// <summary>
		/// Backing delegate for SelectedChange, raised with the task ID and whether it is a backup
		/// task, or with "" and false when no row is selected.
		/// </summary>
		private SelectedChangeEventHandler SelectedChangeEvent;
		
		public event SelectedChangeEventHandler SelectedChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				SelectedChangeEventHandler selectedChangeEventHandler = SelectedChangeEvent;
				SelectedChangeEvent = (SelectedChangeEventHandler) Delegate.Combine(selectedChangeEventHandler, value);
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
 				SelectedChangeEventHandler selectedChangeEventHandler = SelectedChangeEvent;
				SelectedChangeEvent = (SelectedChangeEventHandler) Delegate.Remove(selectedChangeEventHandler, value);
			}
		}
		
		/// <summary>
		/// Every row uses image index 0, so the single folder icon added here must stay at position
		/// 0 of the list.
		/// </summary>
		public TaskPanel()
		{
			InitializeComponent();
			//icons
			ImageList imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(32, 32);
			imageList.Images.Add(sync.My.Resources.Resources.folder48);
			this.TaskList.SmallImageList = imageList;
			// These assignments go through the overrides below, so the two info boxes get the
			// theme colours as well.
			this.BackColor = Theme.ColorTable.PanelOverflowBackground;
			this.ForeColor = Theme.ColorTable.PanelText;
		}
		
		/// <summary>
		/// The borderless info boxes take the panel's colours so they blend into it; the getter is
		/// unchanged.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				this.TaskInfoBox.BackColor = value;
				this.SyncInfoBox.BackColor = value;
			}
		}
		
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				this.TaskInfoBox.ForeColor = value;
				this.SyncInfoBox.ForeColor = value;
			}
		}
		
		//every task has an id as its file name
		public void SetTasks(FileInfo taskfile)
		{
			// The path is stored before reading, and the catch below clears it again if reading
			// fails.
			this._tasksfile = taskfile;	
			if (taskfile.Exists)
			{
				try
				{
					// An unreadable or wrong-typed file falls back to an empty list, and SaveTaskList
					// leaves that file untouched.
					this._tasks = (TaskList) Serializer.read(taskfile.FullName);
				}
				catch (Exception e)
				{
					this._tasks = new TaskList();
					this._tasksfile = null;
				}
			}
			else
			{
				this._tasks = new TaskList();
			}
			// With _refreshing set, clearing and re-adding rows raises no SelectedChange; the row
			// 0 selection that follows runs with the flag off, so the handler fires once for the
			// first task.
			this._refreshing = true;
			this.TaskList.Items.Clear();
			foreach (TaskInfo task in this._tasks)
				this.loadTask(task);
			this._refreshing = false;
			if (this.TaskList.Items.Count>0) this.TaskList.Items[0].Selected = true;
			// The loaded list is reported even when it is empty.
			this.UpdateScheduler();
		}
		
		/// <summary>
		/// Updates row texts in place from _tasks without rebuilding the rows, so the selection is
		/// kept; it assumes there are no more rows than entries and that both share one order.
		/// </summary>
		public void RefreshItems()
		{
			this._refreshing = true;
			for (int i = 0; i <= this.TaskList.Items.Count-1; i++)
			{
				ListViewItem item = this.TaskList.Items[i];
				this.RefreshTaskItem(ref item, this._tasks[i]);
				// The item was changed in place; Mono refuses to set an item that is already listed.
				if (this.TaskList.Items[i] != item) this.TaskList.Items[i] = item;
			}
			this._refreshing = false;
		}
		
		public void AddTask()
		{
			if (this._tasks != null)
			{
				// With version 0 and three tasks already, Count >= 3 holds, so a fourth add shows
				// the upgrade prompt, stores its result as the new version and returns before the
				// wizard and before SaveTaskList.
				if (sync.My.MySettingsProperty.Settings.version == 0 && _tasks.Count >= 3)
				{
					sync.My.MySettingsProperty.Settings.version = (int) (Register.main.Upgrade(Register.main.versiontype.Free, !sync.My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, 
							"No more than 3 tasks\r\n" +
							"No more than 100 items in a task\r\n\r\n"));
					return;
				}
				
				// The default name uses the next number: with two tasks this gives "Task 3".
				Wizard wizzy = new Wizard("Task " + (this._tasks.Count+1));

				if (wizzy.ShowDialog() == DialogResult.OK)
				{
					FileInfo taskfile = GlobalMethods.GetFileInfo(wizzy.Task.Info.TaskID + ".tsk");
					
					// A fresh GUID replaces the ID until no .tsk file of that name exists, so an
					// existing task file is never overwritten; the counter i is not otherwise
					// used.
					for (int i = 1;taskfile.Exists;i++)
					{
						wizzy.Task.Info.TaskID = Guid.NewGuid().ToString();
						taskfile = GlobalMethods.GetFileInfo(wizzy.Task.Info.TaskID + ".tsk");
					}

					wizzy.Task.Info.TaskFile = taskfile.FullName;
					// The task body is written only when the wizard produced a Tree, but the info,
					// with TaskFile set, is added to the list either way.
					if (wizzy.Task.Tree != null)
					{
						object task = wizzy.Task;
						Serializer.write(taskfile.FullName, ref task);
					}
					taskfile = null;
					
					// Entry and row are both appended, which keeps their positions matched.
					this._tasks.Add(wizzy.Task.Info);
					
					this.loadTask(wizzy.Task.Info);
					UpdateScheduler();
				}
				// The wizard is closed and disposed whether or not OK was chosen.
				wizzy.Close();
				wizzy.Dispose();
				wizzy = null;
			}
			// Also reached when _tasks is null, in which case SaveTaskList writes nothing.
			SaveTaskList();
		}
		
		/// <summary>
		/// Imports an existing task file under the same three-task limit; TaskFile points at the
		/// chosen file's own path, which is not copied or renamed.
		/// </summary>
		public void AddTask(FileInfo taskfile)
		{
			if (this._tasks != null)
			{
				if (sync.My.MySettingsProperty.Settings.version == 0 && this._tasks.Count >= 3)
				{
					sync.My.MySettingsProperty.Settings.version = (int) (Register.main.Upgrade(Register.main.versiontype.Free, !sync.My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, 
							"No more than 3 tasks\r\n" +
							"No more than 100 items in a task\r\n\r\n"));
					return;
				}
				Task task;
				try
				{
					// Any failure in reading or in the cast shows the message and returns without
					// adding or saving anything.
					task = (Task) Serializer.read(taskfile.FullName);
				}
				catch (Exception e)
				{
					Interaction.MsgBox("The file you selected is not a valid SyncBack4all task file.", Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Invalid file");
					return;
				}
				
				task.Info.TaskFile = taskfile.FullName;
				this._tasks.Add(task.Info);
				this.loadTask(task.Info);
				UpdateScheduler();
			}
			SaveTaskList();
		}
		
		public void EditTask()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				TaskInfo oldRef = this._tasks[this.TaskList.SelectedIndices[0]];
				// The wizard edits a clone, so the stored entry stays unchanged if the dialog is
				// cancelled.
				TaskInfo oldtask = (TaskInfo) oldRef.Clone();
				//edit task
				Wizard wizzy = new Wizard(oldtask);
				try
				{
					if (wizzy.ShowDialog() == DialogResult.OK)
					{
						FileInfo taskfile = new FileInfo(oldRef.TaskFile);
						
						Task newTask = wizzy.Task;
						// When sources, target and case sensitivity are unchanged, the existing
						// task file and log are kept; otherwise the old task file and the log file
						// named by the edited info are deleted, and the task gets a new ID and
						// file name.
						if (this.KeepTree(oldRef, newTask.Info))
						{
							newTask.Info.TaskFile = taskfile.FullName;
							newTask.LogFile = oldRef.LogFile;
						}
						else
						{
							if (taskfile != null && taskfile.Exists)
							{
								taskfile.Delete();
							}
							if ((newTask.Info.LogFile != null) && new FileInfo(newTask.Info.LogFile).Exists)
							{
								FileInfo fInfo = new FileInfo(newTask.Info.LogFile);
								fInfo.Delete();
							}
							
							// A fresh GUID is drawn and redrawn until no .tsk file of that name
							// exists.
							newTask.Info.TaskID = Guid.NewGuid().ToString();
							taskfile = GlobalMethods.GetFileInfo(newTask.Info.TaskID + ".tsk");
							while (taskfile.Exists)
							{
								newTask.Info.TaskID = Guid.NewGuid().ToString();
								taskfile = GlobalMethods.GetFileInfo(newTask.Info.TaskID + ".tsk");
							}
							
							newTask.Info.TaskFile = taskfile.FullName;
						}
						
						// The entry is replaced at the selected index while the row keeps its
						// position, so the two stay matched.
						this._tasks[this.TaskList.SelectedIndices[0]] = newTask.Info;
						int index = this.TaskList.SelectedIndices[0];
						ListViewItem item = this.TaskList.Items[index];
						this.RefreshTaskItem(ref item, newTask.Info);
						// The row is put back only when RefreshTaskItem left a different object
						// behind.
						if (this.TaskList.Items[index] != item) this.TaskList.Items[index] = item;
						// The info boxes show the edited task, as re-setting the row does on Windows.
						this.TaskList_ItemSelectionChanged(this.TaskList, null);
						UpdateScheduler();
					}
				}
				finally
				{
					// Disposing in finally releases the wizard even if ShowDialog or the file
					// operations throw.
					if (wizzy != null)
						((IDisposable) wizzy).Dispose();
				}
			}
			// Runs even with no selection or a cancelled dialog, rewriting the unchanged list.
			SaveTaskList();
		}
		
		/// <summary>
		/// Returns true only when both tasks have equal source counts, each source matches the one
		/// at the same position, the targets match and CaseSensitive is equal; the same sources in
		/// a new order therefore return false.
		/// </summary>
		private bool KeepTree(TaskInfo oldtask, TaskInfo newtask)
		{
			if (oldtask.SourceCount == newtask.SourceCount)
			{
				for (int i = 0;i <= oldtask.SourceCount - 1;i++)
				{
					if (!SameConnection(oldtask[i], newtask[i]))
						return false;
				}
			} else
				return false;
			
			if (!SameConnection(oldtask.Target, newtask.Target))
				return false;
			
			if (oldtask.AdvancedOptions.CaseSensitive != newtask.AdvancedOptions.CaseSensitive)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// Two connections match when Type, Hostname, Root and Username are equal, with null
		/// counted as ""; two nulls also match, while a single null never does.
		/// </summary>
		private bool SameConnection(ConnectionInfo oldcon, ConnectionInfo newcon)
		{
			if (oldcon != null && newcon != null && oldcon.Type == newcon.Type && 
			    (oldcon.Hostname ?? "") == (newcon.Hostname ?? "") && 
			    (oldcon.Root ?? "") == (newcon.Root ?? "") && 
			    (oldcon.Username ?? "") == (newcon.Username ?? ""))
				return true;
			
			if (oldcon == null && newcon == null)
			{
				return true;
			}
			
			return false;
		}
		
		public void RemoveTask()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				// Removal happens only after a Yes answer; the task file is deleted from disk if
				// it exists.
				TaskInfo task = this._tasks[this.TaskList.SelectedIndices[0]];				
				if (Microsoft.VisualBasic.Interaction.MsgBox("Are you sure you wish to remove task " + task.Name + "?", MsgBoxStyle.YesNo, "Confirm Removal") == MsgBoxResult.Yes)
				{
					FileInfo taskfile = new FileInfo(task.TaskFile);
					if (taskfile.Exists) taskfile.Delete();
					
					// The _tasks entry is removed first; the row is still selected, so the next
					// line reads the same index and removes the matching row.
					this._tasks.RemoveAt(this.TaskList.SelectedIndices[0]);
					this.TaskList.Items.RemoveAt(this.TaskList.SelectedIndices[0]);
					// Mono raises no selection change for a removed row: the info boxes are cleared here.
					this.TaskList_ItemSelectionChanged(this.TaskList, null);
					UpdateScheduler();
				}
			}
			// Saves even when the removal was declined or nothing was selected.
			SaveTaskList();
		}

		/// <summary>
		/// Serializer.write takes the list as a ref object, and whatever it leaves in that
		/// reference is cast back into _tasks.
		/// </summary>
		public void SaveTaskList()
		{
			if (this._tasks != null && this._tasksfile != null)
			{
				object tasks = this._tasks;
				Serializer.write(this._tasksfile.FullName, ref tasks);
				this._tasks = (TaskList) tasks;
			}
		}
		
		/// <summary>
		/// Writes to the given file without changing _tasksfile, so later parameterless saves still
		/// use the original file.
		/// </summary>
		public void SaveTaskList(FileInfo tasksfile)
		{
			if (this._tasks != null && tasksfile != null)
			{
				object tasks = this._tasks;
				Serializer.write(tasksfile.FullName, ref tasks);
				this._tasks = (TaskList) tasks;
			}
		}
		
		/// <summary>
		/// Appends at the end, so callers add the matching entry to _tasks in the same order.
		/// </summary>
		private void loadTask(TaskInfo task)
		{
			this.TaskList.Items.Add(this.GetTaskItem(task));
		}
		
		/// <summary>
		/// Builds the three cells: name, end time or "N/A" when EndTime is DateTime.MinValue (never
		/// run), and the result text; a State other than the four listed adds no Result cell.
		/// </summary>
		private ListViewItem GetTaskItem(TaskInfo task)
		{
			ListViewItem li = new ListViewItem(task.Name, 0);
			li.Font = new Font(li.Font.FontFamily, 9);
			if (task.EndTime == DateTime.MinValue)
				li.SubItems.Add("N/A");
			else
				li.SubItems.Add(task.EndTime.ToString());
			switch (task.State)
			{
				case TaskInfo.TaskState.Complete:
					li.SubItems.Add("Completed");
					break;
				case TaskInfo.TaskState.Unrun:
					li.SubItems.Add(" ");
					break;
				case TaskInfo.TaskState.Canceled:
					li.SubItems.Add("Canceled");
					break;
				case TaskInfo.TaskState.CompleteWithErrors:
					li.SubItems.Add("Completed with errors");
					break;
			}
			return li;
		}
		
		/// <summary>
		/// Each cell is compared before it is assigned, so an unchanged cell is left as it is; it
		/// relies on the three cells GetTaskItem creates, and indexes SubItems[1] and SubItems[2]
		/// directly.
		/// </summary>
		private void RefreshTaskItem(ref ListViewItem item, TaskInfo task)
		{
			if ((item.Text != task.Name))
			{
				item.Text = task.Name;
			}
			if (task.EndTime == DateTime.MinValue)
			{
				if (item.SubItems[1].Text != "N/A")
				{
					item.SubItems[1].Text = "N/A";
				}
			}
			else if ((item.SubItems[1].Text != task.EndTime.ToString()))
			{
				item.SubItems[1].Text = task.EndTime.ToString();
			}
			switch (task.State)
			{
				case TaskInfo.TaskState.Complete:
					if ((item.SubItems[2].Text != "Completed"))
					{
						item.SubItems[2].Text = "Completed";
					}
					break;
				case TaskInfo.TaskState.Unrun:
					if ((item.SubItems[2].Text != " "))
					{
						item.SubItems[2].Text = " ";
					}
					break;
				case TaskInfo.TaskState.Canceled:
					if ((item.SubItems[2].Text != "Canceled"))
					{
						item.SubItems[2].Text = "Canceled";
					}
					break;
				case TaskInfo.TaskState.CompleteWithErrors:
					if ((item.SubItems[2].Text != "Completed with errors"))
					{
						item.SubItems[2].Text = "Completed with errors";
					}
					break;
			}
		}
		
		/// <summary>
		/// Builds the Task Info text line by line; a type, method or connection type not listed
		/// adds no line for it.
		/// </summary>
		private void setInfo(ref TaskInfo task)
		{
			TextBox tb = this.TaskInfoBox;
			tb.Text = "Task Name: " + task.Name + "\r\n";
			if (task.Type == TaskInfo.TaskType.Backup)
				tb.Text += "Task Type: Backup\r\n";
			else
				tb.Text += "Task Type: Sync\r\n";
			switch (task.MethodType)
			{
				case TaskInfo.TaskMethod.OnewayMirror:
					tb.Text += "Sync Method: Oneway Mirror\r\n";
					break;
				case TaskInfo.TaskMethod.OnewayUpdate:
					tb.Text += "Sync Method: Oneway Update\r\n";
					break;
				case TaskInfo.TaskMethod.OnewayUpdateAndDelete:
					tb.Text += "Sync Method: Oneway Update and Delete\r\n";
					break;
				case TaskInfo.TaskMethod.TwowayMerge:
					tb.Text += "Sync Method: Expanded Bi-directional (Merge)\r\n";
					break;
				case TaskInfo.TaskMethod.TwowayUpdate:
					tb.Text += "Sync Method: Smart Bi-directional\r\n";
					break;
				case TaskInfo.TaskMethod.BackupCopy:
					tb.Text += "Backup Method: Copy source to destination\r\n";
					break;
				case TaskInfo.TaskMethod.BackupZip:
					tb.Text += "Backup Method: Compress source into a single ZIP file\r\n";
					break;
				case TaskInfo.TaskMethod.BackupIncremental:
					tb.Text += "Backup Method: Incremental backup, with compression\r\n";
					break;
			}
			tb.Text += "\r\n";
			for (int i = 0; i <= (task.SourceCount - 1); i++)
			{
				tb.Text += "Source " + (i + 1) + "\r\n";
				switch (task.SourceList[i].Type)
				{
					case IConnection.ConnectionType.FTP:
						tb.Text += "Source Type: FTP\r\n";
						break;
					case IConnection.ConnectionType.Local:
						tb.Text += "Source Type: Local\r\n";
						break;
					case IConnection.ConnectionType.Mobile:
						tb.Text += "Source Type: Mobile\r\n";
						break;
					case IConnection.ConnectionType.Network:
						tb.Text += "Source Type: Network\r\n";
						break;
					case IConnection.ConnectionType.SFTP:
						tb.Text += "Source Type: SFTP\r\n";
						break;
					case IConnection.ConnectionType.Removable:
						tb.Text += "Source Type: Removable\r\n";
						break;
					case IConnection.ConnectionType.Zip:
						tb.Text += "Source Type: Zip\r\n";
						break;
					case IConnection.ConnectionType.Server:
						tb.Text += "Source Type: SyncBack4all File Server\r\n";
						break;
				}
				string rootdir = "";
				// A local source shows the machine name as host and uses Displayname as the
				// directory prefix; any other source shows Displayname as host and uses Root.
				if (task.SourceList[i].Type == IConnection.ConnectionType.Local)
				{
					tb.Text += "Source Host: " + System.Environment.MachineName + "\r\n";
					rootdir = task.SourceList[i].Displayname;
				}
				else
				{
					tb.Text += "Source Host: " + task.SourceList[i].Displayname + "\r\n";
					rootdir = task.SourceList[i].Root;
				}
				tb.Text += "Source Directory: ";
				bool first = true;
				// Only Include entries ending in a backslash are listed; backslashes become the
				// connection's DirectorySeperator and the prefix is joined directly, so rootdir
				// "/data" with "\docs\" and separator "/" gives "/data/docs/".
				foreach (string dirs in task.SourceList[i].Include)
				{
					if (dirs.EndsWith("\\"))
					{
						if (!first)
							tb.Text += "                             ";
						first = false;
						tb.Text += rootdir+dirs.Replace("\\",task.SourceList[i].DirectorySeperator) + "\r\n";
					}
				}
				tb.Text += "\r\n";
			}
			switch (task.Target.Type)
			{
				case IConnection.ConnectionType.FTP:
					tb.Text += "Target Type: FTP\r\n";
					break;
				case IConnection.ConnectionType.Local:
					tb.Text += "Target Type: Local\r\n";
					break;
					
				case IConnection.ConnectionType.Mobile:
					tb.Text += "Target Type: Mobile\r\n";
					break;
					
				case IConnection.ConnectionType.Network:
					tb.Text += "Target Type: Network\r\n";
					break;
					
				case IConnection.ConnectionType.SFTP:
					tb.Text += "Target Type: SFTP\r\n";
					break;
					
				case IConnection.ConnectionType.Removable:
					tb.Text += "Target Type: Removable\r\n";
					break;

				case IConnection.ConnectionType.Zip:
					tb.Text += "Target Type: Zip\r\n";
					break;
					
				case IConnection.ConnectionType.Server:
					tb.Text += "Target Type: SyncBack4all File Server\r\n";
					break;
			}
			if (task.Target.Type == IConnection.ConnectionType.Local)
			{
				tb.Text += "Target Host: " + System.Environment.MachineName + "\r\n";
				tb.Text += "Target Directory: " + task.Target.Displayname;
			}
			else
			{
				tb.Text += "Target Host: " + task.Target.Displayname + "\r\n";
				tb.Text += "Target Directory: " + task.Target.Root;
			}
			
			// WordWrap is off, so long lines would be cut; the whole text is measured in the box
			// font and each bar is shown only where needed. Example: text 400 px wide in a 332 px
			// box that is tall enough gives a horizontal bar only.
			Size size = TextRenderer.MeasureText(tb.Text, tb.Font);
			if (tb.Width < size.Width)
			{
				if (tb.Height < size.Height)
				{
					tb.ScrollBars = ScrollBars.Both;
				} else
				{
					tb.ScrollBars = ScrollBars.Horizontal;
				}
			} else if (tb.Height < size.Height)
			{
				tb.ScrollBars = ScrollBars.Vertical;
			} else
			{
				tb.ScrollBars = ScrollBars.None;
			}
			tb = null;
			
			// The box is cleared first and filled only when EndTime is set, so a never-run task
			// shows an empty box.
			this.SyncInfoBox.Clear();
			if (task.EndTime != DateTime.MinValue)
			{
				TextBox tb2 = this.SyncInfoBox;
				tb2.Text = "Start Time: " + task.StartTime + "\r\n";
				tb2.Text += "End Time: " + task.EndTime + "\r\n";
				tb2.Text += " \r\n";
				tb2.Text += "Before Sync\r\n";
				// Prev* figures are the counts before the run; the unprefixed ones further down
				// are after it.
				tb2.Text += "Source: " + task.PrevLeftFiles.ToString() + " files, " + task.PrevLeftFolders.ToString() + " folders, " + task.PrevLeftSize.ToString() + " bytes.\r\n";
				tb2.Text += "Target: " + task.PrevRightFiles.ToString() + " files, " + task.PrevRightFolders.ToString() + " folders, " + task.PrevRightSize.ToString() + " bytes.\r\n";
				tb2.Text += " \r\n";
				tb2.Text += "After Sync\r\n";
				tb2.Text += "Source: " + task.LeftFiles.ToString() + " files, " + task.LeftFolders.ToString() + " folders, " + task.LeftSize.ToString() + " bytes.\r\n";
				tb2.Text += "Target: " + task.RightFiles.ToString() + " files, " + task.RightFolders.ToString() + " folders, " + task.RightSize.ToString() + " bytes.";
				tb2 = null;
			}
		}
		
		/// <summary>
		/// Info is set to the live list entry, so changes made through the returned task's Info
		/// change _tasks directly; returns null unless exactly one row is selected.
		/// </summary>
		public Task GetSelectedTask()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				TaskInfo info = this._tasks[this.TaskList.SelectedIndices[0]];
				Task task = info.GetTask();
				task.Info = info;
				return task;
			}
			return null;
		}
		
		/// <summary>
		/// Works from a cloned info and leaves Info as GetTask sets it, so the caller's changes do
		/// not reach _tasks.
		/// </summary>
		public Task GetSelectedTaskClone()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				TaskInfo info = (TaskInfo) this._tasks[this.TaskList.SelectedIndices[0]].Clone();
				Task task = info.GetTask();
				
				return task;
			}
			return null;
		}
		
		/// <summary>
		/// Returns -1 when no row is selected.
		/// </summary>
		public int SelectedIndex()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				return this.TaskList.SelectedIndices[0];
			}
			return -1;
		}
		
		public string GetTaskID(int index)
		{
			return this._tasks[index].TaskID;
		}
		
		public Task GetTask(string id)
		{
			TaskInfo info = this._tasks[id];
			Task task = info.GetTask();
			task.Info = info;
			return task;
		}
		
		/// <summary>
		/// On OK the new schedule replaces the entry's ScheduleInfo and listeners are notified;
		/// this method does not call SaveTaskList.
		/// </summary>
		public void ScheduleTask()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				ScheduleForm schedule = new ScheduleForm(this._tasks[this.TaskList.SelectedIndices[0]].ScheduleInfo);
				try
				{
					if (schedule.ShowDialog() == DialogResult.OK)
					{
						this._tasks[this.TaskList.SelectedIndices[0]].ScheduleInfo = schedule.Schedule;
						UpdateScheduler();
					}
				}
				finally
				{
					if (schedule != null)
						((IDisposable) schedule).Dispose();
				}
			}
		}

		public void UpdateScheduler()
		{
			// Copying the delegate to a local means the null check and the call use the same
			// value; the list is passed by ref, so a handler can replace _tasks.
			TasksChangeEventHandler tasksChangeEventHandler = TasksChangeEvent;
			if (tasksChangeEventHandler!=null)
				tasksChangeEventHandler(ref _tasks);
		}
		
		/// <summary>
		/// Counts rows, which equals the entry count while the two stay matched.
		/// </summary>
		public int TaskCount()
		{
			return this.TaskList.Items.Count;
		}
		
		public string GetTaskName(string id)
		{
			return this._tasks[id].Name;
		}
		
		public bool BackupTaskSelected()
		{
			if (this.TaskList.SelectedIndices.Count == 1)
			{
				return (this._tasks[this.TaskList.SelectedIndices[0]].Type == TaskInfo.TaskType.Backup);
			}
			return false;
		}
		
		/// <summary>
		/// Works from SelectedIndices rather than e, so EditTask and RemoveTask can call it
		/// directly with null arguments.
		/// </summary>
		private void TaskList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (!this._refreshing)
			{
				if (this.TaskList.SelectedIndices.Count == 1)
				{
					TaskInfo info = this._tasks[this.TaskList.SelectedIndices[0]];
					this.setInfo(ref info);
					SelectedChangeEventHandler selectedChangeEventHandler = SelectedChangeEvent;
					if (selectedChangeEventHandler != null)
						selectedChangeEventHandler(info.TaskID, (info.Type == TaskInfo.TaskType.Backup));
				}
				else
				{
					// No selection clears both boxes and their scroll bars, then raises
					// SelectedChange with "" and false.
					this.TaskInfoBox.Clear();
					this.TaskInfoBox.ScrollBars = ScrollBars.None;
					this.SyncInfoBox.Clear();
					SelectedChangeEventHandler selectedChangeEventHandler = SelectedChangeEvent;
					if (selectedChangeEventHandler != null)
						selectedChangeEventHandler("", false);
				}
			}
		}
	}
}
