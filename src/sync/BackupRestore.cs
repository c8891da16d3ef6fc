/*
 * Restores backed-up data by walking a prepared ISyncNode tree and applying each node's planned
 * action between two connections. The left connection is the task target and the right connection
 * is a task source. Sync opens both connections for each source, runs recursivesync over that
 * source's subtree, and closes them. It then records counts, sizes and the final state in the
 * task, prepends this run's text to the log file and can save the task. Copy, Delete, MakeDir and
 * DeleteDir do the per-item work. They share the cancel, error and reconnect state in the instance
 * fields and retry once through Reconnect after a failure.
 */
using System;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{
	/// <summary>
	/// Per-run state is kept in instance fields shared by every method below. Sync and SyncSingle
	/// reset the counters, log and flags at the start of each run.
	/// </summary>
	public class BackupRestore : ISynchronize
	{
		/// <summary>
		/// Raised with the file details and the direction when a file copy starts, and with MakeVSS
		/// from VSSCallback.
		/// </summary>
		public event ISynchronize.StatusChangeEventHandler StatusChange;

		public event ISynchronize.StatusChangeByNameEventHandler StatusChangeByName;

		/// <summary>
		/// Receives the bytes copied so far, the total size, and the size of the last chunk, once
		/// before the copy loop and after each read.
		/// </summary>
		public event ISynchronize.CopyStatusChangeEventHandler CopyStatusChange;

		/// <summary>
		/// Backslash-prefixed folder name taken from settings and put in front of a node's full
		/// name to get its backup path. For example, a setting "old" and the file "\a\b.txt" give
		/// "\old\a\b.txt".
		/// </summary>
		private string _backupdir;
		/// <summary>
		/// Callback handed to a local left connection when CopyLockedFiles is on; it forwards
		/// shadow-copy notices as StatusChange events.
		/// </summary>
		private LocalConnection.VSSCallback _vsscallback;
		/// <summary>
		/// Left is the task target connection; right is the connection of the source being restored
		/// from.
		/// </summary>
		private IConnection _leftcon;
		private IConnection _rightcon;
		private Task _task;
		private ISyncNode _tree;

		private AdvancedOptions _config;

		private DateTime _starttime;
		private DateTime _endtime;
		/// <summary>
		/// The prev counters are added up before a node's action runs and the plain counters after
		/// it. A deleted file therefore counts in the prev totals but not in the final ones.
		/// </summary>
		private long _leftsize;
		private long _rightsize;
		private long _prevleftsize;
		private long _prevrightsize;
		private int _leftfiles;
		private int _rightfiles;
		private int _prevleftfiles;
		private int _prevrightfiles;
		private int _leftfolders;
		private int _rightfolders;
		private int _prevleftfolders;
		private int _prevrightfolders;

		private TaskInfo.TaskState _taskstate;

		private string _log;

		/// <summary>
		/// Set by Cancel and checked between steps. Each step tests it before starting, so a cancel
		/// takes effect at the next check, not at once.
		/// </summary>
		private bool _cancel;
		private bool _errors;
		/// <summary>
		/// When true, a cancelled run is not recorded with the Canceled state; it falls through to
		/// the error or complete state.
		/// </summary>
		private bool _realtime;
		/// <summary>
		/// Attempts left for Reconnect: 5 at first, reset to MaxReconnects after a success, and set
		/// to 0 once all attempts fail. At 0 the next call returns false without trying.
		/// </summary>
		private int _reconnects;
		/// <summary>
		/// Set when an open fails or Reconnect gives up; read through LostConnection.
		/// </summary>
		private bool _lostconnection;

		public BackupRestore(ref Task task, bool realtime)
		{
			// Stored with a leading backslash so it joins directly in front of node paths, which
			// also begin with a backslash.
			_backupdir = "\\" + My.MySettingsProperty.Settings.backupdir;
			_reconnects = 5;

			_task = task;
			_tree = _task.Tree;
			_log = "";

			_config = task.AdvancedOptions;
			_realtime = realtime;
		}

		/// <summary>
		/// Only raises the flag. Work in progress stops at its next check, and a copy in progress
		/// undoes its partial result and throws.
		/// </summary>
		public void Cancel()
		{
			_cancel = true;
		}

		/// <summary>
		/// Returns true when any source ended with errors. A task with one source goes to
		/// SyncSingle, which uses the tree root itself rather than a child folder per source.
		/// </summary>
		public bool Sync(bool save = true)
		{
			int i;
			string dir;
			ISyncNode tmpnode;
			bool preverrors = false;

			if (_task.SourceCount == 1)
				return SyncSingle(save);

			_starttime = DateAndTime.Now;
			_leftsize = 0;
			_rightsize = 0;
			_prevleftsize = 0;
			_prevrightsize = 0;
			_leftfiles = 0;
			_rightfiles = 0;
			_prevleftfiles = 0;
			_prevrightfiles = 0;
			_leftfolders = 0;
			_rightfolders = 0;
			_prevleftfolders = 0;
			_prevrightfolders = 0;

			_log = "\r\n";
			_cancel = false;
			_errors = false;
			_lostconnection = false;

			AddToLog("--- BEGINNING OF RESTORE TASK ---");
			AddToLog("--- Task started " + DateAndTime.Now + " ---");
			AddToLog("");

			// Runs once per source; the tree's child folder at the same index holds that source's
			// subtree. The loop ends early when a cancel has been requested.
			for (i = 0; i < _task.SourceCount & !_cancel; i++)
			{
				// _errors is cleared for each source so that one failed open skips only that
				// source; earlier failures are kept here and merged back after the loop.
				preverrors = preverrors | _errors;
				_errors = false;
				_rightcon = _task[i].GetConnection();
				dir = _tree.childfolders[i].displayname;
				_leftcon = _task.Target.GetConnection();
				// Narrows the target root to the source's folder. For example, root "D:\backup"
				// with folder "Docs" and separator "\" becomes "D:\backup\Docs".
				_leftcon.Root = _leftcon.Root + _leftcon.DirectorySeperator + dir;

				// The cast to LocalConnection happens only inside the block, after the type check
				// has passed.
				if (_config.CopyLockedFiles & _leftcon.Type == IConnection.ConnectionType.Local)
				{
					LocalConnection lcon = (LocalConnection)_leftcon;
					_vsscallback = VSSCallback;
					lcon[_vsscallback] = true;
				}

				if (!_cancel)
				{
					try
					{
						_leftcon.Open();
						AddToLog("Opened left connection");
					}
					catch (Exception ex)
					{
						AddToLog("Opened left connection failed: " + ex.Message);
						_lostconnection = true;
						_errors = true;
					}
				}

				// _errors covers only the current source; failures of earlier sources are kept in
				// preverrors.
				if (!_cancel & !_errors)
				{
					try
					{
						_rightcon.Open();
						AddToLog("Opened right connection");
					}
					catch (Exception ex)
					{
						AddToLog("Opened right connection failed: " + ex.Message);
						_lostconnection = true;
						_errors = true;
					}
				}

				AddToLog("");

				// The subtree is looked up again by display name, the same name used to narrow the
				// target root.
				tmpnode = _tree.childfolders[dir];

				switch (tmpnode.action)
				{
					case ISyncNode.SyncAction.MoveLeft:
						tmpnode.action = ISyncNode.SyncAction.MoveLeft;
						break;
					case ISyncNode.SyncAction.MoveRight:
						tmpnode.action = ISyncNode.SyncAction.MoveRight;
						break;

					case ISyncNode.SyncAction.DeleteLeft:
					case ISyncNode.SyncAction.DeleteRight:
					case ISyncNode.SyncAction.Done:
						break;
				}

				// The walk runs only when both connections opened for this source.
				if (!_cancel & !_errors)
					recursivesync(ref tmpnode);

				// The subtree root is marked done only when its walk was not cancelled and had no
				// errors.
				if (!_cancel & !_errors)
					tmpnode.action = ISyncNode.SyncAction.Done;

				AddToLog("");

				// Both connections are closed even after errors; close failures are only logged
				// and do not set _errors.
				try
				{
					if (_leftcon.Connected)
					{
						_leftcon.Close();
						AddToLog("Closed left connection");
					}
				}
				catch (Exception ex)
				{
					AddToLog("Closed left connection failed: " + ex.Message);
				}

				try
				{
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
			}

			_errors = _errors | preverrors;
			_endtime = DateAndTime.Now;

			// Order of precedence: cancel (outside realtime mode), then errors, then complete.
			if (_cancel & !_realtime)
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			else if (_errors)
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.CompleteWithErrors, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			else
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Complete, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);

			AddToLog("");
			AddToLog("--- Task completed ---");
			AddToLog("--- END OF TASK ---");

			// SaveLog assigns _task.LogFile, so it runs before the optional task save.
			SaveLog();

			if (save)
				_task.Save();

			return _errors;
		}

		/// <summary>
		/// Same sequence as one pass of Sync's loop, but the target root is left as configured and
		/// the whole tree is walked. The VSS callback here is set before the counters and flags are
		/// reset.
		/// </summary>
		public bool SyncSingle(bool save = true)
		{
			_rightcon = _task[0].GetConnection();
			_leftcon = _task.Target.GetConnection();

			if (_config.CopyLockedFiles & _leftcon.Type == IConnection.ConnectionType.Local)
			{
				LocalConnection lcon = (LocalConnection)_leftcon;
				_vsscallback = VSSCallback;
				lcon[_vsscallback] = true;
			}

			_starttime = DateAndTime.Now;
			_leftsize = 0;
			_rightsize = 0;
			_prevleftsize = 0;
			_prevrightsize = 0;
			_leftfiles = 0;
			_rightfiles = 0;
			_prevleftfiles = 0;
			_prevrightfiles = 0;
			_leftfolders = 0;
			_rightfolders = 0;
			_prevleftfolders = 0;
			_prevrightfolders = 0;

			_log = "\r\n";
			_cancel = false;
			_errors = false;
			_lostconnection = false;

			AddToLog("--- BEGINNING OF RESTORE TASK ---");
			AddToLog("--- Task started " + DateAndTime.Now + " ---");
			AddToLog("");

			if (!_cancel)
			{
				try
				{
					_leftcon.Open();
					AddToLog("Opened left connection");
				}
				catch (Exception ex)
				{
					AddToLog("Opened left connection failed: " + ex.Message);
					_lostconnection = true;
					_errors = true;
				}
			}

			if (!_cancel & !_errors)
			{
				try
				{
					_rightcon.Open();
					AddToLog("Opened right connection");
				}
				catch (Exception ex)
				{
					AddToLog("Opened right connection failed: " + ex.Message);
					_lostconnection = true;
					_errors = true;
				}
			}

			AddToLog("");

			switch (_tree.action)
			{
				case ISyncNode.SyncAction.MoveLeft:
					_tree.action = ISyncNode.SyncAction.MoveLeft;
					break;
				case ISyncNode.SyncAction.MoveRight:
					_tree.action = ISyncNode.SyncAction.MoveRight;
					break;

				case ISyncNode.SyncAction.DeleteLeft:
				case ISyncNode.SyncAction.DeleteRight:
				case ISyncNode.SyncAction.Done:
					break;
			}

			// Skipped when either open failed, so the counters stay at zero and the run is
			// recorded with errors.
			if (!_cancel & !_errors)
				recursivesync(ref _tree);

			if (!_cancel & !_errors)
				_tree.action = ISyncNode.SyncAction.Done;

			AddToLog("");

			try
			{
				if (_leftcon.Connected)
				{
					_leftcon.Close();
					AddToLog("Closed left connection");
				}
			}
			catch (Exception ex)
			{
				AddToLog("Closed left connection failed: " + ex.Message);
			}

			try
			{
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

			_endtime = DateAndTime.Now;

			if (_cancel & !_realtime)
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			else if (_errors)
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.CompleteWithErrors, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
			else
				_task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Complete, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);

			AddToLog("");
			AddToLog("--- Task completed ---");
			AddToLog("--- END OF TASK ---");

			SaveLog();

			if (save)
				_task.Save();

			return _errors;
		}

		public bool LostConnection
		{
			get { return _lostconnection; }
		}

		/// <summary>
		/// Returns true when the connection is usable. It returns false at once if reconnecting is
		/// off in the task options. With _reconnects at 5 and ReconnectWait at 10, a dead
		/// connection gets up to 5 close, wait and open rounds of about 10 seconds each.
		/// </summary>
		private bool Reconnect(ref IConnection con)
		{
			int i, j;

			if (!_task.AdvancedOptions.Reconnect)
				return false;

			for (i = 1; i <= _reconnects; i++)
			{
				// A cancel stops the retries and reports whatever state the connection is in.
				if (_cancel)
					return con.Connected;

				if (!con.Connected)
				{
					try
					{
						// The close comes first so the open starts from a closed state; its
						// failure is ignored.
						con.Close();
					}
					catch (Exception ex)
					{ }

					// The wait is split into one-second sleeps so that a cancel is noticed within
					// about a second.
					for (j = 0; j < GlobalMethods.ReconnectWait & !_cancel; j++)
					{
						System.Threading.Thread.Sleep(1000);
					}

					if (_cancel)
					{
						return false;
					}

					try
					{
						con.Open();
						// A success restores the full retry budget for later failures.
						_reconnects = GlobalMethods.MaxReconnects;
						return true;
					}
					catch (Exception ex)
					{
					}
				}
				else
				{
					// A connection that still reports connected counts as recovered.
					_reconnects = GlobalMethods.MaxReconnects;
					return true;
				}
			}
			// All attempts failed; zeroing the budget makes later calls fail without waiting.
			_reconnects = 0;
			_lostconnection = true;
			return false;
		}

		/// <summary>
		/// Handles the child folders first and then the files of root. Created folders are made
		/// before their contents are walked, and deleted folders are walked first so their contents
		/// go before the folder itself. A failing folder or file is logged and sets _errors, and
		/// the loop moves on to the next item.
		/// </summary>
		private void recursivesync(ref ISyncNode root)
		{
			SyncNodeList dirs = root.childfolders;

			foreach (ISyncNode item in dirs)
			{
				ISyncNode dir = item;

				// Existence flags are read before the action so the prev counts show the state
				// before the run.
				if (dir.leftexists)
					_prevleftfolders++;
				if (dir.rightexists)
					_prevrightfolders++;

				switch (dir.action)
				{
					case ISyncNode.SyncAction.MoveLeft:
						dir.action = ISyncNode.SyncAction.MoveLeft;
						try
						{
							if (!_cancel)
							{
								// The recursion sits in the same try, so a failed folder creation
								// also skips everything beneath it.
								MakeDir(ref _leftcon, ref dir, true);
								AddToLog("[Copy to Source] [OK] " + dir.leftfullname);
							}
							if (!_cancel)
								recursivesync(ref dir);
						}
						catch (Exception ex)
						{
							AddToLog("[Copy to Source] [FAILED] " + dir.leftfullname + " : " + ex.Message);
							_errors = true;
						}
						break;

					case ISyncNode.SyncAction.MoveRight:
						dir.action = ISyncNode.SyncAction.MoveRight;
						try
						{
							if (!_cancel)
							{
								MakeDir(ref _rightcon, ref dir, false);
								AddToLog("[Copy to Target] [OK] " + dir.rightfullname);
							}
							if (!_cancel)
								recursivesync(ref dir);
						}
						catch (Exception ex)
						{
							AddToLog("[Copy to Target] [FAILED] " + dir.rightfullname + " : " + ex.Message);
							_errors = true;
						}
						break;

					case ISyncNode.SyncAction.DeleteLeft:
						// Children are handled before DeleteDir so that the folder is empty when
						// it is removed.
						if (!_cancel)
						{
							recursivesync(ref dir);
						}
						try
						{
							if (!_cancel)
							{
								DeleteDir(ref _leftcon, ref dir, true);
								AddToLog("[Delete from Source] [OK] " + dir.leftfullname);
							}
						}
						catch (Exception ex)
						{
							AddToLog("[Delete from Source] [FAILED] " + dir.leftfullname + " : " + ex.Message);
							_errors = true;
						}
						break;

					case ISyncNode.SyncAction.DeleteRight:
						if (!_cancel)
						{
							recursivesync(ref dir);
						}
						try
						{
							if (!_cancel)
							{
								DeleteDir(ref _rightcon, ref dir, false);
								AddToLog("[Delete from Target] [OK] " + dir.rightfullname);
							}
						}
						catch (Exception ex)
						{
							AddToLog("[Delete from Target] [FAILED] " + dir.rightfullname + " : " + ex.Message);
							_errors = true;
						}
						break;

					case ISyncNode.SyncAction.Done:
						if (!_cancel)
						{
							recursivesync(ref dir);
						}
						break;
				}

				// Every folder ends as Done whether or not its action succeeded.
				dir.action = ISyncNode.SyncAction.Done;

				// These counts use the exists flags that MakeDir or DeleteDir updated.
				if (dir.leftexists)
					_leftfolders++;
				if (dir.rightexists)
					_rightfolders++;
			}

			SyncNodeList files = root.childfiles;

			foreach (ISyncNode item in files)
			{
				ISyncNode file = item;

				// The indexer file[false] is the left size and get_rightsize(false) the right
				// size, the same pair Copy and Delete update.
				if (file.leftexists)
				{
					_prevleftfiles++;
					_prevleftsize += file[false];
				}
				if (file.rightexists)
				{
					_prevrightfiles++;
					_prevrightsize += file.get_rightsize(false);
				}

				if (!_cancel)
				{
					// A conflict is turned into a concrete action from the configuration before
					// the action switch below. A conflict action that none of the cases names
					// stays Conflict and matches no case.
					if (file.action == ISyncNode.SyncAction.Conflict)
					{
						switch (_config.OnConflict)
						{
							case AdvancedOptions.ConflictAction.Skip:
								file.action = ISyncNode.SyncAction.Done;
								break;
							case AdvancedOptions.ConflictAction.CopyToSource:
								file.action = ISyncNode.SyncAction.MoveLeft;
								break;
							case AdvancedOptions.ConflictAction.CopyToTarget:
								file.action = ISyncNode.SyncAction.MoveRight;
								break;
							case AdvancedOptions.ConflictAction.OverwriteOldest:
								// DateCompare gives -1 when the right copy is more than a minute
								// newer, so the right file is copied over the left one; 1 copies
								// left over right, and a difference within a minute skips the
								// file.
								switch (DateCompare(file.leftdate, file.rightdate))
								{
									case -1:
										file.action = ISyncNode.SyncAction.MoveLeft;
										break;
									case 1:
										file.action = ISyncNode.SyncAction.MoveRight;
										break;
									default:
										file.action = ISyncNode.SyncAction.Done;
										break;
								}
								break;
						}
					}

					switch (file.action)
					{
						case ISyncNode.SyncAction.MoveLeft:
							file.action = ISyncNode.SyncAction.MoveLeft;
							try
							{
								// Copy from the right connection into the left one.
								Copy(ref _rightcon, ref _leftcon, ref file, true);
								AddToLog("[Copy to Source] [OK] " + file.leftfullname);
								file.synced = true;
							}
							catch (Exception ex)
							{
								try
								{
									// The non-short-circuit & calls Reconnect on both connections
									// even when the first fails. If both succeed the copy is tried
									// once more; otherwise the file fails with "Connection lost".
									if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
									{
										Copy(ref _rightcon, ref _leftcon, ref file, true);
									}
									else
									{
										throw (new Exception("Connection lost"));
									}
								}
								catch (Exception ex1)
								{
									AddToLog("[Copy to Source] [FAILED] " + file.leftfullname + " : " + ex.Message);
									// A failure caused by a cancel does not mark the run as having
									// errors.
									_errors = _errors | !_cancel;
									file.synced = false;
								}
							}
							break;

						case ISyncNode.SyncAction.MoveRight:
							file.action = ISyncNode.SyncAction.MoveRight;
							try
							{
								Copy(ref _leftcon, ref _rightcon, ref file, false);
								AddToLog("[Copy to Target] [OK] " + file.rightfullname);
								file.synced = true;
							}
							catch (Exception ex)
							{
								try
								{
									if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
									{
										Copy(ref _leftcon, ref _rightcon, ref file, false);
									}
									else
									{
										throw (new Exception("Connection lost"));
									}
								}
								catch (Exception ex1)
								{
									AddToLog("[Copy to Target] [FAILED] " + file.rightfullname + " : " + ex.Message);
									_errors = _errors | !_cancel;
									file.synced = false;
								}
							}
							break;

						case ISyncNode.SyncAction.DeleteLeft:
							try
							{
								Delete(ref _leftcon, ref file, true);
								AddToLog("[Delete from Source] [OK] " + file.leftfullname);
							}
							catch (Exception ex)
							{
								AddToLog("[Delete from Source] [FAILED] " + file.leftfullname + " : " + ex.Message);
								_errors = true;
							}
							// After a delete the file is marked unsynced whether the delete worked
							// or not.
							file.synced = false;
							break;

						case ISyncNode.SyncAction.DeleteRight:
							try
							{
								Delete(ref _rightcon, ref file, false);
								AddToLog("[Delete from Target] [OK] " + file.rightfullname);
							}
							catch (Exception ex)
							{
								AddToLog("[Delete from Target] [FAILED] " + file.rightfullname + " : " + ex.Message);
								_errors = true;
							}
							file.synced = false;
							break;
					}
				}

				// Every file ends as Done, including ones skipped because of a cancel.
				file.action = ISyncNode.SyncAction.Done;

				// The final counts use the exists flags and sizes that Copy and Delete updated.
				if (file.leftexists)
				{
					_leftfiles++;
					_leftsize += file[false];
				}
				if (file.rightexists)
				{
					_rightfiles++;
					_rightsize += file.get_rightsize(false);
				}
			}
		}

		/// <summary>
		/// Compares with one minute of tolerance. Left 10:00:30 against right 10:00:00 is a
		/// 0.5-minute difference and gives 0; left 10:02 against right 10:00 gives 1; left 10:00
		/// against right 10:02 gives -1.
		/// </summary>
		private int DateCompare(DateTime left, DateTime right)
		{
			TimeSpan diff;

			diff = left.Subtract(right);
			if (diff.TotalMinutes > 1)
				return 1;

			if (diff.TotalMinutes < -1)
				return -1;

			return 0;
		}

		/// <summary>
		/// Removes one file on the given side. With SavePrevious the file is renamed into the
		/// backup folder, replacing an older backup copy there; otherwise it is deleted. The left
		/// side trusts the node, while the right side first asks the connection whether the file
		/// exists. The node's exists flag and size are cleared afterwards.
		/// </summary>
		private void Delete(ref IConnection con, ref ISyncNode file, bool left)
		{
			bool exist;

			if (left)
			{
				if (_config.SavePrevious)
				{
					if (con.FileExists(ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator)))
					{
						con.Delete(ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
					}
					else
					{
						// With no earlier backup copy, the backup file's parent folders are
						// created first so the rename has a target folder.
						CreatePath(ref con, ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
					}

					try
					{
						con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
					}
					catch (Exception ex)
					{
						// Only the rename or delete itself gets the single retry after a
						// reconnect; the backup-folder steps before it do not.
						if (Reconnect(ref con))
						{
							con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
						}
						else
						{
							throw (new Exception("Connection lost"));
						}
					}
				}
				else
				{
					try
					{
						con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
					}
					catch (Exception ex)
					{
						if (Reconnect(ref con))
						{
							con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
						}
						else
						{
							throw (new Exception("Connection lost"));
						}
					}
				}
				file.leftexists = false;
				file[false] = 0;
			}
			else
			{
				exist = con.FileExists(ConvertPath(file.rightfullname, con.DirectorySeperator));
				if (exist)
				{
					if (_config.SavePrevious)
					{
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
						catch (Exception ex)
						{
							if (Reconnect(ref con))
							{
								con.Rename(ConvertPath(file.rightfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.rightfullname, con.DirectorySeperator));
							}
							else
							{
								throw (new Exception("Connection lost"));
							}
						}
					}
					else
					{
						try
						{
							con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
						}
						catch (Exception ex)
						{
							if (Reconnect(ref con))
							{
								con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
							}
							else
							{
								throw (new Exception("Connection lost"));
							}
						}
					}
				}
				file.rightexists = false;
				file.set_rightsize(false, 0);
			}
		}

		/// <summary>
		/// Creates every folder on the path except its last element, which is the file name. For
		/// example, "\old\a\b.txt" splits into "", "old", "a", "b.txt", and the loop creates "\old"
		/// and then "\old\a". Element 0 is skipped because the path starts with the separator.
		/// </summary>
		private void CreatePath(ref IConnection con, string path)
		{
			int i;
			string tmp;
			string[] dirs;

			// The path being built starts at the separator and gains one folder and one separator
			// per pass.
			tmp = con.DirectorySeperator;
			dirs = path.Split(Conversions.ToChar(con.DirectorySeperator));

			for (i = 1; i < dirs.Length - 1; i++)
			{
				try
				{
					con.CreateDirectory(tmp + dirs[i]);
				}
				catch (Exception ex)
				{
					if (Reconnect(ref con))
					{
						con.CreateDirectory(tmp + dirs[i]);
					}
					else
					{
						throw (new Exception("Connection lost"));
					}
				}
				tmp = tmp + dirs[i] + con.DirectorySeperator;
			}
		}

		/// <summary>
		/// Puts back the previous version that Copy moved aside, then fails the copy so the
		/// caller logs it as failed.
		/// </summary>
		private void CancelCopy(IConnection destination, string fullname, bool moved)
		{
			// The rename back is tried only when Copy had moved the old file aside; a failure
			// there is ignored so that the cancel exception is still thrown.
			if (moved)
			{
				try
				{
					destination.Rename(ConvertPath(_backupdir + fullname, destination.DirectorySeperator), ConvertPath(fullname, destination.DirectorySeperator));
				}
				catch (Exception ex)
				{ }
			}
			throw (new Exception("Copy cancelled"));
		}

		/// <summary>
		/// Copies one file from source to destination in stages: make room for the new file, read
		/// the source details, open the download and upload streams, copy in chunks, close
		/// everything, and undo on error or cancel. With SafeCopy it then moves a temp file into
		/// place. Finally it sets the file time and updates the node. Any failure ends in an
		/// exception for recursivesync to log.
		/// </summary>
		private void Copy(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
		{
			bool error;
			bool moved = false;
			string tmpname = "";
			FileInformation finfo;
			System.IO.Stream src;
			System.IO.Stream dst = null;
			byte[] buffer;
			int bytes;
			long p, s;

			error = false;

			// Without SafeCopy the existing destination file is moved to the backup folder or
			// deleted before writing. The left side uses the node's flag; the right side asks the
			// connection.
			if (!_config.SafeCopy)
			{
				if (toleft)
				{
					if (file.leftexists)
					{
						if (_config.SavePrevious)
						{
							try
							{
								if (destination.FileExists(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator)))
								{
									destination.Delete(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
								}
								else
								{
									CreatePath(ref destination, ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
								}

								destination.Rename(ConvertPath(file.leftfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
								// moved records that a backup rename happened, which CancelCopy
								// uses to decide whether to rename it back.
								moved = true;
							}
							catch (Exception ex)
							{
								error = true;
							}
						}
						else
						{
							// Without SavePrevious a failed delete is ignored and the copy goes
							// on.
							try
							{
								destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
							}
							catch (Exception ex)
							{ }
						}
					}
				}
				else
				{
					if (destination.FileExists(ConvertPath(file.rightfullname, destination.DirectorySeperator)))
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
							catch (Exception ex)
							{
								error = true;
							}
						}
						else
						{
							try
							{
								destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
							}
							catch (Exception ex)
							{ }
						}
					}
				}
			}

			// A failed backup step stops the copy before anything is read or written.
			if (error)
			{
				throw (new Exception("Error saving previous file"));
			}

			if (_cancel)
				CancelCopy(destination, toleft ? file.leftfullname : file.rightfullname, moved);

			if (toleft)
			{
				try
				{
					// The source details come from the opposite side's path, since the copy goes
					// from right to left.
					finfo = source.FileDetail(ConvertPath(file.rightfullname, source.DirectorySeperator), "");
				}
				catch (Exception ex)
				{
					// On this failure the previous version is renamed back from the backup folder;
					// a failed rename is ignored.
					if (!_config.SafeCopy)
						if (_config.SavePrevious)
						{
							try
							{
								destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
							}
							catch (Exception ex1)
							{ }
						}

					throw (new Exception("Error getting source file details"));
				}
			}
			else
			{
				try
				{
					finfo = source.FileDetail(ConvertPath(file.leftfullname, source.DirectorySeperator), "");
				}
				catch (Exception ex)
				{
					if (!_config.SafeCopy)
						if (_config.SavePrevious)
						{
							try
							{
								destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
							}
							catch (Exception ex1)
							{ }
						}

					throw (new Exception("Error getting source file details"));
				}
			}

			if (_cancel)
				CancelCopy(destination, toleft ? file.leftfullname : file.rightfullname, moved);

			try
			{
				// A download failure takes the same rename-back path before throwing.
				src = source.Download(finfo);
			}
			catch (Exception ex)
			{
				if (!_config.SafeCopy)
					if (_config.SavePrevious)
					{
						try
						{
							if (toleft)
								destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
							else
								destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
						}
						catch (Exception ex1)
						{ }
					}

				throw (new Exception("Error getting source file stream"));
			}

			bytes = 0;

			// Upload into temp file when safecopy is used

			if (_config.SafeCopy)
			{
				// The temp file sits in the target's own folder (path name plus random name); a
				// new name is drawn until no file with that name exists.
				tmpname = GetRandomString(10);
				if (toleft)
				{
					while (destination.FileExists(ConvertPath(file.leftpathname + tmpname, destination.DirectorySeperator)))
					{
						tmpname = GetRandomString(10);
					}
					try
					{
						dst = destination.Upload(finfo, ConvertPath(file.leftpathname + tmpname, destination.DirectorySeperator));
					}
					catch (Exception ex)
					{
						error = true;
					}
				}
				else
				{
					while (destination.FileExists(ConvertPath(file.rightpathname + tmpname, destination.DirectorySeperator)))
					{
						tmpname = GetRandomString(10);
					}

					try
					{
						dst = destination.Upload(finfo, ConvertPath(file.rightpathname + tmpname, destination.DirectorySeperator));
					}
					catch (Exception ex)
					{
						error = true;
					}
				}
			}
			else
			{
				try
				{
					if (toleft)
					{
						dst = destination.Upload(finfo, ConvertPath(file.leftfullname, destination.DirectorySeperator));
					}
					else
					{
						dst = destination.Upload(finfo, ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
				}
				catch (Exception ex)
				{
					error = true;
				}
			}

			// This point is reached before any data is written. On a cancel the upload stream is
			// also closed and the upload ended before the download is released.
			if (error | _cancel)
			{
				if (_cancel)
				{
					try
					{
						dst.Close();
					}
					catch (Exception ex)
					{ }
					try
					{
						destination.endUpload();
					}
					catch (Exception ex)
					{ }
				}

				if (!_config.SafeCopy)
					if (_config.SavePrevious)
					{
						try
						{
							if (toleft)
								destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
							else
								destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
						}
						catch (Exception ex)
						{ }
					}

				try
				{
					src.Close();
				}
				catch (Exception ex)
				{ }
				try
				{
					source.endDownload();
				}
				catch (Exception ex)
				{ }
				// A cancel is raised too, so the caller logs the file as failed, not as copied.
				if (_cancel)
					throw (new Exception("Copy cancelled"));

				throw (new Exception("Error getting target file stream"));
			}

			// One byte more than BufferSize kilobytes; for example, a BufferSize of 64 gives a
			// 65537-byte buffer for each read.
			buffer = new byte[_config.BufferSize * 1024 + 1];
			p = 0;
			s = finfo.Size;

			if (toleft)
				StatusChange?.Invoke(finfo, ISyncNode.SyncAction.MoveLeft);
			else
				StatusChange?.Invoke(finfo, ISyncNode.SyncAction.MoveRight);
			CopyStatusChange?.Invoke(p, s, 0);

			// Repeats until a read returns 0 bytes, an error occurs, or a cancel arrives. For
			// example, a 150000-byte file with a 65537-byte buffer reads 65537, 65537, 18926 and
			// then 0, leaving p at 150000.
			do
			{
				try
				{
					bytes = src.Read(buffer, 0, buffer.Length);
					dst.Write(buffer, 0, bytes);
				}
				catch (Exception ex)
				{
					error = true;
				}
				p += bytes;
				CopyStatusChange?.Invoke(p, s, bytes);
			}
			while (!(bytes == 0 | error | _cancel));

			// Failures while flushing, closing or ending the upload count as errors because the
			// written file may be incomplete; failures on the source side are ignored.
			try
			{
				dst.Flush();
			}
			catch (Exception ex)
			{
				error = true;
			}
			try
			{
				dst.Close();
			}
			catch (Exception ex)
			{
				error = true;
			}
			try
			{
				src.Close();
			}
			catch (Exception ex)
			{ }

			try
			{
				destination.endUpload();
			}
			catch (Exception ex)
			{
				error = true;
			}
			try
			{
				source.endDownload();
			}
			catch (Exception ex)
			{ }

			// Undo step. Without SafeCopy, the partial file is deleted and the backup renamed back
			// when SavePrevious is on, or only deleted otherwise. With SafeCopy only the temp file
			// is removed, so the existing target is left as it was.
			if (error | _cancel)
			{
				if (!_config.SafeCopy)
				{
					if (_config.SavePrevious)
					{
						try
						{
							if (toleft)
							{
								destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
								destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
							}
							else
							{
								destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
								destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
							}
						}
						catch (Exception ex)
						{ }
					}
					else
					{
						try
						{
							destination.Delete(ConvertPath(toleft ? file.leftfullname : file.rightfullname, destination.DirectorySeperator));
						}
						catch (Exception ex)
						{ }
					}
				}

				if (_config.SafeCopy)
				{
					try
					{
						if (toleft)
							destination.Delete(ConvertPath(file.leftpathname + tmpname, destination.DirectorySeperator));
						else
							destination.Delete(ConvertPath(file.rightpathname + tmpname, destination.DirectorySeperator));
					}
					catch (Exception ex)
					{ }
				}

				// A cancel is reported separately so the log shows "Copy cancelled" instead of a
				// copy error.
				if (_cancel)
					throw (new Exception("Copy cancelled"));

				throw (new Exception("Error during copy process"));
			}

			// The old target is moved to the backup folder or deleted, and the temp file is then
			// renamed to the final name. Any failure in these steps is reported as a rename error.
			if (_config.SafeCopy) // replace temp file
			{
				try
				{
					if (toleft)
					{
						if (_config.SavePrevious & file.leftexists)
						{
							if (destination.FileExists(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator)))
							{
								destination.Delete(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
							}
							else
							{
								CreatePath(ref destination, ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
							}

							destination.Rename(ConvertPath(file.leftfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
						}
						else if (file.leftexists)
						{
							destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
						}

						destination.Rename(ConvertPath(file.leftpathname + tmpname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
					}
					else if (!toleft)
					{
						// The right side checks the destination itself rather than the node's flag
						// before replacing the file.
						var fileExists = destination.FileExists(ConvertPath(file.rightfullname, destination.DirectorySeperator));
						if (_config.SavePrevious & fileExists)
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
						else if (fileExists)
						{
							destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
						}

						destination.Rename(ConvertPath(file.rightpathname + tmpname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
					}
				}
				catch (Exception ex)
				{
					throw (new Exception("Error renaming temp file"));
				}
			}

			// The time is set only after the content is in its final place.
			SyncTime(ref source, ref destination, ref file, toleft);

			// The node now reflects the copied file: it exists on the destination side with the
			// source size.
			if (toleft)
			{
				file.leftexists = true;
				file[false] = finfo.Size;
			}
			else
			{
				file.rightexists = true;
				file.set_rightsize(false, finfo.Size);
			}
		}

		/// <summary>
		/// Builds the random lowercase-and-digit names used for SafeCopy temp files. A count of 1
		/// or less gives an empty string, and a new Random is created on every call.
		/// </summary>
		public string GetRandomString(int NumberOfChars)
		{
			if (NumberOfChars <= 1)
				return "";

			string RandomString = "";
			Random Randomizer = new Random();
			char[] chars = new char[36] { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

			for (int i = 0, loopTo = NumberOfChars; i <= loopTo; i++)
				RandomString = RandomString + Conversions.ToString(chars[Randomizer.Next(0, 34)]);
			return RandomString;
		}

		/// <summary>
		/// Removes a folder on one side with a single retry after a reconnect. The exists flag is
		/// cleared only when no exception escapes.
		/// </summary>
		private void DeleteDir(ref IConnection con, ref ISyncNode file, bool left)
		{
			if (left)
			{
				try
				{
					con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
				}
				catch (Exception ex)
				{
					if (Reconnect(ref con))
					{
						con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
					}
					else
					{
						throw (new Exception("Connection lost"));
					}
				}
				file.leftexists = false;
			}
			else
			{
				try
				{
					con.DeleteDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
				}
				catch (Exception ex)
				{
					if (Reconnect(ref con))
					{
						con.DeleteDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
					}
					else
					{
						throw (new Exception("Connection lost"));
					}
				}
				file.rightexists = false;
			}
		}

		/// <summary>
		/// Creates a folder on one side if it is missing. The left side trusts the node's flag,
		/// while the right side asks the connection. The right side also stamps rightdate with the
		/// current local time.
		/// </summary>
		private void MakeDir(ref IConnection con, ref ISyncNode file, bool left)
		{
			if (left)
			{
				if (!file.leftexists)
				{
					try
					{
						con.CreateDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
					}
					catch (Exception ex)
					{
						if (Reconnect(ref con))
						{
							con.CreateDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
						}
						else
						{
							throw (new Exception("Connection lost"));
						}
					}
				}
				file.leftexists = true;
			}
			else
			{
				if (!(con.DirectoryExists(ConvertPath(file.rightfullname, con.DirectorySeperator))))
				{
					try
					{
						con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
					}
					catch (Exception ex)
					{
						if (Reconnect(ref con))
						{
							con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
						}
						else
						{
							throw (new Exception("Connection lost"));
						}
					}
				}
				file.rightdate = DateAndTime.Now;
				file.rightexists = true;
			}
		}

		/// <summary>
		/// Gives the destination file the other side's node date, shifted by the destination's
		/// TimeDiff. If SetTime returns false, the node date is read back from the file and the
		/// same offset is added, so node dates keep one time frame. For example, a date of 12:00
		/// with a TimeDiff of one hour is written as 11:00.
		/// </summary>
		private void SyncTime(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
		{
			if (toleft)
			{
				if (destination.SetTime(ConvertPath(file.leftfullname, destination.DirectorySeperator), file.rightdate.Subtract(destination.TimeDiff())))
					file.leftdate = file.rightdate;
				else
					file.leftdate = destination.FileDetail(ConvertPath(file.leftfullname, destination.DirectorySeperator), "").FileDateTime.Add(destination.TimeDiff());
			}
			else
			{
				if (destination.SetTime(ConvertPath(file.rightfullname, destination.DirectorySeperator), file.leftdate.Subtract(destination.TimeDiff())))
					file.rightdate = file.leftdate;
				else
					file.rightdate = destination.FileDetail(ConvertPath(file.rightfullname, destination.DirectorySeperator), "").FileDateTime.Add(destination.TimeDiff());
			}
		}

		/// <summary>
		/// Node paths use backslashes; for example, "\a\b.txt" with separator "/" becomes
		/// "/a/b.txt".
		/// </summary>
		private string ConvertPath(string path, string seperator)
		{
			return path.Replace("\\", seperator);
		}

		/// <summary>
		/// Lines are collected in memory with CRLF endings and written only by SaveLog at the end
		/// of a run.
		/// </summary>
		private void AddToLog(string line)
		{
			_log = _log + line + "\r\n";
		}

		/// <summary>
		/// Places this run's log at the top of the task's log file. A task without a log file gets
		/// TaskID.log, or the first free name among TaskID(1).log, TaskID(2).log and so on. An
		/// existing log is rebuilt in a temp file: the new text, five blank lines, then old lines
		/// until the size reaches LogSize kilobytes, with 0 meaning no limit. The temp file then
		/// replaces the log.
		/// </summary>
		private void SaveLog()
		{
			FileInfo logfile;
			if (_task.LogFile == null)
			{
				logfile = GlobalMethods.GetFileInfo(_task.Info.TaskID + ".log");
				int i = 1;
				while (logfile.Exists)
				{
					logfile = GlobalMethods.GetFileInfo(_task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
					i = checked(i + 1);
				}
			}
			else
				logfile = new FileInfo(_task.LogFile);

			if (logfile.Exists)
			{
				FileInfo tfile;
				tfile = GlobalMethods.GetFileInfo(("temp" + _task.Info.TaskID + ".log"));
				int j = 1;
				while (tfile.Exists)
				{
					tfile = GlobalMethods.GetFileInfo(("temp" + _task.Info.TaskID + "(" + Conversions.ToString(j) + ").log"));
					j = checked(j + 1);
				}

				StreamWriter sw = new StreamWriter(tfile.FullName);
				sw.Write(_log);
				sw.WriteLine("");
				sw.WriteLine("");
				sw.WriteLine("");
				sw.WriteLine("");
				sw.WriteLine("");

				StreamReader sr = new StreamReader(logfile.FullName);
				string tmp = "";

				long size;
				long maxsize;
				size = _log.Length;
				maxsize = checked(GlobalMethods.LogSize * 1024L);
				// Size counts characters only, without line breaks, and the check comes before
				// each read, so the last line copied can take the total past the limit.
				while (!(tmp == null) & (size < maxsize | maxsize == 0L))
				{
					tmp = sr.ReadLine();
					if (tmp != null)
					{
						size = size + tmp.Length; 
					}
					sw.WriteLine(tmp);
				}
				sr.Close();
				sw.Close();

				// The old log is deleted first so that the temp file can be moved onto its name.
				logfile.Delete();
				tfile.Refresh();
				tfile.MoveTo(logfile.FullName);
				logfile = tfile;
			}
			else
			{
				DirectoryInfo dir;
				dir = logfile.Directory;
				// A new log file's folder is created first, since it may not exist yet.
				dir.Create();

				StreamWriter sw = new StreamWriter(logfile.FullName);
				sw.Write(_log);
				sw.Close();
			}

			// The chosen path is stored so later runs write to the same file.
			_task.LogFile = logfile.FullName;
		}

		/// <summary>
		/// Null notices are ignored; any other file is reported through StatusChange with the
		/// MakeVSS action.
		/// </summary>
		private void VSSCallback(FileInformation file)
		{
			if (file == null)
			{
				return;
			}
			StatusChange?.Invoke(file, ISyncNode.SyncAction.MakeVSS);
		}
	}
}
