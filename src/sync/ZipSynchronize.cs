/*
 * Runs a backup task whose target is a zip archive. It walks the task's comparison tree and, for
 * each folder and file node, creates, copies or deletes on the source connection or in the
 * archive, following the node's action and the conflict settings. Sync gives each source its own
 * top folder inside one archive that is opened once, while SyncSingle maps a single source
 * straight onto the archive root. recursivesync does the work for each node through Copy, Delete,
 * MakeDir and DeleteDir, which retry through Reconnect, and it keeps the size, file and folder
 * counters that are reported back to the task. The archive connection's per-entry start and finish
 * events are mapped back to tree nodes through GetNode, and a text log built in memory is written
 * ahead of the older log text by SaveLog.
 */
using sync.My;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static sync.ISynchronize;
using static sync.ISyncNode;

namespace sync
{
    /// <summary>
    /// One run of one task. Counters, log, flags and connections are instance fields that Sync or
    /// SyncSingle reset at the start, so two runs at once on one instance would mix their state.
    /// </summary>
    public class ZipSynchronize : ISynchronize
    {
        /// <summary>
        /// Backup folder for SavePrevious, kept with a leading backslash so it can be put in front
        /// of a node's full name. With a setting of backup and a file \A\f.txt, the saved copy goes
        /// to \backup\A\f.txt before ConvertPath puts in the connection's separator.
        /// </summary>
        private string _backupdir = "\\" + sync.My.MySettingsProperty.Settings.backupdir;
        private LocalConnection.VSSCallback _vsscallback;
        /// <summary>
        /// Every left connection opened by Sync is added here so that all of them can be closed
        /// after the last source; SyncSingle closes _leftcon directly instead.
        /// </summary>
        private List<IConnection> _leftcons = new List<IConnection>();

        private IConnection _leftcon;

        private ZipConnection __rightcon;

        /// <summary>
        /// Every assignment moves the UpdateStart and UpdateFinish handlers from the old archive
        /// connection to the new one. When the same instance is assigned again, as recursivesync
        /// does after each ref call, the handlers are removed and then added back, which leaves one
        /// subscription.
        /// </summary>
        private ZipConnection _rightcon
        {
            // Attribute: DebuggerNonUserCode
            get
            {
                return __rightcon;
            }

            // Attribute: MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode
            set
            {
                // These delegates are built anew on each call, but they still compare equal to the
                // earlier ones because delegate equality is by target and method, so the -= below
                // does detach the handlers added before.
                ZipConnection.UpdateFinishEventHandler obj = UpdateFinished;
                ZipConnection.UpdateStartEventHandler obj2 = UpdateStarted;
                if (__rightcon is object)
                {
                    __rightcon.UpdateFinish -= obj;
                    __rightcon.UpdateStart -= obj2;
                }

                // The old connection is detached before the field changes, so events from a
                // replaced connection no longer reach this instance.
                __rightcon = value;
                if (__rightcon is object)
                {
                    __rightcon.UpdateFinish += obj;
                    __rightcon.UpdateStart += obj2;
                }
            }
        }

        private Task _task;
        private sync.ISyncNode _tree;
        private AdvancedOptions _config;
        /// <summary>
        /// The counters come in pairs: the prev ones sum what existed on each side before a node
        /// was handled, the others what exists after, both summed over the whole run.
        /// </summary>
        private DateTime _starttime, _endtime;
        private long _leftsize, _rightsize, _prevleftsize, _prevrightsize;
        private int _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders;
        private TaskInfo.TaskState _taskstate;
        private string _log;
        /// <summary>
        /// _cancel is polled between steps of the walk; _errors is the value that Sync and
        /// SyncSingle return.
        /// </summary>
        private bool _cancel, _errors, _realtime;
        /// <summary>
        /// Attempts left for Reconnect. It starts at five, goes back to MaxReconnects after any
        /// success and drops to zero after a whole round fails.
        /// </summary>
        private int _reconnects = 5;
        private bool _lostconnection;
        /// <summary>
        /// Node found by the latest UpdateStarted, which UpdateFinished then marks.
        /// </summary>
        private sync.ISyncNode _lastnode;

        public event StatusChangeEventHandler StatusChange;

        public event StatusChangeByNameEventHandler StatusChangeByName;

        public event CopyStatusChangeEventHandler CopyStatusChange;

        /// <summary>
        /// task is only read here. The same tree object it holds is changed in place during the
        /// run, and realtime affects only how a cancelled run is reported.
        /// </summary>
        public ZipSynchronize(ref Task task, bool realtime)
        {
            _task = task;
            _tree = _task.Tree;
            _log = "";
            _config = task.AdvancedOptions;
            _realtime = realtime;
        }

