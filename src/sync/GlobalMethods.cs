/*
 * Resolves the short path forms described below to full paths and back, and holds process-wide
 * settings for reconnects and log size. GetFileInfo and GetFileString apply the same resolution,
 * one returning a FileInfo and one a string. GetSaveableFileString goes the other way, giving the
 * form to store when a path is assigned. The useappdata setting is read on every call and chooses
 * between the local application data folder and the program's Tasks folder for relative names.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using sync.My;
using System.IO;
using System;
using System.Linq;
using System.Reflection;

namespace sync
{
    /// <summary>
    /// Job and log files are stored in short form: ":\x" means on the program's drive, a name
    /// without a colon (or leading slash, on Unix) is relative to the Tasks folder or local data
    /// folder.
    /// </summary>
    public class GlobalMethods
    {
        public static System.IO.FileInfo GetFileInfo(string filename)
        {
            string _apppath;
            string _appdata;
            // A null name gives null rather than throwing, so an unset task or log file stays
            // null.
            if (filename == null)
                return null;
            if (filename.StartsWith(":"))
            {
                // Example: with the program under C:\Prog\, ":\jobs\a.tsk" becomes "C" +
                // ":\jobs\a.tsk", i.e. C:\jobs\a.tsk.
                _apppath = AppDomain.CurrentDomain.BaseDirectory[0].ToString();
                return new System.IO.FileInfo(_apppath + filename);
            }
            else if (filename.Contains(":") || filename.StartsWith("/"))
                return new System.IO.FileInfo(filename);
            else if (MySettingsProperty.Settings.useappdata == true)
            {
                _appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (_appdata.EndsWith(@"\") == false)
                    _appdata += "\\";
                // The path is built with backslashes under a fixed subfolder and then converted to
                // the platform separator, so one stored name works on any OS.
                return new System.IO.FileInfo((_appdata + @"Talvolix\SyncBack4all\" + filename).Replace('\\', System.IO.Path.DirectorySeparatorChar));
            }
            else
            {
                _apppath = AppDomain.CurrentDomain.BaseDirectory;
                if (_apppath.EndsWith(@"\") == false)
                    _apppath += "\\";
                // Example: with useappdata off and the program under C:\Prog\, "job1.tsk" becomes
                // C:\Prog\Tasks\job1.tsk.
                return new System.IO.FileInfo((_apppath + "Tasks\\" + filename).Replace('\\', System.IO.Path.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// Same branches and results as GetFileInfo, returned as a string; TaskInfo's TaskFile and
        /// LogFile getters expand stored values with it.
        /// </summary>
        public static string GetFileString(string filename)
        {
            string _apppath;
            string _appdata;
            if (filename == null)
                return null;
            if (filename.StartsWith(":"))
            {
                _apppath = AppDomain.CurrentDomain.BaseDirectory[0].ToString();
                return _apppath + filename;
            }
            else if (filename.Contains(":") || filename.StartsWith("/"))
                return filename;
            else if (MySettingsProperty.Settings.useappdata == true)
            {
                _appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (_appdata.EndsWith(@"\") == false)
                    _appdata += "\\";
                return (_appdata + @"Talvolix\SyncBack4all\" + filename).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            }
            else
            {
                _apppath = AppDomain.CurrentDomain.BaseDirectory;
                if (_apppath.EndsWith(@"\") == false)
                    _apppath += "\\";
                return (_apppath + "Tasks\\" + filename).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// With useappdata on, short drive forms and relative names are expanded to full paths.
        /// With it off, a path on the program's drive loses its leading drive letter, e.g.
        /// C:\jobs\a.tsk becomes :\jobs\a.tsk, while short forms, other drives and relative names
        /// are kept as given.
        /// </summary>
        public static string GetSaveableFileString(string filepath)
        {
            string _apppath;
            string _appdata;
            if (filepath == null)
                return null;
            if (MySettingsProperty.Settings.useappdata == true)
            {
                if (filepath.StartsWith(":"))
                {
                    _apppath = AppDomain.CurrentDomain.BaseDirectory[0].ToString();
                    return _apppath + filepath;
                }
                else if (filepath.Contains(":") || filepath.StartsWith("/"))
                    return filepath;
                _appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (_appdata.EndsWith(@"\") == false)
                    _appdata += "\\";
                return (_appdata + @"Talvolix\SyncBack4all\" + filepath).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            }
            else
            {
                if (filepath.StartsWith(":"))
                    return filepath;
                else if (filepath.Contains(":"))
                {
                    _apppath = AppDomain.CurrentDomain.BaseDirectory[0].ToString();
                    // Only the drive letter is compared here; Conversions.ToChar turns that
                    // one-letter string into the character that TrimStart removes.
                    if (filepath.StartsWith(_apppath))
                        return filepath.TrimStart(Conversions.ToChar(_apppath));
                    else
                        return filepath;
                }
                return filepath;
            }
        }

        /// <summary>
        /// MaxReconnects, ReconnectWait and LogSize are static, so one value is shared by the whole
        /// process, and their setters store any value without checks.
        /// </summary>
        private static int _maxreconnects = 5;
        public static int MaxReconnects {
            get { return _maxreconnects; }
            set 
            {
                _maxreconnects = value;
            }
        }

        /// <summary>
        /// Seconds to wait before each reconnect attempt.
        /// </summary>
        private static int _reconnectwait = 10;
        public static int ReconnectWait {
            get { return _reconnectwait; }
            set
            {
                _reconnectwait = value;
            }
        }

        private static int _logsize = 1000;
        public static int LogSize
        {
            get { return _logsize; }
            set
            {
                _logsize = value;
            }
        }
        /// <summary>
        /// Declared as object, but the value is always a string ending in a backslash.
        /// </summary>
        public static object GetAppDirectory()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            if (path.EndsWith(@"\") == false)
                path += "\\";
            return path;
        }

        public static object GetAppName()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            // Example: for C:\Prog\app.exe, i points past the last backslash and "app.exe" is
            // returned. With no backslash, LastIndexOf gives -1, i becomes 0 and the whole path is
            // returned.
            int i = path.LastIndexOf(@"\") + 1;
            return path.Substring(i);
        }
    }
}
