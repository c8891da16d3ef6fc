namespace sync
{
	using System;
using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	/// <summary>
	/// Like Analyse, but only the sources are listed over a connection. The destination side is
	/// rebuilt from the previous run's tree, using only nodes marked as existing on the right.
	/// </summary>
	public class BackupAnalyse
	{
		// Public Members
		//=========================================================
		public bool Cancelled {get { return _cancel; }}
		public bool LostConnection {get { return _lostconnection; }}
		
		
		
		// Sub new
		
		public BackupAnalyse(ref Task task)
		{
			_task = task;
		}
		
		
		
		
		
		public void Dispose()
		{
			
		}
		
		// Cancel
		//=========================================================
		public void Cancel()
		{
			if (!_cancel)
			{
				_cancel = true;
				// Only the source walker can be cancelled; rebuilding the destination from the
				// previous tree does not check the flag.
				if (_leftwalker != null)
				_leftwalker.Cancel();
			}
		}
		
		
		
		// Analyse
		//=========================================================
		private bool AnalyseSingle() 
		{
			
		    _cancel = false;
		    _error = false;
		    _lostconnection = false;
		    try
		    {
				IConnection conn1 = _task[0].GetConnection();
				ConnectionInfo info = _task[0];
				List<string> include = info.Include;
				List<string> exclude = info.Exclude;
		
				_leftwalker = new FileWalker(ref conn1, _task.AdvancedOptions.Reconnect, ref include, ref exclude);		// Create new FileWalker objects for the source folders
				info.Exclude = exclude;
				info.Include = include;
				
		    } 
		    catch (System.Exception excep)
		    {
				_leftwalker = null;
				
				return false;
		    }
		
		    
		    // Get source and destinatio folder listings into two TreeNode objects
		    WalkLeft();
		
		    if (_error) {
		
				_leftwalker = null;
			
				return false;
		    }
		    
		    FileNode rightroot;
			// Any exception while rebuilding the destination ends the analysis with false, the
			// same as a failed listing.
			try 
			{
			// walk right but use existing tree and dont go into folders with source file/folder
					rightroot = WalkRight();
			}
			catch (System.Exception excep)
			{
				_leftwalker = null;

				return false;
			}
		
		    TreeMerger merger = new TreeMerger();
		    
		    SyncNode leftnode = null;
		    if (!_cancel)
		    { // merge the file trees
				
				FileNode leftroot = _leftwalker.Root;
				SyncNode lastsync = _task.Tree;
				leftnode = merger.Merge(ref leftroot, ref rightroot , ref lastsync, _task.CaseSensitive);	// lastsync is the tree of the folder pair in the last syncronisation
				_task.Tree = lastsync;
		    }
		    
		    
		    _leftwalker = null;
			merger = null;
			
		    if (!_cancel) {
				
				 if (_task.Tree != null)
				_task.Tree.Dispose();
				_task.Tree = leftnode;
				SyncNode tree = _task.Tree;
				_task.Method.SetDefault(ref tree, _task.ExcludeFilter);	// set the default action (copy or delete)
				_task.Tree = tree;
			}
			
			
	    return true;
	}
		public bool Analyse() 
		{
		 
		    if (_task.SourceCount == 1)
		    {
				// analyse only the first folder pair
				return AnalyseSingle();
		    }
		    
		    
		    _cancel = false;
		    _error = false;
		    _lostconnection = false;
		    int i = 0;
		    SyncNode root = new SyncNode();
		    
		    while ((i < _task.SourceCount) & (!_cancel))
		    {
						// for each source folder
						
						string subfolder = "(" + i.ToString() + ") " + _task[i].FolderName;	// subfolder name = folder name prefixed with (index of folder) eg. "(0)My Documents"
						
						try
						{
							IConnection conn = _task[i].GetConnection();
							ConnectionInfo info = _task[i];
							List<string> include = info.Include;
							List<string> exclude = info.Exclude;
		
							_leftwalker = new FileWalker(ref conn, _task.AdvancedOptions.Reconnect, ref include, ref exclude);		// Create new FileWalker objects for the source folders
							info.Exclude = exclude;
							info.Include = include;
							
						    } catch (System.Exception excep)
						    {
								_leftwalker = null;
								return false;
						    }
		
						    
						    // Get source and destinatio folder listings into two TreeNode objects
						    WalkLeft();
						
						    if (_error) {
						
								_leftwalker = null;
									return false;
						    }
						    
						    FileNode rightroot;
							try
							{
							// walk right but use existing tree and dont go into folders with source file/folder
									rightroot = WalkRight(subfolder);
							}
							catch (System.Exception excep)
							{
								_leftwalker = null;

								return false;
							}
						
						    TreeMerger merger = new TreeMerger();
						    
							if (!_cancel)
						    { // merge the file trees
								
								SyncNode rightnode = null;
								if (_task.Tree != null && _task.Tree.childfolders != null)
								{
									// This is the previous subtree for this source, found by the
									// same "(i) FolderName" key that WalkRight uses.
									rightnode = (SyncNode)_task.Tree.childfolders[subfolder];
								}
								FileNode leftroot = _leftwalker.Root;
								SyncNode folder = merger.Merge(ref leftroot, ref rightroot, ref rightnode, _task.CaseSensitive);	// lastsync is the tree of the folder pair in the last syncronisation
								folder.displayname = subfolder;
								_task.Method.SetDefault(ref folder, _task.ExcludeFilter);	// set the default action (copy or delete)
								root.AddChild(ref folder);	// the treenode of each folder analysis is added as a child of the treenode root
								
								
							}
							
							_leftwalker = null;
							merger = null;

					
					i++;
	   }
		    
	   if (!_cancel)
	   {
			if(_task.Tree != null)
			_task.Tree.Dispose();
			
			_task.Method.SetRootDefault(ref root);	// set the default action (copy or delete) for the root node only
			_task.Tree = root;
	   }
   		// Also returns true after a cancel; callers check Cancelled to tell the two apart.
   		return true;
   	}
   	
   	
   	/// <summary>
   	/// An empty subfolder means the single-source case, so the whole previous tree is used;
   	/// otherwise the child saved under that subfolder name is used. With no previous tree the
   	/// destination is treated as empty.
   	/// </summary>
   	private FileNode WalkRight(string subfolder = "")
		{
			if (_task.Tree == null)
			{
				return new FileNode();
			}
			
			SyncNode tnode;
			
			if (subfolder == "")
			{
				tnode = _task.Tree;
			} else {
				tnode = (SyncNode)_task.Tree.childfolders[subfolder];
			}
			if (tnode == null)
			{
				return new FileNode();
			}
			FileNode root = new FileNode(ref tnode);
			
			long len = 0;
			// for each node in tnode
			
			if(tnode.rightexists)
			{
			foreach(SyncNode item in tnode.childfolders)
			{
				// folders first
				SyncNode snode = item;
				if(snode.rightexists)
				{
					FileNode folder = root.AddChild(ref snode);
					recursivewalk(ref snode, ref folder);
					len += snode.get_rightfilesize(false);
				}
			}
			
			foreach(SyncNode item in tnode.childfiles)
			{
				// then files
				SyncNode snode = item;
				if(snode.rightexists)
				{
					FileNode file = root.AddChild(ref snode);
					len += snode.get_rightfilesize(false);
				}
			}
			}
			// The size is the sum of the stored destination sizes of the children that exist
			// there. For example, files of 10 and 20 plus a folder recorded at 5 give 35.
			root.filesize = len;
			return root;
		}
		
		/// <summary>
		/// Adds the nodes of dir that exist on the destination to root, depth first, and sets
		/// root's size from their stored sizes.
		/// </summary>
		private void recursivewalk(ref SyncNode dir, ref FileNode root)
		{
			long len = 0;
			// for each node in tnode
			if(dir.rightexists)
			{
			foreach(SyncNode item in dir.childfolders)
			{
				// folders first
				SyncNode snode = item;
				
				if(snode.rightexists)
				{
					// add folder to tree
					FileNode folder = root.AddChild(ref snode);
					
					// recursive walk down the folder
					recursivewalk(ref snode, ref folder);
					len += snode.get_rightfilesize(false);
				}
			}
			
			foreach(SyncNode item in dir.childfiles)
			{
				// then files
				SyncNode snode = item;
				
				if(snode.rightexists)
				{
					// add file to tree
					FileNode file = root.AddChild(ref snode);
					len += snode.get_rightfilesize(false);
				}
			}
			}
			root.filesize = len;
		}
		
		
		
		
   	
   	// Private Members
		//=========================================================
		private Task _task;
		private bool _cancel;
		private bool _error;
		private bool _lostconnection;
		
		private void WalkLeft()
    		{
				try
				{
					_leftwalker.WalkTree();
						
					if(_leftwalker.Errors)
					_error = true;
					if(_leftwalker.LostConnection)
					_lostconnection = true;
				}
				catch (ConnectionException ex) {

					_lostconnection = true;
					_error = true;
				} catch (Exception ex) {

					_error = true;
				}
    		}

    	
    	
    	
    		//===============delegate
    		
		public delegate void LeftStatusChangeEventHandler (string status);
		
		
		public event LeftStatusChangeEventHandler LeftStatusChange;
		
		
		private FileWalker _leftwalker
		{
			get{return __leftwalker;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				 // The old walker is unhooked first, so a discarded walker no longer forwards
				 // status; assigning null only unhooks.
				 if (__leftwalker != null)
					__leftwalker.StatusChange -= LeftChange;
				__leftwalker = value;
				//update detail status message
				FileWalker.StatusChangeEventHandler evnt = new FileWalker.StatusChangeEventHandler(LeftChange);
				if (__leftwalker != null)
					__leftwalker.StatusChange += evnt;
			}
		}

      
		[AccessedThroughProperty("_leftwalker")]
		private FileWalker __leftwalker;

		
		
		void LeftChange(string status)
		{
			// Copying the delegate means an unsubscribe between the check and the call cannot lead
			// to calling null.
			var handler = LeftStatusChange;
			if (handler != null)
			{
			   handler(status); 
			}
		}
		
	
		

		
		
	}
	
}
