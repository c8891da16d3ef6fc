namespace sync
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Like BackupAnalyse, for a restore: the backup is the left side, rebuilt from the task's tree
	/// (its right side is what the backup holds; for an incremental backup only what the chosen
	/// backup's state lists), and the sources are walked as the right side. With several sources
	/// each one is a root child named "(i) FolderName". What the backup holds and the source lacks
	/// or has otherwise is restored, in the direction the restorer of the task's method acts on
	/// (MoveLeft and DeleteLeft for incremental backups, MoveRight and DeleteRight for the
	/// others); what only the source has is left alone.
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
				tree = AnalyseSource(0, backup, _state);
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
					SyncNode folder = AnalyseSource(i, previous, _state == null ? null : _state.GetFolder(subfolder));
					if (folder == null)
						return false;
					folder.displayname = subfolder;
					tree.AddChild(ref folder);
				}
				if (!_cancel)
					SetDefault(tree);
			}
			if (!_cancel)
				_task.Tree = tree;
			return true;
		}

		private SyncNode AnalyseSource(int index, SyncNode backup, BackupState state)
		{
			FileNode left = backup == null ? new FileNode() : new FileNode(ref backup);
			if (backup != null && backup.rightexists)
				AddBackedUp(backup, left, state);
			try
			{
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
		/// Adds to folder what the backup holds beneath node, depth first; with a state, only what
		/// the state lists.
		/// </summary>
		private void AddBackedUp(SyncNode node, FileNode folder, BackupState state)
		{
			long size = 0;
			foreach (ISyncNode item in node.childfolders)
			{
				SyncNode child = (SyncNode)item;
				BackupState childstate = state == null ? null : state.GetFolder(child.leftfilename);
				if (child.rightexists && (state == null || childstate != null))
				{
					FileNode childfolder = folder.AddChild(ref child);
					AddBackedUp(child, childfolder, childstate);
					size += childfolder.filesize;
				}
			}
			foreach (ISyncNode item in node.childfiles)
			{
				SyncNode child = (SyncNode)item;
				if (child.rightexists && (state == null || state.GetFile(child.leftfilename) != null))
				{
					folder.AddChild(ref child);
					size += child.get_rightfilesize(false);
				}
			}
			folder.filesize = size;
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
			ISyncNode.SyncState restore = Incremental ? ISyncNode.SyncState.MoveLeft : ISyncNode.SyncState.MoveRight;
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
				node.DefaultState = same && !Incremental ? ISyncNode.SyncState.Equal : restore;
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
				node.DefaultState = restore;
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
