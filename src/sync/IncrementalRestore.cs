/*
 * Restores an incremental backup onto a target. It walks the task's sync tree; for each file
 * marked for copying, it opens the backup archive recorded for that file as a zip connection (the
 * left side) and copies the file to the target connection (the right side). Items the tree marks
 * for removal are deleted from the target. Sync runs the whole tree against one target when the
 * task has a single source, and otherwise runs each top-level folder with its own target
 * connection and archive sub-root. recursivesync drives the work and calls SetConnection, Copy,
 * Delete, MakeDir and DeleteDir, which fall back to Reconnect after a failed operation. Shared
 * fields hold the size, file and folder counters, the cancel and error flags and an in-memory log;
 * they are reset at the start of a run and written to the task info and log file at its end.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Threading;

namespace sync
{
	public class IncrementalRestore : ISynchronize
	{

		// Control Variables
		string _backupdir = "\\" + My.MySettingsProperty.Settings.backupdir;
		/// <summary>
		/// Backup index of the archive that _leftcon currently has open. -1 means none, so the next
		/// SetConnection call always opens a fresh archive.
		/// </summary>
		int _leftconindex;
		IConnection _leftcon;
		IConnection _rightcon;
		Task _task;
		ISyncNode _tree;
		AdvancedOptions _config;
		BackupState _state;
		PreviousBackupInfo _backupinfo;
		DateTime _starttime;
		DateTime _endtime;
		long _leftsize;
		long _rightsize;
		long _prevleftsize;
		long _prevrightsize;
		int _leftfiles;
		int _rightfiles;
		int _prevleftfiles;
		int _prevrightfiles;
		int _leftfolders;
		int _rightfolders;
		int _prevleftfolders;
		int _prevrightfolders;
		TaskInfo.TaskState _taskstate;
		string _log;
		bool _cancel;
		bool _errors;
		bool _lostconnection;
		/// <summary>
		/// Number of attempts the next Reconnect call may make. A successful reconnect resets it to
		/// GlobalMethods.MaxReconnects, and a run of failed attempts sets it to 0.
		/// </summary>
		int _reconnects = 5;
		/// <summary>
		/// Top-level folder name being restored in a multi-source run, or empty for a single-source
		/// run; SetConnection roots each archive connection at it.
		/// </summary>
		string _subroot;

		// Events
		public event ISynchronize.StatusChangeEventHandler StatusChange;
		public event ISynchronize.StatusChangeByNameEventHandler StatusChangeByName;
		public event ISynchronize.CopyStatusChangeEventHandler CopyStatusChange;


		// Synching

		public IncrementalRestore(ref Task task, ref BackupState state, ref PreviousBackupInfo info)
		{
			// The task, state and backup info are stored as given, and the tree and advanced
			// options are read from the task once, here.
			_task = task;
			_state = state;
			_backupinfo = info;
			_tree = _task.Tree;
			_log = "";
			_config = task.AdvancedOptions;


		}

		/// <summary>
		/// True once a connection could not be opened or restored; Sync and SyncSingle clear it at
		/// the start of each run.
		/// </summary>
		public bool LostConnection
		{
			get
			{
				return _lostconnection;
			}
		}

		/// <summary>
		/// Only sets a flag. The running loops and Copy poll it between steps and inside the
		/// read/write loop, so work stops at the next check rather than at once.
		/// </summary>
		public void Cancel()
		{
			_cancel = true;
		}

		/// <summary>
		/// Returns false straight away when the task's options disable reconnecting. Otherwise it
		/// makes up to _reconnects attempts, each of which closes the connection, waits
		/// GlobalMethods.ReconnectWait seconds in 1-second sleeps that stop early on cancel, and
		/// then reopens it. Once every attempt has failed, _reconnects is 0, so later calls on this
		/// instance skip the loop and return false.
		/// </summary>
		bool Reconnect(ref IConnection con)
		{
			if (!_task.AdvancedOptions.Reconnect)
			{
				return false;
			}
			var loopTo = _reconnects;
			for (int a = 1; a <= loopTo; a++)
			{
				if (_cancel)
				{
					// A cancel that arrives between attempts reports whatever state the connection
					// is in, without trying again.
					return con.Connected;
				}
				if (!con.Connected)
				{
					try
					{
						// Close errors are ignored because the connection is reopened afterwards
						// in any case.
						con.Close();
					}
					catch (Exception e)
					{
					}
					var loopTo1 = GlobalMethods.ReconnectWait;
					for (int i = 0; i < loopTo1 & !_cancel; i++)
						Thread.Sleep(1000);
					if (_cancel)
					{
						return false;
					}
					try
					{
						con.Open();
						// A success restores the full attempt budget for the next failure.
						_reconnects = GlobalMethods.MaxReconnects; // Reset the reconnects
						return true;
					}
					catch (Exception e)
					{
					}
				}
				else
				{
					// A connection that still reports itself as connected counts as recovered
					// without any reopening.
					_reconnects = GlobalMethods.MaxReconnects; // Reset the reconnects
					return true;
				}
			}
			// Reached only after every attempt has failed or when the budget was already 0; marks
			// the run as having lost its connection.
			_reconnects = 0;
			_lostconnection = true;
			return false;
		}

		/// <summary>
		/// Returns the error flag, so true means the run had errors, not that it succeeded. After
		/// the tree has been prepared, a task with exactly one source is handed to SyncSingle.
		/// Otherwise every counter and flag is reset, and each top-level folder of the tree is
		/// restored in turn against that source's own target connection.
		/// </summary>
		public bool Sync(bool save = true)
		{
			// Prepares the tree before any action is read from it.
			RestoreAnalyse.ForIncrementalRestore(_task.Tree);
			if (_task.SourceCount == 1)
			{
				return SyncSingle(save);
			}
			_starttime = DateAndTime.Now;
			_leftsize = 0L;
			_rightsize = 0L;
			_prevleftsize = 0L;
			_prevrightsize = 0L;
			_leftfiles = 0;
			_rightfiles = 0;
			_prevleftfiles = 0;
			_prevrightfiles = 0;
			_leftfolders = 0;
			_rightfolders = 0;
			_prevleftfolders = 0;
			_prevrightfolders = 0;
			// -1 forces the first file of the run to open its archive through SetConnection.
			_leftconindex = -1;
			_log = "\r\n";
			_cancel = false;
			_errors = false;
			_lostconnection = false;
			AddToLog("--- BEGINNING OF TASK ---");
			AddToLog("--- Task started " + DateAndTime.Now.ToString() + " ---");
			AddToLog("");
			var loopTo = _task.SourceCount;
			// A cancel stops the loop before the next top-level folder starts, and the folder
			// already in progress finishes its current step first.
			for (int i = 0; i < loopTo & !_cancel; i++)
			{
				string name = _tree.childfolders[i].displayname;
				// SetConnection roots archives at this name, so every archive opened for this
				// folder is read from its matching sub-folder.
				_subroot = name;
				bool preverrors = _errors;
				_errors = false;
				// Each folder has its own target connection and archive root, so the open archive
				// cannot be reused across folders and must be reopened.
				_leftconindex = -1;
				// The connection for source i is paired with the i-th child of the tree, which
				// assumes the task's sources and the tree's top-level folders are in the same
				// order.
				_rightcon = _task[i].GetConnection();
				if (!_cancel)
				{
					try
					{
						_rightcon.Open();
						AddToLog("Opened right connection");
					}
					catch (Exception ex)
					{
						AddToLog("Opened right connection failed: " + ex.Message);
						_errors = true;
						_lostconnection = true;
					}
				}
				AddToLog("");
				// The folder node and its backup state are both looked up by the display name,
				// which keeps the tree and the state in step.
				ISyncNode item = _tree.childfolders[name];
				BackupState backupState = _state.GetFolder(name);
				switch (item.action)
				{
					case ISyncNode.SyncAction.MoveLeft:
						{
							item.action = ISyncNode.SyncAction.MoveLeft;
							break;
						}
					case ISyncNode.SyncAction.MoveRight:
						{
							item.action = ISyncNode.SyncAction.MoveRight;
							break;
						}
					case ISyncNode.SyncAction.DeleteLeft:
						{
							break;
						}
					case ISyncNode.SyncAction.DeleteRight:
						{
							break;
						}
					case ISyncNode.SyncAction.Done:
						{
							break;
						}
				}
				// If opening the connection set _errors, that root is skipped. Errors from earlier
				// roots are held aside and merged back after each root.
				if (!_cancel & !_errors)
				{
					recursivesync(ref item, ref backupState);
				}
				if (!_cancel & !_errors)
				{
					item.action = ISyncNode.SyncAction.Done;
				}
				_errors = _errors | preverrors;
				try
				{
					// The right connection is closed after each folder, even when the folder was
					// skipped because the connection failed to open.
					if (_rightcon.Connected)
					{
						_rightcon.Close();
						AddToLog("Closed right connection");
					}
				}
				catch (Exception ex)
				{
					AddToLog("Closed right connection failed: " + ex.Message);
				}
				AddToLog("");
			}
			try
			{
				// The archive connection is closed only once, after every folder; _leftcon is null
				// when no file needed copying.
				if (_leftcon != null)
				{
					if (_leftcon.Connected)
					{
						_leftcon.Close();
						AddToLog("Closed left connection");
					}
				}
			}
			catch (Exception ex)
			{
				AddToLog("Closed left connection failed: " + ex.Message);
			}
			_endtime = DateAndTime.Now;
			// Cancel takes priority over errors. For example, a run that was cancelled and also
			// had a failed copy is recorded as Canceled.
			if (_cancel)
			{
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			}
			else if (_errors)
			{
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.CompleteWithErrors, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			}
			else
			{
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Complete, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			}
			AddToLog("");
			AddToLog("--- Task completed ---");
			AddToLog("--- END OF TASK ---");
			// With save false the log is kept only in memory and the task is not written.
			if (save)
			{
				SaveLog();
				_task.Save();
			}
			return _errors;
		}

		/// <summary>
		/// Same flow as Sync, but the whole tree is restored against the single source's
		/// connection, with the root of the backup state and an empty sub-root. Returns true when
		/// errors occurred.
		/// </summary>
		public bool SyncSingle(bool save = true)
		{
			_rightcon = _task[0].GetConnection();
			_starttime = DateAndTime.Now;
			_leftsize = 0L;
			_rightsize = 0L;
			_prevleftsize = 0L;
			_prevrightsize = 0L;
			_leftfiles = 0;
			_rightfiles = 0;
			_prevleftfiles = 0;
			_prevrightfiles = 0;
			_leftfolders = 0;
			_rightfolders = 0;
			_prevleftfolders = 0;
			_prevrightfolders = 0;
			_leftconindex = -1;
			_log = "\r\n";
			_cancel = false;
			_errors = false;
			_lostconnection = false;
			// An empty sub-root makes SetConnection root each archive at the bare directory
			// separator.
			_subroot = "";
			AddToLog("--- BEGINNING OF TASK ---");
			AddToLog("--- Task started " + DateAndTime.Now.ToString() + " ---");
			AddToLog("");
			if (!_cancel)
			{
				try
				{
					_rightcon.Open();
					AddToLog("Opened right connection");
				}
				catch (Exception ex)
				{
					AddToLog("Opened right connection failed: " + ex.Message);
					_errors = true;
					_lostconnection = true;
				}
			}
			AddToLog("");
			switch (_tree.action)
			{
				case ISyncNode.SyncAction.MoveLeft:
					{
						_tree.action = ISyncNode.SyncAction.MoveLeft;
						break;
					}
				case ISyncNode.SyncAction.MoveRight:
					{
						_tree.action = ISyncNode.SyncAction.MoveRight;
						break;
					}
				case ISyncNode.SyncAction.DeleteLeft:
					{
						break;
					}
				case ISyncNode.SyncAction.DeleteRight:
					{
						break;
					}
				case ISyncNode.SyncAction.Done:
					{
						break;
					}
			}
			if (!_cancel & !_errors)
			{
				// Passes the fields by reference, so recursion works directly on the task's tree
				// and state.
				recursivesync(ref _tree, ref _state);
			}
			if (!_cancel & !_errors)
			{
				_tree.action = ISyncNode.SyncAction.Done;
			}
			AddToLog("");
			try
			{
				if (_leftcon != null)
				{
					if (_leftcon.Connected)
					{
						_leftcon.Close();
						AddToLog("Closed left connection");
					}
				}
			}
			catch (Exception ex)
			{
				AddToLog("Closed left connection failed: " + ex.Message);
			}
			// The right connection is closed after the left one, and a failure to close either is
			// only logged.
			try
			{
				if (_rightcon.Connected)
				{
					_rightcon.Close();
					AddToLog("Closed right connection");
				}
			}
			catch (Exception e)
			{
				AddToLog("Closed right connection failed: " + e.Message);
			}
			_endtime = DateAndTime.Now;
			if (_cancel)
			{
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			}
			else if (_errors)
			{
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.CompleteWithErrors, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			}
			else
			{
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Complete, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			}
			AddToLog("");
			AddToLog("--- Task completed ---");
			AddToLog("--- END OF TASK ---");
			if (save)
			{
				SaveLog();
				_task.Save();
			}
			return _errors;
		}

		/// <summary>
		/// Handles the folders of root first, then its files. For each node, the "prev" counters
		/// record what existed before any action and the plain counters what exists afterwards, so
		/// the pair shows the effect of the run. Every node visited ends with action Done, even
		/// when it was skipped because of a cancel.
		/// </summary>
		void recursivesync(ref ISyncNode root, ref BackupState stateroot)
		{
			foreach (ISyncNode item in root.childfolders)
			{
				ISyncNode node = item;
				// Folder and file states are looked up by the left name, so the state tree has to
				// mirror the names on the archive side.
				BackupState nodestate = stateroot.GetFolder(node.leftfilename);
				if (node.leftexists)
				{
					_prevleftfolders += 1;
				}
				if (node.rightexists)
				{
					_prevrightfolders += 1;
				}
				switch (node.action)
				{
					case ISyncNode.SyncAction.MoveLeft:
						{
							// A folder that needs copying is created on the target, and then its
							// contents are restored. The action is switched to MoveRight while
							// this happens and is overwritten with Done once the folder is
							// finished.
							node.action = ISyncNode.SyncAction.MoveRight;
							try
							{
								if (!_cancel)
								{
									MakeDir(ref _rightcon, ref node);
									AddToLog("[Copy to Target] [OK] " + node.rightfullname);
								}
								if (!_cancel)
								{
									// A folder whose creation throws is logged as failed and its
									// contents are not visited.
									recursivesync(ref node, ref nodestate);
								}
							}
							catch (Exception e)
							{
								AddToLog("[Copy to Target] [FAILED] " + node.rightfullname + " : " + e.Message);
								_errors = true;
							}
							break;
						}
					// Folders marked MoveRight are left alone, and their contents are not visited
					// either.
					case ISyncNode.SyncAction.MoveRight:
						{
							break;
						}
					case ISyncNode.SyncAction.DeleteLeft:
						{
							// Contents are handled before the folder itself is deleted, so
							// anything inside it has already been processed when DeleteDir runs.
							if (!_cancel)
							{
								recursivesync(ref node, ref nodestate);
							}
							try
							{
								if (!_cancel)
								{
									DeleteDir(ref _rightcon, ref node);
									AddToLog("[Delete from Target] [OK] " + node.rightfullname);
								}
							}
							catch (Exception e)
							{
								AddToLog("[Delete from Target] [FAILED] " + node.rightfullname + " : " + e.Message);
								_errors = true;
							}
							break;
						}
					case ISyncNode.SyncAction.DeleteRight:
						{
							// DeleteRight removes nothing at this level; only the folder's
							// contents are visited.
							if (!_cancel)
							{
								recursivesync(ref node, ref nodestate);
							}
							break;
						}
				}
				// Folders count toward the after counters using whatever the actions above left in
				// leftexists and rightexists; MakeDir and DeleteDir change rightexists.
				node.action = ISyncNode.SyncAction.Done;
				if (node.leftexists)
				{
					_leftfolders += 1;
				}
				if (node.rightexists)
				{
					_rightfolders += 1;
				}
			}
			foreach (ISyncNode item in root.childfiles)
			{
				ISyncNode node = item;
				// The file's state supplies the backup index that SetConnection uses to pick the
				// archive holding this version.
				BackupState nodestate = stateroot.GetFile(node.leftfilename);
				if (node.leftexists)
				{
					_prevleftfiles += 1;
					// The before totals use the sizes as they are before any action, so a file
					// copied over a smaller target copy keeps its old size here.
					_prevleftsize += node[false];
				}
				if (node.rightexists)
				{
					_prevrightfiles += 1;
					_prevrightsize += node.get_rightsize(false);
				}
				// After a cancel, the remaining files are no longer acted on, but they are still
				// counted below and marked Done.
				if (!_cancel)
				{
					if (node.action == ISyncNode.SyncAction.Conflict)
					{
						// A conflict is turned into a normal action from the options first, so the
						// switch below handles it like any other file.
						switch (_config.OnConflict)
						{
							case AdvancedOptions.ConflictAction.Skip:
								{
									node.action = ISyncNode.SyncAction.Done;
									break;
								}
							case AdvancedOptions.ConflictAction.CopyToSource:
								{
									node.action = ISyncNode.SyncAction.MoveLeft;
									break;
								}
							case AdvancedOptions.ConflictAction.CopyToTarget:
								{
									node.action = ISyncNode.SyncAction.MoveRight;
									break;
								}
							case AdvancedOptions.ConflictAction.OverwriteOldest:
								{
									// Worked case: a left date of 10:05 against a right date of
									// 10:00 gives 1 and MoveRight, which copies nothing. A left
									// date of 09:55 gives -1 and MoveLeft, which restores the
									// archived file to the target. Dates less than a minute apart
									// give Done.
									int left = DateCompare(node.leftdate, node.rightdate);
									if (left == -1)
									{
										node.action = ISyncNode.SyncAction.MoveLeft;
									}
									else if (left == 1)
									{
										node.action = ISyncNode.SyncAction.MoveRight;
									}
									else
									{
										node.action = ISyncNode.SyncAction.Done;
									}
									break;
								}
						}
					}
					switch (node.action)
					{
						case ISyncNode.SyncAction.MoveLeft:
							{
								node.action = ISyncNode.SyncAction.MoveRight;
								// Set when the archive for this file cannot be opened. The copy is
								// then skipped and logged as failed without an exception message.
								bool notservererr = false;
								try
								{
									SetConnection(ref nodestate);
								}
								catch (Exception e)
								{
									notservererr = true;
								}
								if (notservererr)
								{
									AddToLog("[Copy to Target] [FAILED] " + node.rightfullname);
									// Failures that happen while cancelling do not raise the error
									// flag, so a cancelled run is not also reported as having
									// errors.
									_errors = _errors | !_cancel;
									node.synced = false;
								}
								else
								{
									try
									{
										Copy(ref _leftcon, ref _rightcon, ref node);
										AddToLog("[Copy to Target] [OK] " + node.rightfullname);
										node.synced = true;
									}
									catch (Exception e)
									{
										try
										{
											// The & evaluates both sides, so both connections get
											// a reconnect attempt before the single retry of the
											// copy.
											if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
											{
												Copy(ref _leftcon, ref _rightcon, ref node);
												AddToLog("[Copy to Target] [OK] " + node.rightfullname);
												node.synced = true;
											}
											else
											{
												throw new Exception("Connection lost");
											}
										}
										catch (Exception e2)
										{
											AddToLog("[Copy to Target] [FAILED] " + node.rightfullname + " : " + e2.Message);
											_errors = _errors | !_cancel;
											node.synced = false;
										}
									}
								}
								break;
							}
						case ISyncNode.SyncAction.MoveRight:
							{
								break;
							}
						case ISyncNode.SyncAction.DeleteLeft:
							{
								try
								{
									Delete(ref _rightcon, ref node);
									AddToLog("[Delete from Target] [OK] " + node.rightfullname);
								}
								catch (Exception e)
								{
									AddToLog("[Delete from Target] [FAILED] " + node.rightfullname + " : " + e.Message);
									_errors = true;
								}
								// synced is cleared whether or not the delete succeeded.
								node.synced = false;
								break;
							}
						case ISyncNode.SyncAction.DeleteRight:
							{
								break;
							}
					}
				}
				// Files count toward the after totals from the flags and sizes that Copy and
				// Delete leave behind. For example, a file that is only in the archive and is
				// restored adds 1 to _rightfiles but nothing to _prevrightfiles.
				node.action = ISyncNode.SyncAction.Done;
				if (node.leftexists)
				{
					_leftfiles += 1;
					_leftsize += node[false];
				}
				if (node.rightexists)
				{
					_rightfiles += 1;
					_rightsize += node.get_rightsize(false);
				}
			}
		}

		// File and Directory copy/move/delete methods

		void SetConnection(ref BackupState state)
		{
			// The archive connection is reused while consecutive files share a backup index. For
			// indexes 2, 2, 3, archive 2 is opened once and then closed when archive 3 is opened.
			if (state.Index != _leftconindex)
			{
				if (_leftcon != null)
				{
					try
					{
						_leftcon.Close();
					}
					catch (Exception e)
					{
					}
				}
				ConnectionInfo taskinfo = _task.Target;
				// The archive file name comes from the previous-backup record for this index, and
				// the target's username, password and root are passed to the zip connection.
				PreviousBackupInfo.Item binfo = _backupinfo.GetBackupItem(state.Index);
				string filename = binfo.filename;
				_leftcon = new ZipConnection(filename, "/", taskinfo.Username, taskinfo.Password, taskinfo.Root);
				// In a multi-source run the archive is read from the sub-folder named after the
				// current top-level folder.
				_leftcon.Root = _leftcon.DirectorySeperator + _subroot;
				taskinfo = null;
				try
				{
					_leftcon.Open();
					// The index is recorded only after a successful open, so a failed open is
					// tried again for the next file with that index.
					_leftconindex = state.Index;
				}
				catch (Exception e)
				{
					// The exception is passed on so that recursivesync logs this file as failed.
					_lostconnection = true;
					throw e;
				}
			}
		}

		/// <summary>
		/// Compares two dates with a tolerance of one minute. Left later by more than a minute
		/// gives 1, earlier by more than a minute gives -1, anything else gives 0. For example,
		/// 10:00:30 against 10:00:00 is half a minute apart and gives 0.
		/// </summary>
		int DateCompare(DateTime left, DateTime right)
		{
			var diff = left.Subtract(right);
			if (diff.TotalMinutes > 1)
			{
				return 1;
			}
			else if (diff.TotalMinutes < -1)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Removes the target copy of a file, moving it into the backup folder instead when
		/// SavePrevious is set. A failed rename or delete gets one reconnect and one retry before
		/// failing with "Connection lost". The node is marked absent with size 0 even when no file
		/// was found.
		/// </summary>
		void Delete(ref IConnection con, ref ISyncNode file)
		{
			if (con.FileExists(ConvertPath(file.rightfullname, con.DirectorySeperator)))
			{
				if (_config.SavePrevious)
				{
					// Only one previous version is kept: an older backup copy is removed first,
					// and when there is none the backup folders are created so the rename has a
					// destination.
					if (con.FileExists(ConvertPath(_backupdir + file.rightfullname, con.DirectorySeperator)))
					{
						con.Delete(ConvertPath(_backupdir + file.rightfullname, con.DirectorySeperator));
					}
					else
					{
						CreatePath(ref con, ConvertPath(_backupdir + file.rightfullname, con.DirectorySeperator));
					}
					try
					{
						con.Rename(ConvertPath(file.rightfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.rightfullname, con.DirectorySeperator));
					}
					catch (Exception e)
					{
						if (Reconnect(ref con))
						{
							con.Rename(ConvertPath(file.rightfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.rightfullname, con.DirectorySeperator));
						}
						else
						{
							throw new Exception("Connection lost");
						}
					}
				}
				else
				{
					try
					{
						con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
					}
					catch (Exception e)
					{
						if (Reconnect(ref con))
						{
							con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
						}
						else
						{
							throw new Exception("Connection lost");
						}
					}
				}
			}
			// The tree is updated here so that recursivesync's after counters leave out the
			// removed file.
			file.rightexists = false;
			file.set_rightsize(false, 0L);
		}

		/// <summary>
		/// Creates every folder on path except the file name at its end. For "/bak/a/b.txt" the
		/// split gives "", "bak", "a", "b.txt", and the loop creates "/bak" and then "/bak/a". A
		/// failed create gets one reconnect and one retry.
		/// </summary>
		void CreatePath(ref IConnection con, string path)
		{
			string rPath = con.DirectorySeperator;
			string[] items = path.Split(Conversions.ToChar(con.DirectorySeperator));
			var loopTo = items.Length - 1;
			// Starts at 1 because the leading separator leaves an empty first item.
			for (int i = 1; i < loopTo; i++)
			{
				try
				{
					con.CreateDirectory(rPath + items[i]);
				}
				catch (Exception e)
				{
					if (Reconnect(ref con))
					{
						con.CreateDirectory(rPath + items[i]);
					}
					else
					{
						throw new Exception("Connection lost");
					}
				}
				rPath = rPath + items[i] + con.DirectorySeperator;
			}
		}

		/// <summary>
		/// Puts back the previous version that Copy moved aside, then fails the copy so the
		/// caller logs it as failed.
		/// </summary>
		private void CancelCopy(IConnection destination, string fullname, bool moved)
		{
			if (moved)
			{
				try
				{
					// A failure to restore the moved file is ignored, so the cancellation
					// exception below is still raised.
					destination.Rename(ConvertPath(_backupdir + fullname, destination.DirectorySeperator), ConvertPath(fullname, destination.DirectorySeperator));
				}
				catch (Exception ex)
				{
				}
			}
			throw new Exception("Copy cancelled");
		}

		void Copy(ref IConnection source, ref IConnection destination, ref ISyncNode file)
		{

			// Delete the destination file if the SafeCopy option is disabled (uses more bandwidth)
			bool hasErr = false;
			bool moved = false;
			// With SafeCopy off, the target is written in place, so any existing copy is first
			// moved into the backup folder or deleted. With SafeCopy on, this is done after the
			// upload succeeds.
			if (!_config.SafeCopy && destination.FileExists(ConvertPath(file.rightfullname, destination.DirectorySeperator)))
			{
				if (_config.SavePrevious)
				{
					try
					{
						if (destination.FileExists(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator)))
						{
							destination.Delete(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator));
						}
						else
						{
							CreatePath(ref destination, ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator));
						}
						destination.Rename(ConvertPath(file.rightfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator));
						moved = true;
					}
					catch (Exception e)
					{
						// If the existing file cannot be saved, nothing is overwritten and the
						// copy fails before anything is downloaded.
						hasErr = true; // Can't save the target file, stop the copy
					}
				}
				else
				{
					try
					{
						destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					catch (Exception e)
					{
						// Just try and overwrite
					}
				}
			}
			if (hasErr)
			{
				throw new Exception("Error saving previous file");
			}
			// Cancel is checked between the steps before any data moves, and CancelCopy puts a
			// moved file back before failing.
			if (_cancel)
			{
				CancelCopy(destination, file.rightfullname, moved);
			}

			// Get source file details
			FileInformation previous;
			try
			{
				previous = source.FileDetail(ConvertPath(file.leftfullname, source.DirectorySeperator), "");
			}
			catch (Exception e)
			{
				// Rollback changes if necessary
				if (!_config.SafeCopy && _config.SavePrevious)
				{
					// Puts the previous version back so that a failed copy leaves the target as it
					// was.
					try
					{
						destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					catch (Exception ex)
					{
					}
				}
				throw new Exception("Error getting source file details");
			}
			if (_cancel)
			{
				CancelCopy(destination, file.rightfullname, moved);
			}

			// Get source file stream
			Stream previousstream;
			try
			{
				previousstream = source.Download(previous);
			}
			catch (Exception e)
			{
				// Rollback changes if necessary
				if (!_config.SafeCopy && _config.SavePrevious)
				{
					try
					{
						destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					catch (Exception ex)
					{
					}
				}
				throw new Exception("Error getting source file stream");
			}

			// Get target file stream
			Stream trgfilestream = null;
			string tempname = "";
			// SafeCopy uploads to a random temporary name in the target folder, drawing new names
			// until one does not exist, so the existing file stays intact until the upload has
			// completed.
			if (_config.SafeCopy)
			{
				// Safe copy
				tempname = GetRandomString(10);
				while (destination.FileExists(ConvertPath(file.rightpathname + tempname, destination.DirectorySeperator)))
				{
					tempname = GetRandomString(10);
				}
				try
				{
					trgfilestream = destination.Upload(previous, ConvertPath(file.rightpathname + tempname, destination.DirectorySeperator));
				}
				catch (Exception e)
				{
					hasErr = true;
				}
			}
			else
			{
				// Overwrite
				try
				{
					trgfilestream = destination.Upload(previous, ConvertPath(file.rightfullname, destination.DirectorySeperator));
				}
				catch (Exception e)
				{
					hasErr = true;
				}
			}
			// When the upload could not start or a cancel arrived, the download is closed, a
			// moved-aside file is restored, and the copy fails. The upload stream is closed only
			// on cancel, because after an upload failure it may still be null.
			if (hasErr | _cancel)
			{
				if (_cancel)
				{
					try
					{
						trgfilestream.Close();
					}
					catch (Exception e)
					{
					}
					try
					{
						destination.endUpload();
					}
					catch (Exception e)
					{
					}
				}
				if (!_config.SafeCopy && _config.SavePrevious)
				{
					try
					{
						destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					catch (Exception e)
					{
					}
				}
				try
				{
					previousstream.Close();
				}
				catch (Exception e)
				{
				}
				try
				{
					source.endDownload();
				}
				catch (Exception e)
				{
				}
				if (_cancel)
				{
					throw new Exception("Copy cancelled");
				}
				throw new Exception("Error getting target file stream");
			}

			// Do Work
			byte[] buffer = new byte[checked(_config.BufferSize * 1024 + 1)];
			int readbytes = 0;
			long processedbytes = 0L;
			long totalbytes = previous.Size;
			// Handlers get the source file's details and MoveRight, followed by an initial
			// progress event of 0 bytes out of the source's size.
			ISynchronize.StatusChangeEventHandler statusChangeEvent = StatusChange;
			if (statusChangeEvent != null)
			{
				statusChangeEvent(previous, ISyncNode.SyncAction.MoveRight);
			}
			ISynchronize.CopyStatusChangeEventHandler copyStatusChangeEvent = CopyStatusChange;
			if (copyStatusChangeEvent != null)
			{
				copyStatusChangeEvent(processedbytes, totalbytes, 0L);
			}
			// Each pass reads up to one buffer and writes exactly what was read. The loop ends
			// when a read returns 0, on an error, or on cancel. A progress event follows every
			// pass, so the last event reports a chunk of 0 bytes.
			do
			{
				try
				{
					readbytes = previousstream.Read(buffer, 0, buffer.Length);
					trgfilestream.Write(buffer, 0, readbytes);
				}
				catch (Exception e)
				{
					hasErr = true;
				}
				processedbytes += readbytes;
				copyStatusChangeEvent = CopyStatusChange;
				if (copyStatusChangeEvent != null)
				{
					copyStatusChangeEvent(processedbytes, totalbytes, readbytes);
				}
			}
			while (!(readbytes == 0 | hasErr | _cancel));
			// Errors from flushing, closing and ending the upload count as copy failures, because
			// the target may be incomplete. Errors on the download side are ignored.
			try
			{
				trgfilestream.Flush();
			}
			catch (Exception e)
			{
				hasErr = true;
			}
			try
			{
				trgfilestream.Close();
			}
			catch (Exception e)
			{
				hasErr = true;
			}
			try
			{
				previousstream.Close();
			}
			catch (Exception e)
			{
			}
			try
			{
				destination.endUpload();
			}
			catch (Exception e)
			{
				hasErr = true;
			}
			try
			{
				source.endDownload();
			}
			catch (Exception e)
			{
			}
			// A cancelled copy is raised as well, so the caller logs it as failed.
			if (hasErr | _cancel)
			{
				// Rollback
				if (!_config.SafeCopy && _config.SavePrevious)
				{
					// Rollback depends on the mode. With SavePrevious, the partial file is deleted
					// and the saved version is renamed back. Without SafeCopy, the partial file is
					// simply deleted. With SafeCopy, only the temporary file is removed, since the
					// original was never touched.
					try
					{
						destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
						destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					catch (Exception e)
					{
					}
				}
				else if (!_config.SafeCopy)
				{
					try
					{
						destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					catch (Exception e)
					{
					}
				}
				if (_config.SafeCopy)
				{
					try
					{
						destination.Delete(ConvertPath(file.rightpathname + tempname, destination.DirectorySeperator));
					}
					catch (Exception e)
					{
					}
				}
				if (_cancel)
				{
					throw new Exception("Copy cancelled");
				}
				throw new Exception("Error during copy process");
			}

			// Rename the temp file if saftey copy is being used
			if (_config.SafeCopy)
			{
				// Safe copy
				try
				{
					// The existing target is moved into the backup folder or deleted before the
					// temporary file takes its name, because the rename needs a free destination
					// name.
					bool existsOriginalFile = destination.FileExists(ConvertPath(file.rightfullname, destination.DirectorySeperator));
					if (_config.SavePrevious & existsOriginalFile)
					{
						if (destination.FileExists(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator)))
						{
							destination.Delete(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator));
						}
						else
						{
							CreatePath(ref destination, ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator));
						}
						destination.Rename(ConvertPath(file.rightfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator));
					}
					else if (existsOriginalFile)
					{
						destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
					// Any failure during this swap is reported as one error, and the temporary
					// file may then be left on the target.
					destination.Rename(ConvertPath(file.rightpathname + tempname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
				}
				catch (Exception e)
				{
					throw new Exception("Error renaming temp file");
				}
			}

			// The restored file gets the date its copy in the archive holds.
			destination.SetTime(ConvertPath(file.rightfullname, destination.DirectorySeperator), previous.FileDateTime.Subtract(destination.TimeDiff()));
			// Update the target state in the tree
			file.rightexists = true;
			// After a successful copy the tree shows the file as present on the target, with the
			// source's size, for the after counters.
			file.set_rightsize(false, previous.Size);
		}

		/// <summary>
		/// Returns an empty string for 1 or less. Otherwise it builds the string by appending one
		/// randomly chosen lowercase letter or digit on each pass of the loop. Copy uses it for
		/// temporary file names.
		/// </summary>
		public string GetRandomString(int NumberOfChars)
		{
			if (NumberOfChars <= 1)
			{
				return "";
			}
			string returnstring = "";
			// A new Random is created on every call.
			var rand = new Random();
			char[] chararray = new[] { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
			var loopTo = NumberOfChars;
			for (int a = 0; a <= loopTo; a++)
			{
				returnstring = returnstring + Conversions.ToString(chararray[rand.Next(0, 34)]);
			}
			return returnstring;
		}

		/// <summary>
		/// Deletes the target folder, with one reconnect and one retry on failure. The node is
		/// marked absent only when the delete succeeds, because a failure throws first.
		/// </summary>
		void DeleteDir(ref IConnection con, ref ISyncNode file)
		{
			try
			{
				con.DeleteDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
			}
			catch (Exception e)
			{
				if (Reconnect(ref con))
				{
					con.DeleteDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
				}
				else
				{
					throw new Exception("Connection lost");
				}
			}
			file.rightexists = false;
		}

		/// <summary>
		/// Creates the target folder unless it already exists, with one reconnect and one retry. In
		/// both cases the node's right date is set to the current time and the folder is marked as
		/// present.
		/// </summary>
		void MakeDir(ref IConnection con, ref ISyncNode file)
		{
			if (!con.DirectoryExists(ConvertPath(file.rightfullname, con.DirectorySeperator)))
			{
				try
				{
					con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
				}
				catch (Exception e)
				{
					if (Reconnect(ref con))
					{
						con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
					}
					else
					{
						throw new Exception("Connection lost");
					}
				}
			}
			file.rightdate = DateAndTime.Now;
			file.rightexists = true;
		}

		/// <summary>
		/// Paths are held with backslashes and converted per connection. For example, "\docs\a.txt"
		/// with "/" becomes "/docs/a.txt".
		/// </summary>
		string ConvertPath(string path, string seperator)
		{
			return path.Replace("\\", seperator);
		}


		// Logs

		void AddToLog(string line)
		{
			// The log builds up in memory for the whole run and is written out only by SaveLog.
			_log = _log + line + "\r\n";
		}

		/// <summary>
		/// Puts this run's log at the top of the task's log file and keeps as many older lines as
		/// the size limit allows. The chosen path is stored in the task, so later runs add to the
		/// same file.
		/// </summary>
		void SaveLog()
		{
			FileInfo logfile;
			// When the task has no log yet, the first name not already taken is picked:
			// TaskID.log, then TaskID(1).log, TaskID(2).log, and so on. That file does not exist,
			// so the new-file branch below writes it.
			if (_task.LogFile == null)
			{
				logfile = GlobalMethods.GetFileInfo(_task.Info.TaskID + ".log");
				int i = 1;
				while (logfile.Exists)
				{
					logfile = GlobalMethods.GetFileInfo(_task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
					i += 1;
				}
			}
			else
			{
				logfile = new FileInfo(_task.LogFile);
			}
			// An existing log is rebuilt in a temporary file: the new run first, then five blank
			// lines, then the old lines.
			if (logfile.Exists)
			{
				FileInfo tmplogfile = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + ".log");
				int i = 1;
				while (tmplogfile.Exists)
				{
					tmplogfile = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
					i += 1;
				}
				var tmpstream = new StreamWriter(tmplogfile.FullName);
				tmpstream.Write(_log);
				tmpstream.WriteLine("");
				tmpstream.WriteLine("");
				tmpstream.WriteLine("");
				tmpstream.WriteLine("");
				tmpstream.WriteLine("");
				var orgstream = new StreamReader(logfile.FullName);
				string orgline = "";
				long size = _log.Length;
				// The limit is LogSize KiB counted in characters, and 0 means no limit. For
				// example, LogSize 100 gives 102400. Line breaks are not counted, and the old line
				// that crosses the limit is still copied.
				long maxsize = checked((long)(GlobalMethods.LogSize * 1024));
				while (orgline != null & (size < maxsize | maxsize == 0L))
				{
					orgline = orgstream.ReadLine();
					if (orgline != null)
					{
						size = checked(size + orgline.Length);
					}
					tmpstream.WriteLine(orgline);
				}
				orgstream.Close();
				tmpstream.Close();
				// The old file is deleted only after both streams are closed, and then the
				// temporary file is moved into its place.
				logfile.Delete();
				tmplogfile.Refresh();
				tmplogfile.MoveTo(logfile.FullName);
				logfile = tmplogfile;
			}
			else
			{
				// The log's folder is created first, so the first write works even when that
				// folder does not exist yet.
				var directory = logfile.Directory;
				directory.Create();
				var stream = new StreamWriter(logfile.FullName);
				stream.Write(_log);
				stream.Close();
			}
			_task.LogFile = logfile.FullName;
		}
	}
}
