namespace sync
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Like BackupAnalyse, for a restore: the backup is the left side, rebuilt from the task's tree
	/// (its right side is what the backup holds) or, for an incremental backup, from the chosen
	/// backup's state, each file as the archive its index names holds it; the sources are walked
	/// as the right side. With several sources
	/// each one is a root child named "(i) FolderName". What the backup holds and the source lacks
	/// or has otherwise is restored (MoveRight, as the restore page shows and sets it; the
	/// incremental restorer is handed MoveLeft and DeleteLeft instead, see ForIncrementalRestore);
	/// what only the source has is left alone.
	/// </summary>
	public class RestoreAnalyse
	{
		public bool Cancelled { get { return _cancel; } }
		public bool LostConnection { get { return _lostconnection; } }

		public RestoreAnalyse(ref Task task, ref BackupState state)
		{
			_task = task;
			_state = state;
		}

		public void Dispose()
		{
		}

		public void Cancel()
		{
			if (!_cancel)
			{
				_cancel = true;
				if (_rightwalker != null)
					_rightwalker.Cancel();
			}
		}

		/// <summary>
		/// Returns false when a source can't be listed.
		/// </summary>
		public bool Analyse()
		{
			_cancel = false;
			_error = false;
			_lostconnection = false;
			SyncNode backup = _task.Tree;
			SyncNode tree;
			if (_task.SourceCount == 1)
			{
				tree = AnalyseSource(0, backup, _state, "");
				if (tree == null)
					return false;
			}
			else
			{
				tree = new SyncNode();
				for (int i = 0; i < _task.SourceCount && !_cancel; i++)
				{
					string subfolder = "(" + i.ToString() + ") " + _task[i].FolderName;
					SyncNode previous = backup == null ? null : (SyncNode)backup.childfolders[subfolder];
					SyncNode folder = AnalyseSource(i, previous, _state == null ? null : _state.GetFolder(subfolder), subfolder);
					if (folder == null)
						return false;
					folder.displayname = subfolder;
					tree.AddChild(ref folder);
				}
				if (!_cancel)
					SetDefault(tree);
			}
			CloseArchives();
			if (!_cancel)
				_task.Tree = tree;
			return true;
		}

		private SyncNode AnalyseSource(int index, SyncNode backup, BackupState state, string subroot)
		{
			FileNode left = backup == null || _state != null ? new FileNode() : new FileNode(ref backup);
			if (_state == null && backup != null && backup.rightexists)
				AddBackedUp(backup, left);
			try
			{
				if (state != null)
					AddFromArchives(state, left, subroot, "/");
				IConnection connection = _task[index].GetConnection();
				ConnectionInfo info = _task[index];
				List<string> include = info.Include;
				List<string> exclude = info.Exclude;
				_rightwalker = new FileWalker(ref connection, _task.AdvancedOptions.Reconnect, ref include, ref exclude);
				_rightwalker.WalkTree();
				if (_rightwalker.Errors)
					_error = true;
				if (_rightwalker.LostConnection)
					_lostconnection = true;
			}
			catch (ConnectionException)
			{
				_lostconnection = true;
				_error = true;
			}
			catch (Exception)
			{
				_error = true;
			}
			if (_error)
			{
				_rightwalker = null;
				CloseArchives();
				return null;
			}
			FileNode right = _rightwalker.Root;
			_rightwalker = null;
			SyncNode previous = null;
			SyncNode node = new TreeMerger().Merge(ref left, ref right, ref previous, _task.CaseSensitive);
			if (!_cancel)
				SetDefault(node);
			return node;
		}

		/// <summary>
		/// Adds to folder what the backup holds beneath node, depth first.
		/// </summary>
		private void AddBackedUp(SyncNode node, FileNode folder)
		{
			long size = 0;
			foreach (ISyncNode item in node.childfolders)
			{
				SyncNode child = (SyncNode)item;
				if (child.rightexists)
				{
					FileNode childfolder = folder.AddChild(ref child);
					AddBackedUp(child, childfolder);
					size += childfolder.filesize;
				}
			}
			foreach (ISyncNode item in node.childfiles)
			{
				SyncNode child = (SyncNode)item;
				if (child.rightexists)
				{
					folder.AddChild(ref child);
					size += child.get_rightfilesize(false);
				}
			}
			folder.filesize = size;
		}

		/// <summary>
		/// Adds to folder what the chosen incremental backup holds beneath path, depth first: every
		/// folder and file its state lists, each file with the size and date of its copy in the
		/// archive of the index the state gives it (the archive is rooted at the source's
		/// subfolder, as IncrementalRestore reads it). A folder takes the newest date beneath it, as
		/// FileWalker gives it.
		/// </summary>
		private void AddFromArchives(BackupState state, FileNode folder, string subroot, string path)
		{
			long size = 0;
			foreach (BackupState child in state.Folders)
			{
				IConnection archive = Archive(child.Index, subroot);
				FileInformation info = new FileInformation(path + child.Name, FileInformation.DirectoryEntryTypes.Directory, 0, new DateTime(), true, System.IO.FileAttributes.Directory, ref archive);
				FileNode childfolder = folder.AddChild(ref info);
				AddFromArchives(child, childfolder, subroot, path + child.Name + "/");
				size += childfolder.filesize;
				if (childfolder.filedate > folder.filedate)
					folder.filedate = childfolder.filedate;
			}
			foreach (BackupState child in state.Files)
			{
				FileInformation info = Archive(child.Index, subroot).FileDetail(path + child.Name);
				if (info.Exists)
				{
					folder.AddChild(ref info);
					size += info.Size;
					if (info.FileDateTime > folder.filedate)
						folder.filedate = info.FileDateTime;
				}
			}
			folder.Sort(_task.CaseSensitive);
			folder.filesize = size;
		}

		/// <summary>The archive of the backup with that index, opened once for the analysis.</summary>
		private IConnection Archive(int index, string subroot)
		{
			ZipConnection archive;
			if (!_archives.TryGetValue(index, out archive))
			{
				ConnectionInfo target = _task.Target;
				archive = new ZipConnection(((PreviousBackupInfo)_task.Info.Tag).GetBackupItem(index).filename, "/", target.Username, target.Password, target.Root);
				archive.Open();
				_archives[index] = archive;
			}
			archive.Root = archive.DirectorySeperator + subroot;
			return archive;
		}

		private void CloseArchives()
		{
			foreach (ZipConnection archive in _archives.Values)
				archive.Close();
			_archives.Clear();
		}

		private bool Incremental
		{
			get { return _task.MethodType == TaskInfo.TaskMethod.BackupIncremental; }
		}

		/// <summary>
		/// The restore action of node and everything beneath it. An incremental restore takes
		/// every file of the chosen backup; the others leave out what is already the same.
		/// </summary>
		private void SetDefault(SyncNode node)
		{
			if (!node.leftexists)
			{
				foreach (ISyncNode child in node.childfolders)
					SetDefault((SyncNode)child);
				foreach (ISyncNode child in node.childfiles)
					SetDefault((SyncNode)child);
				node.DefaultState = node.rightexists ? ISyncNode.SyncState.Skip : ISyncNode.SyncState.Equal;
				return;
			}
			if (!node.IsFolder)
			{
				bool same = node.rightexists && node[false] == node.get_rightfilesize(false) && Math.Abs(node.leftdate.Subtract(node.rightdate).TotalMinutes) <= 1.0;
				node.DefaultState = same && !Incremental ? ISyncNode.SyncState.Equal : ISyncNode.SyncState.MoveRight;
				return;
			}
			int all = node.childfiles.Count + node.childfolders.Count;
			int equal = 0;
			int skip = 0;
			foreach (ISyncNode child in node.childfolders)
				SetDefault((SyncNode)child);
			foreach (ISyncNode child in node.childfiles)
				SetDefault((SyncNode)child);
			foreach (ISyncNode child in node.childfolders)
				Count(((SyncNode)child).DefaultState, ref equal, ref skip);
			foreach (ISyncNode child in node.childfiles)
				Count(((SyncNode)child).DefaultState, ref equal, ref skip);
			if (node.rightexists && equal == all)
				node.DefaultState = ISyncNode.SyncState.Equal;
			else if (node.rightexists && equal + skip == all)
				node.DefaultState = ISyncNode.SyncState.Skip;
			else
				node.DefaultState = ISyncNode.SyncState.MoveRight;
		}

		/// <summary>
		/// The incremental restorer restores MoveLeft and deletes DeleteLeft from the target: the
		/// page's MoveRight and DeleteRight of node and everything beneath it are handed over so.
		/// </summary>
		public static void ForIncrementalRestore(SyncNode node)
		{
			foreach (ISyncNode child in node.childfolders)
				ForIncrementalRestore((SyncNode)child);
			foreach (ISyncNode child in node.childfiles)
				ForIncrementalRestore((SyncNode)child);
			if (node.action == ISyncNode.SyncAction.MoveRight)
				node[false, false, false] = ISyncNode.SyncState.MoveLeft;
			else if (node.action == ISyncNode.SyncAction.DeleteRight)
				node[false, false, false] = ISyncNode.SyncState.DeleteLeft;
		}

		private static void Count(ISyncNode.SyncState state, ref int equal, ref int skip)
		{
			if (state == ISyncNode.SyncState.Equal)
				equal++;
			else if (state == ISyncNode.SyncState.Skip)
				skip++;
		}

		private Task _task;
		private BackupState _state;
		private readonly Dictionary<int, ZipConnection> _archives = new Dictionary<int, ZipConnection>();
		private bool _cancel;
		private bool _error;
		private bool _lostconnection;

		public delegate void LeftStatusChangeEventHandler(string status);
		public event LeftStatusChangeEventHandler LeftStatusChange;

		private FileWalker _rightwalker
		{
			get { return __rightwalker; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (__rightwalker != null)
					__rightwalker.StatusChange -= WalkerChange;
				__rightwalker = value;
				if (__rightwalker != null)
					__rightwalker.StatusChange += WalkerChange;
			}
		}

		[AccessedThroughProperty("_rightwalker")]
		private FileWalker __rightwalker;

		private void WalkerChange(string status)
		{
			var handler = LeftStatusChange;
			if (handler != null)
				handler(status);
		}
	}
}
