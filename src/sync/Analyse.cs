/*
 * Builds the comparison tree for a sync task by listing each source folder and the target folder
 * at the same time, then merging the two listings with the tree saved from the last run. db
 * handles tasks with several sources and hands single-source tasks to AnalyseSingle. Both create
 * one FileWalker per side, run walkleft and walkright on two background threads, join them, and
 * pass the merged SyncNode to the task's Method to set default actions. The walker threads report
 * problems through the shared _error and _lostconnection flags. Cancel stops both walkers through
 * _cancel, and each walker's status messages are forwarded through LeftStatusChange and
 * RightStatusChange.
 */
namespace sync
{
	using System;
using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using System.Threading;
	public class Analyse
	{
		// Public Members
		//=========================================================
		public bool Cancelled {get { return _cancel; }}
		/// <summary>
		/// Set when either walker reports a lost connection or throws ConnectionException; it is
		/// reset when each analysis starts.
		/// </summary>
		public bool LostConnection {get { return _lostconnection; }}
		
		
		
		
		// Sub new
		
		public Analyse(ref Task task)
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
			// The guard signals the walkers only once; because each analysis clears _cancel when
			// it starts, a Cancel made before db runs has no effect.
			if (!_cancel)
			{
				_cancel = true;
				if (_leftwalker != null)
				_leftwalker.Cancel();
				if(_rightwalker != null)
				_rightwalker.Cancel();
			}
		}
		
