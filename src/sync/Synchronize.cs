/*
 * Runs a task's synchronization between one or more sources and a single target. It opens a
 * connection pair, walks the task's ISyncNode tree with recursivesync, and carries out each node's
 * action (create a folder, copy a file, delete) through the connections held in _leftcon and
 * _rightcon. Sync pairs each source with a numbered subfolder of the target, and SyncSingle pairs
 * one source with the target root; both reset the shared counters, collect an in-memory log,
 * record a final state with UpdateInfo, then call SaveLog and Task.Save. Copy, Delete, DeleteDir,
 * MakeDir and CreatePath retry a failed operation once through Reconnect. Progress leaves through
 * three events, and Cancel only sets a flag that each stage checks between steps.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{
    /// <summary>
    /// The open connections, counters, log text and the cancel and error flags are instance fields
    /// shared by every method, and Sync and SyncSingle overwrite them each time they start.
    /// </summary>
    public class Synchronize
    {
        /// <summary>
        /// Backup root with a leading backslash. Backup paths are built as _backupdir + fullname
        /// and only then passed through ConvertPath. With a setting of bak and a fullname of
        /// \a\b.txt the backup is \bak\a\b.txt, or /bak/a/b.txt on a connection whose separator is
        /// /.
        /// </summary>
        private string _backupdir = "\\" + My.MySettingsProperty.Settings.backupdir;
        /// <summary>
        /// Holds the delegate pointing to VSSCallback that is registered on a local source when
        /// CopyLockedFiles is set.
        /// </summary>
        private LocalConnection.VSSCallback _vsscallback;
        /// <summary>
        /// _leftcon is the source side and _rightcon the target side. The helpers take them by ref,
        /// so Reconnect closes and reopens the same objects the walk goes on using.
        /// </summary>
        private IConnection _leftcon;
        private IConnection _rightcon;
        private Task _task;
        /// <summary>
        /// Root of the comparison tree taken from the task. SyncSingle walks it directly, while
        /// Sync looks up one child folder per source inside it.
        /// </summary>
        private ISyncNode tree_;
        /// <summary>
        /// Task options read throughout the run: CopyLockedFiles, OnConflict, SafeCopy,
        /// SavePrevious and BufferSize.
        /// </summary>
        private AdvancedOptions _config;
        private DateTime _starttime;
        private DateTime _endtime;

        /// <summary>
        /// Totals after the run, summed from each node's exists flags and sizes once its action has
        /// been carried out.
        /// </summary>
        private long _leftsize;
        private long _rightsize;
        /// <summary>
        /// The _prev totals are summed before any action, so they can be set against the matching
        /// totals to see what the run changed. For a file copied to a target that lacked it, the
        /// file adds nothing to _prevrightfiles but adds 1 to _rightfiles.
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

        private TaskInfo.TaskState _taskstate;
        /// <summary>
        /// Log lines are collected in memory during the run and written to disk only once, by
        /// SaveLog at the end.
        /// </summary>
        private string _log;
        /// <summary>
        /// Set by Cancel and read between steps. A copy in progress stops after its current chunk.
        /// </summary>
        private bool _cancel;
        /// <summary>
        /// Set when an operation fails. Within a pass it also decides whether the right connection
        /// is opened and whether the tree is walked, and it becomes the return value of Sync and
        /// SyncSingle.
        /// </summary>
        private bool _errors;
        /// <summary>
        /// When true, a cancel is not recorded as the Canceled state, and the run is stored as
        /// CompleteWithErrors or Complete instead.
        /// </summary>
        private bool _realtime;
        /// <summary>
        /// Number of reopen attempts Reconnect makes. It starts at 5, is reset to
        /// GlobalMethods.MaxReconnects after a successful reconnect, and is set to 0 once every
        /// attempt fails. From then on, each later Reconnect call on this instance gives up at
        /// once.
        /// </summary>
        private int _reconnects = 5;
        /// <summary>
        /// Set when a connection cannot be opened at the start of a pass or cannot be restored by
        /// Reconnect. Callers read it through LostConnection.
        /// </summary>
        private bool _lostconnection = false;
        /// <summary>
        /// Raised with the source FileInformation when a file copy starts (MoveLeft or MoveRight),
        /// and with MakeVSS from VSSCallback.
        /// </summary>
        public delegate void StatusChangeEventHandler(FileInformation file, ISyncNode.SyncAction action);
        private event StatusChangeEventHandler StatusChangeEvent;

        /// <summary>
        /// Subscriptions are combined into the private delegate field by hand, so each raise uses
        /// the null-conditional call on that field and does nothing when no handler is attached.
        /// </summary>
        public event StatusChangeEventHandler StatusChange
        {
            add
            {
                StatusChangeEvent = (StatusChangeEventHandler) System.Delegate.Combine(StatusChangeEvent, value);
            }
            remove
            {
                StatusChangeEvent = (StatusChangeEventHandler) System.Delegate.Remove(StatusChangeEvent, value);
            }
        }



        /// <summary>
        /// Raised with a full path when a folder is created or when a file or folder is deleted.
        /// The action passed is MoveLeft, MoveRight, DeleteLeft or DeleteRight.
        /// </summary>
        public delegate void StatusChangeByNameEventHandler(string fileName, ISyncNode.SyncAction action);
        private event StatusChangeByNameEventHandler StatusChangeByNameEvent;

        public event StatusChangeByNameEventHandler StatusChangeByName
        {
            add
            {
                StatusChangeByNameEvent = (StatusChangeByNameEventHandler) System.Delegate.Combine(StatusChangeByNameEvent, value);
            }
            remove
            {
                StatusChangeByNameEvent = (StatusChangeByNameEventHandler) System.Delegate.Remove(StatusChangeByNameEvent, value);
            }
        }



        /// <summary>
        /// Raised by Copy once with zeros before the first chunk and once after each chunk.
        /// bytesdone is the running total, bytestotal is the size from the source details, and
        /// newbytes is the size of the chunk just read.
        /// </summary>
        public delegate void CopyStatusChangeEventHandler(long bytesdone, long bytestotal, long newbytes);
        private event CopyStatusChangeEventHandler CopyStatusChangeEvent;

        public event CopyStatusChangeEventHandler CopyStatusChange
        {
            add
            {
                CopyStatusChangeEvent = (CopyStatusChangeEventHandler) System.Delegate.Combine(CopyStatusChangeEvent, value);
            }
            remove
            {
                CopyStatusChangeEvent = (CopyStatusChangeEventHandler) System.Delegate.Remove(CopyStatusChangeEvent, value);
            }
        }

        /// <summary>
        /// Stores the task, its tree and its options only; no connection is made until Sync or
        /// SyncSingle runs.
        /// </summary>
        public Synchronize(ref Task task, bool realtime)
        {
            _task = task;
            tree_ = _task.Tree;
            _log = "";
            _config = task.AdvancedOptions;
            _realtime = realtime;
        }

        /// <summary>
        /// Only sets the flag. The running sync notices it at its next check, still closes its
        /// connections and saves the log, and then returns.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        /// <summary>
        /// Read after a run to tell a failed open or an exhausted reconnect apart from other
        /// errors.
        /// </summary>
        public bool LostConnection
        {
            get
            {
                return _lostconnection;
            }
        }

        /// <summary>
        /// Returns true when any error was recorded and false otherwise. With one source it hands
        /// over to SyncSingle; otherwise it handles each source in turn against a subfolder of the
        /// target named by the source's index and folder name.
        /// </summary>
        public bool Sync()
        {
            if (_task.SourceCount == 1)
            {
                return SyncSingle();
            }

            // Every run starts from zero, so the totals passed to UpdateInfo describe only this
            // run.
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
            _log = "\r\n";
            _cancel = false;
            _errors = false;
            _lostconnection = false;

            // The header is the first entry of this run; SaveLog later writes the whole run ahead
            // of older entries.
            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateAndTime.Now.ToString() + " ---");
            AddToLog("");

            // go for all root folders
            int i = 0;
            // A cancel stops the loop before the next source starts; the current source still
            // closes its connections first.
            while (i < _task.SourceCount && !_cancel)
            {
                // Errors of an earlier source don't skip this one; they count again after it.
                bool preverrors = _errors;
                _errors = false;
                // A connection is fetched for each source and replaces the one from the previous
                // pass, which was closed at the end of that pass.
                _leftcon = _task[i].GetConnection();

                // mount shadows if needed
                if (_config.CopyLockedFiles)
                {
                    // Only a local source gets the callback; other connection types copy without
                    // it.
                    if (_leftcon.Type == IConnection.ConnectionType.Local)
                    {
                        LocalConnection vss;
                        vss = (LocalConnection)_leftcon;
                        _vsscallback = new LocalConnection.VSSCallback(VSSCallback);
                        // Registers the callback through the local connection's indexer;
                        // VSSCallback then forwards what the connection reports.
                        vss[_vsscallback] = true;
                    }
                }

                // Source index 0 with folder name Docs gives (0) Docs. The same string is used
                // both as the subfolder under the target root and as the key of this source's node
                // in the tree.
                string targetFoldername = "(" + Conversions.ToString(i) + ") " + _task[i].FolderName;
                _rightcon = _task.Target.GetConnection();
                // Extends the target root by the separator and the numbered name, so with
                // separator / a root of /backup becomes /backup/(0) Docs for source 0.
                _rightcon.Root = _rightcon.Root + _rightcon.DirectorySeperator + targetFoldername;

                // open connections

                // left
                if (! _cancel)
                {
                    try
                    {
                        _leftcon.Open();
                        AddToLog("Opened left connection");
                    }
                    catch (Exception ex)
                    {
                        AddToLog("Opened left connection failed: " + ex.Message);
                        // A failed open counts as a lost connection. Through _errors it also keeps
                        // the right side closed and the tree unwalked for this source.
                        _errors = true;
                        _lostconnection = true;
                    }
                }

                // right
                if (! _cancel & !_errors)
                {
                    try
                    {
                        // Opened only if the left side opened, because _errors was cleared for
                        // this source just before.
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

                // sync
                AddToLog("");

                // Finds this source's node by its numbered name; the walk below works on that
                // node's children.
                ISyncNode folder = tree_.childfolders[targetFoldername];
                // MoveLeft and MoveRight keep the value they already have, and the delete and Done
                // values fall through, so the node's action is unchanged before the walk.
                switch (folder.action)
                {
                    case ISyncNode.SyncAction.MoveLeft:
                        {
                            folder.action = ISyncNode.SyncAction.MoveLeft;
                            break;
                        }

                    case ISyncNode.SyncAction.MoveRight:
                        {
                            folder.action = ISyncNode.SyncAction.MoveRight;
                            break;
                        }

                    case ISyncNode.SyncAction.DeleteLeft:
                    case ISyncNode.SyncAction.DeleteRight:
                    case ISyncNode.SyncAction.Done:
                        {
                            break;
                        }
                }

                if (! _cancel & !_errors)
                {
                    // recursivesync handles this node's children, not the node itself; nothing is
                    // done on the folder named here.
                    recursivesync(ref folder);
                }

                // finalize root folder sync
                if (! _cancel & !_errors)
                {
                    // The node is marked Done only after a complete walk; after a cancel or error
                    // it keeps its earlier action.
                    folder.action = ISyncNode.SyncAction.Done;
                }

                // finish 
                AddToLog("");

                // close left
                try
                {
                    // Each side is closed only if it reports itself connected, and a failed close
                    // is logged without marking an error.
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

                // close right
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

                // For example, errors in source 0 and none in source 1 still leave _errors true at
                // the end.
                _errors = _errors | preverrors;
                i++;
            }

            // set info
            _endtime = DateAndTime.Now;
            // The state is chosen in this order: Canceled (only outside realtime), then
            // CompleteWithErrors, then Complete. The same totals are passed in every case.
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

            AddToLog("");
            AddToLog("--- Task completed ---");
            AddToLog("--- END OF TASK ---");
            // SaveLog runs before Task.Save and sets _task.LogFile, so the log file name is
            // already on the task when it is saved.
            SaveLog();

            _task.Save();
            // True means at least one error occurred, including a failed connection open or a lost
            // connection.
            return _errors;
        }

        /// <summary>
        /// Does the same work as one pass of Sync, but with source 0 against the target root and
        /// the whole tree as the root node. It is public, so it can also be called directly, and
        /// then it uses source 0 only.
        /// </summary>
        public bool SyncSingle()
        {
            // The connections are fetched before the counters are reset, but nothing is opened
            // until after the log header is written.
            _leftcon = _task[0].GetConnection();
            _rightcon = _task.Target.GetConnection();

            // mount shadows if needed
            if (_config.CopyLockedFiles)
            {
                if (_leftcon.Type == IConnection.ConnectionType.Local)
                {
                    LocalConnection vss;
                    vss = (LocalConnection)_leftcon;
                    _vsscallback = new LocalConnection.VSSCallback(VSSCallback);
                    vss[_vsscallback] = true;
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
            _log = "\r\n";
            _cancel = false;
            _errors = false;
            _lostconnection = false;

            AddToLog("--- BEGINNING OF TASK ---");
            AddToLog("--- Task started " + DateAndTime.Now.ToString() + " ---");
            AddToLog("");

            // open connections
            // left
            if (! _cancel)
            {
                try
                {
                    _leftcon.Open();
                    AddToLog("Opened left connection");
                }
                catch (Exception ex)
                {
                    AddToLog("Opened left connection failed: " + ex.Message);
                    _errors = true;
                    // As in Sync, a failed open marks the connection as lost and, through _errors,
                    // skips both the right-side open and the walk.
                    _lostconnection = true;
                }
            }

            // right
            if (! _cancel & !_errors)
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

            // sync
            AddToLog("");

            // MoveLeft and MoveRight keep their value and the other listed actions fall through,
            // so the root's action is unchanged before the walk.
            switch (tree_.action)
            {
                case ISyncNode.SyncAction.MoveLeft:
                    {
                        tree_.action = ISyncNode.SyncAction.MoveLeft;
                        break;
                    }

                case ISyncNode.SyncAction.MoveRight:
                    {
                        tree_.action = ISyncNode.SyncAction.MoveRight;
                        break;
                    }

                case ISyncNode.SyncAction.DeleteLeft:
                case ISyncNode.SyncAction.DeleteRight:
                case ISyncNode.SyncAction.Done:
                    {
                        break;
                    }
            }

            if (! _cancel & !_errors)
            {
                // Walks the children of the tree root. Folders and files directly under it are
                // processed; the root node itself needs no action.
                recursivesync(ref tree_);
            }

            // finalize root folder sync
            if (! _cancel & !_errors)
            {
                // Marked Done only after a complete walk; after a cancel or error the root keeps
                // its earlier action.
                tree_.action = ISyncNode.SyncAction.Done;
            }

            // finish 
            AddToLog("");

            // close left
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

            // close right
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

            // set info
            _endtime = DateAndTime.Now;
            // Same state choice as in Sync: Canceled only outside realtime, otherwise
            // CompleteWithErrors when an error was recorded, otherwise Complete.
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

            AddToLog("");
            AddToLog("--- Task completed ---");
            AddToLog("--- END OF TASK ---");
            // The log is saved before the task so the log file name set by SaveLog is on the task
            // when it is saved.
            SaveLog();

            _task.Save();
            return _errors;
        }

        /// <summary>
        /// Returns true when the connection is usable again. It does nothing when the task's
        /// Reconnect option is off. Each attempt closes a dead connection, waits
        /// GlobalMethods.ReconnectWait seconds, then tries Open. A connection that already reports
        /// Connected counts as success at once.
        /// </summary>
        private bool Reconnect(ref IConnection con)
        {
            if (!_task.AdvancedOptions.Reconnect)
            {
                return false;
            }

            // With _reconnects at 5 this makes up to five attempts; once the count has been set to
            // 0, the loop body never runs.
            for (int i = 1; i <= _reconnects; i++)
            {
                if (_cancel)
                {
                    // A cancel before an attempt returns the connection's current state instead of
                    // trying again.
                    return con.Connected;
                }

                if (!con.Connected)
                {
                    try
                    {
                        // A failed close is ignored; the close only clears the broken session
                        // before reopening.
                        con.Close();
                    }
                    catch (Exception ex1)
                    {
                    }

                    // wait
                    for (int s = 0; s < GlobalMethods.ReconnectWait & !_cancel; s++)
                    {
                        // Sleeps one second at a time so a cancel is noticed within a second; with
                        // ReconnectWait 10 an attempt waits up to ten seconds.
                        System.Threading.Thread.Sleep(1000);
                    }

                    // A cancel during the wait ends the attempts without reopening.
                    if (_cancel)
                    {
                        return false;
                    }

                    // open connection
                    try
                    {
                        con.Open();
                        // After a successful reopen the attempt count is restored for later
                        // failures in the same run.
                        _reconnects = GlobalMethods.MaxReconnects;
                        return true;
                    }
                    catch (Exception ex)
                    {
                    }
                }

                else
                {
                    _reconnects = GlobalMethods.MaxReconnects;
                    return true;
                }
            }

            // no connection
            _reconnects = 0;
            // Every attempt failed. With the count now 0, later calls in this run return false
            // straight away, and the run is reported as having lost its connection.
            _lostconnection = true;
            return false;
        }

        /// <summary>
        /// Handles the children of root: all folders first, then all files. A new folder is created
        /// before its contents are walked, and a deleted folder is removed only after them. Each
        /// child is counted into the _prev totals before its action and into the current totals
        /// after it.
        /// </summary>
        private void recursivesync(ref ISyncNode root)
        {
            // folders
            SyncNodeList folders = root.childfolders;
            foreach (ISyncNode node in folders)
            {
                ISyncNode folder = node;

                // prepartions
                // left
                if (folder.leftexists)
                {
                    // Counted before the action, from the flags the comparison left on the node.
                    _prevleftfolders++;
                }

                //right
                if (folder.rightexists)
                {
                    _prevrightfolders++;
                }


                // perform action
                switch (folder.action)
                {
                    // Creates the folder on the source side and then walks its contents. An
                    // exception from MakeDir, or one escaping the nested walk, is logged as a
                    // failure for this folder and marks an error.
                    case ISyncNode.SyncAction.MoveLeft:
                        {
                            folder.action = ISyncNode.SyncAction.MoveLeft;
                            try
                            {
                                if (! _cancel)
                                {
                                    // MakeDir creates the folder only if the node says it is
                                    // missing, then marks it present.
                                    MakeDir(ref _leftcon, ref folder, true);
                                    AddToLog("[Copy to Source] [OK] " + folder.leftfullname);
                                }

                                if (! _cancel)
                                {
                                    recursivesync(ref folder);
                                }
                            }
                            catch (Exception ex)
                            {
                                AddToLog("[Copy to Source] [FAILED] " + folder.leftfullname + " : " + ex.Message);
                                _errors = true;
                            }

                            break;
                        }

                    // Same as MoveLeft, but the folder is made on the target side through
                    // _rightcon.
                    case ISyncNode.SyncAction.MoveRight:
                        {
                            folder.action = ISyncNode.SyncAction.MoveRight;
                            try
                            {
                                if (! _cancel)
                                {
                                    MakeDir(ref _rightcon, ref folder, false);
                                    AddToLog("[Copy to Target] [OK] " + folder.rightfullname);
                                }

                                if (! _cancel)
                                {
                                    recursivesync(ref folder);
                                }
                            }
                            catch (Exception ex)
                            {
                                AddToLog("[Copy to Target] [FAILED] " + folder.rightfullname + " : " + ex.Message);
                                _errors = true;
                            }

                            break;
                        }

                    // The nested walk runs before DeleteDir, so the folder's children are
                    // processed before the folder itself is removed.
                    case ISyncNode.SyncAction.DeleteLeft:
                        {
                            // delete before sync!
                            if (! _cancel)
                            {
                                recursivesync(ref folder);
                            }

                            try
                            {
                                if (! _cancel)
                                {
                                    // DeleteDir clears leftexists, so the folder is not counted in
                                    // _leftfolders below.
                                    DeleteDir(ref _leftcon, ref folder, true);
                                    AddToLog("[Delete from Source] [OK] " + folder.leftfullname);
                                }
                            }
                            catch (Exception ex)
                            {
                                AddToLog("[Delete from Source] [FAILED] " + folder.leftfullname + " : " + ex.Message);
                                _errors = true;
                            }

                            break;
                        }

                    case ISyncNode.SyncAction.DeleteRight:
                        {
                            // delete before sync!
                            if (! _cancel)
                            {
                                recursivesync(ref folder);
                            }

                            try
                            {
                                if (! _cancel)
                                {
                                    // DeleteDir clears rightexists, so the folder is not counted
                                    // in _rightfolders below.
                                    DeleteDir(ref _rightcon, ref folder, false);
                                    AddToLog("[Delete from Target] [OK] " + folder.rightfullname);
                                }
                            }
                            catch (Exception ex)
                            {
                                AddToLog("[Delete from Target] [FAILED] " + folder.rightfullname + " : " + ex.Message);
                                _errors = true;
                            }

                            break;
                        }

                    // A folder that needs no action is still walked so that its children's actions
                    // run. An action value with no case here skips the whole subtree.
                    case ISyncNode.SyncAction.Done:
                        {
                            if (! _cancel)
                            {
                                recursivesync(ref folder);
                            }

                            break;
                        }
                }

                // finalize
                folder.action = ISyncNode.SyncAction.Done;

                // Counted after the action: a folder just created counts here and one just deleted
                // does not, because MakeDir and DeleteDir update the exists flags.
                if (folder.leftexists)
                {
                    _leftfolders++;
                }

                if (folder.rightexists)
                {
                    _rightfolders++;
                }
            }

            // files
            SyncNodeList files = root.childfiles;
            foreach (ISyncNode node in files)
            {
                ISyncNode file = node;

                // prepartions
                //left
                if (file.leftexists)
                {
                    // file[false] and get_rightsize(false) give the sizes summed into the totals.
                    // The same calls are made after the action, so the two sets of totals can be
                    // compared.
                    _prevleftfiles++;
                    _prevleftsize += file[false];
                }

                // right
                if (file.rightexists)
                {
                    _prevrightfiles++;
                    _prevrightsize += file.get_rightsize(false);
                }


                // After a cancel, the remaining files are not acted on, but they are still counted
                // and marked Done below.
                if (! _cancel)
                {
                    // conflict handling
                    if (file.action == ISyncNode.SyncAction.Conflict)
                    {
                        // A conflict is turned into an ordinary action according to the task's
                        // OnConflict option before the action switch runs.
                        switch (_config.OnConflict)
                        {
                            case AdvancedOptions.ConflictAction.Skip:
                                {
                                    // Skip leaves both copies as they are.
                                    file.action = ISyncNode.SyncAction.Done;
                                    break;
                                }

                            case AdvancedOptions.ConflictAction.CopyToSource:
                                {
                                    file.action = ISyncNode.SyncAction.MoveLeft;
                                    break;
                                }

                            case AdvancedOptions.ConflictAction.CopyToTarget:
                                {
                                    file.action = ISyncNode.SyncAction.MoveRight;
                                    break;
                                }

                            case AdvancedOptions.ConflictAction.OverwriteOldest:
                                {
                                    // DateCompare gives -1 when the source copy is more than a
                                    // minute older, so the target copy overwrites it (MoveLeft).
                                    // It gives 1 when the target copy is older and gets
                                    // overwritten (MoveRight). Within a minute nothing is copied.
                                    switch (DateCompare(file.leftdate, file.rightdate))
                                    {
                                        case -1:
                                            {
                                                file.action = ISyncNode.SyncAction.MoveLeft;
                                                break;
                                            }

                                        case 1:
                                            {
                                                file.action = ISyncNode.SyncAction.MoveRight;
                                                break;
                                            }

                                        case 0:
                                            {
                                                file.action = ISyncNode.SyncAction.Done;
                                                break;
                                            }
                                    }

                                    break;
                                }
                        }
                    }

                    // perform action
                    switch (file.action)
                    {
                        case ISyncNode.SyncAction.MoveLeft:
                            {
                                file.action = ISyncNode.SyncAction.MoveLeft;
                                try
                                {
                                    // Copies from the target connection to the source connection;
                                    // toleft true makes Copy write to leftfullname.
                                    Copy(ref _rightcon, ref _leftcon, ref file, true);
                                    AddToLog("[Copy to Source] [OK] " + file.leftfullname);
                                    // synced is set only after a copy completed, either on the
                                    // first try or on the retry.
                                    file.synced = true;
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        // After any copy failure both connections are checked or
                                        // reopened and the copy is tried once more. The single &
                                        // makes both Reconnect calls run even when the first one
                                        // fails.
                                        if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
                                        {
                                            Copy(ref _rightcon, ref _leftcon, ref file, true);
                                            AddToLog("[Copy to Source] [OK] " + file.leftfullname);
                                            file.synced = true;
                                        }
                                        else
                                        {
                                            // Sends control to the outer catch, which logs the
                                            // file as failed.
                                            throw new Exception("Connection lost");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        AddToLog("[Copy to Source] [FAILED] " + file.leftfullname + " : " + ex.Message);
                                        // A failure caused by a cancel is logged but not counted
                                        // as an error.
                                        _errors = _errors | !_cancel;
                                        file.synced = false;
                                    }
                                }

                                break;
                            }

                        case ISyncNode.SyncAction.MoveRight:
                            {
                                file.action = ISyncNode.SyncAction.MoveRight;
                                try
                                {
                                    // Copies from the source connection to the target connection;
                                    // toleft false makes Copy write to rightfullname.
                                    Copy(ref _leftcon, ref _rightcon, ref file, false);
                                    AddToLog("[Copy to Target] [OK] " + file.rightfullname);
                                    file.synced = true;
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        // Same single retry as for MoveLeft: both sides are
                                        // checked, and the copy is repeated only if both are
                                        // connected.
                                        if (Reconnect(ref _rightcon) & Reconnect(ref _leftcon))
                                        {
                                            Copy(ref _leftcon, ref _rightcon, ref file, false);
                                            AddToLog("[Copy to Target] [OK] " + file.rightfullname);
                                            file.synced = true;
                                        }
                                        else
                                        {
                                            throw new Exception("Connection lost");
                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        AddToLog("[Copy to Target] [FAILED] " + file.rightfullname + " : " + ex1.Message);
                                        _errors = _errors | !_cancel;
                                        file.synced = false;
                                    }
                                }

                                break;
                            }

                        case ISyncNode.SyncAction.DeleteLeft:
                            {
                                try
                                {
                                    // No retry here; Delete retries its own remove or rename once
                                    // through Reconnect.
                                    Delete(ref _leftcon, ref file, true);
                                    AddToLog("[Delete from Source] [OK] " + file.leftfullname);
                                }
                                catch (Exception ex)
                                {
                                    AddToLog("[Delete from Source] [FAILED] " + file.leftfullname + " : " + ex.Message);
                                    _errors = true;
                                }

                                // synced is cleared after a delete whether or not it succeeded.
                                file.synced = false;
                                break;
                            }

                        case ISyncNode.SyncAction.DeleteRight:
                            {
                                try
                                {
                                    // Delete clears rightexists and the right size on success, so
                                    // the file drops out of the right totals below.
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
                }

                // finalize
                file.action = ISyncNode.SyncAction.Done;

                // Copy and Delete update the exists flags and sizes, so these totals show each
                // side after the action.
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
        /// Compares two dates with a tolerance of one minute either way. Left 10:00:30 and right
        /// 10:00:00 differ by 0.5 minutes and give 0, while a left of 10:02 gives 1. A difference
        /// of exactly one minute also gives 0.
        /// </summary>
        private int DateCompare(DateTime left, DateTime right)
        {
            TimeSpan timediff;
            timediff = left.Subtract(right);
            if (timediff.TotalMinutes > 1)
            {
                return 1;
            }
            else if (timediff.TotalMinutes < -1)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes one file on one side. With SavePrevious the file is renamed into the backup
        /// tree, replacing an older backup; otherwise it is deleted. The rename or delete is
        /// retried once after Reconnect, but the backup check and folder creation are not retried.
        /// Afterwards that side's flag and size are cleared and StatusChangeByName is raised.
        /// </summary>
        private void Delete(ref IConnection con, ref ISyncNode file, bool left)
        {
            if (left)
            {
                if (_config.SavePrevious)
                {
                    // An old backup of the same name is removed first. If there is none, the
                    // backup folders are created so the rename has a folder to move into.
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
                    catch (Exception exrename)
                    {
                        if (Reconnect(ref con))
                        {
                            con.Rename(ConvertPath(file.leftfullname, con.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, con.DirectorySeperator));
                        }
                        else
                        {
                            // Thrown when reconnecting failed; it replaces the original error
                            // message.
                            throw new Exception("Connection lost");
                        }
                    }
                }
                else // no save
                {
                    try
                    {
                        con.Delete(ConvertPath(file.leftfullname, con.DirectorySeperator));
                    }
                    catch (Exception exdelete)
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

                // Reached only when the removal succeeded, since every failure above throws first.
                file.leftexists = false;
                file[true] = 0L;
            }
            else
            {
                // Mirrors the left branch with the right-side name, flag and size.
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
                    catch (Exception exrename)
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
                else // no save
                {
                    try
                    {
                        con.Delete(ConvertPath(file.rightfullname, con.DirectorySeperator));
                    }
                    catch (Exception exdelete)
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

                file.rightexists = false;
                file.set_rightsize(true, 0L);
            }



            if (left)
            {
                // Raised after the node was updated, so a handler that reads the node sees the
                // file as gone.
                StatusChangeByNameEvent?.Invoke(file.leftfullname, ISyncNode.SyncAction.DeleteLeft);
            }
            else
            {
                StatusChangeByNameEvent?.Invoke(file.rightfullname, ISyncNode.SyncAction.DeleteRight);
            }
        }

        /// <summary>
        /// Creates every folder of path except the last element, which is taken as the file name.
        /// With separator / and path /bak/a/b.txt, the split gives an empty first element, bak, a
        /// and b.txt; the loop runs for i = 1 and 2 and creates /bak and then /bak/a.
        /// </summary>
        private void CreatePath(ref IConnection con, string path)
        {
            string dir = con.DirectorySeperator;
            // Conversions.ToChar takes the first character of the separator string.
            string[] folders = path.Split(Conversions.ToChar(con.DirectorySeperator));
            for (int i = 1; i <= folders.Length - 2; i++)
            {
                try
                {
                    // Each level is created from the root down because dir grows by one folder on
                    // each pass.
                    con.CreateDirectory(dir + folders[i]);
                }

                catch (Exception ex1)
                {
                    // A failed creation, whatever its cause, leads to Reconnect and one more
                    // attempt. If Reconnect fails, path creation stops with Connection lost.
                    if (Reconnect(ref con))
                    {
                        con.CreateDirectory(dir + folders[i]);
                    }
                    else
                    {
                        throw new Exception("Connection lost");
                    }
                }

                dir = dir + folders[i] + con.DirectorySeperator;
            }
        }

        /// <summary>
        /// Renames the backup back to the real name when one was made, ignoring failure, and then
        /// always throws Copy cancelled, so a call to it never returns normally.
        /// </summary>
        private void CancelCopy(IConnection destination, string fullname, bool moved)
        {
            if (moved)
            {
                try
                {
                    destination.Rename(ConvertPath(_backupdir + fullname, destination.DirectorySeperator), ConvertPath(fullname, destination.DirectorySeperator));
                }
                catch (Exception ex)
                {
                }
            }
            throw new Exception("Copy cancelled");
        }

        /// <summary>
        /// Copies one file between the connections and updates the node. Without SafeCopy, the
        /// existing destination file is first moved to the backup tree or deleted, and the content
        /// goes to its real name. With SafeCopy, the content goes to a random temporary name and is
        /// swapped in only after a complete copy. On any failure or cancel it throws after closing
        /// streams, removing partial output and renaming a backup back.
        /// </summary>
        private void Copy(ref IConnection source, ref IConnection destination, ref ISyncNode file, bool toleft)
        {
            // hasfailed collects failures of steps whose exceptions are caught here, so cleanup
            // can run before a single exception is thrown.
            bool hasfailed = false;
            // moved records that the old destination file now sits in the backup tree; CancelCopy
            // uses it to put the file back.
            bool moved = false;

            // save current
            if (!_config.SafeCopy)
            {
                // Applies only when the destination side already has the file; toleft selects
                // which side's name and flag are used.
                if (toleft & file.leftexists)

                {
                    if (_config.SavePrevious)
                    {
                        try
                        {
                            // An older backup of the same name is removed; if there is none, the
                            // backup folders are created first.
                            if (destination.FileExists(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator)))
                            {
                                destination.Delete(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                            }
                            else
                            {
                                CreatePath(ref destination, ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                            }

                            destination.Rename(ConvertPath(file.leftfullname, destination.DirectorySeperator), ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator));
                            // Set only after the rename succeeded, so a failed rename leaves
                            // nothing for CancelCopy to restore.
                            moved = true;
                        }

                        catch (Exception ex)
                        {
                            hasfailed = true;
                        }
                    }
                    else
                    {
                        // Without SavePrevious the old file is deleted and a failure is ignored;
                        // the upload then writes to the same name.
                        try
                        {
                            destination.Delete(ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                }
                else if (!toleft & file.rightexists)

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
                        catch (Exception ex2)
                        {
                            hasfailed = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                        catch (Exception ex3)
                        {
                        }
                    }
                }
            }

            // A failed backup stops the copy before any download starts.
            if (hasfailed)
            {
                throw new Exception("Error saving previous file");
            }

            if (_cancel)
            {
                CancelCopy(destination, toleft ? file.leftfullname : file.rightfullname, moved);
            }

            // download from source
            FileInformation sourcefile;
            // source file
            if (toleft)
            {
                try
                {
                    // Reads the file's details on the other side. The result is what Download,
                    // Upload and the progress events receive, and its Size becomes the new size on
                    // the node.
                    sourcefile = source.FileDetail(ConvertPath(file.rightfullname, source.DirectorySeperator), "");
                }
                catch (Exception ex)
                {
                    // restore if there is
                    if (!_config.SafeCopy & _config.SavePrevious)
                    {
                        try
                        {
                            // Tries to rename the backup back whenever SavePrevious is on and
                            // SafeCopy is off, even if no backup was made for this file; a failure
                            // here is ignored.
                            destination.Rename(ConvertPath(_backupdir + file.leftfullname, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                        }
                        catch (Exception ex3)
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
                    sourcefile = source.FileDetail(ConvertPath(file.leftfullname, source.DirectorySeperator), "");
                }
                catch (Exception ex)
                {
                    // restore if there is
                    if (!_config.SafeCopy & _config.SavePrevious)
                    {
                        try
                        {
                            destination.Rename(ConvertPath(_backupdir + file.rightfullname, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }
                        catch (Exception ex3)
                        {
                        }
                    }

                    throw new Exception("Error getting source file details");
                }
            }

            // Second cancel check: the details have been read, but no stream has been opened yet.
            if (_cancel)
            {
                CancelCopy(destination, toleft ? file.leftfullname : file.rightfullname, moved);
            }

            System.IO.Stream downloadstream;
            try
            {
                // Every later exit path closes this stream and calls endDownload on the source.
                downloadstream = source.Download(sourcefile);
            }
            catch (Exception ex)
            {
                // restore if any
                if (!_config.SafeCopy & _config.SavePrevious)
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
                    catch (Exception ex3)
                    {
                    }
                }

                throw new Exception("Error getting source file stream");
            }




            // upload to destination
            System.IO.Stream uploadstream = null;
            string temppath = "";
            // temp file
            if (_config.SafeCopy)
            {
                // The temporary name is a random string appended to leftpathname or rightpathname.
                // Names already present on the destination are redrawn until a free one is found.
                temppath = GetRandomString(10);

                if (toleft)
                {
                    while (destination.FileExists(ConvertPath(file.leftpathname + temppath, destination.DirectorySeperator)))
                    {
                        temppath = GetRandomString(10);
                    }

                    try
                    {
                        // The partial content lands only under the temporary name, so the existing
                        // destination file stays untouched until the swap at the end.
                        uploadstream = destination.Upload(sourcefile, ConvertPath(file.leftpathname + temppath, destination.DirectorySeperator));
                    }

                    catch (Exception ex)
                    {
                        hasfailed = true;
                    }
                }
                else
                {
                    while (destination.FileExists(ConvertPath(file.rightpathname + temppath, destination.DirectorySeperator)))
                    {
                        temppath = GetRandomString(10);
                    }

                    try
                    {
                        uploadstream = destination.Upload(sourcefile, ConvertPath(file.rightpathname + temppath, destination.DirectorySeperator));
                    }
                    catch (Exception ex2)
                    {
                        hasfailed = true;
                    }
                }
            }

            else

            {
                try
                {
                    if (toleft)
                    {
                        // Without SafeCopy the content is written straight to the real name, where
                        // the old file was already moved away or deleted.
                        uploadstream = destination.Upload(sourcefile, ConvertPath(file.leftfullname, destination.DirectorySeperator));
                    }
                    else
                    {
                        uploadstream = destination.Upload(sourcefile, ConvertPath(file.rightfullname, destination.DirectorySeperator));
                    }
                }
                catch (Exception ex5)
                {
                    hasfailed = true;
                }
            }

            // On an upload failure or a cancel, streams are closed and any backup is renamed back
            // before throwing. The upload stream and endUpload are handled only on cancel; a
            // failed Upload has no stream to close.
            if (hasfailed | _cancel)
            {
                if (_cancel)
                {
                    try
                    {
                        uploadstream.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        destination.endUpload();
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // restore if any
                if (!_config.SafeCopy & _config.SavePrevious)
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
                    catch (Exception ex3)
                    {
                    }
                }

                try
                {
                    downloadstream.Close();
                }
                catch (Exception ex)
                {
                }
                try
                {
                    source.endDownload();
                }
                catch (Exception ex)
                {
                }

                // A cancel is raised as "Copy cancelled", so the caller logs the file as FAILED.
                if (_cancel)
                {
                    throw new Exception("Copy cancelled");
                }

                throw new Exception("Error getting target file stream");
            }

            // The buffer holds BufferSize kilobytes plus one byte; a BufferSize of 64 gives 65537
            // bytes per read.
            byte[] buffer = new byte[_config.BufferSize * 1024 + 1];
            int bytesread = 0;

            // prepare progress
            long bytesdone = 0L;
            // The total comes from the source details read earlier, not from the stream.
            long bytestotal = sourcefile.Size;

            // set
            if (toleft)

            {
                // Announces the copy with the source details before any bytes move.
                StatusChangeEvent?.Invoke(sourcefile, ISyncNode.SyncAction.MoveLeft);
            }

            else

            {
                StatusChangeEvent?.Invoke(sourcefile, ISyncNode.SyncAction.MoveRight);
            }

            // First progress report with nothing done, so a listener can reset its display for
            // this file.
            CopyStatusChangeEvent?.Invoke(bytesdone, bytestotal, 0L);

            // Reads and writes one chunk per pass. A failed read or write sets hasfailed and ends
            // the loop after progress is reported, and a cancel ends it after the current chunk.
            do
            {
                // get chunk of bytes
                try
                {
                    // Only bytesread bytes are written, so a short final read writes no leftover
                    // bytes from the previous chunk.
                    bytesread = downloadstream.Read(buffer, 0, buffer.Length);
                    uploadstream.Write(buffer, 0, bytesread);
                }
                catch (Exception ex)
                {
                    hasfailed = true;
                }

                // progress
                bytesdone += bytesread;
                CopyStatusChangeEvent?.Invoke(bytesdone, bytestotal, bytesread);
            }

            // until no more
            while (!(bytesread == 0 | hasfailed | _cancel));



            // finalize
            try
            {
                // Failures in Flush, Close and endUpload mark the copy as failed because they
                // concern the written file; failures on the download side are ignored.
                uploadstream.Flush();
            }
            catch (Exception ex16)
            {
                hasfailed = true;
            }

            try
            {
                uploadstream.Close();
            }
            catch (Exception ex17)
            {
                hasfailed = true;
            }

            try
            {
                downloadstream.Close();
            }
            catch (Exception ex24)
            {
            }

            try
            {
                destination.endUpload();
            }
            catch (Exception ex28)
            {
                hasfailed = true;
            }

            try
            {
                source.endDownload();
            }
            catch (Exception ex32)
            {
            }

            // cancel upload if error or cancel.
            if (hasfailed | _cancel)
            {
                // delete whatever has uploaded
                if (!_config.SafeCopy & _config.SavePrevious)
                {
                    // Without SafeCopy but with SavePrevious, the partial file is deleted and the
                    // backup is renamed back to the real name.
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
                    {
                    }
                }
                else if (!_config.SafeCopy)
                {
                    // Without SafeCopy and without a backup, only the partial file is deleted, so
                    // the destination side is left without the file.
                    try
                    {
                        destination.Delete(ConvertPath(toleft ? file.leftfullname : file.rightfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else if (_config.SafeCopy)
                {
                    // With SafeCopy only the temporary file is removed; the destination file under
                    // its real name was never touched.
                    try
                    {
                        if (toleft)
                        {
                            destination.Delete(ConvertPath(file.leftpathname + temppath, destination.DirectorySeperator));
                        }
                        else
                        {
                            destination.Delete(ConvertPath(file.rightpathname + temppath, destination.DirectorySeperator));
                        }
                    }
                    catch (Exception ex39)
                    {
                    }
                }

                if (_cancel)
                {
                    throw new Exception("Copy cancelled");
                }

                throw new Exception("Error during copy process");
            }



            // finish temp safecopy
            if (_config.SafeCopy)
            {
                // delete old
                if (toleft)

                {
                    try
                    {
                        // With SafeCopy, the old file is backed up or deleted only at this point,
                        // after the new content is complete, and then the temporary file is
                        // renamed to the real name. Any failure in this sequence throws Error
                        // renaming temp file.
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

                        destination.Rename(ConvertPath(file.leftpathname + temppath, destination.DirectorySeperator), ConvertPath(file.leftfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex42)
                    {
                        throw new Exception("Error renaming temp file");
                    }
                }

                else if (!toleft)
                {
                    try
                    {
                        // Same swap for the right side: back up or delete the existing file, then
                        // rename the temporary file into place.
                        if (_config.SavePrevious & file.rightexists)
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
                        else if (file.rightexists)
                        {
                            destination.Delete(ConvertPath(file.rightfullname, destination.DirectorySeperator));
                        }

                        destination.Rename(ConvertPath(file.rightpathname + temppath, destination.DirectorySeperator), ConvertPath(file.rightfullname, destination.DirectorySeperator));
                    }
                    catch (Exception ex47)
                    {
                        throw new Exception("Error renaming temp file");
                    }
                }
            }


            // update timestamps
            SyncTime(ref source, ref destination, ref file, toleft);

            // update status
            if (toleft)

            {
                // Marks the destination side as present with the source size; recursivesync reads
                // these values for its totals after the action.
                file.leftexists = true;
                file[true] = sourcefile.Size;
            }

            else

            {
                file.rightexists = true;
                file.set_rightsize(true, sourcefile.Size);
            }
        }

        /// <summary>
        /// Builds a name from lowercase letters and digits using a new Random on each call. For
        /// NumberOfChars of 1 or less it returns an empty string.
        /// </summary>
        public string GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1)
            {
                return "";
            }

            string RandString = "";
            System.Random random = new System.Random();
            char[] Vals = { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

            for (int i = 0; i <= NumberOfChars; i++)
                RandString = RandString + Conversions.ToString(Vals[random.Next(0, 34)]);

            return RandString;
        }

        /// <summary>
        /// Removes one folder on one side, retrying once after Reconnect. It then clears that
        /// side's exists flag and raises StatusChangeByName with DeleteLeft or DeleteRight.
        /// recursivesync calls it only after walking the folder's contents.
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
                catch (Exception ex1)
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
                StatusChangeByNameEvent?.Invoke(file.leftfullname, ISyncNode.SyncAction.DeleteLeft);
            }
            else
            {
                StatusChangeByNameEvent?.Invoke(file.rightfullname, ISyncNode.SyncAction.DeleteRight);
            }
        }

        /// <summary>
        /// Makes sure a folder exists on one side. It creates the folder only if the node says it
        /// is missing, retrying once after Reconnect, and then marks it present. The folder's date
        /// is read back and shifted by the connection's TimeDiff; a failure to read it is ignored
        /// and leaves the old date.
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
                            throw new Exception("Connection lost");
                        }
                    }
                }

                // Set even when the folder already existed, so the flag is true after every
                // successful call.
                file.leftexists = true;
                
                FileInformation fileinfo;
                try
                {
                    fileinfo = con.FileDetail(ConvertPath(file.leftfullname, con.DirectorySeperator), "");
                    // Dates on nodes are kept with TimeDiff added, the same form SyncTime uses for
                    // files.
                    file.leftdate = fileinfo.FileDateTime.Add(con.TimeDiff());
                }
                catch (Exception ex4)
                {
                }
            }
            // folder doesnt have to be created again
            else
            {
                if (!file.rightexists)
                {
                    try
                    {
                        con.CreateDirectory(ConvertPath(file.rightfullname, con.DirectorySeperator));
                    }
                    catch (Exception ex1)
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

                // set flag
                file.rightexists = true;

                // set time stamps

                FileInformation fileinfo;
                try
                {
                    fileinfo = con.FileDetail(ConvertPath(file.rightfullname, con.DirectorySeperator), "");
                    file.rightdate = fileinfo.FileDateTime.Add(con.TimeDiff());
                }

                catch (Exception ex4)
                {
                }
            }


            // progress
            if (left)
            {
                StatusChangeByNameEvent?.Invoke(file.leftfullname, ISyncNode.SyncAction.MoveLeft);
            }

            else
            {
                StatusChangeByNameEvent?.Invoke(file.rightfullname, ISyncNode.SyncAction.MoveRight);
            }
        }

        /// <summary>
        /// Gives the copied file the other side's date. Node dates include the connection's
        /// TimeDiff, so it is subtracted before SetTime. With a TimeDiff of +1 hour and a right
        /// date of 12:00, the left file is set to 11:00. If SetTime returns false, the
        /// destination's actual date is read back and stored with TimeDiff added.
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
                    // Used when the date could not be set, so the node records the destination's
                    // real date instead of the intended one.
                    FileInformation tmp = destination.FileDetail(ConvertPath(file.leftfullname, destination.DirectorySeperator), "");
                    file.leftdate = tmp.FileDateTime.Add(destination.TimeDiff());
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
                    FileInformation tmp = destination.FileDetail(ConvertPath(file.rightfullname, destination.DirectorySeperator), "");
                    file.rightdate = tmp.FileDateTime.Add(destination.TimeDiff());
                }
            }
        }


        /// <summary>
        /// Node paths use backslashes, and this replaces each with the connection's separator. For
        /// example, \a\b.txt becomes /a/b.txt for a separator of /.
        /// </summary>
        private string ConvertPath(string path, string seperator)
        {
            return path.Replace(@"\", seperator);
        }

        /// <summary>
        /// Each line ends with CR LF.
        /// </summary>
        private void AddToLog(string line)
        {
            _log = _log + line + "\r\n";
        }

        /// <summary>
        /// Writes the run's log to disk. A task without a log file gets TaskID.log, or
        /// TaskID(1).log, TaskID(2).log and so on if that name is taken. With an existing log, the
        /// new entries go first, followed by five blank lines and as much of the old content as
        /// fits. The file's full path is stored back on the task.
        /// </summary>
        private void SaveLog()
        {
            System.IO.StreamWriter writer;
            string[] tmp;

            System.IO.FileInfo file;
            if (_task.LogFile == null)

            // create
            {
                file = GlobalMethods.GetFileInfo(_task.Info.TaskID + ".log");
                int i = 1;
                // The search ends at the first free name, so a task without a log file always
                // reaches the new-file branch below.
                while (file.Exists)
                {
                    file = GlobalMethods.GetFileInfo(_task.Info.TaskID + "(" + Conversions.ToString(i) + ").log");
                    i++;
                }
            }
            else

            {
                file = new System.IO.FileInfo(_task.LogFile);
            }

            // New entries are put first by writing a temporary file and then replacing the old log
            // with it.
            if (file.Exists)
            {
                // generate temp file
                System.IO.FileInfo tempfile = GlobalMethods.GetFileInfo("temp" + _task.Info.TaskID + ".log");
                int i = 1;
                while (tempfile.Exists)
                {
                    // Temporary names follow the same numbering as log names: tempTaskID.log, then
                    // tempTaskID(1).log and so on.
                    tmp = new string[] { "temp", _task.Info.TaskID, "(", Conversions.ToString(i), ").log" };
                    tempfile = GlobalMethods.GetFileInfo(string.Concat(tmp));
                    i++;
                }

                // write new events
                writer = new System.IO.StreamWriter(tempfile.FullName);
                writer.Write(_log);
                writer.WriteLine("");
                writer.WriteLine("");
                writer.WriteLine("");
                writer.WriteLine("");
                writer.WriteLine("");

                // write old events
                System.IO.StreamReader reader = new System.IO.StreamReader(file.FullName);
                string line = "";
                long size = _log.Length;
                // LogSize counts units of 1024 characters, and 0 means no limit; with LogSize 100,
                // copying stops once the count reaches 102400. The count starts with the new log's
                // length and adds each old line's length without its line break. The line that
                // crosses the limit is still written.
                long sizemax = GlobalMethods.LogSize * 1024L;
                while (!(line == null) & (size < sizemax | sizemax == 0L))
                {
                    line = reader.ReadLine();
                    if (line != null)
                    {
                        size += line.Length;
                    }

                    // At the end of the old file, line is null and WriteLine writes just a line
                    // break.
                    writer.WriteLine(line);
                }

                reader.Close();
                writer.Close();

                // replace
                file.Delete();
                // Refresh updates the cached state of the temporary file before MoveTo. After the
                // move, tempfile points at the log's path, so file ends up with that path.
                tempfile.Refresh();
                tempfile.MoveTo(file.FullName);
                file = tempfile;
            }
            else
            {
                // create directory
                System.IO.DirectoryInfo dir = file.Directory;
                // Creating a directory that already exists does nothing, so this also works when
                // only the file is missing.
                dir.Create();

                // write new events
                writer = new System.IO.StreamWriter(file.FullName);
                writer.Write(_log);
                writer.Close();
            }

            // set task
            _task.LogFile = file.FullName;
        }

        /// <summary>
        /// Forwards each non-null file reported by the local connection to StatusChange with the
        /// MakeVSS action; null reports are dropped.
        /// </summary>
        private void VSSCallback(FileInformation file)
        {
            if (file != null)
            {
                StatusChangeEvent?.Invoke(file, ISyncNode.SyncAction.MakeVSS);
            }
        }

    }
}
