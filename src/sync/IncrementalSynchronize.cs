/*
 * Backs up a task's source connections into a new timestamped .sxp archive on the target. Only the
 * nodes whose sync-tree action calls for work are copied, and a BackupState tree records, for each
 * entry, the backup index of the archive that holds its data. Sync handles several sources, each
 * under its own "(n) name" folder, and hands a single-source task to SyncSingle. Both open the
 * connections, load the previous archive's state through the PreviousBackupInfo kept in the task's
 * Info.Tag, walk the tree with recursivesync, store the state file and index in the archive, then
 * close everything and record counts, task state and log. The file operations retry through
 * Reconnect and raise the status events, while the archive's UpdateStart and UpdateFinish events
 * call back in to mark tree nodes done. Counters, flags and the log are instance fields that each
 * run resets at its start.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Threading;
using System.IO;

namespace sync
{
    /// <summary>
    /// Performs an incremental backup as an ISynchronize. Nodes marked MoveRight are uploaded and
    /// get an entry at this run's index. Unchanged nodes carry their entry over from the previous
    /// BackupState, so the new state still lists them with the index of the older archive that
    /// holds their data.
    /// </summary>
    public class IncrementalSynchronize : ISynchronize
    {
        // The name of the directory where old versions of updated files are saved (on destination if to right, on source if to left)
        private string _backupdir = @"\" + My.MySettingsProperty.Settings.backupdir;

        // VSS Callback that will be called when in VSS mode
        private LocalConnection.VSSCallback _vsscallback;

        // The current left (source) connection (used to match the reference in the callback)
        private IConnection _leftcon;

        // List of all left connections
        private List<IConnection> _leftcons = new List<IConnection>();

        // The current right (destination) connection (has custom setter to set events)
        private ZipConnection _rightcon
        {
            get { return __rightcon; }
            // Every assignment, including the reassignment after each ref round-trip in
            // recursivesync, detaches both handlers from the old connection before attaching them
            // to the new one. When the same object is assigned again, it therefore ends with
            // exactly one subscription per event rather than a growing stack of handlers.
            set
            {
                // Fresh delegates are built on each set; removing them from the old connection
                // still works because delegates compare equal by target and method.
                ZipConnection.UpdateFinishEventHandler ev1 = UpdateFinished;
                ZipConnection.UpdateStartEventHandler ev2 = UpdateStarted;
                if (__rightcon != null)
                {
                    __rightcon.UpdateFinish -= ev1;
                    __rightcon.UpdateStart -= ev2;
                }
                __rightcon = value;
                if (__rightcon != null)
                {
                    __rightcon.UpdateFinish += ev1;
                    __rightcon.UpdateStart += ev2;
                }

            }
        }
        /// <summary>
        /// Backing store for _rightcon. Code should go through the property so that the UpdateStart
        /// and UpdateFinish wiring follows the current archive connection.
        /// </summary>
        private ZipConnection __rightcon;

        // The task that is being synchronized
        private Task _task;

        // The synchronization tree
        private ISyncNode _tree;

        // The config on running this task
        private AdvancedOptions _config;

        // The backup index that is beings made
        private int _backupindex;

        // Times of start and end
        private DateTime _starttime;
        private DateTime _endtime;

        // Values to be filled in on the task information
        private long _leftsize;
        private long _rightsize;
        /// <summary>
        /// The prev counters are tallied in recursivesync before a node's action runs, the plain
        /// ones after it, from the node's existence flags and sizes. The difference between the two
        /// sets shows what the run changed on each side.
        /// </summary>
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

        // The state of the task (Complete, CompleteWithErrors, Canceled)
        private TaskInfo.TaskState _taskstate;

        // The log (lines delimited with \r\n)
        private string _log;

        // Whether this task has been canceled or not
        private bool _cancel;

        // Whether this task has encountered errors or not
        private bool _errors;

        // Running in realtime or manual
        private bool _realtime;

        // How many times the next failed operation should reconnect
        private int _reconnects = 5;

        // If the progress has lost its connection
        private bool _lostconnection;

        /// <summary>
        /// Becomes true when opening a source or the target throws, or when Reconnect runs out of
        /// attempts. Each Sync or SyncSingle run clears it at its start.
        /// </summary>
        public bool LostConnection
        {
            get { return _lostconnection; }
        }

        // The last ISyncnode updated while this task was running (for realtime, to set the state to done)
        private ISyncNode _lastnode;

        // Event handlers
        private ISynchronize.StatusChangeEventHandler StatusChangeEvent;
        /// <summary>
        /// Raised with a path and an action rather than a FileInformation. Delete, DeleteDir and
        /// MakeDir use it to report the file or folder they just handled.
        /// </summary>
        private ISynchronize.StatusChangeByNameEventHandler StatusChangeByNameEvent;
        /// <summary>
        /// Raised from onread with the upload's byte progress while a file is being written to the
        /// archive.
        /// </summary>
        private ISynchronize.CopyStatusChangeEventHandler CopyStatusChangeEvent;

        // Events (while being observed by the form)
        public event ISynchronize.StatusChangeEventHandler StatusChange
        {
            add { StatusChangeEvent += value; }
            remove { StatusChangeEvent -= value; }
        }

        public event ISynchronize.StatusChangeByNameEventHandler StatusChangeByName
        {
            add { StatusChangeByNameEvent += value; }
            remove { StatusChangeByNameEvent -= value; }
        }

        public event ISynchronize.CopyStatusChangeEventHandler CopyStatusChange
        {
            add { CopyStatusChangeEvent += value; }
            remove { CopyStatusChangeEvent -= value; }
        }

        // Constructor, to use either in manual or realtime mode
        public IncrementalSynchronize(ref Task task, bool realtime)
        {
            // Only stores references and options. Connections are created, and every counter and
            // flag is reset, when Sync or SyncSingle runs.
            _task = task;
            _tree = _task.Tree; // Keep a reference to the tree, because elements inside the subfolders are changed (i.e. deleted if the folder has been synchronized)
            _log = "";
            // The advanced options are read once here. Conflict handling, SavePrevious, SafeCopy
            // and CopyLockedFiles all come from this copy of the reference for the rest of the
            // object's life.
            _config = task.AdvancedOptions;
            _realtime = realtime;
        }

        /// <summary>
        /// Handler for the archive's UpdateStart event, called with a path inside the tree. It
        /// finds the matching node, resolves a Conflict by the OnConflict setting as recursivesync
        /// does, and remembers the node so that UpdateFinished can mark it. A path that cannot be
        /// resolved leaves _lastnode null.
        /// </summary>
        public void UpdateStarted(string filename)
        {
            var node = GetNode(filename);
            if (node != null)
            {
                ISyncNode.SyncAction action = node.action;
                // Skip, CopyToSource and CopyToTarget change the node's stored action.
                // OverwriteOldest only changes the local copy, which the second switch then uses.
                switch (action)
                {
                    case ISyncNode.SyncAction.Conflict:
                        switch (_config.OnConflict)
                        {
                            case AdvancedOptions.ConflictAction.Skip:
                                node.action = ISyncNode.SyncAction.Done;
                                break;
                            case AdvancedOptions.ConflictAction.CopyToSource:
                                node.action = ISyncNode.SyncAction.MoveLeft;
                                break;
                            case AdvancedOptions.ConflictAction.CopyToTarget:
                                node.action = ISyncNode.SyncAction.MoveRight;
                                break;
                            case AdvancedOptions.ConflictAction.OverwriteOldest:
                                {
                                    // A result below 0 means the left copy is more than a minute
                                    // older, so the newer right copy is chosen and the action
                                    // becomes MoveLeft. Above 0 is the reverse, and 0 means the
                                    // dates count as equal.
                                    int compare = DateCompare(node.leftdate, node.rightdate);
                                    if (compare < 0)
                                    {
                                        action = ISyncNode.SyncAction.MoveLeft;
                                    }
                                    else if (compare > 0)
                                    {
                                        action = ISyncNode.SyncAction.MoveRight;
                                    }
                                    else
                                    {
                                        action = ISyncNode.SyncAction.Done;
                                    }
                                    break;
                                }
                        }
                        break;
                }
                switch (action)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        node.action = ISyncNode.SyncAction.MoveLeft;
                        break;
                    case ISyncNode.SyncAction.MoveRight:
                        node.action = ISyncNode.SyncAction.MoveRight;
                        break;
                }
            }
            // Assigned even when the node is null, so a following UpdateFinished for a path that
            // could not be found changes nothing.
            _lastnode = node;
        }

        /// <summary>
        /// Handler for the archive's UpdateFinish event. The filename argument is not used; the
        /// node found by the preceding UpdateStarted is marked Done, and folder nodes keep their
        /// action.
        /// </summary>
        public void UpdateFinished(string filename)
        {
            if (_lastnode != null && !_lastnode.IsFolder)
            {
                _lastnode.action = ISyncNode.SyncAction.Done;
            }
        }

        /// <summary>
        /// Resolves a backslash path to a tree node by walking child folders by name from _tree.
        /// Any exception during the walk, such as a name that cannot be indexed, is turned into a
        /// null result.
        /// </summary>
        private ISyncNode GetNode(string filename)
        {
            try
            {
                // TrimEnd makes a folder path ending in a separator split like a file path. When
                // the path starts with a separator, the first element is the empty string before
                // it, which is why the walk starts at index 1.
                string[] foldernames = filename.TrimEnd('\\').Split('\\');
                var current = _tree;
                // Walks every segment between the first and the last as a child folder. For
                // "\a\b\c.txt" the parts are "", "a", "b", "c.txt", so the loop visits "a" and
                // then "b", and "c.txt" is looked up among the files.
                for (int i = 1; i <= foldernames.Length - 2; i += 1)
                {
                    current = current.childfolders[current.childfolders.IndexOf(foldernames[i])];
                }
                // The untrimmed path decides the kind of the last segment. For "\a\b\" the parts
                // are "", "a", "b", the loop visits only "a", and "b" is then taken from the child
                // folders.
                if (filename.EndsWith("\\"))
                {
                    current = current.childfolders[current.childfolders.IndexOf(foldernames[foldernames.Length - 1])];
                }
                else
                {
                    current = current.childfiles[current.childfiles.IndexOf(foldernames[foldernames.Length - 1])];
                }
                return current;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // Cancel this task
        public void Cancel()
        {
            // Only sets a flag. Loops, Reconnect and Copy check it between steps, so the operation
            // already in progress completes or fails before the run winds down.
            _cancel = true;
        }

        // Reconnect to the given connection - used internally only
        private bool Reconnect(ref IConnection con)
        {
            // Returns true only when con ends up connected. With the task's Reconnect option off
            // it gives up at once, so callers turn the first failure into a "Connection lost"
            // exception.
            if (!_task.AdvancedOptions.Reconnect)
            {
                return false;
            }
            // _reconnects starts at 5 and is reset to GlobalMethods.MaxReconnects after any
            // success. After a full round of failures it is 0, so this loop no longer runs and
            // every later call fails straight away and marks the connection lost.
            for (int reconnect = 1; reconnect <= _reconnects; reconnect += 1)
            {
                // A cancel during the retries stops further attempts and reports whatever state
                // the connection is in.
                if (_cancel)
                    return con.Connected;
                if (!con.Connected)
                {
                    try
                    {
                        // Errors while closing are ignored. The close only clears the broken
                        // connection before it is opened again.
                        con.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                    // Waits GlobalMethods.ReconnectWait seconds in one-second sleeps so that a
                    // cancel is noticed within about a second. For example, a wait of 30 means up
                    // to 30 sleeps before the next Open.
                    for (int x = 0; x < GlobalMethods.ReconnectWait & !_cancel; x += 1)
                    {
                        Thread.Sleep(1000);
                    }
                    if (_cancel)
                        return false;
                    try
                    {
                        con.Open();
                        // A successful reopen restores the full retry budget for the next failure.
                        _reconnects = GlobalMethods.MaxReconnects;
                        return true;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    // A connection that is still connected counts as success, so the caller simply
                    // repeats the failed operation on it.
                    _reconnects = GlobalMethods.MaxReconnects;
                    return true;
                }
            }
            // Reached only after every attempt in this round failed; the next call will not retry
            // at all.
            _reconnects = 0;
            _lostconnection = true;
            return false;
        }

        // Synchronize to the given target, using the info in _task
        public bool Sync(bool save = true)
        {
            // A single source task
            if (_task.SourceCount == 1)
                return SyncSingle(save);

            // This is the multi-source path. Every counter, flag and the log are reset here
            // because the instance keeps them from the previous run. The method returns _errors,
            // so true means the run had errors.
            _starttime = DateAndTime.Now;
            // Reset the variables of the previous time a task has been run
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
            _log = "\r\n";
            _cancel = false;
            _errors = false;
            _lostconnection = false;
            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateAndTime.Now + " ---");
            AddToLog("");

            // The right (destination) connection
            var target = _task.Target;

            // The constant part of the destination path
            string path = target.Hostname;
            if (!path.EndsWith(@"\"))
            {
                path = path + @"\";
            }
            // Each run writes a new archive whose name carries a timestamp to the second. For
            // example, a hostname "D:\Backups" and a task named "Docs" give "D:\Backups\Docs
            // (yyyy-MM-dd_HH-mm-ss).sxp" with the current time filled in.
            path = path + _task.Name + " (" + DateAndTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ").sxp";

            // Create the right connection
            _rightcon = new ZipConnection(path, "/", target.Username, target.Password, target.Root);
            target = null;

            // Open the right connection
            if (!_cancel & !_errors)
            {
                try
                {
                    // The target is opened before any source. A failure here sets openerrors
                    // below, which skips the work for every source.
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

            // prevbackup stays null on a first run or when an earlier error skips the lookup. A
            // null prevbackup makes every state entry start at the current index.
            BackupState prevbackup = null;
            // Info.Tag holds the PreviousBackupInfo written at the end of the last run, which is
            // chained to the one before it.
            var prevprogress = (PreviousBackupInfo)_task.Info.Tag;
            if (prevprogress == null)
            {
                // The first backup of a task gets index 0.
                _backupindex = 0;
            } else
            {
                if (!_errors)
                {
                    // Each run takes the next index; for example, a previous index of 3 makes this
                    // run 4.
                    _backupindex = prevprogress.Index + 1;

                    // Retrieve previous backup state
                    var settarget = _task.Info.Target;
                    try
                    {
                        // Builds a connection to the previous archive from the filename recorded
                        // last time and the credentials of the task info's target, only to read
                        // the BackupState stored in it.
                        var progconn = new ZipConnection(prevprogress.Filename, settarget.DirectorySeperator, settarget.Username, settarget.Password, settarget.Root);
                        prevbackup = progconn.GetBackupState();
                    }
                    catch (Exception ex)
                    {
                        // Without the previous state, unchanged files can't be linked to older
                        // archives. The run is therefore flagged as failed, and through openerrors
                        // every source is skipped.
                        AddToLog("");
                        AddToLog("Retrieved previous backup state failed");
                        _errors = true;
                    }
                    settarget = null;
                }
            }

            // Writing state
            BackupState state;
            // If the whole tree is unchanged (action Done), the root entry keeps the previous
            // index; otherwise it belongs to this run's index.
            if (prevbackup == null)
            {
                state = new BackupState(ref _tree, _backupindex);
            }
            else if (_tree.action == ISyncNode.SyncAction.Done)
            {
                state = new BackupState(ref _tree, prevbackup.Index);
            }
            else
            {
                state = new BackupState(ref _tree, _backupindex);
            }

            // Errors before the sources (opening the target, reading the previous state) skip
            // them all; an error in one source doesn't skip the next.
            bool openerrors = _errors;
            // Go through every source connection
            for (int connectionindex = 0; connectionindex <= _task.SourceCount - 1 & !_cancel; connectionindex += 1)
            {
                // preverrors keeps the errors of earlier sources, and _errors is set back to the
                // pre-source value so that one failed source doesn't skip the next. For example,
                // if source 0 fails, source 1 still runs with _errors false, and afterwards
                // _errors is false | true = true.
                bool preverrors = _errors;
                _errors = openerrors;
                // Get current left connection
                _leftcon = _task[connectionindex].GetConnection();
                // Locked-file copying is only set up for local sources. The registered callback
                // forwards to StatusChange with the MakeVSS action.
                if (_config.CopyLockedFiles && _leftcon.Type == IConnection.ConnectionType.Local)
                {
                    var locon = (LocalConnection)_leftcon;
                    _vsscallback = new LocalConnection.VSSCallback(VSSCallback);
                    locon[_vsscallback] = true;
                }
                // Every source is kept, whether or not its open succeeds, so that the close loop
                // after the run can visit each one and close those still connected.
                _leftcons.Add(_leftcon);

                // Get corresponding folder name in right connection
                string foldername = "(" + connectionindex + ") " + _task[connectionindex].FolderName;
                // Each source is written under its own root in the archive. Source 0 named Docs
                // goes under the archive's DirectorySeperator followed by "(0) Docs".
                _rightcon.Root = _rightcon.DirectorySeperator + foldername;

                // Open the left connection
                if (!_cancel)
                {
                    try
                    {
                        _leftcon.Open();
                        AddToLog("Opened left connection");
                    }
                    catch (Exception ex)
                    {
                        // A failed source open marks only this source as failed; its walk is
                        // skipped and the loop moves on.
                        AddToLog("Opened left connection failed: " + ex.Message);
                        _lostconnection = true;
                        _errors = true;
                    }
                }

                // Set actions to match the current action
                AddToLog("");
                // The source's subtree is found by the same "(n) name" label used for its root in
                // the archive.
                ISyncNode current = _tree.childfolders[foldername];
                switch (current.action)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        current.action = ISyncNode.SyncAction.MoveLeft;
                        break;
                    case ISyncNode.SyncAction.MoveRight:
                        current.action = ISyncNode.SyncAction.MoveRight;
                        break;
                }

                // This source's folder in the previous archive's state. It is null on a first run,
                // after a failed lookup, or when the source had no folder there.
                BackupState prevstate = null;
                if (prevbackup != null)
                {
                    prevstate = prevbackup.GetFolder(foldername);
                }

                // Synclist(left, right, state)
                if (!_cancel & !_errors)
                {
                    BackupState newstate;
                    // Same index rule as the root: a source with no previous state starts at this
                    // run's index, an unchanged one keeps the previous index, and a changed one
                    // moves to the current index.
                    if (prevstate == null)
                    {
                        newstate = new BackupState(ref current, _backupindex);
                    }
                    else if (current.action == ISyncNode.SyncAction.Done)
                    {
                        newstate = new BackupState(ref current, prevstate.Index);
                    }
                    else
                    {
                        newstate = new BackupState(ref current, _backupindex);
                    }
                    // Walks the source's subtree, performing the file operations and filling
                    // newstate, which is then attached under the root state.
                    recursivesync(ref current, ref prevstate, ref newstate);
                    state.AddFolder(newstate);
                }

                AddToLog("");
                // A source is marked Done only when its walk ran with no errors and no cancel, so
                // a failed source keeps its action for the next run.
                if (!_cancel & !_errors)
                    current.action = ISyncNode.SyncAction.Done;
                _errors = _errors | preverrors;
            }
            // Clears the per-source root left by the last iteration before the state file and
            // index are added.
            _rightcon.Root = "";


            // Write backup state and send to destination
            var local_file = GlobalMethods.GetFileInfo(My.MySettingsProperty.Settings.statefilename);
            // The state is serialized even after errors or a cancel, so the archive records what
            // did get backed up. Serializer.write takes the object by ref, and the cast back keeps
            // state in step with whatever it leaves there.
            object stateobject = state;
            Serializer.write(local_file.FullName, ref stateobject);
            state = (BackupState)stateobject;
            // The state file is added from the local copy together with this run's index. The
            // local copy is deleted near the end of the method.
            _rightcon.SetBackupState(local_file.FullName);
            _rightcon.SetIndex(_backupindex);

            // Close the right connection
            try
            {
                // Only a connected target is closed. When the target never opened, nothing is
                // closed and no further error is added here.
                if (_rightcon.Connected)
                {
                    _rightcon.Close();
                    AddToLog("Closed right connection");
                }
            }
            catch (Exception ex)
            {
                // The archive is written out on close, so a failed close is a failed backup.
                AddToLog("Closed right connection failed: " + ex.Message);
                _errors = true;
            }

            // Close all left connections
            foreach (IConnection conn in _leftcons)
            {
                // Failures closing a source are logged but, unlike a failed target close, don't
                // mark the run as failed.
                try
                {
                    if (conn.Connected)
                    {
                        conn.Close();
                        AddToLog("Closed left connection");
                    }
                }
                catch (Exception ex)
                {
                    AddToLog("Closed left connection failed: " + ex.Message);
                }
            }

            // Set end time, state and update lastsync in _task
            _endtime = DateAndTime.Now;
            // A cancel takes precedence over errors when the task state is recorded, and all
            // twelve counters are passed through unchanged.
            if (_cancel)
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
            else if (_errors)
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.CompleteWithErrors, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
            else
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Complete, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);

            // Finish log
            AddToLog("");
            AddToLog("--- Task completed ---");
            AddToLog("--- END OF TASK ---");
            // With save false, neither the log file nor the task is written. Info.Tag is still
            // replaced in memory below.
            if (save)
            {
                SaveLog();
            }

            // Save task information
            _task.Info.Tag = new PreviousBackupInfo(_backupindex, _rightcon.Hostname, _endtime, prevprogress);
            var statefile = GlobalMethods.GetFileInfo(My.MySettingsProperty.Settings.statefilename);
            // Removes the local state file, which exists only to be added into the archive.
            statefile.Delete();
            if (save)
            {
                _task.Save();
            }

            return _errors;
        }

        // Synchronize to the given target, using the info in _task (Single source version, includes update)
        public bool SyncSingle(bool save = true)
        {
            // The file source (left)
            _leftcon = _task[0].GetConnection();

            // The file connection boolean changed callback (to copy locked files)
            if (_config.CopyLockedFiles && _leftcon.Type == IConnection.ConnectionType.Local)
            {
                // The source connection is created before the resets below, so the locked-file
                // callback is registered on it before it opens.
                var locon = (LocalConnection)_leftcon;
                _vsscallback = new LocalConnection.VSSCallback(VSSCallback);
                locon[_vsscallback] = true;
            }

            // The file destination (right)
            var target = _task.Target;

            // The constant part of the destination path
            string path = target.Hostname;
            if (!path.EndsWith(@"\"))
            {
                path = path + @"\";
            }
            path = path + _task.Name + " (" + DateAndTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ").sxp";

            // Create the right connection
            _rightcon = new ZipConnection(path, "/", target.Username, target.Password, target.Root);
            target = null;

            // Reset the variables of the previous time a task has been run
            _starttime = DateAndTime.Now;
            // This is the single-source variant. The tree is the source itself and sits at the
            // archive's top level without a "(n) name" folder. Unlike Sync, the source is opened
            // before the target, and the state file is written only when the walk runs.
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
            _log = "\r\n";
            _cancel = false;
            _errors = false;
            _lostconnection = false;
            
            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateAndTime.Now + " ---");
            AddToLog("");

            // Open source connection
            if (!_cancel)
            {
                try
                {
                    // A failed source open also keeps the target from opening, since that step
                    // requires no earlier errors.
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

            // Open right connection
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

            BackupState prevbackup = null;
            var prevprogress = (PreviousBackupInfo)_task.Info.Tag;
            if (prevprogress == null)
            {
                _backupindex = 0;
            }
            else
            {
                if (!_errors)
                {
                    // Same index rule as in Sync: the previous index plus one. It is only taken
                    // when both connections opened.
                    _backupindex = prevprogress.Index + 1;

                    // Retrieve previous backup state
                    var settarget = _task.Info.Target;
                    try
                    {
                        var progconn = new ZipConnection(prevprogress.Filename, settarget.DirectorySeperator, settarget.Username, settarget.Password, settarget.Root);
                        prevbackup = progconn.GetBackupState();
                    }
                    catch (Exception ex)
                    {
                        AddToLog("");
                        AddToLog("Retrieved previous backup state failed");
                        _errors = true;
                    }
                    settarget = null;
                }
            }
            
            AddToLog("");
            // Copies the tree's MoveLeft or MoveRight action back onto itself; any other value is
            // left as it is.
            switch (_tree.action)
            {
                case ISyncNode.SyncAction.MoveLeft:
                    _tree.action = ISyncNode.SyncAction.MoveLeft;
                    break;
                case ISyncNode.SyncAction.MoveRight:
                    _tree.action = ISyncNode.SyncAction.MoveRight;
                    break;
            }
            // The walk and the state writing happen only on a clean start. After an open or
            // state-lookup error, the archive gets no state file and no index.
            if (!_cancel & !_errors)
            {
                BackupState state;
                if (prevbackup == null)
                {
                    state = new BackupState(ref _tree, _backupindex);
                }
                else if (_tree.action == ISyncNode.SyncAction.Done)
                {
                    state = new BackupState(ref _tree, prevbackup.Index);
                }
                else
                {
                    state = new BackupState(ref _tree, _backupindex);
                }

                // Synclist(left, right, state)
                recursivesync(ref _tree, ref prevbackup, ref state);

                // Write backup state and send to destination
                var local_file = GlobalMethods.GetFileInfo(My.MySettingsProperty.Settings.statefilename);
                object stateobject = state;
                // Serialized to the local state file and then stored in the archive. SetIndex
                // records this run's number, which the next run reads back through
                // PreviousBackupInfo.
                Serializer.write(local_file.FullName, ref stateobject);
                state = (BackupState)stateobject;
                _rightcon.SetBackupState(local_file.FullName);
                _rightcon.SetIndex(_backupindex);
            }

            // Close right connection
            AddToLog("");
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
                // The archive is written out on close, so a failed close is a failed backup.
                AddToLog("Closed right connection failed: " + ex.Message);
                // Marks the run as failed when the target close fails, matching the multi-source
                // path.
                _errors = true;
            }

            // Close source connection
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
                // A failed source close is logged only.
                AddToLog("Closed left connection failed: " + ex.Message);
            }

            // The tree is marked Done only after a clean run, so a failed or canceled run leaves
            // its action as it was for the next attempt.
            if (!_cancel & !_errors)
                _tree.action = ISyncNode.SyncAction.Done;

            // Set end time, state and update lastsync in _task
            _endtime = DateAndTime.Now;
            if (_cancel)
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
            else if (_errors)
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.CompleteWithErrors, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
            else
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Complete, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);

            // Finish log
            AddToLog("");
            AddToLog("--- Task completed ---");
            AddToLog("--- END OF TASK ---");
            if (save)
            {
                SaveLog();
            }

            // Save task information
            _task.Info.Tag = new PreviousBackupInfo(_backupindex, _rightcon.Hostname, _endtime, prevprogress);
            // Deletes the local state file whether or not one was written this run.
            var statefile = GlobalMethods.GetFileInfo(My.MySettingsProperty.Settings.statefilename);
            statefile.Delete();
            if (save)
            {
                _task.Save();
            }

            return _errors;
        }

        // Synclist, used internally (recursively)
        private void recursivesync(ref ISyncNode root, ref BackupState prevstate, ref BackupState newstate)
        {
            // First handle all folders
            SyncNodeList folders = root.childfolders;
            // Handles all subfolders of root before its files. prevstate is the matching folder
            // from the previous archive's state, or null, and newstate collects this run's
            // entries. Both are passed by ref but are only read from or added to here.
            foreach (ISyncNode folderitem in folders)
            {
                ISyncNode folder = folderitem;
                // These counts see the folder before its action runs. The ones after the switch
                // see its updated existence flags.
                if (folder.leftexists)
                    _prevleftfolders += 1;
                if (folder.rightexists)
                    _prevrightfolders += 1;
                switch (folder.action)
                {
                    // A folder to create on the target gets a state at this run's index and is
                    // walked with its previous state, looked up by the folder's left name.
                    case ISyncNode.SyncAction.MoveRight:
                        // Create new folder
                        try
                        {
                            if (!_cancel)
                            {
                                // The ref parameter is typed IConnection, so the field goes
                                // through a local and back. The reassignment passes through the
                                // _rightcon setter again, which re-wires the same events once.
                                var tmp_rightcon = (IConnection)_rightcon;
                                MakeDir(ref tmp_rightcon, ref folder, false);
                                _rightcon = (ZipConnection)tmp_rightcon;
                                AddToLog("[Copy to Target] [OK] " + folder.rightfullname);
                            }

                            // Recursive sync the newly created folder and add to backup state
                            if (!_cancel)
                            {
                                BackupState newstate_current = new BackupState(ref folder, _backupindex);
                                newstate.AddFolder(newstate_current);
                                BackupState prevstate_current = null;
                                if (prevstate != null)
                                {
                                    // Previous entries are keyed by the left file name, the same
                                    // key used for files below.
                                    prevstate_current = prevstate.GetFolder(folder.leftfilename);
                                }
                                recursivesync(ref folder, ref prevstate_current, ref newstate_current);
                            }

                        }
                        catch (Exception ex)
                        {
                            AddToLog("[Copy to Target] [FAILED] " + folder.rightfullname + " : " + ex.Message);
                            _errors = true;
                        }
                        break;
                    // No action is taken for DeleteLeft folders.
                    case ISyncNode.SyncAction.DeleteLeft:
                        break;
                    case ISyncNode.SyncAction.DeleteRight:
                        // The children go first with null states, so everything in the folder is
                        // handled before DeleteDir removes it.
                        if (!_cancel)
                        {
                            BackupState noprevstate = null;
                            BackupState nonewstate = null;
                            recursivesync(ref folder, ref noprevstate, ref nonewstate);
                        }
                        try
                        {
                            if (!_cancel)
                            {
                                var tmp_rightcon = (IConnection)_rightcon;
                                DeleteDir(ref tmp_rightcon, ref folder, false);
                                _rightcon = (ZipConnection)tmp_rightcon;
                                AddToLog("[Delete from Target] [OK] " + folder.rightfullname);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddToLog("[Delete from Target] [FAILED] " + folder.rightfullname + " : " + ex.Message);
                            _errors = true;
                        }
                        break;
                    // An unchanged folder is not created again but is still walked. When the
                    // previous state has it, that same object becomes the new entry and collects
                    // this run's additions.
                    case ISyncNode.SyncAction.Done:
                        // Recurse into the subfolder, don't create the folder on the destination
                        if (!_cancel)
                        {
                            BackupState newstate_current;
                            BackupState prevstate_current;
                            if (prevstate == null)
                            {
                                prevstate_current = null;
                                newstate_current = new BackupState(ref folder, _backupindex);
                            }
                            else
                            {
                                prevstate_current = prevstate.GetFolder(folder.leftfilename);
                                if (prevstate_current == null)
                                {
                                    newstate_current = new BackupState(ref folder, _backupindex);
                                }
                                else
                                {
                                    newstate_current = prevstate_current;
                                }
                            }
                            newstate.AddFolder(newstate_current);
                            recursivesync(ref folder, ref prevstate_current, ref newstate_current);
                        }
                        break;
                }

                // Counts after the action, from the flags that MakeDir or DeleteDir may have
                // changed.
                if (folder.leftexists)
                    _leftfolders += 1;
                if (folder.rightexists)
                    _rightfolders += 1;
            }

            // Then handle the files
            var files = root.childfiles;
            // Files are handled after all folders, so a newly created folder already exists on the
            // target when its files arrive.
            foreach (ISyncNode fileitem in files)
            {
                ISyncNode file = fileitem;
                if (file.leftexists)
                {
                    _prevleftfiles += 1;
                    // The size accessors used here match those in the after-counts, so before and
                    // after sizes are comparable.
                    _prevleftsize += file[false];
                }
                if (file.rightexists)
                {
                    _prevrightfiles += 1;
                    _prevrightsize += file.get_rightsize(false);
                }

                // A cancel stops the file actions, but the loop keeps going so that the counters
                // still cover every file.
                if (!_cancel)
                {
                    // The local action decides what happens below. Skip changes only the node,
                    // leaving the local value at Conflict, so the second switch falls to default.
                    // CopyToSource and CopyToTarget change both, and OverwriteOldest changes only
                    // the local value.
                    ISyncNode.SyncAction action = file.action;
                    switch (action)
                    {
                        case ISyncNode.SyncAction.Conflict:
                            switch (_config.OnConflict)
                            {
                                case AdvancedOptions.ConflictAction.Skip:
                                    file.action = ISyncNode.SyncAction.Done;
                                    break;
                                case AdvancedOptions.ConflictAction.CopyToSource:
                                    file.action = ISyncNode.SyncAction.MoveLeft;
                                    action = ISyncNode.SyncAction.MoveLeft;
                                    break;
                                case AdvancedOptions.ConflictAction.CopyToTarget:
                                    file.action = ISyncNode.SyncAction.MoveRight;
                                    action = ISyncNode.SyncAction.MoveRight;
                                    break;
                                case AdvancedOptions.ConflictAction.OverwriteOldest:
                                    {
                                        // For example, left 10:05 and right 10:00 differ by 5
                                        // minutes, so the left file is newer and goes to the
                                        // target. A difference of 40 seconds counts as equal, and
                                        // nothing is copied.
                                        int compare = DateCompare(file.leftdate, file.rightdate);
                                        if (compare < 0)
                                        {
                                            action = ISyncNode.SyncAction.MoveLeft;
                                        }
                                        else if (compare > 0)
                                        {
                                            action = ISyncNode.SyncAction.MoveRight;
                                        }
                                        else
                                        {
                                            action = ISyncNode.SyncAction.Done;
                                        }
                                        break;
                                    }
                            }
                            break;
                    }

                    switch (action)
                    {
                        case ISyncNode.SyncAction.MoveLeft:
                            try
                            {
                                var tmp_rightcon = (IConnection)_rightcon;
                                var tmp_leftcon = (ZipConnection)_leftcon;
                                // With toleft true, the target is the source of the copy and the
                                // left connection its destination. No entry is added to newstate
                                // for files copied to the source.
                                Copy(ref tmp_rightcon, ref tmp_leftcon, ref file, true);
                                _leftcon = tmp_leftcon;
                                _rightcon = (ZipConnection)tmp_rightcon;
                                AddToLog("[Copy to Source] [OK] " + file.leftfullname);
                                file.synced = true;
                            }
                            catch (Exception ex)
                            {
                                // Try reconnecting once, then give up
                                try
                                {
                                    var tmp_rightcon = (IConnection)_rightcon;
                                    // The & operator evaluates both sides, so both connections get
                                    // their reconnect attempt even when the first one fails.
                                    if (Reconnect(ref tmp_rightcon) & Reconnect(ref _leftcon))
                                    {
                                        _rightcon = (ZipConnection)tmp_rightcon;
                                        var tmp_leftcon = (ZipConnection)_leftcon;
                                        Copy(ref tmp_rightcon, ref tmp_leftcon, ref file, true);
                                        _leftcon = tmp_leftcon;
                                        _rightcon = (ZipConnection)tmp_rightcon;
                                        AddToLog("[Copy to Source] [OK] " + file.leftfullname);
                                        file.synced = true;
                                    }
                                    else
                                    {
                                        throw new Exception("Connection lost");
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    AddToLog("[Copy to Source] [FAILED] " + file.leftfullname + " : " + ex2.Message);
                                    // A failure caused by a cancel, such as the "Copy cancelled"
                                    // exception, is logged but not counted as an error.
                                    _errors = _errors | !_cancel;
                                    file.synced = false;
                                }
                            }
                            break;
                        case ISyncNode.SyncAction.MoveRight:
                            try
                            {
                                var tmp_rightcon = (ZipConnection)_rightcon;
                                Copy(ref _leftcon, ref tmp_rightcon, ref file, false);
                                _rightcon = tmp_rightcon;
                                AddToLog("[Copy to Target] [OK] " + file.rightfullname);
                                file.synced = true;
                                // Add the copied file to the new backup state
                                var destination = new BackupState(ref file, _backupindex);
                                newstate.AddFile(destination);
                            }
                            catch (Exception ex)
                            {
                                // Try reconnecting once, then give up
                                try
                                {
                                    var tmp_rightcon = (IConnection)_rightcon;
                                    if (Reconnect(ref tmp_rightcon) & Reconnect(ref _leftcon))
                                    {
                                        _rightcon = (ZipConnection)tmp_rightcon;

                                        var tmp_rightcon2 = (ZipConnection)_rightcon;
                                        Copy(ref _leftcon, ref tmp_rightcon2, ref file, false);
                                        _rightcon = tmp_rightcon2;
                                        AddToLog("[Copy to Target] [OK] " + file.rightfullname);
                                        file.synced = true;
                                        var destination = new BackupState(ref file, _backupindex);
                                        newstate.AddFile(destination);
                                    }
                                    else
                                    {
                                        throw new Exception("Connection lost");
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    AddToLog("[Copy to Target] [FAILED] " + file.rightfullname + " : " + ex2.Message);
                                    _errors = _errors | !_cancel;
                                    file.synced = false;
                                    // If the copy failed, then restore the previous one
                                    if (prevstate != null)
                                    {
                                        // Falling back to the previous entry keeps the file listed
                                        // with the index of the older archive that still holds a
                                        // copy.
                                        BackupState previous = prevstate.GetFile(file.leftfilename);
                                        if (previous != null)
                                        {
                                            newstate.AddFile(previous);
                                        }
                                    }
                                }
                            }
                            break;
                        case ISyncNode.SyncAction.DeleteLeft:
                            try
                            {
                                // There is no retry at this level; Delete itself retries the
                                // left-side delete or rename once through Reconnect.
                                Delete(ref _leftcon, ref file, true);
                                AddToLog("[Delete from Source] [OK] " + file.leftfullname);
                            }
                            catch (Exception ex)
                            {
                                AddToLog("[Delete from Source] [FAILED] " + file.leftfullname + " : " + ex.Message);
                                _errors = true;
                            }
                            file.synced = false;
                            break;
                        case ISyncNode.SyncAction.DeleteRight:
                            try
                            {
                                var tmp_rightcon = (IConnection)_rightcon;
                                Delete(ref tmp_rightcon, ref file, false);
                                _rightcon = (ZipConnection)tmp_rightcon;
                                AddToLog("[Delete from Target] [OK] " + file.rightfullname);
                            }
                            catch (Exception ex)
                            {
                                AddToLog("[Delete from Target] [FAILED] " + file.rightfullname + " : " + ex.Message);
                                _errors = true;
                            }
                            file.synced = false;
                            break;
                        // An unchanged file carries over its previous entry, so the state keeps
                        // pointing at the archive that holds its data. With no previous state or
                        // entry, nothing is recorded.
                        case ISyncNode.SyncAction.Done:
                            if (prevstate != null)
                            {
                                BackupState previous = prevstate.GetFile(file.leftfilename);
                                if (previous != null)
                                {
                                    newstate.AddFile(previous);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                // These counts run after the action, so a copied file is counted on its new side
                // and a deleted one is no longer counted.
                if (file.leftexists)
                {
                    _leftfiles += 1;
                    _leftsize += file[false];
                }

                if (file.rightexists)
                {
                    _rightfiles += 1;
                    _rightsize += file.get_rightsize(false);
                }
            }
        }

        /// <summary>
        /// Compares two dates with a one-minute tolerance. It returns 1 when left is more than a
        /// minute later, -1 when more than a minute earlier, and 0 otherwise. Because the tests are
        /// strict, a difference of exactly 60 seconds gives 0 and 90 seconds gives ±1.
        /// </summary>
        private int DateCompare(DateTime left, DateTime right)
        {
            TimeSpan diff = left.Subtract(right);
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

        // DELETE
        private void Delete(ref IConnection con, ref ISyncNode file, bool left)
        {
            // With SavePrevious, a left-side delete becomes a move into the backup folder. For a
            // backupdir setting "old" and a file "\a\b.txt", the file ends up at "\old\a\b.txt"
            // with the connection's separator. An older saved copy there is removed first;
            // otherwise the parent folders are created.
            if (left)
            {
                if (_config.SavePrevious)
                {
                    // Target exists
                    if (con.FileExists(ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator)))
                    {
                        // If there is a previous version of the file (as the new delete in subsequent backups frequently), then delete the old previous
                        con.Delete(ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                    }
                    else
                    {
                        // CreatePath builds only the folders above the file; the rename below
                        // supplies the file name itself.
                        CreatePath(ref con, ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                    }
                    try
                    {
                        con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        // Try reconnecting once, then give up
                        if (Reconnect(ref con))
                        {
                            con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }
                    }
                }
                // Just delete the file (don't save previous)
                else
                {
                    try
                    {
                        con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        // Try reconnecting once, then give up
                        if (Reconnect(ref con))
                        {
                            con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }
                    }
                }
                // The node is updated only when no exception escaped above, so a failed delete
                // leaves its flags and size as they were.
                file.leftexists = false;
                file[false] = 0L;
            }
            else
            {
                // Target exists, then delete
                if (con.FileExists(ConvertPath(file.rightfullname, con.DirectorySeperator)))
                {
                    // Right-side deletes have no retry, and a file that is already gone is treated
                    // as deleted.
                    con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
                }
                file.rightexists = false;
                file.set_rightsize(false, 0L);
            }

            // Invoke events
            if (left)
            {
                // The event carries the path of the side that was changed, with DeleteLeft or
                // DeleteRight as the action.
                var ev = StatusChangeByNameEvent;
                if (ev != null)
                {
                    ev(file.leftfullname, ISyncNode.SyncAction.DeleteLeft);
                }
            }
            else
            {
                var ev = StatusChangeByNameEvent;
                if (ev != null)
                {
                    ev(file.rightfullname, ISyncNode.SyncAction.DeleteRight);
                }
            }
        }

        // PATH - Used internally only
        private void CreatePath(ref IConnection con, string path)
        {
            // Creates every folder above the file named by path, one level at a time, from the
            // connection's root separator.
            string cur = con.DirectorySeperator;
            string[] folders = path.Split(Conversions.ToChar(con.DirectorySeperator));

            // Stops before the last element, which is the file name. "/old/a/b.txt" splits into
            // "", "old", "a" and "b.txt", so "/old" and then "/old/a" are created.
            for (int i = 1; i <= folders.Length - 2; i += 1)
            {
                try
                {
                    con.CreateDirectory(cur + folders[i]);
                }
                catch (Exception ex)
                {
                    // Try reconnecting once, then give up
                    if (Reconnect(ref con))
                    {
                        con.CreateDirectory(cur + folders[i]);
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }
                }
                // cur keeps a trailing separator so the next name is appended beneath the folder
                // just created.
                cur = cur + folders[i] + con.DirectorySeperator;
            }
        }

        // COPY
        private void Copy(ref IConnection source, ref ZipConnection destination, ref ISyncNode file, bool toleft)
        {
            // Copies one file between two connections. With toleft true the destination is the
            // left side, and an existing left file is first moved to the backup folder
            // (SavePrevious) or deleted. Data is uploaded only when copying to the right, through
            // destination.Upload with progress callbacks. On success, the destination side's
            // existence flag and size are set from the source details.
            bool saveerror = false;
            if (toleft & file.leftexists)
            {
                // If left file exists, then delete it
                if (_config.SavePrevious)
                {
                    // Target exists
                    try
                    {
                        if (destination.FileExists(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator)))
                        {
                            destination.Delete(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                        }
                        else
                        {
                            var tmp_destination = (IConnection)destination;
                            CreatePath(ref tmp_destination, ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                            destination = (ZipConnection)tmp_destination;
                        }
                        destination.Rename(ConvertPath(file.leftfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        // Any failure while saving the old copy aborts the copy before anything is
                        // overwritten.
                        saveerror = true;
                    }
                }
                else
                {
                    // Just delete the file (don't save previous)
                    try
                    {
                        destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            if (saveerror)
                throw new Exception("Error saving previous file");
            // A cancel becomes an exception so the caller logs a failed copy; the caller then
            // keeps it out of _errors.
            if (_cancel)
                throw new Exception("Copy cancelled");

            FileInformation finfo_source;
            if (toleft)
            {
                try
                {
                    finfo_source = source.FileDetail(ConvertPath(file.rightfullname, source.DirectorySeperator), "");
                }
                catch (Exception ex)
                {
                    // When the source details can't be read, the saved previous copy is moved back
                    // into place, unless SafeCopy is set.
                    if (!_config.SafeCopy && _config.SavePrevious)
                    {
                        try
                        {
                            destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        catch (Exception ex2)
                        {
                        }
                    }
                    throw new Exception("Error getting source file details");
                }
            }
            else
            {
                try
                {
                    finfo_source = source.FileDetail(ConvertPath(file.leftfullname, source.DirectorySeperator), "");
                }
                catch (Exception ex)
                {
                    throw new Exception("Error getting source file details");
                }
            }

            // Upload to the destination (right only)
            if (!toleft)
            {
                try
                {
                    // onopen reports the file as MoveRight through StatusChange when the upload
                    // opens it, and onread forwards the byte progress.
                    UploadSource.OpenCallBack OnOpen = new UploadSource.OpenCallBack(onopen);
                    UploadSource.ReadCallBack OnRead = new UploadSource.ReadCallBack(onread);
                    var tmp_upload = new UploadSource(finfo_source, ref OnOpen, ref OnRead);
                    // False means the source file is gone, and that fails the copy.
                    if (!destination.Upload(finfo_source, ref tmp_upload, ConvertPath(file.rightfullname, destination.DirectorySeperator)))
                        throw new Exception("Source file not found");
                }
                catch (Exception ex)
                {
                    // Every upload error, including a source that is gone, is rethrown with this
                    // one message.
                    throw new Exception("Error getting source file stream");
                }
            }

            var tmp_target = (IConnection)destination;
            // SyncTime only copies the left date to the right date and doesn't use the
            // connections.
            SyncTime(ref source, ref tmp_target, ref file, toleft);
            destination = (ZipConnection)tmp_target;

            if (toleft)
            {
                file.leftexists = true;
                // The new size comes from the source's FileDetail, not from the destination.
                file[false] = finfo_source.Size;
            }
            else
            {
                file.rightexists = true;
                file.set_rightsize(false, finfo_source.Size);
            }
        }

        // COPY handlers
        private void onopen(FileInformation file)
        {
            var ev = StatusChangeEvent;
            if (ev != null)
            {
                ev(file, ISyncNode.SyncAction.MoveRight);
            }
        }

        private void onread(long bytesdone, long bytestotal, long newbytes)
        {
            var ev = CopyStatusChangeEvent;
            if (ev != null)
            {
                ev(bytesdone, bytestotal, newbytes);
            }
        }

        // Helper

        // Random String - Used internally only
        public string GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1)
                return "";
            string ReturnString = "";
            var Rand = new Random();
            char[] MyChars = {'a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','x','y','z','0','1','2','3','4','5','6','7','8','9'};
            for (int I = 0; I <= NumberOfChars; I += 1)
            {
                ReturnString = ReturnString + Conversions.ToString(MyChars[Rand.Next(0, 34)]);
            }
            return ReturnString;
        }

        // FOLDER - DELETE
        private void DeleteDir(ref IConnection con, ref ISyncNode file, bool left)
        {
            // Removes a folder on the chosen side with one retry, then clears that side's
            // existence flag and reports the deletion by path.
            if (left)
            {
                try
                {
                    con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                }
                catch (Exception ex)
                {
                    // Try reconnecting once, then give up
                    if (Reconnect(ref con))
                    {
                        con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }
                }
                // Reached only when DeleteDirectory succeeded, directly or after the reconnect.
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
                    // Try reconnecting once, then give up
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

            // Invoke events
            if (left)
            {
                var ev = StatusChangeByNameEvent;
                if (ev != null)
                {
                    ev(file.leftfullname, ISyncNode.SyncAction.DeleteLeft);
                }
            }
            else
            {
                var ev = StatusChangeByNameEvent;
                if (ev != null)
                {
                    ev(file.rightfullname, ISyncNode.SyncAction.DeleteRight);
                }
            }
        }

        // FOLDER - MAKE
        private void MakeDir(ref IConnection con, ref ISyncNode file, bool left)
        {
            // Creates the folder only if the node says it doesn't exist on that side yet; an
            // existing folder is just marked and reported.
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
                        // Try reconnecting once, then give up
                        if (Reconnect(ref con))
                        {
                            con.CreateDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }
                    }
                }
                file.leftexists = true;
            }
            else
            {
                if (!file.rightexists)
                {
                    try
                    {
                        con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        // Try reconnecting once, then give up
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
                // Marked as existing whether it was just created or already there.
                file.rightexists = true;

                // Set synctime to destination
                var tmp_con2 = default(IConnection);
                var tmp_destination2 = default(IConnection);
                SyncTime(ref tmp_con2, ref tmp_destination2, ref file, left);
            }

            // Invoke event
            if (left)
            {
                var ev = StatusChangeByNameEvent;
                if (ev != null)
                {
                    ev(file.leftfullname, ISyncNode.SyncAction.MoveLeft);
                }
            }
            else
            {
                var ev = StatusChangeByNameEvent;
                if (ev != null)
                {
                    ev(file.rightfullname, ISyncNode.SyncAction.MoveRight);
                }
            }
        }

        // SYNCTIME
        private void SyncTime(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
        {
            // Set date of left(source)-file to right(target)
            file.rightdate = file.leftdate;
        }

        // PATH
        private string ConvertPath(string path, string seperator)
        {
            // Tree paths use backslashes, and each is swapped for the connection's separator. For
            // example, "\a\b.txt" becomes "/a/b.txt" for a "/" separator.
            return path.Replace(@"\", seperator);
        }

        // LOG
        private void AddToLog(string line)
        {
            // Every line ends in \r\n. The log stays in memory as one string until SaveLog writes
            // it.
            _log = _log + line + "\r\n";
        }

        // LOG
        private void SaveLog()
        {
            // A task without a log file gets a new name from its TaskID, with a counter added
            // until the name is free: "id.log", then "id(1).log", "id(2).log" and so on.
            FileInfo file;
            if (_task.LogFile == null)
            {
                // Create path
                file = GlobalMethods.GetFileInfo(_task.Info.TaskID + ".log");
                int i = 1;
                while (file.Exists)
                {
                    file = GlobalMethods.GetFileInfo(_task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
                    i += 1;
                }
            }
            else
            {
                // Once a log file has been recorded, every later run reuses that same file.
                file = new FileInfo(_task.LogFile);
            }

            // File exists
            if (file.Exists)
            {
                // Write temp log file
                FileInfo temppath = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + ".log");
                int i = 1;
                while (temppath.Exists)
                {
                    temppath = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
                    i += 1;
                }

                // The new run goes first, followed by five blank lines and then the old log, so
                // the newest run is at the top of the file.
                var tempfile = new StreamWriter(temppath.FullName);
                tempfile.Write(_log);
                tempfile.WriteLine("");
                tempfile.WriteLine("");
                tempfile.WriteLine("");
                tempfile.WriteLine("");
                tempfile.WriteLine("");
                var input = new StreamReader(file.FullName);
                string line = "";
                long len = _log.Length;
                // LogSize is counted in units of 1024 characters, and 0 means no limit. With
                // LogSize 100, old lines are copied until this run's log plus the copied lines
                // reach 102400 characters, without counting line breaks. The line that crosses the
                // limit is still written.
                long maxlen = GlobalMethods.LogSize * 1024;
                while (!(line == null) & (len < maxlen | maxlen == 0L))
                {
                    line = input.ReadLine();
                    if (line != null)
                        len = len + line.Length;
                    tempfile.WriteLine(line);
                }
                input.Close();
                tempfile.Close();
                // The old file is replaced by deleting it and moving the temporary file into its
                // name.
                file.Delete();
                temppath.Refresh();
                temppath.MoveTo(file.FullName);
                // MoveTo updates temppath to the new location, so file now refers to the log's
                // path.
                file = temppath;
            }
            else
            {
                // The folder is created first in case the log is the first file in it.
                DirectoryInfo directory = file.Directory;
                directory.Create();
                var logfile = new StreamWriter(file.FullName);
                logfile.Write(_log);
                logfile.Close();
            }
            // Recorded on the task so that later runs prepend to the same file.
            _task.LogFile = file.FullName;
        }

        /// <summary>
        /// Forwards the local connection's callback as a MakeVSS status through StatusChange; a
        /// null file is ignored.
        /// </summary>
        private void VSSCallback(FileInformation file)
        {
            if (file == null)
                return;
            var ev = StatusChangeEvent;
            if (ev != null)
            {
                ev(file, ISyncNode.SyncAction.MakeVSS);
            }
        }

    }
}