		// Analyse
		//=========================================================
		private bool AnalyseSingle() 
		{
			
		     // Clears the flags so a cancel or error left over from a previous run does not stop
		     // this one.
		     _cancel = false;
		    _error = false;
		    _lostconnection = false;
		    try
		    {
				IConnection conn1 = _task[0].GetConnection();
				ConnectionInfo info = _task[0];
				List<string> include = info.Include;
				List<string> exclude = info.Exclude;
		
				// FileWalker takes the include and exclude lists by ref and may replace them, so
				// the lists are written back to the connection info afterwards.
				_leftwalker = new FileWalker(ref conn1, _task.AdvancedOptions.Reconnect, ref include, ref exclude);		// Create new FileWalker objects for the source folders
				info.Exclude = exclude;
				info.Include = include;
				
		    } 
		    catch (System.Exception excep)
		    {
				_leftwalker = null;
				
				// The exception is discarded and _error is not set, so callers see only the false
				// result.
				return false;
		    }
		
		    try
		    {
				IConnection conn2 = _task.Target.GetConnection();
				// The target walker is filtered with the first source's include and exclude lists,
				// and any changes the walker makes to them are stored back into that source.
				ConnectionInfo info = _task[0];
				List<string> include = info.Include;
				List<string> exclude = info.Exclude;
				
				
				_rightwalker = new FileWalker(ref conn2, _task.AdvancedOptions.Reconnect, ref include, ref exclude);		// Create a new FileWalker object for the destination folder
				info.Exclude = exclude;
				info.Include = include;
		 	          
		    }
		    catch (System.Exception excep)
		    {
				
				// Setting the properties to null also detaches LeftChange and RightChange from the
				// old walkers through the property setters.
				_leftwalker = null;
				_rightwalker = null;
				
				return false;
		    }
		    
		    // Get source and destinatio folder listings into two TreeNode objects
		    _leftthrd =  new Thread(new ThreadStart(walkleft));	// new thread for each folder
		    _rightthrd = new Thread(new ThreadStart(walkright));	// new thread for each folder
		    _leftthrd.IsBackground = true;
		    _rightthrd.IsBackground = true;
		    _leftthrd.Priority = Thread.CurrentThread.Priority;
		    _rightthrd.Priority = Thread.CurrentThread.Priority;
		    _leftthrd.Start();
		    _rightthrd.Start();
		    // Both joins must finish before _error is read, because either thread can set it.
		    _leftthrd.Join();
		    _rightthrd.Join();
		
		    // An error on either side abandons the run and leaves _task.Tree as it was.
		    if (_error) {
		
				_leftwalker = null;
				_rightwalker = null;
				_leftthrd = null;
				_rightthrd = null;
				
				return false;
		    }
		
		    TreeMerger merger = new TreeMerger();
		    
		    SyncNode leftnode = null;
		    if (!_cancel)
		    {
				
				// merge the file trees
				FileNode leftroot = _leftwalker.Root;
				FileNode rightroot = _rightwalker.Root;
				SyncNode lastsync = _task.Tree;
				// Merge takes the previous tree by ref and may replace it, so the result is stored
				// back in _task.Tree before that tree is disposed below.
				leftnode = merger.Merge(ref leftroot, ref rightroot, ref lastsync, _task.CaseSensitive);	// lastsync is the tree of the folder pair in the last syncronisation
				_task.Tree = lastsync;
		    }
		    
		    
		    _leftwalker = null;
			_rightwalker = null;
			_leftthrd = null;
			_rightthrd = null;
		  merger = null;
			
		    if (!_cancel)
		    {
				// The old tree is disposed only when the run was not cancelled, so a cancelled run
				// keeps the last analysis.
				if (_task.Tree != null)
				_task.Tree.Dispose();
				_task.Tree = leftnode;
				SyncNode tree = _task.Tree;
				_task.Method.SetDefault(ref tree, _task.ExcludeFilter);	// set the default action (copy or delete)
				_task.Tree = tree;
		    }
			
			
   		// Returns true for cancelled runs as well; callers must check Cancelled to tell the two
   		// apart.
   		return true;
   	}
		
		
		
		
		public bool db()
		{
			// Both dates start at the smallest DateTime, so the first walker root date replaces
			// them.
			DateTime leftdate=new DateTime(),rightdate=new DateTime();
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
		    long leftsize = 0;
		    long rightsize = 0;
		    
		    // The loop stops at the next source once Cancel is called, and the remaining sources
		    // are skipped.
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
		
						    try
						    {
								IConnection conn = _task.Target.GetConnection();
								// Each source maps to its own folder under the target, for example
								// index 1 with folder name "Photos" gives "(1) Photos".
								conn.Root +=  conn.DirectorySeperator + subfolder;
								ConnectionInfo info = _task[i];
								List<string> include = info.Include;
								List<string> exclude = info.Exclude;
				
								_rightwalker = new FileWalker(ref conn, _task.AdvancedOptions.Reconnect, ref include, ref exclude);		// Create a new FileWalker object for the destination folder
								info.Exclude = exclude;
								info.Include = include;
						 	          
						    }
						    catch (System.Exception excep)
						    {
								
								_leftwalker = null;
								_rightwalker = null;
								
								return false;
						    }
						    
						    // Get source and destinatio folder listings into two TreeNode objects
						    _leftthrd =  new Thread(new ThreadStart(walkleft));	// new thread for each folder
						    _rightthrd = new Thread(new ThreadStart(walkright));	// new thread for each folder
						    _leftthrd.IsBackground = true;
						    _rightthrd.IsBackground = true;
						    _leftthrd.Priority = Thread.CurrentThread.Priority;
						    _rightthrd.Priority = Thread.CurrentThread.Priority;
						    _leftthrd.Start();
						    _rightthrd.Start();
						    _leftthrd.Join();
						    _rightthrd.Join();
						
						    if (_error) {
						
								_leftwalker = null;
								_rightwalker = null;
								_leftthrd = null;
								_rightthrd = null;
								
								return false;
						    }
						
						    TreeMerger merger = new TreeMerger();
						    
							if (!_cancel)
						    { // merge the file trees
								
								SyncNode leftnode = null;
								// The previous tree for this source is found by its subfolder name
								// among the last run's child folders; it stays null on a first
								// run.
								if (_task.Tree != null && _task.Tree.childfolders != null)
								{
									leftnode = (SyncNode)_task.Tree.childfolders[subfolder];
								}
								FileNode leftroot = _leftwalker.Root;
								FileNode rightroot = _rightwalker.Root;
								SyncNode folder = merger.Merge(ref leftroot, ref rightroot, ref leftnode, _task.CaseSensitive);	// lastsync is the tree of the folder pair in the last syncronisation
								folder.displayname = subfolder;
								_task.Method.SetDefault(ref folder, _task.ExcludeFilter);	// set the default action (copy or delete)
								root.AddChild(ref folder);	// the treenode of each folder analysis is added as a child of the treenode root
								
								// Sizes are summed across sources for the root, for example
								// sources of 10 and 5 bytes give a leftsize of 15.
								leftsize = leftsize + _leftwalker.Root.filesize;
								rightsize = rightsize + _rightwalker.Root.filesize;
								// Keeps the newest root date seen on each side.
								if((DateTime.Compare(_leftwalker.Root.filedate, leftdate)>0))
									leftdate = _leftwalker.Root.filedate;
								if((DateTime.Compare(_rightwalker.Root.filedate, rightdate)>0))
									rightdate = _rightwalker.Root.filedate;
								
							}
							
							
							// Clearing the walkers before the next pair detaches their status
							// handlers, so only the current pair's messages are forwarded.
							_leftwalker = null;
							_rightwalker = null;
							_leftthrd = null;
							_rightthrd = null;
						    merger = null;

					
					i++;
	   }
		    
