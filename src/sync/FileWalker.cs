/*
 * Builds an in-memory tree of FileNode objects that mirrors a directory listing read through an
 * IConnection. The tree is filtered by the include and exclude path lists, and folders named after
 * the backupdir setting are left out. WalkTree opens the connection and lists the top level, then
 * goes depth first through recursivewalk, which adds children and rolls each folder's total size
 * and newest date up from its contents. If a listing comes back empty on a dropped connection,
 * Reconnect retries; if that fails, the cancel and error flags are set so remaining entries are
 * passed over. StatusChange reports each visited folder and the final outcome, and Root, Errors
 * and LostConnection are read afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
namespace sync
{
	public class FileWalker
	{
		private IConnection _connection;
		private FileNode _root;
		/// <summary>
		/// Sets how many passes Reconnect's loop makes. A success resets it to
		/// GlobalMethods.MaxReconnects, and exhaustion sets it to 0, so later calls fail at once
		/// without trying.
		/// </summary>
		private int _reconnects = 5;
		/// <summary>
		/// Set by Cancel or by a failed reconnect and cleared by WalkTree. Each entry condition
		/// checks it, so pending entries are skipped rather than the loops being broken out of.
		/// </summary>
		private bool _cancel;
		private bool _errors;
		private bool _reconnect;
		private bool _lostconnection;
		private List<string> _exclude;
		private List<string> _include;
		public delegate void StatusChangeEventHandler(string status);
		public event StatusChangeEventHandler StatusChange;

		public FileWalker(ref IConnection connection, bool reconnect, ref List<string> include, ref List<string> exclude)
		{
			_connection = connection;
			_reconnect = reconnect;
			_include = include;
			_exclude = exclude;
		}

		public void SetConnection(ref IConnection connection)
		{
			_connection = connection;
		}

		public void Cancel()
		{
			if (!_cancel)
				_cancel = true;
		}

		public bool LostConnection {
			get { return _lostconnection; }
		}

		/// <summary>
		/// Each pass succeeds at once if the connection is up. Otherwise it closes the connection,
		/// ignoring errors, waits, and calls Open; a failed Open falls through to the next pass.
		/// </summary>
		private bool Reconnect()
		{
			if (!_reconnect) {
				// no reconnection
				return false;
			}
			for (int x = 1; x <= _reconnects; x++) {
				if (_cancel) {
					return _connection.Connected;
				}
				if ((!_connection.Connected)) {
					// we have lost connection, try reconnect
					try {
						_connection.Close();
					} catch (Exception ex) {
					}
					// Sleeps in one-second steps so a Cancel during a ReconnectWait-second wait
					// takes effect within about a second.
					for (int y = 0; y < GlobalMethods.ReconnectWait & !_cancel; y++) {
						System.Threading.Thread.Sleep(1000);
					}
					if (_cancel) {
						return false;
					} else {
						// try to reconnect
						try {
							_connection.Open();
							_reconnects = GlobalMethods.MaxReconnects;
							return true;
						} catch (Exception ex) {
						}
					}
				} else {
					_reconnects = GlobalMethods.MaxReconnects;
					return true;
				}
			}
			// reconnection failed
			_reconnects = 0;
			_lostconnection = true;
			return false;
		}

		/// <summary>
		/// Returns true when the item should be left out. Paths get a leading separator, plus a
		/// trailing one for folders, and use backslashes so they prefix-compare with the list
		/// entries. The longest matching entry wins, and an exclude wins a tie because its check
		/// uses &gt;= after the includes. Example: with include \data\ and exclude \data\tmp\, the
		/// path \data\tmp\a.txt matches both, and the exclude (10 characters against 6) skips it.
		/// </summary>
		private bool skipItem(string path, bool isFolder)
		{
			if ((!path.StartsWith(_connection.DirectorySeperator))) {
                path = (_connection.DirectorySeperator + path);
			}
			if ((!path.EndsWith(_connection.DirectorySeperator) & isFolder))
                path = (path + _connection.DirectorySeperator);
			path = path.Replace(_connection.DirectorySeperator, @"\");
			string filter = "";
			bool skipfolder = false;
			bool isincluded = false;
			foreach ( string includeEntry in _include) {
				string include = includeEntry.Replace(_connection.DirectorySeperator, @"\");
				if (path.StartsWith(include)) {
					// An entry without a trailing backslash matches only that exact path, so \data
					// does not select \data2\x.
					if (include.EndsWith(@"\") | string.CompareOrdinal(include, path) == 0) {
						if (include.Length >= filter.Length) {
							filter = include;
							isincluded = true;
						}
					}
				} else if (include.StartsWith(path) & path.EndsWith(@"\")) {
					// A folder that is an ancestor of an include entry is still descended, so that
					// \data\ is walked when only \data\tmp\x\ is included.
					skipfolder = true;
				}
			}
			foreach ( string excludeEntry in _exclude) {
				string exclude = excludeEntry.Replace(_connection.DirectorySeperator, @"\");
				if (path.StartsWith(exclude) & (exclude.EndsWith(@"\") | string.CompareOrdinal(exclude, path) == 0) && exclude.Length >= filter.Length) {
					filter = exclude;
					isincluded = false;
				}
			}
			return !(isincluded | skipfolder);
			//returns false if include/exclude combination is such that we need to investigate the current directory further
		}

		public void WalkTree()
		{
			_cancel = false;
			_errors = false;
			_lostconnection = false;
			// Walks the tree and builds the memory picture
			try {
				// If Open throws, LostConnection is set before the exception propagates and no
				// tree is built.
				_connection.Open();
			} catch (Exception ex) {
				_lostconnection = true;
				throw ex;
            }
			//Top Level
			DirectoryInformation dir = _connection.DirectoryDetail(_connection.DirectorySeperator);
			// An empty listing from a dropped connection is fetched once more after reconnecting;
			// an empty folder on a live connection is just empty.
			if (dir.Count == 0 && !_connection.Connected) {
				if (Reconnect()) {
					dir = _connection.DirectoryDetail( _connection.DirectorySeperator);
				} else {
					_cancel = true;
					_errors = true;
				}
			}
			// The root node is created even when the folder does not exist or the walk was
			// cancelled.
			FileInformation self = dir.Self;
			_root = new FileNode(ref self);

			if ((dir.Exists & !_cancel)) {
				//Folders
				long filesize = 0;
				var date = default(DateTime);
				List<FileInformation> myFileInformationList = dir.GetDirectories();
				foreach ( FileInformation entry in myFileInformationList) {
					FileInformation info = entry;
					if (info.Exists & !_cancel & !(info.NameOnly.Equals(My.MySettingsProperty.Settings.backupdir)) & !(skipItem(info.FullName, true))) {
						DirectoryList subdir = _connection.ListDirectoryDetail(info.FullName);
						if (subdir.Count == 0 && !_connection.Connected) {
							if (Reconnect()) {
								subdir = _connection.ListDirectoryDetail(info.FullName);
							} else {
								_cancel = true;
								_errors = true;
							}
						}
						// The child is added and reported before its subtree is walked, so status
						// messages come parent first.
						FileNode child = _root.AddChild(ref info);
						if (StatusChange != null)
                            StatusChange(info.FullName);
						recursivewalk(ref subdir, ref child);
                        // A folder's size is its included files plus its child folders' totals;
                        // for example, a 100-byte file and a subfolder holding 250 bytes give 350.
                        filesize += child.filesize;
						if (DateTime.Compare(child.filedate, date) > 0)
							date = child.filedate;
					}
				}
				//Files
				myFileInformationList = dir.GetFiles("");
				foreach ( FileInformation entry in myFileInformationList) {
					FileInformation info = entry;
					if (info.Exists & !_cancel & !(skipItem(info.FullName, false))) {
                        filesize += info.Size;
						if (DateTime.Compare(info.FileDateTime, date) > 0)
							date = info.FileDateTime;
						_root.AddChild(ref info);
					}
				}
				_root.filesize = filesize;
				// Only a node whose date is still the default takes the newest date of its
				// contents, or the current time if nothing was included.
				if (DateTime.Compare(_root.filedate, default(DateTime)) == 0) {
					if (DateTime.Compare(date, default(DateTime)) == 0)
						_root.filedate = DateTime.Now;
					else
						_root.filedate = date;
				}
			}
			// Close errors are ignored so the final status is still raised.
			try {
				_connection.Close();
			} catch (Exception ex) {
			}
			if (_cancel) {
				if (StatusChange != null)
					StatusChange("Analysis Cancelled");
			} else {
				if (StatusChange != null)
					StatusChange("Analysis Complete");
			}
		}

		/// <summary>
		/// Does the same work as the top level of WalkTree for one listing, and writes the size and
		/// date onto the node that is passed in.
		/// </summary>
		private void recursivewalk(ref DirectoryList dir, ref FileNode root)
		{
			long size = 0;
			var date = default(DateTime);
			//Folders
			List<FileInformation> myFileInformationList = dir.GetDirectories();
			foreach ( FileInformation entry in myFileInformationList) {
				FileInformation info = entry;
				if (info.Exists & !_cancel & !(info.NameOnly.Equals(My.MySettingsProperty.Settings.backupdir)) & !(skipItem(info.FullName, true))) {
					DirectoryList subdir = _connection.ListDirectoryDetail(info.FullName);
					if (subdir.Count == 0 && !_connection.Connected) {
						if (Reconnect()) {
							subdir = _connection.ListDirectoryDetail(info.FullName);
						} else {
							_cancel = true;
							_errors = true;
						}
					}
					FileNode child = root.AddChild(ref info);
					if (StatusChange != null)
                        StatusChange(info.FullName);
					recursivewalk(ref subdir, ref child);
					size += child.filesize;
					if (DateTime.Compare(child.filedate, date) > 0)
						date = child.filedate;
				}
			}
			//Files
			myFileInformationList = dir.GetFiles("");
			foreach ( FileInformation entry in myFileInformationList) {
				FileInformation info = entry;
				if (info.Exists & !_cancel & !(skipItem(info.FullName, false))) {
					size += info.Size;
					if (DateTime.Compare(info.FileDateTime, date) > 0)
						date = info.FileDateTime;
					root.AddChild(ref info);
				}
			}
			// Written even after cancellation, so a cancelled walk leaves partial totals.
			root.filesize = size;
			if (DateTime.Compare(root.filedate, default(DateTime)) == 0) {
				if (DateTime.Compare(date, default(DateTime)) == 0)
					root.filedate = DateTime.Now;
				else
					root.filedate = date;
			}
		}

		public FileNode Root {
			get { return _root; }
		}

		public bool Errors {
			get { return _errors; }
		}
	}
}