        /// <summary>
        /// Handler for the archive's per-entry start event. It finds the entry's node, turns a
        /// Conflict into a concrete action according to OnConflict and remembers the node for
        /// UpdateFinished. Skip, CopyToSource and CopyToTarget write n.action directly, while
        /// OverwriteOldest only sets t, which the second switch then writes.
        /// </summary>
        public void UpdateStarted(string filename)
        {
            var n = GetNode(filename);
            var t = n.action;
            if (t == ISyncNode.SyncAction.Conflict)
            {
                switch (_config.OnConflict)
                {
                    case AdvancedOptions.ConflictAction.Skip:
                        {
                            n.action = ISyncNode.SyncAction.Done;
                            break;
                        }

                    case AdvancedOptions.ConflictAction.CopyToSource:
                        {
                            n.action = ISyncNode.SyncAction.MoveLeft;
                            break;
                        }

                    case AdvancedOptions.ConflictAction.CopyToTarget:
                        {
                            n.action = ISyncNode.SyncAction.MoveRight;
                            break;
                        }

                    case AdvancedOptions.ConflictAction.OverwriteOldest:
                        {
                            int x;
                            // DateCompare gives 1 when the left date is more than a minute newer.
                            // For example, left 10:05 against right 10:02 gives 1, so the archive
                            // copy is overwritten from the source; -1 gives the opposite
                            // direction.
                            x = DateCompare(n.leftdate, n.rightdate);
                            if (x == -1)
                            {
                                t = ISyncNode.SyncAction.MoveLeft;
                            }
                            else if (x == 1)
                            {
                                t = ISyncNode.SyncAction.MoveRight;
                            }
                            else
                            {
                                // A Done here is never written back, because the switch below has
                                // no Done case, so the node keeps Conflict.
                                t = ISyncNode.SyncAction.Done;
                            }

                            break;
                        }
                }
            }

            // Only MoveLeft and MoveRight are written back; for any other value of t, n.action
            // keeps whatever the first switch left in it.
            switch (t)
            {
                case ISyncNode.SyncAction.MoveLeft:
                    {
                        n.action = ISyncNode.SyncAction.MoveLeft;
                        break;
                    }

                case ISyncNode.SyncAction.MoveRight:
                    {
                        n.action = ISyncNode.SyncAction.MoveRight;
                        break;
                    }
            }

            _lastnode = n;
        }

        /// <summary>
        /// Marks the file named by the last UpdateStarted as Done, while folders keep their action.
        /// UpdateStarted has to run first, because until then _lastnode is unset.
        /// </summary>
        public void UpdateFinished(string filename)
        {
            if (_lastnode.IsFolder == false)
            {
                _lastnode.action = ISyncNode.SyncAction.Done;
            }
        }

        /// <summary>
        /// Walks down from _tree along a backslash path that starts with a backslash, so parts[0]
        /// is empty and skipped. For \A\B\f.txt the parts are empty, A, B and f.txt: the loop
        /// enters A and B, then f.txt is looked up among childfiles.
        /// </summary>
        private ISyncNode GetNode(string filename)
        {
            string[] parts;
            sync.ISyncNode n;
            int x;
            n = _tree;
            // TrimEnd takes off a trailing backslash before the split. \A\B\ becomes the parts
            // empty, A and B, the loop enters only A, and B is then taken from childfolders.
            parts = filename.TrimEnd('\\').Split('\\');
            var loopTo = Information.UBound(parts, 1) - 1;
            for (x = 1; x <= loopTo; x++)
                n = n.childfolders[n.childfolders.IndexOf(parts[x])];
            // filename still has the trailing backslash that was trimmed from parts, so it decides
            // between the folder list and the file list.
            if (filename.EndsWith("\\"))
                n = n.childfolders[n.childfolders.IndexOf(parts[Information.UBound(parts, 1)])];
            else
                n = n.childfiles[n.childfiles.IndexOf(parts[Information.UBound(parts, 1)])];
            return n;
        }

        /// <summary>
        /// Only sets a flag. The walk, Copy and Reconnect check it between steps, so an operation
        /// already in progress is not interrupted.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        /// <summary>
        /// True when an open failed or when Reconnect ran out of attempts in the latest run; each
        /// run resets it at the start.
        /// </summary>
        public bool LostConnection
        {
            get
            {
                return _lostconnection;
            }
        }

        /// <summary>
        /// Runs the whole task and returns true when any error was recorded. With several sources
        /// it opens the archive once, then for each source opens its connection, points the archive
        /// root at that source's folder and walks that folder's subtree. Afterwards it closes all
        /// connections, records the task info and, if save is set, writes the log and the task.
        /// </summary>
        public bool Sync(bool save = true) // As Boolean
        {
            // A single source skips the numbered top folders and goes through SyncSingle, which
            // keeps its own copy of this setup.
            if (_task.SourceCount == 1)
                return SyncSingle(save);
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
            _log = Constants.vbCrLf;
            _cancel = false;
            _errors = false;
            _lostconnection = false;
            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateAndTime.Now + " ---");
            AddToLog("");
            // The archive is opened once for all sources. If it fails to open, _errors stays set
            // and every source loop below skips recursivesync; an error in one source doesn't
            // skip the next.
            _rightcon = (ZipConnection)_task.Target.GetConnection();
            int i;
            // _cancel and _errors were reset just above, so this check always passes at this
            // point.
            if (_cancel == false & _errors == false)
            {
                try
                {
                    _rightcon.Open();
                    AddToLog("Opened right connection");
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    AddToLog("Opened right connection failed: " + ex.Message);
                    _errors = true;
                    _lostconnection = true;
                    ProjectData.ClearProjectError();
                }
            }