	   if (!_cancel)
	   {
			// Totals are stored on the root only when the run was not cancelled.
			root[false] = leftsize;
			root.set_rightfilesize(false, rightsize);
			root.leftdate = leftdate;
			root.rightdate = rightdate;
			if(_task.Tree != null)
			_task.Tree.Dispose();
			
			// Only the root needs this call because each child already had SetDefault applied
			// inside the loop.
			_task.Method.SetRootDefault(ref root);	// set the default action (copy or delete) for the root node only
			_task.Tree = root;
	   }
   		return true;
   	}
   	
   	// Private Members
		//=========================================================
		private Thread _leftthrd;
		private Thread _rightthrd;
		private Task _task;
		private bool _cancel;
		private bool _error;
		private bool _lostconnection;
		
		/// <summary>
		/// Runs on a background thread and catches every exception so none escapes the thread; a
		/// ConnectionException sets both the lost-connection and the error flag.
		/// </summary>
		private void walkleft()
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

		/// <summary>
		/// Mirror of walkleft for the target walker; it writes the same shared flags, so either
		/// side can fail the run.
		/// </summary>
		private void walkright()
    		{
				try
				{
					_rightwalker.WalkTree();
					if(_rightwalker.Errors)
					_error = true;
					if(_rightwalker.LostConnection)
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
		public delegate void RightStatusChangeEventHandler (string status);
		
		public event LeftStatusChangeEventHandler LeftStatusChange;
		public event RightStatusChangeEventHandler RightStatusChange;
		
		/// <summary>
		/// The setter is synchronized and moves LeftChange from the old walker to the new one, so
		/// only the current walker's events are forwarded; assigning null just detaches the
		/// handler.
		/// </summary>
		private FileWalker _leftwalker
		{
			get{return __leftwalker;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				 if (__leftwalker != null)
					__leftwalker.StatusChange -= LeftChange;
				__leftwalker = value;
				//update detail status message
				FileWalker.StatusChangeEventHandler evnt = new FileWalker.StatusChangeEventHandler(LeftChange);
				if (__leftwalker != null)
					__leftwalker.StatusChange += evnt;
			}
		}

		/// <summary>
		/// Same handler swap as _leftwalker, using RightChange.
		/// </summary>
		private FileWalker _rightwalker
		{
			get{return __rightwalker;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (__rightwalker != null)
					__rightwalker.StatusChange -= RightChange;
				__rightwalker = value;
				FileWalker.StatusChangeEventHandler evnt = new FileWalker.StatusChangeEventHandler(RightChange);
				//update detail status message
				if (__rightwalker != null)
					__rightwalker.StatusChange += evnt;
			}
		}

		[AccessedThroughProperty("_leftwalker")]
		private FileWalker __leftwalker;

		[AccessedThroughProperty("_rightwalker")]
		private FileWalker __rightwalker;
		
		void LeftChange(string status)
		{
			// Copying the event to a local first means an unsubscribe between the null check and
			// the call cannot leave a null delegate; the handlers run on the thread that raised
			// the walker's StatusChange.
			var handler = LeftStatusChange;
			if (handler != null)
			{
			   handler(status); 
			}
		}
		
		void RightChange(string status)
		{
			// Same local-copy pattern as LeftChange, so RightStatusChange handlers also run on the
			// walker's thread.
			var handler = RightStatusChange;
			if (handler != null)
			{
			   handler(status); 
			}
		}
		
		

		
		
	}
	
}
