// Plain stand-in for OpenNETCF's desktop access to a mobile device over ActiveSync (RAPI), which
// is not served and needs a device. It lets the code run: no device is present unless the
// environment variable SYNC_MOBILE_DEVICE names a folder, and then that folder serves as the
// device's storage. Device paths are backslash paths from the device's root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace OpenNETCF.Desktop.Communication
{
    public class RAPI : IDisposable
    {
        public enum RAPIFileTime
        {
            LastModifiedTime
        }

        private bool _connected;

        internal static string Storage
        {
            get { return Environment.GetEnvironmentVariable("SYNC_MOBILE_DEVICE"); }
        }

        public bool DevicePresent
        {
            get { return !string.IsNullOrEmpty(Storage) && Directory.Exists(Storage); }
        }

        /// <summary>
        /// Both arguments are ignored in this stub: the connection is made at once if the storage
        /// folder exists, and is simply absent otherwise, with no wait and no error. OpenNETCF's
        /// Connect can instead wait up to the timeout for a device to attach.
        /// </summary>
        public void Connect(bool waitForConnection, int timeoutSeconds)
        {
            _connected = DevicePresent;
        }

        public bool Connected
        {
            get { return _connected && DevicePresent; }
        }

        public void Disconnect()
        {
            _connected = false;
        }

        public void Dispose()
        {
            _connected = false;
        }

        internal static string Local(string devicePath)
        {
            string relative = devicePath.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(Storage, relative);
        }

        /// <summary>
        /// The entries that match the last part of the path (which may hold * and ?), or null
        /// when none does.
        /// </summary>
        public FileList EnumFiles(string fileName)
        {
            string path = fileName.TrimEnd('\\');
            int slash = path.LastIndexOf('\\');
            string folder = Local(slash < 0 ? "" : path.Substring(0, slash));
            string name = path.Substring(slash + 1);
            FileList list = new FileList();
            if (name == "")
            {
                if (Directory.Exists(folder))
                    list.Add(new FileInformation(new DirectoryInfo(folder)));
            }
            else if (Directory.Exists(folder))
            {
                // The wildcard becomes a case-insensitive regex, with * as any run of characters
                // and ? as one character. So "*.*" here matches only names that hold a dot,
                // whereas Windows CE's file search takes "*.*" as every name.
                Regex match = new Regex("^" + Regex.Escape(name).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                foreach (FileSystemInfo entry in new DirectoryInfo(folder).EnumerateFileSystemInfos().Where(e => match.IsMatch(e.Name)))
                    list.Add(new FileInformation(entry));
            }
            return list.Count == 0 ? null : list;
        }

        public void CreateDeviceDirectory(string path)
        {
            Directory.CreateDirectory(Local(path));
        }

        public void RemoveDeviceDirectory(string path)
        {
            Directory.Delete(Local(path), false);
        }

        public void DeleteDeviceFile(string path)
        {
            if (!File.Exists(Local(path)))
                throw new FileNotFoundException("File not found on the device", path);
            File.Delete(Local(path));
        }

        public bool DeviceFileExists(string path)
        {
            return File.Exists(Local(path)) || Directory.Exists(Local(path));
        }

        public long GetDeviceFileSize(string path)
        {
            return new FileInfo(Local(path)).Length;
        }

        public void MoveDeviceFile(string existingPath, string newPath)
        {
            if (Directory.Exists(Local(existingPath)))
                Directory.Move(Local(existingPath), Local(newPath));
            else
                File.Move(Local(existingPath), Local(newPath));
        }

        public void SetDeviceFileTime(string path, RAPIFileTime whichTime, DateTime time)
        {
            string local = Local(path);
            if (Directory.Exists(local))
                Directory.SetLastWriteTime(local, time);
            else
                File.SetLastWriteTime(local, time);
        }

        public void CopyFileToDevice(Stream source, string remoteFile, bool overwrite)
        {
            using (Stream target = CopyFileToDevice(remoteFile, overwrite))
                source.CopyTo(target);
        }

        public Stream CopyFileToDevice(string remoteFile, bool overwrite)
        {
            return new FileStream(Local(remoteFile), overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
        }

        public void CopyFileFromDevice(FileStream target, string remoteFile, bool overwrite)
        {
            using (Stream source = CopyFileFromDevice(remoteFile, overwrite))
                source.CopyTo(target);
        }

        public Stream CopyFileFromDevice(string remoteFile, bool overwrite)
        {
            return new FileStream(Local(remoteFile), FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }

    /// <summary>
    /// A device file or folder as EnumFiles lists it; FileAttributes are the Windows attribute
    /// bits (16 is a folder).
    /// </summary>
    public class FileInformation
    {
        public int FileAttributes;
        public string FileName;
        public long FileSize;
        public DateTime LastWriteTime;

        internal FileInformation(FileSystemInfo entry)
        {
            FileAttributes = (int)entry.Attributes;
            FileName = entry.Name;
            FileSize = entry is FileInfo ? ((FileInfo)entry).Length : 0;
            LastWriteTime = entry.LastWriteTime;
        }
    }

    public class FileList : IEnumerable<FileInformation>
    {
        private List<FileInformation> _entries = new List<FileInformation>();

        internal void Add(FileInformation entry)
        {
            _entries.Add(entry);
        }

        public int Count
        {
            get { return _entries.Count; }
        }

        public FileInformation this[int index]
        {
            get { return _entries[index]; }
        }

        public IEnumerator<FileInformation> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _entries.GetEnumerator();
        }
    }

    /// <summary>
    /// The device's registry holds only what the program reads: Ident\Name, the device's name
    /// (the name of the storage folder).
    /// </summary>
    public class CERegistry
    {
        public static readonly CERegistryKey LocalMachine = new CERegistryKey("");
    }

    public class CERegistryKey
    {
        private string _path;

        internal CERegistryKey(string path)
        {
            _path = path;
        }

        public CERegistryKey OpenSubKey(string name)
        {
            return new CERegistryKey(_path == "" ? name : _path + "\\" + name);
        }

        public object GetValue(string name)
        {
            if (_path == "Ident" && name == "Name")
                return new DirectoryInfo(RAPI.Storage).Name;
            return null;
        }
    }
}
