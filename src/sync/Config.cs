/*
 * Holds the application's persisted settings: window placement, task-run limits, reconnect and log
 * values, mail settings, and a short history of recent task files. Most properties only wrap a
 * field. Priority, LaunchAtStartup, UseFileServer and FileServerPassword act outside the object as
 * soon as they are set. They change the process priority, the current user's Windows Run key, or
 * either the registry or a server.config file beside the executable, depending on the useappdata
 * setting. After a file-server setting changes, refreshServer starts the server executable with a
 * refresh argument. SetTask and the RecentTasks indexer maintain the history list that Clone
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Reflection;

namespace sync
{
    [Serializable]
    public partial class Config : ICloneable
    {
        /// <summary>
        /// SetTask removes the entry at this index whenever the list grows past it, so with one
        /// insert per call the history never holds more than seven entries.
        /// </summary>
        private const int maxhistory = 7;
        /// <summary>
        /// Current task file, kept in the form returned by GlobalMethods.GetSaveableFileString; may
        /// be null, which SetTask checks before pushing it into history.
        /// </summary>
        protected string _tasklist;
        /// <summary>
        /// Previous task files, newest first, in the same saveable form as _tasklist; after SetTask
        /// the current task is not in this list.
        /// </summary>
        protected List<string> _recenttasks;
        private FormWindowState _lastwindowstate;
        private Size _lastsize;
        private Point _lastlocation;
        private bool _checkforupdates;
        private int _maxtasks;
        private bool _startminimized;
        private bool _domissedtasks;
        private int _maxreconnects;
        private int _reconnectwait;
        private int _logsize;
        private ProcessPriorityClass _priority;
        private MailSettings _mailSettings;

        public MailSettings MailSettings
        {
            get
            {
                return _mailSettings;
            }
            set
            {
                _mailSettings = value;
            }
        }
        
        public int LogSize
        {
            get
            {
                return _logsize;
            }
            set
            {
                _logsize = value;
            }
        }

        public int MaxReconnects
        {
            get
            {
                return _maxreconnects;
            }
            set
            {
                _maxreconnects = value;
            }
        }

        public int ReconnectWait
        {
            get
            {
                return _reconnectwait;
            }
            set
            {
                _reconnectwait = value;
            }
        }

        public bool CheckForUpdates
        {
            get
            {
                return _checkforupdates;
            }
            set
            {
                _checkforupdates = value;
            }
        }

        public bool RunMissedTaskes
        {
            get
            {
                return _domissedtasks;
            }
            set
            {
                _domissedtasks = value;
            }
        }

        public ProcessPriorityClass Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
                // The setter also applies the class to the running process at once, so assignment
                // changes scheduling immediately, not just the stored value.
                Process.GetCurrentProcess().PriorityClass = value;
            }
        }

        public int MaxRunningTasks
        {
            get
            {
                return _maxtasks;
            }
            set
            {
                _maxtasks = value;
            }
        }

        public bool StartMinimized
        {
            get
            {
                return _startminimized;
            }
            set
            {
                _startminimized = value;
            }
        }

        public bool LaunchAtStartup
        {
            get
            {
                // True exactly when the application's named value exists in the current user's Run
                // key; the value's content is not checked.
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", false);
                bool launch = !(RegKey.GetValue("SyncBack4all") == null);
                RegKey.Close();
                return launch;
            }
            set
            {
                if (value)
                {
                    Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    // Stores the executing assembly's full path, so Windows starts this executable
                    // at logon.
                    RegKey.SetValue("SyncBack4all", Assembly.GetExecutingAssembly().Location);
                    RegKey.Close();
                }
                else
                {
                    Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    // The false argument makes deletion do nothing when the value is already
                    // absent, instead of throwing.
                    RegKey.DeleteValue("SyncBack4all", false);
                    RegKey.Close();
                }
            }
        }

        /// <summary>
        /// Builds the server executable path in this assembly's directory; e.g. an assembly at
        /// C:\App\main.exe gives C:\App\ followed by the executable name. The trailing-backslash
        /// check covers a directory name that already ends in one, such as a drive root like C:\.
        /// </summary>
        public string fileServerPath()
        {
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string file = fi.DirectoryName;
            if (!file.EndsWith("\\"))
                file = file + "\\";
            file = file + "SyncBack4allFileServer.exe";

            return file;
        }

        /// <summary>
        /// Uses the same directory rule as fileServerPath; when useappdata is off, this file holds
        /// the enabled/disabled flag on its first line and the encrypted password on its second.
        /// </summary>
        public string fileServerConfigPath()
        {
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string file = fi.DirectoryName;
            if (!file.EndsWith("\\"))
                file = file + "\\";
            file = file + "server.config";

            return file;
        }

        /// <summary>
        /// Makes the server reload by starting its executable with the refresh argument; any start
        /// failure, such as a missing executable, is swallowed, so setters that call this do not
        /// fail here.
        /// </summary>
        private void refreshServer()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = fileServerPath();
                psi.Arguments = "refresh";
                Process.Start(psi);

            }
            catch (Exception ex)
            {
            }
        }

        public bool UseFileServer
        {
            get
            {
                // With useappdata set, the server counts as enabled when its value exists in the
                // Run key; otherwise the first line of server.config decides.
                if (My.MySettingsProperty.Settings.useappdata)
                {
                    Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", false);
                    bool launch = !(RegKey.GetValue("SyncBack4allFileServer") == null);
                    RegKey.Close();
                    return launch;

                }
                else
                {
                    FileInfo fi = new FileInfo(fileServerConfigPath());
                    if (fi.Exists)
                    {
                        try
                        {
                            TextReader tr = new StreamReader(fileServerConfigPath());
                            string ss = tr.ReadLine();
                            tr.Close();
                            // An empty file makes ReadLine return null, so StartsWith throws and
                            // the catch reports false.
                            return ss.StartsWith("enabled");
                        }
                        catch (Exception ex)
                        {
                            return false;
                        }
                    }
                    else
                        return false;
                }
            }
            set
            {
                if (My.MySettingsProperty.Settings.useappdata)
                {
                    if (value)
                    {
                        Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                        RegKey.SetValue("SyncBack4allFileServer", fileServerPath());
                        RegKey.Close();
                    }
                    else
                    {
                        Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                        RegKey.DeleteValue("SyncBack4allFileServer", false);
                        RegKey.Close();
                    }
                }
                else
                {
                    // Holds the existing second line, the encrypted password, so that rewriting
                    // the flag line keeps it; it stays empty when the file is missing or
                    // unreadable.
                    string p = "";
                    FileInfo fi = new FileInfo(fileServerConfigPath());
                    if (fi.Exists)
                    {
                        try
                        {
                            TextReader tr = new StreamReader(fileServerConfigPath());
                            string ss = tr.ReadLine();
                            p = tr.ReadLine();
                            tr.Close();
                        }
                        catch (Exception ex)
                        {
                            p = "";
                        }
                    }

                    // The whole file is rewritten with the new flag and the preserved password
                    // line; write errors are ignored.
                    try
                    {
                        StreamWriter sw = new StreamWriter(fileServerConfigPath());
                        if (value)
                            sw.WriteLine("enabled");
                        else
                            sw.WriteLine("disabled");
                        sw.WriteLine(p);
                        sw.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Runs in both storage modes so the server picks up the change.
                refreshServer();

            }
        }


        public string FileServerPassword
        {
            get
            {
                string p = "";
                // Registry mode reads the encrypted password from a fixed key under the current
                // user; a missing key yields an empty password.
                if (My.MySettingsProperty.Settings.useappdata)
                {
                    Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Talvolix", false);

                    if (RegKey == null)
                    {
                        return "";
                    }
                    p = Convert.ToString(RegKey.GetValue("SyncBack4allPassword"));
                    RegKey.Close();
                    if (p == null)
                    {
                        p = "";
                    }
                }
                else
                {
                    FileInfo fi = new FileInfo(fileServerConfigPath());
                    if (fi.Exists)
                    {
                        try
                        {
                            TextReader tr = new StreamReader(fileServerConfigPath());
                            // The first line is the enabled flag and is skipped; the second line
                            // is the stored password.
                            string ss = tr.ReadLine();
                            p = tr.ReadLine();
                            tr.Close();
                        }
                        catch (Exception ex)
                        {
                            p = "";
                        }

                    }
                    else{
                        p = "";
                    }

                }

                // Only non-empty values are decrypted, so an unset password comes back as an empty
                // string without passing through Security.
                if (!string.IsNullOrEmpty(p))
                {
                    Security s = new Security();
                    p = s.decryptString(p);
                }
                return p;
            }
            set
            {
                Security s = new Security();
                string p = "";
                // An empty value is stored as an empty string rather than encrypted, which matches
                // the getter's empty check.
                if (!string.IsNullOrEmpty(value))
                {
                    p = s.encryptString(value);
                }

                if (My.MySettingsProperty.Settings.useappdata)
                {
                    Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Talvolix", true);

                    if (RegKey == null)
                    {
                        // Creates the key on the first save so the SetValue call has a target.
                        RegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Talvolix");
                    }
                    RegKey.SetValue("SyncBack4allPassword", p);
                    RegKey.Close();
                }
                else
                {
                    // Keeps the current first-line flag; a missing or unreadable file defaults it
                    // to disabled, so saving a password never enables the server.
                    string q = "";
                    FileInfo fi = new FileInfo(fileServerConfigPath());
                    if (fi.Exists)
                    {
                        try
                        {
                            TextReader tr = new StreamReader(fileServerConfigPath());
                            q = tr.ReadLine();
                            tr.Close();
                        }
                        catch (Exception ex)
                        {
                            q = "disabled";
                        }

                    }
                    else{
                        q = "disabled";
                    }


                    // Unlike in UseFileServer, this write is not wrapped in try, so an I/O error
                    // propagates to the caller and refreshServer is not reached.
                    StreamWriter sw = new StreamWriter(fileServerConfigPath());
                    sw.WriteLine(q);
                    sw.WriteLine(p);
                    sw.Close();
                }
                refreshServer();
            }
        }
        


        public FormWindowState LastWindowsState
        {
            get
            {
                return _lastwindowstate;
            }
            set
            {
                _lastwindowstate = value;
            }
        }

        public Size LastSize
        {
            get
            {
                return _lastsize;
            }
            set
            {
                _lastsize = value;
            }
        }

        public Point LastLocation
        {
            get
            {
                return _lastlocation;
            }
            set
            {
                _lastlocation = value;
            }
        }

        /// <summary>
        /// Converts the stored saveable form back through GlobalMethods.GetFileString.
        /// </summary>
        public string LastTaskList
        {
            get
            {
                return GlobalMethods.GetFileString(_tasklist);
            }
        }

        /// <summary>
        /// Moves the current task into history before switching. Example: with current A, history
        /// [B, C] and SetTask(C), A is inserted to give [A, B, C], C is removed to give [A, B], and
        /// C becomes current. Requires _recenttasks to be non-null.
        /// </summary>
        public void SetTask(string task)
        {
            string ts = GlobalMethods.GetSaveableFileString(task);
            if (_tasklist != null)
                if (!_recenttasks.Contains(_tasklist))
                    _recenttasks.Insert(0, _tasklist);
            if (_recenttasks.Contains(ts))
                _recenttasks.Remove(ts);

            // Each call adds at most one entry, so removing index 7 when the count reaches 8 keeps
            // seven entries.
            if (_recenttasks.Count > maxhistory)
                _recenttasks.RemoveAt(maxhistory);

            _tasklist = ts;
        }

        /// <summary>
        /// Named RecentTasks for other .NET languages; index 0 is the most recent previous task,
        /// and an out-of-range index throws from List.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("RecentTasks")]
        public string this[int index]
        {
            get
            {
                return GlobalMethods.GetFileString(_recenttasks[index]);
            }
        }

        public int RecentTasksCount
        {
            get
            {
                return _recenttasks.Count;
            }
        }

        #region "ICloneable Support"
        /// <summary>
        /// Copies window placement, the current task, a cloned MailSettings and the history entries
        /// into a new Config; the other settings keep whatever a new Config holds. Requires
        /// MailSettings to be non-null and a new Config to already own a history list.
        /// </summary>
        public object Clone()
        {
            Config c = new Config();
            c.LastLocation = LastLocation;
            c.LastSize = LastSize;
            c._tasklist = _tasklist;
            c.LastWindowsState = LastWindowsState;
            c.MailSettings = (MailSettings)MailSettings.Clone();
            foreach (string s in _recenttasks)
            {
                c._recenttasks.Add(s);
            }
            return c;
        }
#endregion
    }
}
