/*
 * Runs a prepared sync tree as a backup. Each tree node holds an action, and the recursive walk
 * turns folder and file actions into create, copy, delete and backup-rename calls on a left
 * (source) and a right (target) connection. Sync walks each source under its own numbered
 * subfolder of the target, while SyncSingle runs a one-source task against the whole tree. Both
 * reset the shared counters, log text and flags, open both connections, walk, close, report the
 * outcome through _task.UpdateInfo, and can then write the log and save the task. A connection
 * call that fails is retried once after Reconnect, either inside Delete, DeleteDir, MakeDir and
 * CreatePath or around Copy in the file walk. Cancel sets a flag that is read between steps and
 * inside the copy loop, and progress is reported through the StatusChange, StatusChangeByName and
 * CopyStatusChange events.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;

namespace sync
{
    /// <summary>
    /// Runs a backup task in which every node action is carried out through two connections: left
    /// is the source and right is the target. It keeps the run statistics and a log text, and
    /// _errors ends the run set if any source had an error; an error in one source doesn't skip
    /// the next.
    /// </summary>
    public class BackupSynchronize : ISynchronize
    {
        /// <summary>
        /// Prefix for backup copies: a backslash followed by the backupdir setting. It goes in
        /// front of a node's full name, and the result is run through ConvertPath. With a backupdir
        /// of old and a full name of \docs\a.txt, the previous version goes to \old\docs\a.txt, or
        /// to /old/docs/a.txt on a connection whose separator is /.
        /// </summary>
        string _backupdir = "\\" + sync.My.MySettings.Default.backupdir;
        sync.LocalConnection.VSSCallback _vsscallback;
        /// <summary>
        /// The helpers take these fields by ref, so every helper and Reconnect work on the
        /// connection objects held here. Sync reassigns both fields for each source.
        /// </summary>
        private IConnection _leftcon;
        private IConnection _rightcon;
        private Task _task;
        /// <summary>
        /// Refers to the task's own tree object, so the actions, dates and exists flags written
        /// during the run stay visible on the task afterwards.
        /// </summary>
        private ISyncNode _tree;
        /// <summary>
        /// Supplies SafeCopy, SavePrevious, CopyLockedFiles, OnConflict and BufferSize, which
        /// choose the branches taken in Copy, Delete and the file walk.
        /// </summary>
        private AdvancedOptions _config;
        #region Statistics variables
        private DateTime _starttime;
        private DateTime _endtime;
        private Int64 _leftsize;
        private Int64 _rightsize;
        /// <summary>
        /// The _prev counters tally what existed on each side before a node's action ran, and the
        /// plain counters tally what exists after it. Comparing the two sets shows what the run
        /// changed.
        /// </summary>
        private Int64 _prevleftsize;
        private Int64 _prevrightsize;
        private int _leftfiles;
        private int _rightfiles;
        private int _prevleftfiles;
        private int _prevrightfiles;
        private int _leftfolders;
        private int _rightfolders;
        private int _prevleftfolders;
        private int _prevrightfolders;
        private TaskInfo.TaskState _taskstate;
        #endregion
        /// <summary>
        /// Log text for the current run. It is reset to a single line break at the start of Sync or
        /// SyncSingle and written to disk by SaveLog.
        /// </summary>
        private string _log;
        /// <summary>
        /// Only a flag: work stops at the next place that checks it, so a running file copy ends
        /// after its current buffer.
        /// </summary>
        private bool _cancel;
        private bool _errors;
        /// <summary>
        /// When true, a cancelled run is not recorded as Canceled; it is reported as Complete or
        /// CompleteWithErrors, depending on _errors.
        /// </summary>
        private bool _realtime;

        /// <summary>
        /// Attempt budget for Reconnect, starting at 5. A successful reconnect sets it to
        /// GlobalMethods.MaxReconnects, and an exhausted one sets it to 0. At 0, Reconnect makes no
        /// attempts and fails at once, and neither Sync nor SyncSingle resets it.
        /// </summary>
        private int _reconnects = 5;
        /// <summary>
        /// Set when opening a connection fails or when Reconnect gives up. It is read through
        /// LostConnection and cleared at the start of each run.
        /// </summary>
        private bool _lostconnection;

        public event ISynchronize.StatusChangeEventHandler StatusChange;
        public event ISynchronize.StatusChangeByNameEventHandler StatusChangeByName;
        public event ISynchronize.CopyStatusChangeEventHandler CopyStatusChange;

        /// <summary>
        /// Keeps references to the task, its tree and its advanced options. Nothing is opened or
        /// counted until Sync or SyncSingle runs.
        /// </summary>
        public BackupSynchronize(ref Task task, bool realtime)
        {
            _task = task;
            _tree = _task.Tree;
            _log = "";

            _config = task.AdvancedOptions;
            _realtime = realtime;
        }

        /// <summary>
        /// Does not close connections or throw. The running Sync returns normally, and the outcome
        /// is recorded as Canceled unless in real-time mode.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        /// <summary>
        /// Returns true when errors occurred, not on success. With exactly one source it hands off
        /// to SyncSingle, which uses the whole tree and the connections' own roots. Otherwise each
        /// source is walked under its own subfolder of the target.
        /// </summary>
        public bool Sync(bool save = true)
        {
            LocalConnection lcon;
            ISyncNode node;

            if (_task.SourceCount == 1)
                return SyncSingle(save);

            // Counters, log and flags are reset here, so the same object can run again.
            // _reconnects is not among the values reset.
            _starttime = DateTime.Now;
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

            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateTime.Now.ToString() + " ---");
            AddToLog("");

            // Sources run in index order. Once _cancel is set, the loop stops before the next
            // source, but the current source still reaches its close step.
            for (int i = 0; i < _task.SourceCount && !_cancel; i++)
            {
                // _errors is cleared for each source so that a failed open skips only this source.
                // The earlier value is merged back at the end of the iteration.
                bool preverrors = _errors;
                _errors = false;
                _leftcon = _task[i].GetConnection();

                // Shadow copies are set up only for local sources, since only a LocalConnection
                // offers the shadow-copy switch.
                if (_config.CopyLockedFiles & _leftcon.Type == IConnection.ConnectionType.Local)
                {
                    lcon = (LocalConnection)_leftcon;
                    _vsscallback = new LocalConnection.VSSCallback(VSSCallback);
                    lcon[_vsscallback] = true;
                }

                var source = _task[i];
                // Names this source's target subfolder. For source index 2 with folder name Docs,
                // targetfolder is (2) Docs, and the target root gains the connection's separator
                // plus that name.
                string targetfolder = "(" + i + ") " + source.FolderName;

                _rightcon = _task.Target.GetConnection();
                // The tree lookup below uses the same targetfolder string, so the subfolder name
                // built here must match the key of a child folder in the tree.
                _rightcon.Root += _rightcon.DirectorySeperator + targetfolder;

                if (!_cancel)
                {
                    try
                    {
                        // If the left side fails to open, the right side is not opened. The close
                        // step later closes only what reports Connected.
                        _leftcon.Open();
                        AddToLog("Opened left connection");
                    }
                    catch (Exception exc)
                    {
                        AddToLog("Opened left connection failed: " + exc.Message);
                        _lostconnection = true;

                        _errors = true;
                    }
                }

                // A source that fails to open is skipped; _errors is cleared for each source and
                // put back after it, so the remaining sources still run.
                if (!_cancel & !_errors)
                {
                    try
                    {
                        _rightcon.Open();
                        AddToLog("Opened right connection");
                    }
                    catch (Exception exc)
                    {
                        AddToLog("Opened right connection failed: " + exc.Message);
                        _lostconnection = true;

                        _errors= true;
                    }
                }

                AddToLog( "");

                // The child folder named like targetfolder is this source's subtree. The subfolder
                // node itself gets no MakeDir or DeleteDir call here; recursivesync acts on its
                // children, and the node is only marked Done afterwards.
                node = this._tree.childfolders[targetfolder];

                switch (node.action)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        node.action = ISyncNode.SyncAction.MoveLeft;
                        break;
                    case ISyncNode.SyncAction.MoveRight:
                        node.action = ISyncNode.SyncAction.MoveRight;
                        break;
                    case ISyncNode.SyncAction.DeleteLeft:
                        break;
                    case ISyncNode.SyncAction.DeleteRight:
                        break;
                    case ISyncNode.SyncAction.Done:
                        break;
                }

                // The walk runs only when both opens succeeded and no cancel has arrived.
                if (!_cancel & !_errors)
                    recursivesync(node);

                // Done is set only after a clean pass, so a source that failed or was cancelled
                // keeps its previous action on the node.
                if (!_cancel & !_errors)
                    node.action = ISyncNode.SyncAction.Done;

                #region Closing connections
                // Each close is tried separately and only if the connection reports Connected, so
                // a failed left close still lets the right side close. Close failures are logged
                // but do not set _errors.
                AddToLog("");
                try
                {
                    if (_leftcon.Connected)
                    {
                        _leftcon.Close();
                        AddToLog("Closed left connection");
                    }
                }
                catch (Exception exc)
                {
                    AddToLog("Closed left connection failed: " + exc.Message);
                }

                try
                {
                    if (_rightcon.Connected)
                    {
                        _rightcon.Close();
                        AddToLog("Closed right connection");
                    }
                }
                catch (Exception exc)
                {
                    AddToLog("Closed right connection failed: " + exc.Message);
                }
                #endregion
                // Non-short-circuit OR with the value saved before this source. For example,
                // source 0 failing and source 1 succeeding gives false or true, which is true,
                // after the second iteration.
                _errors = _errors | preverrors;
            }

            _endtime = DateTime.Now;

            // The checks run in order: cancel (outside real-time mode) wins over errors, and
            // errors win over Complete. Every branch passes the same counters to UpdateInfo.
            if (_cancel & !_realtime)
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

            #region Closing log
            AddToLog("");
            AddToLog("--- Task completed ---");
            AddToLog("--- END OF TASK ---");
            #endregion

            // SaveLog runs before _task.Save and stores the log path in _task.LogFile, so the path
            // is already on the task when Save is called. With save false, the log text stays only
            // in _log.
            if (save)
            {
                SaveLog();
                _task.Save();
            }

            // true here means at least one source had an error.
            return _errors;
        }

        /// <summary>
        /// One-source variant of Sync. It uses source 0 and the target with their roots unchanged
        /// and walks from the tree root. It sets up the shadow-copy callback before resetting the
        /// counters and the log. Like Sync, it returns true when errors occurred.
        /// </summary>
        public bool SyncSingle(bool save = true)
        {
            LocalConnection lcon;
            ISyncNode node;

            _leftcon = _task[0].GetConnection();
            _rightcon = _task.Target.GetConnection();

            if (_config.CopyLockedFiles & _leftcon.Type == IConnection.ConnectionType.Local)
            {
                lcon = (LocalConnection)_leftcon ;
                _vsscallback = new LocalConnection.VSSCallback(VSSCallback);
                lcon[_vsscallback] = true;
            }

            _starttime = DateTime.Now;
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

            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateTime.Now.ToString() + " ---");
            AddToLog("");

            if (!_cancel)
            {
                try
                {
                    _leftcon.Open();
                    AddToLog("Opened left connection");
                }
                catch (Exception exc)
                {
                    AddToLog("Opened left connection failed: " + exc.Message);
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
                catch (Exception exc)
                {
                    AddToLog("Opened right connection failed: " + exc.Message);
                    _lostconnection = true;

                    _errors= true;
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
                    break;
                case ISyncNode.SyncAction.DeleteRight:
                    break;
                case ISyncNode.SyncAction.Done:
                    break;
            }

            // Same gate as in Sync: after a failed open the tree is not walked, and the root keeps
            // its action.
            if (!_cancel & !_errors)
                recursivesync(_tree);

            if (!_cancel & !_errors)
                _tree.action = ISyncNode.SyncAction.Done;

            #region Closing connections
            AddToLog("");
            try
            {
                if (_leftcon.Connected)
                {
                    _leftcon.Close();
                    AddToLog("Closed left connection");
                }
            }
            catch (Exception exc)
            {
                AddToLog("Closed left connection failed: " + exc.Message);
            }

            try
            {
                if (_rightcon.Connected)
                {
                    _rightcon.Close();
                    AddToLog("Closed right connection");
                }
            }
            catch (Exception exc)
            {
                AddToLog("Closed right connection failed: " + exc.Message);
            }

            #endregion

            // Taken after the connections close, so closing time falls inside the measured span,
            // as it does in Sync.
            _endtime = DateTime.Now;

            if (_cancel & !_realtime)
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

            #region Closing log
            AddToLog("");
            AddToLog("--- Task completed ---");
            AddToLog("--- END OF TASK ---");
            #endregion

            if (save)
            {
                SaveLog();
                _task.Save();
            }

            return _errors;
        }

        /// <summary>
        /// True once an open failed or Reconnect ran out of attempts during the current run.
        /// </summary>
        public bool LostConnection
        {
            get { return _lostconnection; }
        }

        /// <summary>
        /// Tries to restore con after a failed call and returns whether it is usable. It returns
        /// false at once when the task's Reconnect option is off. Otherwise it runs up to
        /// _reconnects rounds: a connection that already reports Connected is accepted, and a
        /// disconnected one is closed, waited on and reopened. The object is used in place and
        /// never replaced.
        /// </summary>
        private bool Reconnect(ref IConnection con)
        {
            if (!_task.AdvancedOptions.Reconnect)
                return false;

            for (int i = 1; i <= _reconnects; i++)
            {
                // A cancel between rounds returns the current Connected state instead of trying
                // again.
                if (_cancel)
                    return con.Connected;

                if (!con.Connected)
                {
                    try
                    {
                        con.Close();
                    }
                    catch(Exception exc)
                    {
                        //Ignore error, will try to reconnect again later if neccesary
                    }

                    // Waits GlobalMethods.ReconnectWait seconds in one-second steps and checks
                    // _cancel after each, so a cancel ends the wait within about a second. With a
                    // wait of 10 and five rounds, a dead link holds the caller for roughly 50
                    // seconds plus the open attempts.
                    for (int o = 0; o < GlobalMethods.ReconnectWait & !_cancel; o++)
                    {
                        Thread.Sleep(1000);
                    }

                    if (_cancel)
                        return false;

                    try
                    {
                        con.Open();
                        // A success refills the budget, so a later drop gets the full
                        // MaxReconnects rounds again.
                        _reconnects = GlobalMethods.MaxReconnects;
                        return true;
                    }
                    catch (Exception exc)
                    {
                        //attemp again
                        continue;
                    }
                }
                else //if connection already active then accept connection
                {
                    _reconnects = GlobalMethods.MaxReconnects;
                    return true;
                }
            }
            
            // All rounds failed: the budget drops to 0 and the loss is flagged, so LostConnection
            // reports it and later calls return false without trying.
            _reconnects = 0;
            _lostconnection = true;
            return false;
        }

        /// <summary>
        /// Walks one tree level: all child folders first, recursing into each, then the files of
        /// this level. Each node is marked Done after its step, whether the step worked or not.
        /// Failures in the logged steps set _errors, and the walk goes on.
        /// </summary>
        private void recursivesync(ISyncNode root)
        {
            foreach (ISyncNode folder in root.childfolders)
            {
                ISyncNode x = folder;

                // Before-counts come from the exists flags as they are now. MakeDir and DeleteDir
                // change those flags, and the after-counts at the end of this iteration see the
                // changes.
                if (x.leftexists)
                    _prevleftfolders++;

                if (x.rightexists)
                    _prevrightfolders ++;

                switch (x.action)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        x.action = ISyncNode.SyncAction.MoveLeft;

                        try
                        {
                            if (!_cancel)
                            {
                                // The folder is made before the recursion so its children have a
                                // place to go. If MakeDir throws, the catch skips the recursion,
                                // and the subtree is not visited.
                                MakeDir(ref _leftcon, ref x, true);
                                AddToLog("[Copy to Source] [OK] " + x.leftfullname);
                            }

                            if (!_cancel)
                                recursivesync(x);
                        }
                        catch(Exception exc)
                        {
                            AddToLog("[Copy to Source] [FAILED] " + x.leftfullname + " : " + exc.Message);
                            _errors = true;
                        }
                        break;
                    case ISyncNode.SyncAction.MoveRight:
                        x.action = ISyncNode.SyncAction.MoveRight;

                        try
                        {
                            if (!_cancel)
                            {
                                MakeDir(ref _rightcon, ref x, false);
                                AddToLog("[Copy to Target] [OK] " + x.rightfullname);
                            }

                            if (!_cancel)
                                recursivesync(x);
                        }
                        catch(Exception exc)
                        {
                            AddToLog("[Copy to Target] [FAILED] " + x.rightfullname + " : " + exc.Message);
                            _errors = true;
                        }
                        break;
                    // For deletes the subtree is handled first, so its contents are dealt with
                    // before the folder itself is deleted. The recursion is outside the try, so
                    // only a DeleteDir failure is logged here.
                    case ISyncNode.SyncAction.DeleteLeft:
                        if (!_cancel)
                            recursivesync(x);
                        try
                        {
                            if (!_cancel)
                            {
                                DeleteDir(ref _leftcon, ref x, true);
                                AddToLog("[Delete from Source] [OK] " + x.leftfullname);
                            }
                        }
                        catch(Exception exc)
                        {
                            AddToLog("[Delete from Source] [FAILED] " + x.leftfullname + " : " + exc.Message);
                            _errors = true;
                        }
                        break;
                    case ISyncNode.SyncAction.DeleteRight:
                        if (!_cancel)
                            recursivesync(x);
                        try
                        {
                            if (!_cancel)
                            {
                                DeleteDir(ref _rightcon, ref x, false);
                                AddToLog("[Delete from Target] [OK] " + x.rightfullname);
                            }
                        }
                        catch(Exception exc)
                        {
                            AddToLog("[Delete from Target] [FAILED] " + x.rightfullname + " : " + exc.Message);
                            _errors = true;
                        }
                        break;
                    // A folder that is already Done is still entered, because its children may
                    // carry their own actions.
                    case ISyncNode.SyncAction.Done:
                        if (!_cancel)
                            recursivesync(x);
                        break;
                }

                // Set even when the step failed. Example for the counts below: a folder with
                // DeleteRight that existed on the right adds 1 to _prevrightfolders, and once
                // DeleteDir clears rightexists it adds nothing to _rightfolders.
                x.action = ISyncNode.SyncAction.Done;

                //Add to statistics
                if (x.leftexists)
                    _leftfolders++;
                if (x.rightexists)
                    _rightfolders++;

            }

            foreach (ISyncNode childfile in root.childfiles)
            {
                ISyncNode x = childfile;

                // Left size is read through x[false] and right size through get_rightsize(false),
                // the same reads used for the after-totals at the end of the loop.
                if (x.leftexists)
                {
                    _prevleftfiles += 1;
                    _prevleftsize += x[false];
                }

                if (x.rightexists)
                {
                    _prevrightfiles += 1;
                    _prevrightsize += x.get_rightsize(false);
                }

                // Once _cancel is set, the remaining files are only counted and marked Done; no
                // action runs for them.
                if (!_cancel)
                {
                    // A conflict is first turned into a plain action by the OnConflict option.
                    // Skip becomes Done, CopyToSource becomes MoveLeft, CopyToTarget becomes
                    // MoveRight, and OverwriteOldest lets DateCompare choose. If OnConflict holds
                    // a value not listed, Conflict stays, matches none of the cases below, and the
                    // file is only marked Done.
                    if (x.action == ISyncNode.SyncAction.Conflict)
                    {
                        switch (_config.OnConflict)
                        {
                            case AdvancedOptions.ConflictAction.Skip:
                                x.action = ISyncNode.SyncAction.Done;
                                break;

                            case AdvancedOptions.ConflictAction.CopyToSource:
                                x.action = ISyncNode.SyncAction.MoveLeft;
                                break;

                            case AdvancedOptions.ConflictAction.CopyToTarget:
                                x.action = ISyncNode.SyncAction.MoveRight;
                                break;

                            case AdvancedOptions.ConflictAction.OverwriteOldest:
                                // Example: left dated 10:05 and right dated 10:02 gives 1, so the
                                // newer left copy overwrites the right (MoveRight). Dates 30
                                // seconds apart give 0, and the file is skipped.
                                switch (DateCompare(x.leftdate, x.rightdate))
                                {
                                    case -1:
                                        x.action = ISyncNode.SyncAction.MoveLeft;
                                        break;

                                    case 1:
                                        x.action = ISyncNode.SyncAction.MoveRight;
                                        break;

                                    default:
                                        x.action = ISyncNode.SyncAction.Done;
                                        break;
                                }
                                break;
                        }
                    }

                    switch (x.action)
                    {
                        case ISyncNode.SyncAction.MoveLeft:
                            x.action = ISyncNode.SyncAction.MoveLeft;
                            try
                            {
                                // MoveLeft copies right to left: _rightcon supplies the stream and
                                // _leftcon is the destination.
                                Copy(ref _rightcon, ref _leftcon, ref x, true);
                                AddToLog("[Copy to Source] [OK] " + x.leftfullname);
                                x.synced = true;
                            }
                            catch (Exception exc)
                            {
                                try
                                {
                                    // Both connections go through Reconnect. The single &
                                    // evaluates both calls even when the first fails, so each side
                                    // gets its attempt. One more Copy runs only if both report
                                    // usable. A throw from that second Copy is caught below and
                                    // logged as FAILED with the message of exc.
                                    if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
                                    {
                                        Copy(ref _rightcon, ref _leftcon, ref x, true);
                                        break;
                                    }
                                    else
                                    {
                                        throw new Exception("Connection lost");
                                    }
                                }
                                catch (Exception exc2)
                                {
                                    AddToLog("[Copy to Source] [FAILED] " + x.leftfullname + " : " + exc.Message);
                                    // A failure during a cancel does not count as an error. With
                                    // _cancel true, _errors keeps its old value; for example,
                                    // false stays false.
                                    _errors = _errors | !_cancel;
                                    x.synced = false;
                                }
                            }
                            break;
                        case ISyncNode.SyncAction.MoveRight:
                            x.action = ISyncNode.SyncAction.MoveRight;
                            try
                            {
                                // MoveRight is the backup direction: left supplies the stream and
                                // right is the destination.
                                Copy(ref _leftcon, ref _rightcon, ref x, false);
                                AddToLog("[Copy to Target] [OK] " + x.rightfullname);
                                x.synced = true;
                            }
                            catch (Exception exc)
                            {
                                try
                                {
                                    if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
                                    {
                                        Copy(ref _leftcon, ref _rightcon, ref x, false);
                                        break;
                                    }
                                    else
                                    {
                                        throw new Exception("Connection lost");
                                    }
                                }
                                catch (Exception exc2)
                                {
                                    AddToLog("[Copy to Target] [FAILED] " + x.rightfullname + " : " + exc.Message);
                                    _errors = _errors | !_cancel;
                                    x.synced = false;
                                }
                            }
                            break;
                        case ISyncNode.SyncAction.DeleteLeft:
                            // No retry here, because Delete does its own single retry after
                            // Reconnect.
                            try
                            {
                                Delete(ref _leftcon, ref x, true);
                                AddToLog("[Delete from Source] [OK] " + x.leftfullname);
                            }
                            catch (Exception exc)
                            {
                                AddToLog("[Delete from Source] [FAILED] " + x.leftfullname + " : " + exc.Message);
                                _errors = true;
                            }
                            // Cleared whether or not the delete worked.
                            x.synced = false;
                            break;
                        case ISyncNode.SyncAction.DeleteRight:
                            try
                            {
                                Delete(ref _rightcon, ref x, false);
                                AddToLog("[Delete from Target] [OK] " + x.rightfullname);
                            }
                            catch (Exception exc)
                            {
                                AddToLog("[Delete from Target] [FAILED] " + x.rightfullname + " : " + exc.Message);
                                _errors = true;
                            }
                            x.synced = false;
                            break;
                    }
                }

                // Every file ends Done, including failed and cancelled ones. The totals below read
                // exists flags that Copy and Delete have already updated, so a file newly copied
                // to the right now counts in _rightfiles.
                x.action = ISyncNode.SyncAction.Done;

                //Add to statistics
                if (x.leftexists)
                {
                    _leftfiles += 1;
                    _leftsize += x[false];
                }
                if (x.rightexists)
                {
                    _rightfiles += 1;
                    _rightsize += x.get_rightsize(false);
                }

            }
        }

        /// <summary>
        /// Returns 1 when left is more than one minute newer than right, -1 when it is more than
        /// one minute older, and 0 within that range, both ends included. A left-minus-right of 90
        /// seconds is 1.5 minutes and gives 1; exactly 60 seconds gives 0.
        /// </summary>
        private int DateCompare(DateTime left, DateTime right)
        {
            TimeSpan time;

            time = left.Subtract(right);

            //Check for 1 minute leeway to compensate for filesystem differences
            if (1 < time.TotalMinutes)
            {
                return 1;
            }
            else if (-1 > time.TotalMinutes)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes a file from one side. With SavePrevious it renames the file into the backup tree
        /// instead, first replacing any older backup of the same name or creating the backup
        /// folders. The delete or rename is retried once after Reconnect and otherwise throws
        /// Connection lost. Then the node's exists flag and size are cleared, and
        /// StatusChangeByName is raised.
        /// </summary>
        private void Delete(ref IConnection con, ref ISyncNode file, bool left)
        {
            if (left)
            {
                if (_config.SavePrevious)
                {
                    // The FileExists check and the backup delete are not retried, so their
                    // failures go straight to the caller. CreatePath has its own retry.
                    if (con.FileExists(ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator)))
                    {
                        con.Delete(ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                    }
                    else
                    {
                        CreatePath(ref con, ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                    }

                    try
                    {
                        con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                    }
                    catch(Exception exc)
                    {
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
                else
                {

                    try
                    {
                        con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    catch(Exception exc)
                    {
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
                // The left flags are cleared without asking the connection. The right branch below
                // first asks FileExists and skips the work when the file is already gone, but it
                // clears its flags in both cases.
                file.leftexists = false;
                file[false] = 0;
            }
            else
            {
                if (con.FileExists(ConvertPath(file.rightfullname, con.DirectorySeperator)))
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
                        catch(Exception exc)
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
                        catch(Exception exc)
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
                file.rightexists = false;
                file.set_rightsize(false, 0);
            }

            // Reported by full name with the delete action of the side, after the node flags are
            // already cleared.
            if (left)
            {
                if (StatusChangeByName != null)
                {
                    StatusChangeByName(file.leftfullname, ISyncNode.SyncAction.DeleteLeft);
                }
            }
            else
            {
                if (StatusChangeByName != null)
                {
                    StatusChangeByName(file.rightfullname, ISyncNode.SyncAction.DeleteRight);
                }
            }
        }

        /// <summary>
        /// Creates each folder above the file named in path, one level at a time, retrying each
        /// once after Reconnect. With separator \ and path \old\docs\sub\a.txt, the parts are
        /// empty, old, docs, sub and a.txt. The loop creates \old, \old\docs and \old\docs\sub,
        /// skipping the leading empty part and the file name. Convert.ToChar requires the separator
        /// to be exactly one character.
        /// </summary>
        private void CreatePath(ref IConnection con, string path)
        {
            string head = con.DirectorySeperator;
            string[] path_parts = path.Split(Convert.ToChar(con.DirectorySeperator));

            for (int i = 1; i < path_parts.Length - 1; i++)
            {
                try
                {
                    con.CreateDirectory(head + path_parts[i]);
                }
                catch(Exception exc)
                {
                    if (Reconnect(ref con))
                    {
                        con.CreateDirectory(head + path_parts[i]);
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }
                }

                // head keeps a trailing separator so that the next part is appended under the
                // current folder.
                head = head + path_parts[i] + con.DirectorySeperator;
            }
        }

        /// <summary>
        /// Used on a cancel before any data is sent. It renames a file already moved to the backup
        /// back to its own name, ignoring rename errors, and then always throws Copy cancelled, so
        /// the calling Copy never continues past it.
        /// </summary>
        private void CancelCopy(IConnection destination, string fullname, bool moved)
        {
            if (moved)
            {
                try
                {
                    destination.Rename(ConvertPath(_backupdir + fullname, destination.DirectorySeperator), ConvertPath(fullname, destination.DirectorySeperator));
                }
                catch
                {
                }
            }
            throw new Exception("Copy cancelled");
        }

        /// <summary>
        /// Copies one file from source to destination, streaming it through the buffer. On failure
        /// or cancel it throws. With SavePrevious it keeps the replaced file in the backup folder.
        /// </summary>
        private void Copy(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
        {
            // Collects failures from steps whose exceptions are swallowed, so cleanup can run
            // before a single exception is thrown.
            bool operror = false;
            // Records that the existing destination file was renamed into the backup tree;
            // CancelCopy undoes that rename.
            bool moved = false;

            // Without SafeCopy, the existing destination file is cleared away before the new data
            // is written: it is moved to the backup tree with SavePrevious, or deleted otherwise,
            // with a delete failure ignored. With SafeCopy this step waits until the new file is
            // complete.
            if (!_config.SafeCopy)
            {
                // Left existence comes from the node's flag; right existence is asked of the
                // destination connection.
                if (toleft & file.leftexists)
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
                            moved = true;
                        }
                        catch
                        {
                            operror = true;
                        }
                    }
                    else
                    {

                        try
                        {
                            destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        catch
                         {

                        }
                    }
                }
                else if (!toleft & destination.FileExists(ConvertPath(file.rightfullname, destination.DirectorySeperator)))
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
                        catch
                        {
                            operror = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // A failed backup move stops the copy before the source is read.
            if (operror)
            {
                throw new Exception("Error saving previous file");
            }

            // Cancel is checked here and again before the download; CancelCopy always throws.
            if (_cancel)
                CancelCopy(destination, toleft ? file.leftfullname : file.rightfullname, moved);

            FileInformation finfo;

            // The source file details give the size and are what Download and Upload are called
            // with. If they cannot be read, a file moved to the backup is renamed back before the
            // throw.
            if (toleft)
            {
                    try
                    {
                        finfo = source.FileDetail(ConvertPath(file.rightfullname, source.DirectorySeperator),"");
                    }
                    catch(Exception exc)
                    {
                        if ((!_config.SafeCopy & _config.SavePrevious))
                        {
                            try
                            {
                                destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                            }
                            catch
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
                        finfo = source.FileDetail(ConvertPath(file.leftfullname, source.DirectorySeperator), "");
                    }
                    catch(Exception exc)
                    {
                        if ((!_config.SafeCopy & _config.SavePrevious))
                        {
                            try
                            {
                                destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
                            }
                            catch
                            {
                            }
                        }
                        throw new Exception("Error getting source file details");
                    }
            }

            if (_cancel)
                CancelCopy(destination, toleft ? file.leftfullname : file.rightfullname, moved);

            // A failed download gets the same restore and throw as a failed FileDetail.
            Stream sourcestream;
            try
            {
                sourcestream = source.Download(finfo);
            }
            catch(Exception exc)
            {
                if ((!_config.SafeCopy & _config.SavePrevious))
                {
                    try
                    {
                        if (toleft)
                        {
                            destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        else
                        {
                            destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                    }
                    catch
                    {
                    }
                }

                throw new Exception("Error getting source file stream");
            }

            Stream destinationstream = null;

            string randomname = "";

            // With SafeCopy the data goes to a temporary file in the destination folder, named by
            // the node's path name plus a random string. The name is drawn again while FileExists
            // reports it taken. The real file is replaced only after the whole copy has succeeded.
            if (_config.SafeCopy)
            {
                randomname = GetRandomString(10);
                if (toleft)
                {
                    while (destination.FileExists(ConvertPath(file.leftpathname + randomname, destination.DirectorySeperator)))
                    {
                        randomname = GetRandomString(10);
                    }
                    try
                    {
                        destinationstream = destination.Upload(finfo, ConvertPath(file.leftpathname + randomname, destination.DirectorySeperator));
                    }
                    catch(Exception exc)
                    {
                        operror = true;
                    }
                }
                else
                {
                    while (destination.FileExists(ConvertPath(file.rightpathname + randomname, destination.DirectorySeperator)))
                    {
                        randomname = GetRandomString(10);
                    }
                    try
                    {
                        destinationstream = destination.Upload(finfo, ConvertPath(file.rightpathname + randomname, destination.DirectorySeperator));
                    }
                    catch (Exception exc)
                    {
                        operror = true;
                    }
                }
            }
            else
            {
                // Without SafeCopy the upload writes straight to the final name, whose old file
                // was already moved or deleted above.
                try
                {
                    if (toleft)
                    {
                        destinationstream = destination.Upload(finfo, ConvertPath(file.leftfullname, destination.DirectorySeperator));
                    }
                    else
                    {
                        destinationstream = destination.Upload(finfo, ConvertPath(file.rightfullname, destination.DirectorySeperator));
                    }
                }
                catch(Exception exc)
                {
                    operror = true;
                }
            }

            // On cancel the streams are closed and the saved previous file is restored, and then
            // the cancel is raised, so the file is logged as failed and not as copied.
            if (operror | _cancel)
            {
                if (_cancel)
                {
                    try
                    {
                        destinationstream.Close();
                    }
                    catch
                    {
                    }
                    try
                    {
                        destination.endUpload();
                    }
                    catch
                    {
                    }
                }

                // No data has been written yet, so the file moved to the backup is renamed back
                // under its original name.
                if ((!_config.SafeCopy & _config.SavePrevious))
                {
                    try
                    {
                        if (toleft)
                        {
                            destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        else
                        {
                            destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                    }
                    catch
                    {
                    }
                }
                // In this block the source stream and the download are always closed, ignoring
                // errors; the destination side is closed here only on a cancel.
                try
                {
                    sourcestream.Close();
                }
                catch
                {
                }

                try
                {
                    source.endDownload();
                }
                catch
                {
                }

                if (_cancel)
                    throw new Exception("Copy cancelled");
                else
                    throw new Exception("Error getting target file stream");
            }

            // Buffer of BufferSize KiB plus one byte; a BufferSize of 64 gives 65537 bytes per
            // Read.
            byte[] buffer = new byte[_config.BufferSize * 1024 + 1];

            int read = 0;
            long copied = 0;
            long max = finfo.Size;

            // StatusChange reports the file and direction once. Then CopyStatusChange reports 0 of
            // finfo.Size before the first read.
            if (toleft)
            {
                    if (StatusChange != null)
                    {
                        StatusChange(finfo, ISyncNode.SyncAction.MoveLeft);
                    }
            }
            else
            {
                    if (StatusChange != null)
                    {
                        StatusChange(finfo, ISyncNode.SyncAction.MoveRight);
                    }
            }

            if (CopyStatusChange != null)
            {
                CopyStatusChange(copied,max,0);
            }

            // Reading and writing repeat until Read returns 0, an I/O step throws, or _cancel is
            // set. After each block, CopyStatusChange gets the running total, the size and the
            // block length. For a 100000 byte file and full 65537 byte reads, the totals go 65537,
            // then 100000, then a final call with 0 read.
            do
            {
                    try
                    {
                        read = sourcestream.Read(buffer, 0, buffer.Length);
                        destinationstream.Write(buffer, 0, read);
                    }
                    catch(Exception exc)
                    {
                        operror = true;
                    }

                copied += read;

                if (CopyStatusChange != null)
                {
                    CopyStatusChange(copied, max, read);
                }

            } while (!(read == 0 | operror | _cancel));

            // Flush, close and endUpload failures mark the copy as failed, because the destination
            // may then be incomplete. Failures in source close and endDownload are ignored.
            try
            {
                destinationstream.Flush();
            }
            catch
            {
                operror = true;
            }

            try
            {
                destinationstream.Close();
            }
            catch
            {
                operror = true;
            }

            try
            {
                sourcestream.Close();
            }
            catch
            {
            }

            try
            {
                destination.endUpload();
            }
            catch
            {
                operror = true;
            }

            try
            {
                source.endDownload();
            }
            catch
            {
            }

            // Cleanup depends on the mode. Without SafeCopy but with SavePrevious, the partial
            // file is deleted and the backup renamed back. Without SafeCopy alone, the partial
            // file is deleted. With SafeCopy only the temporary file is deleted, and the original
            // destination file was never touched.
            if (operror | _cancel)
            {
                if ((!_config.SafeCopy & _config.SavePrevious))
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
                    catch
                    {
                    }
                }
                else if (!_config.SafeCopy)
                {
                    try
                    {
                        if (toleft)
                        {
                            destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        else
                        {
                            destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                    }
                    catch
                    {
                    }
                }
                else if (_config.SafeCopy)
                {
                    try
                    {
                        if (toleft)
                        {
                            destination.Delete(ConvertPath(file.leftpathname + randomname, destination.DirectorySeperator));
                        }
                        else
                        {
                            destination.Delete(ConvertPath(file.rightpathname + randomname, destination.DirectorySeperator));
                        }
                    }
                    catch
                    {
                    }
                }

                if (_cancel)
                    throw new Exception("Copy cancelled");
                else
                    throw new Exception("Error during copy process");
            }

            // SafeCopy swap: the existing file is moved to the backup tree (with SavePrevious) or
            // deleted, and then the temporary file is renamed to the final name. Any failure in
            // these steps throws Error renaming temp file.
            if (_config.SafeCopy)
            {
                try
                {
                    if (toleft)
                    {
                        // Left existence again comes from the node flag; for the right side,
                        // existTo comes from a fresh FileExists call on the destination.
                        if ((_config.SavePrevious & file.leftexists))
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
                        
                        destination.Rename(ConvertPath(file.leftpathname + randomname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                    }
                    else
                    {
                        bool existTo = destination.FileExists(ConvertPath(file.rightfullname, destination.DirectorySeperator));

                        if ((_config.SavePrevious & existTo))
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
                        else if (existTo)
                        {
                            destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                        
                        destination.Rename(ConvertPath(file.rightpathname + randomname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
                    }
                }
                catch(Exception exc)
                {
                    throw new Exception("Error renaming temp file");
                }
            }
            // Runs after the file is under its final name. If SyncTime throws, the exists flag and
            // size are not updated, and the caller handles it like any other Copy failure.
            SyncTime(ref source, ref destination, ref file, toleft);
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
        /// Builds a string from characters drawn from the list of lowercase letters and digits,
        /// using a new Random instance. A request for 1 or fewer characters returns an empty
        /// string. Copy uses the result for temporary file names and draws again if the name is
        /// taken.
        /// </summary>
        public string GetRandomString(int NumberOfChars)
        {
            string sTemp;
            Random oRandom;
            char[] cChar = new[] { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

            sTemp = "";
            if (NumberOfChars <= 1)
                return sTemp;
            else
            {
                oRandom = new Random();
                for (int i = 0; i <= NumberOfChars; i++)
                {
                    sTemp = sTemp + cChar[oRandom.Next(0, 34)];
                }
                return sTemp;
            }
        }

        /// <summary>
        /// Removes a folder on one side, retrying once after Reconnect and throwing Connection lost
        /// if that fails. Then it clears the node's exists flag and raises StatusChangeByName. By
        /// the time this runs, recursivesync has already handled the folder's children.
        /// </summary>
        private void DeleteDir(ref IConnection con, ref ISyncNode file, bool left)
        {
            if (left)
            {

                try
                {
                    con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                }
                catch(Exception exc)
                {
                    if (Reconnect(ref con))
                    {
                        con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    else
                    {
                        throw new Exception("Connection lost");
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
                catch(Exception exc)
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

            if (left)
            {
                if (StatusChangeByName != null)
                {
                    StatusChangeByName(file.leftfullname, ISyncNode.SyncAction.DeleteLeft);
                }
            }
            else
            {
                if (StatusChangeByName != null)
                {
                    StatusChangeByName(file.rightfullname, ISyncNode.SyncAction.DeleteRight);
                }
            }
        }

        /// <summary>
        /// Makes sure a folder exists on one side. The left branch trusts the node's leftexists
        /// flag, while the right branch asks DirectoryExists on the connection. A failed create is
        /// retried once after Reconnect. Afterwards the exists flag is set, and on the right side
        /// the folder's date becomes the current local time.
        /// </summary>
        private void MakeDir(ref IConnection con, ref ISyncNode file, bool left)
        {
            if (left)
            {
                if (!(file.leftexists))
                {

                    try
                    {
                        con.CreateDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    catch(Exception exc)
                    {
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
                if (!(con.DirectoryExists(ConvertPath(file.rightfullname, con.DirectorySeperator))))
                {

                    try
                    {
                        con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
                    }
                    catch(Exception exc)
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
                file.rightdate = DateTime.Now;
                file.rightexists = true;
            }

            if (left)
            {
                if (StatusChangeByName != null)
                {
                    StatusChangeByName(file.leftfullname, ISyncNode.SyncAction.MoveLeft);
                }
            }
            else
            {
                if (StatusChangeByName != null)
                {
                    StatusChangeByName(file.rightfullname, ISyncNode.SyncAction.MoveRight);
                }
            }
        }

        /// <summary>
        /// Copies the modification time from the other side of the node to the file just written.
        /// The value given to SetTime is the node date minus destination.TimeDiff(), and the
        /// fallback read adds TimeDiff back, so both paths store dates on the same basis. With a
        /// TimeDiff of one hour, a right date of 12:00 is written to the left file as 11:00, and
        /// leftdate becomes 12:00.
        /// </summary>
        private void SyncTime(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
        {
            if (toleft)
            {
                if (destination.SetTime(ConvertPath(file.leftfullname, destination.DirectorySeperator), file.rightdate.Subtract(destination.TimeDiff())))
                {
                    file.leftdate = file.rightdate;
                }
                else
                {
                    // If SetTime reports false, the time the file actually got is read back and
                    // shifted by TimeDiff, so the node records what the destination holds. A file
                    // showing 11:30 with a one-hour TimeDiff gives 12:30.
                    FileInformation info = destination.FileDetail(ConvertPath(file.leftfullname, destination.DirectorySeperator),"");
                    file.leftdate = info.FileDateTime.Add(destination.TimeDiff());
                }
            }
            else
            {
                if (destination.SetTime(ConvertPath(file.rightfullname, destination.DirectorySeperator), file.leftdate.Subtract(destination.TimeDiff())))
                {
                    file.rightdate = file.leftdate;
                }
                else
                {
                    FileInformation info = destination.FileDetail(ConvertPath(file.rightfullname, destination.DirectorySeperator),"");
                    file.rightdate = info.FileDateTime.Add(destination.TimeDiff());
                }
            }
        }

        /// <summary>
        /// Replaces each backslash with the connection's separator, so \docs\a.txt becomes
        /// /docs/a.txt for a / separator and is unchanged for \.
        /// </summary>
        private string ConvertPath(string path, string seperator)
        {
            return path.Replace("\\", seperator);
        }

        /// <summary>
        /// Every line ends with CRLF, so an empty string adds a blank line.
        /// </summary>
        private void AddToLog(string line)
        {
            _log += line + "\r\n";
        }

        /// <summary>
        /// Writes _log to disk with the newest run first. Without a stored LogFile it takes the
        /// first free name among TaskID.log, TaskID(1).log, TaskID(2).log and so on, so that case
        /// goes to the else branch and creates a new file. With a stored LogFile that exists, the
        /// new text goes to a temporary file, the old log is appended after it up to the size
        /// limit, and the temporary file then replaces the old log.
        /// </summary>
        private void SaveLog()
        {
            FileInfo logfileinfo;

            if (_task.LogFile == null)
            {
                logfileinfo = GlobalMethods.GetFileInfo(_task.Info.TaskID + ".log");
                int i = 1;
                while (logfileinfo.Exists)
                {
                    logfileinfo = GlobalMethods.GetFileInfo(_task.Info.TaskID + "(" + i + ").log");
                    i++;
                }
            }
            else
            {
                logfileinfo = new FileInfo(_task.LogFile);
            }


            if (logfileinfo.Exists)
            {
                FileInfo tempfileinfo = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + ".log");
                int i = 1;
                while (tempfileinfo.Exists)
                {
                    tempfileinfo = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + "(" + i + ").log");
                    i++;
                }

                // The new run is written first, then five blank lines as a divider, then the older
                // content.
                StreamWriter templogfileinfo = new StreamWriter(tempfileinfo.FullName);
                templogfileinfo.Write(_log);
                templogfileinfo.WriteLine("");
                templogfileinfo.WriteLine("");
                templogfileinfo.WriteLine("");
                templogfileinfo.WriteLine("");
                templogfileinfo.WriteLine("");

                StreamReader load = new StreamReader(logfileinfo.FullName);
                string inLine = "";
                // size counts characters without line breaks, starting from the new log's length,
                // and copying stops once size reaches GlobalMethods.LogSize KiB; a LogSize of 0
                // means no limit. With LogSize 100 the limit is 102400, so a 2000 character new
                // log is followed by about 100400 characters of old lines, plus the line that
                // crosses the limit.
                long size = _log.Length;
                long maxsize = (GlobalMethods.LogSize * 1024);

                while (!(inLine == null) & (size < maxsize | maxsize == 0))
                {
                    inLine = load.ReadLine();

                    if ((inLine != null))
                    {
                        size += inLine.Length;
                    }
                    templogfileinfo.WriteLine(inLine);
                }

                load.Close();
                templogfileinfo.Close();

                // The old log is deleted only after both files are closed, and then the temporary
                // file takes its name. FileInfo.MoveTo updates the object's path, so logfileinfo
                // again names the log file.
                logfileinfo.Delete();
                tempfileinfo.Refresh();
                tempfileinfo.MoveTo(logfileinfo.FullName);
                logfileinfo = tempfileinfo;
            }
            else
            {
                // Creates the folder of the log path if it is missing; DirectoryInfo.Create does
                // nothing when the folder already exists.
                DirectoryInfo directoryInfo = logfileinfo.Directory;
                directoryInfo.Create();

                StreamWriter templogfileinfo = new StreamWriter(logfileinfo.FullName);
                templogfileinfo.Write(_log);
                templogfileinfo.Close();
            }

            // The path is stored so that later runs of the task prepend to the same file.
            _task.LogFile = logfileinfo.FullName;
        }


        /// <summary>
        /// Shadow-copy callback registered on a local source connection. A null file is ignored;
        /// otherwise the file is reported through StatusChange with action MakeVSS.
        /// </summary>
        private void VSSCallback(FileInformation file)
        {
            if (file == null)
                return;

            if (StatusChange != null)
            {
                StatusChange(file, ISyncNode.SyncAction.MakeVSS);
            }
        }
    }
}
