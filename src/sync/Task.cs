/*
 * Describes a sync or backup job and stores it on disk. TaskInfo holds the job's settings (source
 * and target connections, method, filter, schedule, notification flags) and the statistics of its
 * last run. Task wraps one TaskInfo together with an optional SyncNode tree and forwards most of
 * its properties to that info, so both views share one state. Task.Save serializes the whole Task,
 * tree included, to the info's task file, and TaskInfo.GetTask reads it back or falls back to a
 * fresh wrapper. TaskList finds entries by TaskID.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace sync
{
    [Serializable()]
    public class Task
    {
        /// <summary>
        /// Shared by reference: every forwarding property below reads or writes this same TaskInfo,
        /// so other holders of it see each change.
        /// </summary>
        private TaskInfo _info;
        /// <summary>
        /// Stays null until set through the constructor or Tree; Dispose skips it when null.
        /// </summary>
        private SyncNode _tree;

        public Task()
        {
            _info = new TaskInfo();
            _tree = null;
        }

        /// <summary>
        /// The ref parameter is only read; the Task keeps a reference to the caller's TaskInfo, not
        /// a copy.
        /// </summary>
        public Task(ref TaskInfo task)
        {
            _info = task;
            _tree = null;
        }

        public Task(ref TaskInfo task, ref SyncNode tree)
        {
            _info = task;
            _tree = tree;
        }

        public void Dispose()
        {
            if (_tree != null)
                _tree.Dispose();
        }

        public string Name
        {
            get { return _info.Name; }
            set { _info.Name = value; }
        }

        public List<ConnectionInfo> SourceList
        {
            get { return _info.SourceList; }
            set { _info.SourceList = value; }
        }

        public int SourceCount
        {
            get { return _info.SourceCount; }
        }

        [System.Runtime.CompilerServices.IndexerName("Source")]
        public ConnectionInfo this[int index = 0]
        {
            get { return _info[index]; }
            set { _info[index] = value; }
        }

        public ConnectionInfo Target
        {
            get { return _info.Target; }
            set { _info.Target = value; }
        }

        public IComparer Method
        {
            // A new comparer instance is built on each read; see TaskInfo.Method for which method
            // maps to which comparer.
            get { return _info.Method; }
        }

        public TaskInfo.TaskMethod MethodType
        {
            get { return _info.MethodType; }
            set { _info.MethodType = value; }
        }

        public SyncNode Tree
        {
            get { return _tree; }
            set { _tree = value; }
        }

        public ExcludeFilter ExcludeFilter
        {
            get { return _info.Filter; }
            set { _info.Filter = value; }
        }

        public AdvancedOptions AdvancedOptions
        {
            get { return _info.AdvancedOptions; }
            set { _info.AdvancedOptions = value; }
        }

        public bool CaseSensitive
        {
            // Reads through AdvancedOptions, which the TaskInfo constructor leaves null, so
            // options must be assigned before this is read.
            get { return _info.AdvancedOptions.CaseSensitive; }
        }

        public TaskInfo Info
        {
            get { return _info; }
            set { _info = value; }
        }

        public string Email {
            get { return _info.Email; }
            set { _info.Email = value; }
        }

        /// <summary>
        /// Records the outcome of a run: times, state, and sizes, file counts and folder counts for
        /// the left and right side with the previous values alongside.
        /// </summary>
        public void UpdateInfo(DateTime starttime, DateTime endtime, TaskInfo.TaskState state, long leftsize, long rightsize, long prevleftsize, long prevrightsize, int leftfiles, int rightfiles, int prevleftfiles, int prevrightfiles, int leftfolders, int rightfolders, int prevleftfolders, int prevrightfolders)
        {
            // inf is the same object as _info, so each assignment lands in the shared info and is
            // written out by the next Save.
            TaskInfo inf = _info;
            inf.StartTime = starttime;
            inf.EndTime = endtime;
            inf.LeftSize = leftsize;
            inf.RightSize = rightsize;
            inf.PrevLeftSize = prevleftsize;
            inf.PrevRightSize = prevrightsize;
            inf.LeftFiles = leftfiles;
            inf.RightFiles = rightfiles;
            inf.PrevLeftFiles = prevleftfiles;
            inf.PrevRightFiles = prevrightfiles;
            inf.LeftFolders = leftfolders;
            inf.RightFolders = rightfolders;
            inf.PrevLeftFolders = prevleftfolders;
            inf.PrevRightFolders = prevrightfolders;
            inf.State = state;
        }

        public void Save()
        {
            // Serializes this whole Task, tree included, to TaskFile, which is the stored short
            // form expanded through GlobalMethods.GetFileString.
            Object obj = this;
            Serializer.write(_info.TaskFile, ref obj);
        }

        public void Save(string filename)
        {
            // The path is set before writing so the serialized info names the file it was written
            // to; the setter stores it in short form.
            _info.TaskFile = filename;
            Object obj = this;
            Serializer.write(filename, ref obj);
        }
        public void SaveAs(string filename)
        {
            // Writes a copy under another name without retargeting this task. The new path is set
            // only while writing so the saved file names itself, then the previous one is
            // restored. oldfilename holds the expanded form, which the setter shortens again.
            string oldfilename = _info.TaskFile;
            _info.TaskFile = filename;
            object obj = this;
            Serializer.write(filename, ref obj);
            _info.TaskFile = oldfilename;
        }

        public string LogFile
        {
            get { return _info.LogFile; }
            set { _info.LogFile = value; }
        }
    }

    /// <summary>
    /// Settings and last-run statistics of one job; serializable so it travels inside a saved Task.
    /// </summary>
    [Serializable()]
    public class TaskInfo : ICloneable
    {
        public enum TaskType
        {
            Sync,
            Backup
        }

        public enum TaskMethod
        {
            OnewayMirror,
            OnewayUpdate,
            OnewayUpdateAndDelete,
            TwowayMerge,
            TwowayUpdate,
            BackupCopy,
            BackupZip,
            BackupIncremental,
            Unknown
        }

        public enum TaskState
        {
            Complete,
            Unrun,
            Canceled,
            CompleteWithErrors
        }

        /// <summary>
        /// Marked to be skipped by runtime serialization; Clone still copies it.
        /// </summary>
        [NonSerialized()]
        private bool _realtimeCancelled;

        private List<ConnectionInfo> _sourceconnection;
        private ConnectionInfo _targetconnection;
        private TaskInfo.TaskMethod _method;
        private string _taskname;
        private DateTime _starttime;
        private DateTime _endtime;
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
        private string _taskfile;
        private string _logfile;
        private ExcludeFilter _filter;
        private AdvancedOptions _advancedoptions;

        private TaskScheduleInfo _schedule;
        private Object _tag;
        private string _taskid;
        private string _email;
        private bool _enableStartNotification, _enableEndNotification, _enableErrorNotification, _enableSummaryNotification;

        /// <summary>
        /// AdvancedOptions, ScheduleInfo, Tag and TaskID are left null and every count and size
        /// starts at zero; State starts as Unrun and MethodType as Unknown.
        /// </summary>
        public TaskInfo()
        {
            _realtimeCancelled = false;
            _sourceconnection = new List<ConnectionInfo>();
            _targetconnection = null;
            _method = TaskInfo.TaskMethod.Unknown;
            _taskname = null;
            _starttime = new DateTime();
            _endtime = new DateTime();
            _taskstate = TaskInfo.TaskState.Unrun;
            _taskfile = null;
            _logfile = null;
            _filter = new ExcludeFilter();
            _email = null;
            _enableStartNotification = false;
            _enableErrorNotification = false;
            _enableSummaryNotification = false;
            _enableEndNotification = false;
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string TaskID
        {
            get { return _taskid; }
            set { _taskid = value; }
        }

        public string Name
        {
            get { return _taskname; }
            set { _taskname = value; }
        }

        public DateTime StartTime
        {
            get { return _starttime; }
            set { _starttime = value; }
        }

        public DateTime EndTime
        {
            get { return _endtime; }
            set { _endtime = value; }
        }

        public TaskInfo.TaskType Type
        {
            get
            {
                // Only the three Backup methods report Backup; Unknown and every other method
                // report Sync.
                if (_method == TaskInfo.TaskMethod.BackupCopy | _method == TaskInfo.TaskMethod.BackupIncremental | _method == TaskInfo.TaskMethod.BackupZip)
                    return TaskInfo.TaskType.Backup; else
                    return TaskInfo.TaskType.Sync;
            }
        }

        public TaskInfo.TaskState State
        {
            get { return _taskstate; }
            set { _taskstate = value; }
        }

        public string TaskFile
        {
            // The field keeps the short form from GetSaveableFileString and the getter expands it
            // with GetFileString, so a value set and read back can differ in form while naming the
            // same file; null stays null both ways.
            get { return GlobalMethods.GetFileString(_taskfile); }
            set { _taskfile = GlobalMethods.GetSaveableFileString(value); }
        }

        public string LogFile
        {
            get { return GlobalMethods.GetFileString(_logfile); }
            set { _logfile = GlobalMethods.GetSaveableFileString(value); }
        }

        public List<ConnectionInfo> SourceList
        {
            get { return _sourceconnection; }
            set { _sourceconnection = value; }
        }

        public int SourceCount
        {
            get { return _sourceconnection.Count;}
        }

        [System.Runtime.CompilerServices.IndexerName("Source")]
        public ConnectionInfo this[int index]
        {
            get
            {
                // Out-of-range reads return null instead of throwing; the setter below has no such
                // check.
                if (index >= 0 & index < _sourceconnection.Count)
                    return _sourceconnection[index];
                else
                    return null;
            }
            set
            {
                _sourceconnection[index] = value;
            }
        }

        public ConnectionInfo Target
        {
            get { return _targetconnection; }
            set { _targetconnection = value; }
        }

        public IComparer Method
        {
            // Builds a new comparer on each read. Unknown, BackupCopy, BackupZip and
            // BackupIncremental all reach the default case and get a Backup comparer.
            get
            {
                object rtn;
                switch (_method)
                {
                    case TaskInfo.TaskMethod.OnewayMirror:
                        rtn = new OnewayMirror();
                        break;
                    case TaskInfo.TaskMethod.OnewayUpdate:
                        rtn = new OnewayUpdate();
                        break;
                    case TaskInfo.TaskMethod.OnewayUpdateAndDelete:
                        rtn = new OnewayUpdateAndDelete();
                        break;
                    case TaskInfo.TaskMethod.TwowayMerge:
                        rtn = new TwowayMerge();
                        break;
                    case TaskInfo.TaskMethod.TwowayUpdate:
                        rtn = new TwowayUpdate();
                        break;
                    default:
                        rtn = new Backup();
                        break;
                }

                return (IComparer)rtn;
            }
        }

        public TaskInfo.TaskMethod MethodType
        {
            get { return _method; }
            set { _method = value; }
        }

        public long LeftSize
        {
            get { return _leftsize; }
            set { _leftsize = value; }
        }

        public long RightSize
        {
            get { return _rightsize; }
            set { _rightsize = value; }
        }

        public long PrevLeftSize
        {
            get { return _prevleftsize; }
            set { _prevleftsize = value; }
        }

        public long PrevRightSize
        {
            get { return _prevrightsize; }
            set { _prevrightsize = value; }
        }

        public int LeftFiles
        {
            get { return _leftfiles; }
            set { _leftfiles = value; }
        }

        public int RightFiles
        {
            get { return _rightfiles; }
            set { _rightfiles = value; }
        }

        public int PrevLeftFiles
        {
            get { return _prevleftfiles; }
            set { _prevleftfiles = value; }
        }

        public int PrevRightFiles
        {
            get { return _prevrightfiles; }
            set { _prevrightfiles = value; }
        }

        public int LeftFolders
        {
            get { return _leftfolders; }
            set { _leftfolders = value; }
        }

        public int RightFolders
        {
            get { return _rightfolders; }
            set { _rightfolders = value; }
        }

        public int PrevLeftFolders
        {
            get { return _prevleftfolders; }
            set { _prevleftfolders = value; }
        }

        public int PrevRightFolders
        {
            get { return _prevrightfolders; }
            set { _prevrightfolders = value; }
        }

        public Task GetTask()
        {
            // Starts from a wrapper around this instance with a null tree. If the task file
            // exists, the saved Task is returned instead, carrying its own deserialized TaskInfo
            // rather than this one.
            TaskInfo _info = this;
            Task tsk = new Task(ref _info);
            // TaskFile is expanded through GlobalMethods.GetFileString, so short and relative
            // names are checked at their resolved location.
            if (new System.IO.FileInfo(TaskFile).Exists)
            {
                try
                {
                    tsk = (Task)Serializer.read(TaskFile);
                }
                catch (Exception)
                {
                    // Any read or cast failure falls back to a fresh wrapper, so the caller gets a
                    // Task even when the file is unreadable.
                    _info = this;
                    tsk = new Task(ref _info);
                }
            }
            return tsk;
        }

        public ExcludeFilter Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        public AdvancedOptions AdvancedOptions
        {
            get { return _advancedoptions; }
            set { _advancedoptions = value; }
        }

        public TaskScheduleInfo ScheduleInfo
        {
            get { return _schedule; }
            set { _schedule = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public bool EnableStartNotification
        {
            get { return _enableStartNotification; }
            set { _enableStartNotification = value; }
        }

        public bool EnableEndNotification
        {
            get { return _enableEndNotification; }
            set { _enableEndNotification = value; }
        }

        public bool EnableErrorNotification
        {
            get { return _enableErrorNotification; }
            set { _enableErrorNotification = value; }
        }

        public bool EnableSummaryNotification
        {
            get { return _enableSummaryNotification; }
            set { _enableSummaryNotification = value; }
        }

        public bool RealTimeCancelled
        {
            get { return _realtimeCancelled; }
            set { _realtimeCancelled = value; }
        }

        public object Clone()
        {
            // Copies in depth: options, filter, schedule, each source and the target are cloned,
            // while Tag is shared by reference. AdvancedOptions, ScheduleInfo and Target must be
            // non-null here, because Clone is called on each.
            TaskInfo rtn = new TaskInfo();
            rtn.AdvancedOptions = (AdvancedOptions)this.AdvancedOptions.Clone();
            rtn.EndTime = this.EndTime;
            rtn.Filter = (ExcludeFilter)this.Filter.Clone();
            rtn.LeftFiles = this.LeftFiles;
            rtn.LeftFolders = this.LeftFolders;
            rtn.LeftSize = this.LeftSize;
            // LogFile and TaskFile are copied through their getters and setters, so the expanded
            // path is shortened again on the way into the copy.
            rtn.LogFile = this.LogFile;
            rtn.MethodType = this.MethodType;
            rtn.Name = this.Name;
            rtn.PrevLeftFiles = this.PrevLeftFiles;
            rtn.PrevLeftFolders = this.PrevLeftFolders;
            rtn.PrevLeftSize = this.PrevLeftSize;
            rtn.PrevRightFiles = this.PrevRightFiles;
            rtn.PrevRightFolders = this.PrevRightFolders;
            rtn.PrevRightSize = this.PrevRightSize;
            rtn.RightFiles = this.RightFiles;
            rtn.RightFolders = this.RightFolders;
            rtn.RightSize = this.RightSize;
            rtn.ScheduleInfo = (TaskScheduleInfo)this.ScheduleInfo.Clone();
            // The copy's list is the one its constructor created, filled with clones, so the
            // copy's sources can change without touching this instance.
            foreach (ConnectionInfo ci in this.SourceList)
                rtn.SourceList.Add((ConnectionInfo)ci.Clone());
            rtn.StartTime = this.StartTime;
            rtn.State = this.State;
            rtn.Tag = this.Tag;
            rtn.Target = (ConnectionInfo)this.Target.Clone();
            rtn.TaskFile = this.TaskFile;
            rtn.TaskID = this.TaskID;
            rtn.Email = this.Email;
            rtn.EnableStartNotification = this.EnableStartNotification;
            rtn.EnableEndNotification = this.EnableEndNotification;
            rtn.EnableErrorNotification = this.EnableErrorNotification;
            rtn.EnableSummaryNotification = this.EnableSummaryNotification;
            rtn.RealTimeCancelled = this.RealTimeCancelled;
            return rtn;
        }
    }

    /// <summary>
    /// List of TaskInfo that can be addressed by TaskID as well as by position.
    /// </summary>
    [Serializable()]
    public class TaskList : List<TaskInfo>
    {
        public TaskInfo this[string id]
        {
            get
            {
                foreach (TaskInfo ti in this)
                {
                    // Operators.CompareString with binary comparison matches IDs case-sensitively
                    // and treats null and an empty string as equal; if IDs repeat, the first match
                    // wins.
                    if (Operators.CompareString(ti.TaskID, id, false) == 0)
                        return ti;
                }
                // A missing ID throws instead of returning null, unlike TaskInfo's integer
                // indexer.
                throw new System.IndexOutOfRangeException();
            }

            set
            {
                // Replaces the first entry with a matching ID in place, keeping its position; a
                // missing ID throws instead of adding an entry.
                int cnt = Count - 1;
                for (int i = 0; i <= cnt; i++)
                {
                    if (Operators.CompareString(this[i].TaskID, id, false) == 0)
                    {
                        // The index is an int, so this is the base list indexer, not a recursive
                        // call to this one.
                        this[i] = value;
                        return;
                    }
                }
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Position of the first entry with that ID, found with the same comparison as the indexer;
        /// throws when none matches.
        /// </summary>
        public int ItemIndex(string id)
        {
            int cnt = Count - 1;
            for (int i = 0; i <= cnt; i++)
            {
                if (Operators.CompareString(this[i].TaskID, id, false) == 0)
                    return i;
            }
            throw new System.IndexOutOfRangeException();
        }
    }
}