            // Kept so that each source starts from the result of opening the archive and not from
            // the previous source's errors.
            bool openerrors = _errors;
            var loopTo = _task.SourceCount - 1;
            for (i = 0; i <= loopTo; i++)
            {
                if (_cancel)
                {
                    break;
                }

                bool preverrors = _errors;
                _errors = openerrors;

                _leftcon = _task[i].GetConnection();
                // For local sources with locked-file copying turned on, VSSCallback is registered
                // on the connection through its indexer, and VSSCallback reports file information
                // as MakeVSS status changes.
                if (_config.CopyLockedFiles == true)
                {
                    if (_leftcon.Type == IConnection.ConnectionType.Local)
                    {
                        var LC = (LocalConnection)_leftcon;
                        _vsscallback = VSSCallback;
                        LC[_vsscallback] = true;
                    }
                }

                _leftcons.Add(_leftcon);
                // Each source lives under a top folder named by its index and folder name; for
                // example, source 0 with folder name Docs becomes (0) Docs.
                string rootfoldername = "(" + Conversions.ToString(i) + ") " + _task[i].FolderName;
                _rightcon.Root = _rightcon.DirectorySeperator + rootfoldername;
                // A failed left open sets _errors, which skips this source's walk; the next source
                // is not affected, because _errors is set from openerrors at the top of each pass.
                if (_cancel == false)
                {
                    try
                    {
                        _leftcon.Open();
                        AddToLog("Opened left connection");
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        AddToLog("Opened left connection failed: " + ex.Message);
                        _errors = true;
                        _lostconnection = true;
                        ProjectData.ClearProjectError();
                    }
                }

                AddToLog("");
                // The tree is expected to hold a top folder named exactly like rootfoldername for
                // each source.
                var n = _tree.childfolders[rootfoldername];
                switch (n.action)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        {
                            n.action = ISyncNode.SyncAction.MoveLeft;
                            break;
                        }

                    case ISyncNode.SyncAction.MoveRight:
                        {
                            n.action = ISyncNode.SyncAction.MoveRight;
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

                // Both conditions are checked again for every source; _errors holds this
                // source's errors here, and the earlier ones are put back after it.
                if (_cancel == false & _errors == false)
                    recursivesync(ref n);
                AddToLog("");
                // A source's top node is marked Done only when its walk ran without errors and
                // without a cancel; otherwise it keeps its action.
                if (_cancel == false & _errors == false)
                {
                    n.action = ISyncNode.SyncAction.Done;
                }

                _errors = _errors | preverrors;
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
                ProjectData.SetProjectError(ex);
                // The archive is written out on close, so a failed close is a failed backup.
                AddToLog("Closed right connection failed: " + ex.Message);
                _errors = true;
                ProjectData.ClearProjectError();
            }

            // A failed close of a left connection is logged but, unlike a failed archive close, is
            // not counted as an error.
            foreach (IConnection l in _leftcons)
            {
                try
                {
                    if (l.Connected)
                    {
                        l.Close();
                        AddToLog("Closed left connection");
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    AddToLog("Closed left connection failed: " + ex.Message);
                    ProjectData.ClearProjectError();
                }
            }

            _endtime = DateAndTime.Now;
            // A cancel is reported as Canceled only for runs that are not realtime; a cancelled
            // realtime run is reported as CompleteWithErrors or Complete, depending on _errors.
            if (_cancel == true & _realtime == false)
            {
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
            }
            else if (_errors == true)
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
            // With save false the log and the task are not written, and the log text stays only in
            // _log.
            if (save == true)
            {
                SaveLog();
                _task.Save();
            }

            return _errors;
        }

        /// <summary>
        /// Single-source form of Sync: the source maps onto the archive root and the whole tree is
        /// walked from _tree. The source connection is opened first and the archive only if that
        /// worked, so after a failed source open the archive is never opened.
        /// </summary>
        public bool SyncSingle(bool save = true)
        {
            _leftcon = _task[0].GetConnection();
            _rightcon = (ZipConnection)_task.Target.GetConnection();
            if (_config.CopyLockedFiles == true)
            {
                if (_leftcon.Type == IConnection.ConnectionType.Local)
                {
                    var LC = (LocalConnection)_leftcon;
                    _vsscallback = VSSCallback;
                    LC[_vsscallback] = true;
                }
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
            _log = Constants.vbCrLf;
            _cancel = false;
            _errors = false;
            _lostconnection = false;
            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateAndTime.Now + " ---");
            AddToLog("");
            if (_cancel == false)
            {
                try
                {
                    _leftcon.Open();
                    AddToLog("Opened left connection");
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    AddToLog("Opened left connection failed: " + ex.Message);
                    _errors = true;
                    _lostconnection = true;
                    ProjectData.ClearProjectError();
                }
            }

            // _errors here can only come from the left open just above, which is why a failed
            // source stops the archive from being opened.
            if (_cancel == false & _errors == false)
            {
                try
                {
                    _rightcon.Open();
                    AddToLog("Opened right connection");
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    AddToLog("Opened right connection failed: " + ex.Message);
                    _errors = true;
                    _lostconnection = true;
                    ProjectData.ClearProjectError();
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

            // The root node is passed by ref, so recursivesync works on the task's own tree.
            if (_cancel == false & _errors == false)
                recursivesync(ref _tree);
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
                ProjectData.SetProjectError(ex);
                // The archive is written out on close, so a failed close is a failed backup.
                AddToLog("Closed right connection failed: " + ex.Message);
                _errors = true;
                ProjectData.ClearProjectError();
            }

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
                ProjectData.SetProjectError(ex);
                AddToLog("Closed left connection failed: " + ex.Message);
                ProjectData.ClearProjectError();
            }

            // The root is marked Done after the connections are closed and only if nothing failed
            // and no cancel came, so a failed archive close also keeps the root's action. In Sync
            // the node is marked before the close.
            if (_cancel == false & _errors == false)
            {
                _tree.action = ISyncNode.SyncAction.Done;
            }

            _endtime = DateAndTime.Now;
            if (_cancel == true & _realtime == false)
            {
                _task.UpdateInfo(_starttime, _endtime, TaskInfo.TaskState.Canceled, _leftsize, _rightsize, _prevleftsize, _prevrightsize, _leftfiles, _rightfiles, _prevleftfiles, _prevrightfiles, _leftfolders, _rightfolders, _prevleftfolders, _prevrightfolders);
            }
            else if (_errors == true)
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
            if (save == true)
            {
                SaveLog();
                _task.Save();
            }

            return _errors;
        }

        /// <summary>
        /// Tries to bring one connection back and returns whether it is usable. It returns false at
        /// once when the Reconnect option is off or when no attempts are left. The caller retries
        /// its own operation once after a true result.
        /// </summary>
        private bool Reconnect(ref IConnection con)
        {
            if (_task.AdvancedOptions.Reconnect == false)
            {
                return false;
            }

            int x;
            // With five attempts left and a ReconnectWait of 10, a dead connection gets up to five
            // rounds of close, wait 10 seconds and open, about 50 seconds in total, before the
            // method gives up.
            var loopTo = _reconnects;
            for (x = 1; x <= loopTo; x++)
            {
                if (_cancel)
                {
                    // Under a cancel no further attempt is made, and the connection's current
                    // state is returned.
                    return con.Connected;
                }

                if (con.Connected == false)
                {
                    try
                    {
                        // Errors from the close are dropped, since the connection is already down.
                        con.Close();
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }

                    int i;
                    var loopTo1 = GlobalMethods.ReconnectWait;
                    // Waiting in one-second steps lets a cancel end the wait within about a
                    // second.
                    for (i = 0; i < loopTo1; i++)
                    {
                        if (_cancel)
                        {
                            return false;
                        }

                        Thread.Sleep(1000);
                    }

                    if (_cancel)
                    {
                        return false;
                    }

                    try
                    {
                        con.Open();
                        // Any success restores the full number of attempts for the next failure.
                        _reconnects = GlobalMethods.MaxReconnects;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }
                }
                else
                {
                    // A connection that reports itself as connected counts as recovered without a
                    // close or an open.
                    _reconnects = GlobalMethods.MaxReconnects;
                    return true;
                }
            }

            // With the count at zero, later calls on this instance skip the loop and return false,
            // and _lostconnection tells the caller that the connection was lost.
            _reconnects = 0;
            _lostconnection = true;
            return false;
        }

        /// <summary>
        /// Depth-first walk: all child folders are handled first, each acted on and descended into,
        /// then the child files. A node's sides are added to the prev counters before it is handled
        /// and to the current counters afterwards. A failure is logged and sets _errors without
        /// stopping the walk, and after a cancel the nodes still reached are counted without any
        /// action.
        /// </summary>
        private void recursivesync(ref ISyncNode root)
        {
            foreach (ISyncNode d in root.childfolders)
            {
                var n = d;
                if (n.leftexists)
                    _prevleftfolders += 1;
                if (n.rightexists)
                    _prevrightfolders += 1;
                // A folder whose action has no case here, Conflict included, is counted but
                // neither acted on nor descended into.
                switch (n.action)
                {
                    // The folder is created before the recursion so that its children have a
                    // parent. If MakeDir throws, the catch also skips the recursion, so the whole
                    // subtree is left alone.
                    case SyncAction.MoveLeft:
                        {
                            try
                            {
                                if (!_cancel)
                                {
                                    MakeDir(ref _leftcon, ref n, true);
                                    AddToLog("[Copy to Source] [OK] " + n.leftfullname);
                                }

                                if (!_cancel)
                                {
                                    recursivesync(ref n);
                                }
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                AddToLog("[Copy to Source] [FAILED] " + n.leftfullname + " : " + ex.Message);
                                _errors = true;
                                ProjectData.ClearProjectError();
                            }

                            break;
                        }

                    // MakeDir takes an IConnection by ref, so the archive connection goes through
                    // a local variable and is cast back, which runs the _rightcon setter again.
                    case SyncAction.MoveRight:
                        {
                            IConnection con;
                            try
                            {
                                if (!_cancel)
                                {
                                    con = _rightcon;
                                    MakeDir(ref con, ref n, false);
                                    _rightcon = (ZipConnection)con;
                                    AddToLog("[Copy to Target] [OK] " + n.rightfullname);
                                }

                                if (!_cancel)
                                {
                                    recursivesync(ref n);
                                }
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                AddToLog("[Copy to Target] [FAILED] " + n.rightfullname + " : " + ex.Message);
                                _errors = true;
                                ProjectData.ClearProjectError();
                            }

                            break;
                        }

                    // Deletion runs in the other order: the subtree is handled first, then the
                    // folder itself is removed.
                    case SyncAction.DeleteLeft:
                        {
                            if (!_cancel)
                            {
                                recursivesync(ref n);
                            }

                            try
                            {
                                if (!_cancel)
                                {
                                    DeleteDir(ref _leftcon, ref n, true);
                                    AddToLog("[Delete from Source] [OK] " + n.leftfullname);
                                }
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                AddToLog("[Delete from Source] [FAILED] " + n.leftfullname + " : " + ex.Message);
                                _errors = true;
                                ProjectData.ClearProjectError();
                            }

                            break;
                        }

                    case SyncAction.DeleteRight:
                        {
                            if (!_cancel)
                            {
                                recursivesync(ref n);
                            }

                            try
                            {
                                if (!_cancel)
                                {
                                    IConnection con;
                                    con = _rightcon;
                                    DeleteDir(ref con, ref n, false);
                                    _rightcon = (ZipConnection)con;
                                    AddToLog("[Delete from Target] [OK] " + n.rightfullname);
                                }
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                AddToLog("[Delete from Target] [FAILED] " + n.rightfullname + " : " + ex.Message);
                                _errors = true;
                                ProjectData.ClearProjectError();
                            }

                            break;
                        }

                    case SyncAction.Done:
                        {
                            if (!_cancel)
                            {
                                recursivesync(ref n);
                            }

                            break;
                        }
                }

                if (n.leftexists)
                    _leftfolders += 1;
                if (n.rightexists)
                    _rightfolders += 1;
            }

            // Files are handled only after every child folder and its subtree in this folder have
            // been handled.
            foreach (ISyncNode d2 in root.childfiles)
            {
                var n = d2;
                if (n.leftexists == true)
                {
                    _prevleftfiles += 1;
                    // n[false] and get_rightsize(false) read the two sizes. After a Copy or Delete
                    // the same reads return the new sizes, which the second pair of sums at the
                    // end of the loop relies on.
                    _prevleftsize += n[false];
                }

                if (n.rightexists == true)
                {
                    _prevrightfiles += 1;
                    _prevrightsize += n.get_rightsize(false);
                }

                // Once a cancel has come, the remaining files are still counted, but nothing is
                // done to them.
                if (!_cancel)
                {
                    var x = n.action;
                    int c;
                    // Conflicts are resolved as in UpdateStarted, except that x carries the result
                    // into the switch below. Skip writes Done to the node but leaves x as
                    // Conflict, so no case runs. OverwriteOldest leaves n.action as Conflict and
                    // acts only through x.
                    if (x == SyncAction.Conflict)
                    {
                        switch (_config.OnConflict)
                        {
                            case AdvancedOptions.ConflictAction.Skip:
                                {
                                    n.action = ISyncNode.SyncAction.Done;
                                    break;
                                }

                            case AdvancedOptions.ConflictAction.CopyToSource:
                                {
                                    n.action = ISyncNode.SyncAction.MoveLeft;
                                    x = ISyncNode.SyncAction.MoveLeft;
                                    break;
                                }

                            case AdvancedOptions.ConflictAction.CopyToTarget:
                                {
                                    n.action = ISyncNode.SyncAction.MoveRight;
                                    x = ISyncNode.SyncAction.MoveRight;
                                    break;
                                }

                            case AdvancedOptions.ConflictAction.OverwriteOldest:
                                {
                                    // For left 10:00:00 and right 10:00:40 the difference is under
                                    // a minute, so c is 0 and the file is left alone.
                                    c = DateCompare(n.leftdate, n.rightdate);
                                    if (c == -1)
                                    {
                                        x = ISyncNode.SyncAction.MoveLeft;
                                    }
                                    else if (c == 1)
                                    {
                                        x = ISyncNode.SyncAction.MoveRight;
                                    }
                                    else
                                    {
                                        x = ISyncNode.SyncAction.Done;
                                    }

                                    break;
                                }
                        }
                    }

                    switch (x)
                    {
                        // The archive is the source here, and the copy goes into the left side.
                        case SyncAction.MoveLeft:
                            {
                                try
                                {
                                    IConnection con;
                                    ZipConnection ltmp;
                                    con = _rightcon;
                                    ltmp = (ZipConnection)_leftcon;
                                    Copy(ref con, ref ltmp, ref n, true);
                                    _leftcon = ltmp;
                                    _rightcon = (ZipConnection)con;
                                    AddToLog("[Copy to Source] [OK] " + n.leftfullname);
                                    n.synced = true;
                                }
                                catch (Exception ex)
                                {
                                    // After a failure both connections go through Reconnect and
                                    // the copy is tried once more. The & evaluates both calls, so
                                    // the left side is reconnected even when the archive side was
                                    // not.
                                    ProjectData.SetProjectError(ex);
                                    try
                                    {
                                        IConnection con;
                                        con = _rightcon;
                                        bool reconnected = Reconnect(ref con);
                                        _rightcon = (ZipConnection)con;
                                        if (reconnected & Reconnect(ref _leftcon))
                                        {
                                            IConnection ltmp;
                                            ZipConnection rtmp;
                                            ltmp = _rightcon;
                                            rtmp = (ZipConnection)_leftcon;
                                            Copy(ref ltmp, ref rtmp, ref n, true);
                                            _leftcon = rtmp;
                                            _rightcon = (ZipConnection)ltmp;
                                            AddToLog("[Copy to Source] [OK] " + n.leftfullname);
                                            n.synced = true;
                                        }
                                        else
                                        {
                                            throw new Exception("Connection lost");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        ProjectData.SetProjectError(ex2);
                                        System.Exception ex3 = ex2;
                                        AddToLog("[Copy to Source] [FAILED] " + n.leftfullname + " : " + ex3.Message);
                                        // A failure that comes after a cancel, such as the Copy
                                        // cancelled exception, is logged but does not set _errors.
                                        _errors = _errors | !_cancel;
                                        n.synced = false;
                                        ProjectData.ClearProjectError();
                                    }

                                    ProjectData.ClearProjectError();
                                }

                                break;
                            }

                        case SyncAction.MoveRight:
                            {
                                try
                                {
                                    ZipConnection rtmp;
                                    rtmp = _rightcon;
                                    // Source to archive: Copy uploads the left file at the node's
                                    // right path.
                                    Copy(ref _leftcon, ref rtmp, ref n, false);
                                    _rightcon = rtmp;
                                    AddToLog("[Copy to Target] [OK] " + n.rightfullname);
                                    n.synced = true;
                                }
                                catch (Exception ex)
                                {
                                    ProjectData.SetProjectError(ex);
                                    try
                                    {
                                        IConnection ctmp;
                                        ctmp = _rightcon;
                                        bool reconnected = Reconnect(ref ctmp);
                                        _rightcon = (ZipConnection)ctmp;
                                        if (reconnected & Reconnect(ref _leftcon))
                                        {
                                            ZipConnection rtmp;
                                            rtmp = _rightcon;
                                            Copy(ref _leftcon, ref rtmp, ref n, false);
                                            _rightcon = rtmp;
                                            AddToLog("[Copy to Target] [OK] " + n.rightfullname);
                                            n.synced = true;
                                        }
                                        else
                                        {
                                            throw new Exception("Connection lost");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        ProjectData.SetProjectError(ex2);
                                        System.Exception ex3 = ex2;
                                        AddToLog("[Copy to Target] [FAILED] " + n.rightfullname + " : " + ex3.Message);
                                        _errors = _errors | !_cancel;
                                        n.synced = false;
                                        ProjectData.ClearProjectError();
                                    }

                                    ProjectData.ClearProjectError();
                                }

                                break;
                            }

                        case SyncAction.DeleteLeft:
                            {
                                try
                                {
                                    Delete(ref _leftcon, ref n, true);
                                    AddToLog("[Delete from Source] [OK] " + n.leftfullname);
                                }
                                catch (Exception ex)
                                {
                                    ProjectData.SetProjectError(ex);
                                    AddToLog("[Delete from Source] [FAILED] " + n.leftfullname + " : " + ex.Message);
                                    _errors = true;
                                    ProjectData.ClearProjectError();
                                }

                                // Whether or not the delete worked, the node's synced is left
                                // false.
                                n.synced = false;
                                break;
                            }

                        case SyncAction.DeleteRight:
                            {
                                try
                                {
                                    IConnection ltmp;
                                    ltmp = _rightcon;
                                    Delete(ref ltmp, ref n, false);
                                    _rightcon = (ZipConnection)ltmp;
                                    AddToLog("[Delete from Target] [OK] " + n.rightfullname);
                                }
                                catch (Exception ex)
                                {
                                    ProjectData.SetProjectError(ex);
                                    AddToLog("[Delete from Target] [FAILED] " + n.rightfullname + " : " + ex.Message);
                                    _errors = true;
                                    ProjectData.ClearProjectError();
                                }

                                n.synced = false;
                                break;
                            }
                    }
                }

                if (n.leftexists == true)
                {
                    _leftfiles += 1;
                    _leftsize += n[false];
                }

                if (n.rightexists == true)
                {
                    _rightfiles += 1;
                    _rightsize += n.get_rightsize(false);
                }
            }
        }

        /// <summary>
        /// Compares two times with one minute of slack: 1 when left is more than a minute later
        /// than right, -1 when it is more than a minute earlier, else 0. Times exactly one minute
        /// apart count as equal, because both tests are strict.
        /// </summary>
        private int DateCompare(DateTime left, DateTime right)
        {
            var ts = left.Subtract(right);
            if (ts.TotalMinutes > 1d)
            {
                return 1;
            }
            else if (ts.TotalMinutes < -1d)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes one file from one side. On the source side with SavePrevious, the file is moved
        /// into the backup folder instead of being deleted. In either case the node's existence
        /// flag and size for that side are cleared only once the removal worked.
        /// </summary>
        private void Delete(ref IConnection con, ref ISyncNode file, bool left)
        {
            if (left)
            {
                if (_config.SavePrevious == true)
                {
                    // An older backup copy is deleted first so the rename has a free name; when
                    // there is none, CreatePath builds the backup folders the rename needs.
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
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        // The rename is retried once after a successful Reconnect; a second
                        // failure, or a failed reconnect, makes the delete fail.
                        if (Reconnect(ref con))
                        {
                            con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }

                        ProjectData.ClearProjectError();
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
                        ProjectData.SetProjectError(ex);
                        if (Reconnect(ref con))
                        {
                            con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }

                        ProjectData.ClearProjectError();
                    }
                }

                // Any failure above has already thrown, so this point is reached only once the
                // file is gone from its place.
                file.leftexists = false;
                file[false] = 0L;
            }
            else
            {
                // On the archive side the file is deleted only if it is present, no backup is
                // kept, and no reconnect retry is made.
                if (con.FileExists(ConvertPath(file.rightfullname, con.DirectorySeperator)))
                {
                    con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
                }

                file.rightexists = false;
                file.set_rightsize(false, 0L);
            }
        }

        /// <summary>
        /// Creates every folder along a path except its last part, which is taken to be a file
        /// name. With / as separator, /backup/A/f.txt splits into empty, backup, A and f.txt, so
        /// /backup and then /backup/A are created.
        /// </summary>
        private void CreatePath(ref IConnection con, string path)
        {
            string[] p;
            int i;
            string t;
            t = con.DirectorySeperator;
            p = path.Split(Conversions.ToChar(con.DirectorySeperator));
            var loopTo = Information.UBound(p, 1) - 1;
            for (i = 1; i <= loopTo; i++)
            {
                try
                {
                    // Each failed create is retried once after a Reconnect; when the reconnect
                    // fails, the whole path fails with Connection lost.
                    con.CreateDirectory(t + p[i]);
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    if (Reconnect(ref con))
                    {
                        con.CreateDirectory(t + p[i]);
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }

                    ProjectData.ClearProjectError();
                }

                // t grows by one folder each pass, so each create gets the full path up to that
                // level.
                t = t + p[i] + con.DirectorySeperator;
            }
        }

        /// <summary>
        /// Copies one file between the two sides. For a copy to the source, any existing source
        /// file is first moved to the backup folder or deleted, and a failed move stops the copy.
        /// The source details are then read, a copy to the archive uploads the file, and at the end
        /// the dates are aligned and the destination side of the node is marked present with the
        /// source size.
        /// </summary>
        private void Copy(ref IConnection source, ref ZipConnection destination, ref ISyncNode file, bool toleft)
        {
            FileInformation f;
            bool error = false;

            // First Check if we already have file and move it to backupdir if we want
            if (toleft & file.leftexists)
            {
                // Any failure in saving the previous copy only sets error, and the throw below
                // then stops the copy before the source is touched.
                if (_config.SavePrevious == true)
                {
                    try
                    {
                        if (destination.FileExists(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator)))
                        {
                            destination.Delete(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                        }
                        else
                        {
                            IConnection ltmp;
                            ltmp = destination;
                            CreatePath(ref ltmp, ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                            destination = (ZipConnection)ltmp;
                        }

                        destination.Rename(ConvertPath(file.leftfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        error = true;
                        ProjectData.ClearProjectError();
                    }
                }
                else
                {
                    try
                    {
                        // Without SavePrevious a failed delete is ignored and the copy goes on.
                        destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }
                }
            }

            if (error == true)
            {
                throw new Exception("Error saving previous file");
            }

            // Cancel is checked after the old copy has been moved aside, so a cancelled copy can
            // leave the file only in the backup folder. The cancel is raised so the file is not
            // logged as copied.
            if (_cancel == true)
            {
                throw new Exception("Copy cancelled");
            }

            if (toleft)
            {
                try
                {
                    f = source.FileDetail(ConvertPath(file.rightfullname, source.DirectorySeperator), "");
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    // When the source can't be read and SafeCopy is off, the saved copy is renamed
                    // back so the source file is not lost; errors from that restore are dropped
                    // and the copy still fails.
                    if (_config.SafeCopy == false)
                    {
                        if (_config.SavePrevious == true)
                        {
                            try
                            {
                                destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                            }
                            catch (Exception ex2)
                            {
                                ProjectData.SetProjectError(ex2);
                                System.Exception ex3 = ex2;
                                ProjectData.ClearProjectError();
                            }
                        }
                    }

                    throw new Exception("Error getting source file details");
                }
            }
            else
            {
                try
                {
                    f = source.FileDetail(ConvertPath(file.leftfullname, source.DirectorySeperator), "");
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    throw new Exception("Error getting source file details");
                }
            }

            // Only a copy into the archive uploads here; a copy to the source continues straight
            // to the date and size updates.
            if (toleft == false)
            {
                try
                {
                    // onopen and onread turn the upload's open and read callbacks into
                    // StatusChange and CopyStatusChange events.
                    UploadSource.OpenCallBack openCallback = onopen;
                    UploadSource.ReadCallBack readCallback = onread;
                    var usource = new UploadSource(f, ref openCallback, ref readCallback);
                    // False means the source file is gone, and that fails the copy.
                    if (!destination.Upload(f, ref usource, ConvertPath(file.rightfullname, destination.DirectorySeperator)))
                        throw new Exception("Source file not found");
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    // Every upload failure, the not-found case included, comes out as this one
                    // message.
                    throw new Exception("Error getting source file stream");
                }
            }

            IConnection dtmp;
            dtmp = destination;
            // SyncTime needs the archive as an IConnection by ref, so it goes through dtmp and is
            // cast back.
            SyncTime(ref source, ref dtmp, ref file, toleft);
            destination = (ZipConnection)dtmp;
            if (toleft)
            {
                file.leftexists = true;
                // The size read from the source's details becomes the destination's size in the
                // tree, so the after-counters in recursivesync add it.
                file[false] = f.Size;
            }
            else
            {
                file.rightexists = true;
                file.set_rightsize(false, f.Size);
            }
        }

        /// <summary>
        /// Called when an upload opens its source; the action reported is MoveRight, the direction
        /// in which uploads go.
        /// </summary>
        private void onopen(FileInformation file)
        {
            if (StatusChange is object)
            {
                StatusChange(file, ISyncNode.SyncAction.MoveRight);
            }
        }

        /// <summary>
        /// Passes the upload's three byte counts on unchanged to any listener.
        /// </summary>
        private void onread(long bytesdone, long bytestotal, long newbytes)
        {
            if (CopyStatusChange is object)
            {
                CopyStatusChange(bytesdone, bytestotal, newbytes);
            }
        }

        /// <summary>
        /// Builds a string from characters picked at random from the lowercase letters and digits
        /// using a new Random; a NumberOfChars of 1 or less gives an empty string.
        /// </summary>
        public string GetRandomString(int NumberOfChars) // As String
        {
            if (NumberOfChars <= 1)
            {
                return "";
            }

            string s = "";
            var r = new Random();
            char[] p = { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            int i;
            var loopTo = NumberOfChars;
            for (i = 0; i <= loopTo; i++)
                s = s + Conversions.ToString(p[r.Next(0, p.Length)]);
            return s;
        }

        /// <summary>
        /// Removes a folder on one side, retrying once after a Reconnect. The node's existence flag
        /// is cleared only when one of the calls worked; otherwise Connection lost or the retry's
        /// own exception is thrown.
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
                    ProjectData.SetProjectError(ex);
                    if (Reconnect(ref con))
                    {
                        con.DeleteDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }

                    ProjectData.ClearProjectError();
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
                    ProjectData.SetProjectError(ex);
                    if (Reconnect(ref con))
                    {
                        con.DeleteDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }

                    ProjectData.ClearProjectError();
                }

                file.rightexists = false;
            }
        }

        /// <summary>
        /// Creates a folder on one side only if the node says it is missing, and always marks it
        /// present afterwards, so a folder that already exists is left untouched.
        /// </summary>
        private void MakeDir(ref IConnection con, ref ISyncNode file, bool left)
        {
            if (left)
            {
                if (file.leftexists == false)
                {
                    try
                    {
                        con.CreateDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        // A failed create is retried once after Reconnect, and if that reconnect
                        // fails the folder counts as not created.
                        if (Reconnect(ref con))
                        {
                            con.CreateDirectory(ConvertPath(file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }

                        ProjectData.ClearProjectError();
                    }
                }

                file.leftexists = true;
            }
            else
            {
                if (file.rightexists == false)
                {
                    try
                    {
                        con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        if (Reconnect(ref con))
                        {
                            con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            throw new Exception("Connection lost");
                        }

                        ProjectData.ClearProjectError();
                    }
                }

                file.rightexists = true;
                IConnection nosource = null;
                IConnection nodestination = null;
                // SyncTime ignores its connections, which is why nulls are passed; the folder's
                // right date is set from its left date.
                SyncTime(ref nosource, ref nodestination, ref file, false);
            }
        }

        /// <summary>
        /// Ignores both connections and the direction, and only copies the node's left date onto
        /// its right date, so after any copy or archive folder creation the two dates in the tree
        /// match.
        /// </summary>
        private void SyncTime(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
        {
            file.rightdate = file.leftdate;
        }

        /// <summary>
        /// Tree paths always use backslashes; this puts in the connection's separator, so \A\f.txt
        /// with / becomes /A/f.txt.
        /// </summary>
        private string ConvertPath(string path, string seperator)
        {
            return path.Replace("\\", seperator);
        }

        /// <summary>
        /// Each line gets a CRLF ending, and the text stays in memory until SaveLog writes it.
        /// </summary>
        private void AddToLog(string line)
        {
            _log = _log + line + Constants.vbCrLf;
        }

        /// <summary>
        /// Writes this run's log to the task's log file, with the newest run at the top. When the
        /// task has no log file yet, the first unused name is picked: for task ID 7, if 7.log and
        /// 7(1).log exist, the loop settles on 7(2).log.
        /// </summary>
        private void SaveLog()
        {
            FileInfo info;
            if (_task.LogFile is null)
            {
                info = GlobalMethods.GetFileInfo(_task.Info.TaskID + ".log");
                int i = 1;
                while (info.Exists == true)
                {
                    info = GlobalMethods.GetFileInfo(_task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
                    i += 1;
                }
            }
            else
            {
                info = new FileInfo(_task.LogFile);
            }

            // An existing log is rebuilt in a temp file: this run's text first, then five blank
            // lines, then old lines until the characters written reach LogSize kilobytes, where a
            // LogSize of 0 means no limit.
            if (info.Exists == true)
            {
                FileInfo tinfo;
                tinfo = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + ".log");
                int i = 1;
                while (tinfo.Exists)
                {
                    tinfo = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
                    i += 1;
                }

                var tsw = new StreamWriter(tinfo.FullName);
                tsw.Write(_log);
                tsw.WriteLine("");
                tsw.WriteLine("");
                tsw.WriteLine("");
                tsw.WriteLine("");
                tsw.WriteLine("");
                var sr = new StreamReader(info.FullName);
                string line = "";
                long total = _log.Length;
                long max = GlobalMethods.LogSize * 1024L;
                // With LogSize 100 the limit is 102400 characters, counted from this run's log on;
                // the old line that crosses it is still written, and the loop stops after it.
                while (line is object & (total < max | max == 0L))
                {
                    line = sr.ReadLine();
                    if (line is object)
                        total = total + line.Length;
                    tsw.WriteLine(line);
                }

                sr.Close();
                tsw.Close();
                // The old file is deleted and the temp file moved into its place; MoveTo also
                // points tinfo at the new path, so info keeps naming the log file.
                info.Delete();
                tinfo.Refresh();
                tinfo.MoveTo(info.FullName);
                info = tinfo;
            }
            else
            {
                // A first log may sit in a folder that doesn't exist yet, so the folder is created
                // before writing.
                var di = info.Directory;
                di.Create();
                var sw = new StreamWriter(info.FullName);
                sw.Write(_log);
                sw.Close();
            }

            // Storing the path makes later runs of this task write to the same file instead of
            // picking a new name.
            _task.LogFile = info.FullName;
        }

        /// <summary>
        /// Passes file information from a local connection on as a MakeVSS status change; a null
        /// file raises nothing.
        /// </summary>
        private void VSSCallback(FileInformation file)
        {
            if (file is null)
            {
            }
            else
            {
                if (this.StatusChange is object)
                    this.StatusChange(file, ISyncNode.SyncAction.MakeVSS);
            }
        }
    }
}
