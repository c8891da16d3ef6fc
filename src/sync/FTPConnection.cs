/*
 * Connects a sync task to a folder on an FTP server through a ControlChannel. Open logs in and
 * creates any missing folders of the root. The other methods turn task paths into server paths
 * under Root through GetFullPath, AdjustDir and ServerPath. MLSD listings are parsed by ParseFact,
 * Fact and ParseTime into FileInformation entries with local times. The stream-returning Upload
 * and Download keep their data stream in fs until endUpload or endDownload disposes it, and a
 * refused MLSD, STOR or RETR calls AbandonDataStream. _channel is only set by Open, so every other
 * server call needs Open first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FTPSession;

namespace sync
{
    /// <summary>
    /// Connection to a folder on an FTP server, through FTPSession's ControlChannel. Every server
    /// path is Root + a path relative to the root, with the connection's separator. Listings use
    /// MLSD; file times go over the wire in UTC and are local here.
    /// </summary>
    public class FTPConnection : IConnection
    {
        /// <summary>
        /// Replaced by a new channel on each Open and null before the first one; Close checks for
        /// null, the other methods do not.
        /// </summary>
        private ControlChannel _channel;
        /// <summary>
        /// The one data stream of the transfer in progress. A second Upload or Download before its
        /// end call replaces it.
        /// </summary>
        private Stream fs;
        private string _hostname;
        private string _root;
        private string _username;
        private string _password;
        /// <summary>
        /// Relative to Root and starting with the separator; the CurrentDirectory getter adds the
        /// trailing separator when it is missing.
        /// </summary>
        private string _currentDirectory;
        private string _directorySeperator;
        private int _port;
        private bool _connected;

        public FTPConnection(ConnectionInfo info)
            : this(info.Hostname, info.DirectorySeperator, info.Username, info.Password, info.Root, info.Port)
        {
        }

        /// <summary>
        /// Port 0 means the FTP port, 21. Root is kept starting with the separator and not ending
        /// with it, so "backup/" becomes "/backup" and "/" becomes "".
        /// </summary>
        public FTPConnection(string Hostname, string Seperator, string Username, string Password, string Root, int Port)
        {
            _hostname = Hostname;
            _directorySeperator = Seperator;
            _username = Username;
            _password = Password;
            _port = Port == 0 ? 21 : Port;
            // These assignments change the parameter, which hides the property. With separator
            // "/", null or "" becomes "/" and then "", and "backup/" becomes "/backup/" and then
            // "/backup".
            Root = Root ?? "";
            if (!Root.StartsWith(Seperator))
                Root = Seperator + Root;
            if (Root.EndsWith(Seperator))
                Root = Root.Substring(0, Root.Length - 1);
            _root = Root;
            // New connections start at the root.
            _currentDirectory = Seperator;
        }

        /// <summary>
        /// Each Open logs in on a new control connection and creates the root folder when it is
        /// missing. A refused login is a LoginDetails error, a server that can't be reached a Host
        /// error.
        /// </summary>
        public bool Open()
        {
            // Goes through the properties, so an empty user name logs in as "anonymous" and the
            // port is already changed from 0 to 21.
            _channel = new ControlChannel(Hostname, Port, Username, Password);
            try
            {
                // Any exception from Connect, of whatever type, is reported as a Host error.
                _channel.Connect();
            }
            catch (Exception)
            {
                throw new ConnectionException("Host error", ConnectionException.errortype.Host);
            }
            try
            {
                _channel.Login();
            }
            catch (FTPException)
            {
                // The channel is closed before the error is thrown, so a refused login leaves no
                // open control connection.
                _channel.Close();
                throw new ConnectionException("Login error", ConnectionException.errortype.LoginDetails);
            }
            // Builds the root one level at a time with "/", because these are server paths. Root
            // "/a/b" checks "/a" and then "/a/b", and creates each one that MLSD can't list.
            string dir = "";
            foreach (string part in Root.Split(new[] { DirectorySeperator }, StringSplitOptions.RemoveEmptyEntries))
            {
                dir += "/" + part;
                if (!Exists(dir))
                {
                    try
                    {
                        _channel.MKDIR(dir);
                    }
                    catch (FTPException)
                    {
                        _channel.Close();
                        throw new ConnectionException("Host error", ConnectionException.errortype.Host);
                    }
                }
            }
            // Set only once the root exists; from then on the Root setter refuses changes.
            _connected = true;
            return true;
        }

        public bool Close()
        {
            if (_channel != null)
            {
                try
                {
                    // A failed QUIT is ignored so that the channel is still closed.
                    _channel.Quit();
                }
                catch (Exception)
                {
                }
                _channel.Close();
            }
            _connected = false;
            return true;
        }

        public List<string> ListDirectory(string directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders)
        {
            List<string> result = new List<string>();
            foreach (FileInformation entry in ListDirectoryDetail(directory))
            {
                // FilesAndFolders keeps every entry. Otherwise the entry's kind must match:
                // FolderOnly keeps folders, and any other type keeps files.
                if (resulttype == IConnection.ResultType.FilesAndFolders || (resulttype == IConnection.ResultType.FolderOnly) == entry.IsDirectory)
                    result.Add(entry.Filename);
            }
            return result;
        }

        /// <summary>
        /// A folder that can't be listed gives an empty list.
        /// </summary>
        public DirectoryList ListDirectoryDetail(string directory = "")
        {
            DirectoryList list = new DirectoryList();
            // Throws ApplicationException for a folder that does not start with the separator.
            string dir = GetDirectory(directory);
            List<string> lines;
            try
            {
                lines = _channel.MLSD(ServerPath(dir));
            }
            catch (FTPException)
            {
                // A missing folder and an empty folder both give an empty list here.
                AbandonDataStream();
                return list;
            }
            foreach (string line in lines)
            {
                FileInformation entry = ParseFact(dir, line);
                if (entry != null)
                    list.Add(entry);
            }
            return list;
        }

        public DirectoryInformation DirectoryDetail(string directory = "")
        {
            string dir = GetDirectory(directory);
            // FileInformation takes the connection by ref, which needs a variable, so this is
            // copied into a local.
            IConnection connection = this;
            List<string> lines = null;
            try
            {
                lines = _channel.MLSD(ServerPath(dir));
            }
            catch (FTPException)
            {
                AbandonDataStream();
            }
            // The folder's own time comes from its "cdir" line, the last one if there are several.
            // It stays default when the listing fails or has no such line.
            DateTime date = default(DateTime);
            if (lines != null)
            {
                foreach (string line in lines)
                {
                    if (Fact(line, "type") == "cdir")
                        date = ParseTime(Fact(line, "modify"));
                }
            }
            // The folder is marked as existing exactly when its listing succeeded.
            DirectoryInformation info = new DirectoryInformation(new FileInformation(dir, FileInformation.DirectoryEntryTypes.Directory, 0, date, lines != null, FileAttributes.Directory, ref connection));
            if (lines != null)
            {
                foreach (string line in lines)
                {
                    FileInformation entry = ParseFact(dir, line);
                    if (entry != null)
                        info.Add(entry);
                }
            }
            return info;
        }

        /// <summary>
        /// Found in its folder's listing; a missing entry comes back with Exists false.
        /// </summary>
        public FileInformation FileDetail(string file, string directory = "")
        {
            // With no folder given, a path is split at its last separator after trailing
            // separators are trimmed. "/docs/a.txt" gives "/docs/" and "a.txt", "/docs/" gives "/"
            // and "docs", and "docs/" gives "" (the current folder) and "docs". Convert.ToChar
            // throws unless the separator is a single character.
            if (file.Contains(DirectorySeperator) && directory == "")
            {
                string stripped = file.TrimEnd(Convert.ToChar(DirectorySeperator));
                int lastslash = stripped.LastIndexOf(DirectorySeperator);
                directory = lastslash >= 0 ? stripped.Substring(0, lastslash + 1) : "";
                file = stripped.Substring(lastslash + 1);
            }
            else if (file.Contains(DirectorySeperator))
            {
                throw new ArgumentException("File cannot specify a directory if a directory has been given");
            }
            foreach (FileInformation entry in ListDirectoryDetail(directory))
            {
                if (entry.Filename == file)
                    return entry;
            }
            IConnection connection = this;
            // The kind of a missing entry is guessed from its name: a name with a dot counts as a
            // file, and any other name as a folder.
            FileInformation.DirectoryEntryTypes type = file.Contains(".") ? FileInformation.DirectoryEntryTypes.File : FileInformation.DirectoryEntryTypes.Directory;
            return new FileInformation(GetDirectory(directory), file, type, 0, DateTime.MinValue, false, 0, ref connection);
        }

        public bool Upload(FileInformation sourceFile, ref Stream sourceStream, string targetFilename)
        {
            // A source that doesn't exist gives false without contacting the server.
            if (!sourceFile.Exists)
                return false;
            try
            {
                // Disposing the data stream ends the transfer, so fs only needs clearing
                // afterwards.
                using (Stream target = Upload(sourceFile, targetFilename))
                {
                    sourceStream.CopyTo(target);
                }
            }
            catch (Exception)
            {
                // Any exception, including a refused STOR, becomes false, and the source stream is
                // closed on both paths.
                sourceStream.Close();
                fs = null;
                return false;
            }
            sourceStream.Close();
            fs = null;
            return true;
        }

        /// <summary>
        /// The returned stream writes the file; endUpload ends it.
        /// </summary>
        public Stream Upload(FileInformation sourceFile, string targetFilename)
        {
            // A blank target name puts the source's file name in the current folder. A name with a
            // separator is taken from the root, and a bare name goes in the current folder.
            string target = targetFilename.Trim() == "" ? CurrentDirectory + sourceFile.Filename : GetFullPath(targetFilename);
            FtpDataStream stream = _channel.GetPassiveDataStream(TransferDirection.Upload);
            try
            {
                _channel.STOR(ServerPath(target));
            }
            catch (FTPException)
            {
                // A refused STOR abandons the data stream and is reported as FileNotFoundException
                // with the task path of the target.
                AbandonDataStream();
                throw new FileNotFoundException("File not found", target);
            }
            // The caller must end the transfer with endUpload.
            fs = stream;
            return fs;
        }

        public void endUpload()
        {
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
        }

        public bool Download(FileInformation sourceFile, ref Stream targetStream)
        {
            if (!sourceFile.Exists)
                return false;
            try
            {
                using (Stream source = Download(sourceFile))
                {
                    source.CopyTo(targetStream);
                }
                // The target stream is flushed and closed only on success. After a failure it is
                // left open for the caller.
                targetStream.Flush();
                targetStream.Close();
            }
            catch (Exception)
            {
                fs = null;
                return false;
            }
            fs = null;
            return true;
        }

        /// <summary>
        /// The returned stream reads the file; endDownload ends it.
        /// </summary>
        public Stream Download(FileInformation sourceFile)
        {
            if (!sourceFile.Exists)
                throw new FileNotFoundException("File not found", sourceFile.FullName);
            // FullName contains the separator, so it is taken from the root, not from the current
            // folder.
            string source = GetFullPath(sourceFile.FullName);
            FtpDataStream stream = _channel.GetPassiveDataStream(TransferDirection.Download);
            try
            {
                _channel.RETR(ServerPath(source));
            }
            catch (FTPException)
            {
                AbandonDataStream();
                throw new FileNotFoundException("File not found", source);
            }
            fs = stream;
            return fs;
        }

        public void endDownload()
        {
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
        }

        // A data connection whose transfer or listing the server refused: no closing reply will
        // come, and the channel must not wait for it.
        private void AbandonDataStream()
        {
            try
            {
                // Only InvalidOperationException is swallowed; any other exception from
                // EndDataTransfer reaches the caller.
                _channel.EndDataTransfer();
            }
            catch (InvalidOperationException)
            {
            }
        }

        public bool Delete(string filename)
        {
            try
            {
                _channel.DELE(ServerPath(GetFullPath(filename)));
                return true;
            }
            catch (FTPException)
            {
                return false;
            }
        }

        public bool FileExists(string filename)
        {
            // A full path makes FileDetail split it and search that folder's listing. A folder of
            // that name counts as no file.
            FileInformation info = FileDetail(GetFullPath(filename));
            return info.Exists && !info.IsDirectory;
        }

        public bool DirectoryExists(string filename)
        {
            // A folder exists when MLSD on its server path succeeds.
            return Exists(ServerPath(GetFullPath(filename)));
        }

        public long GetFileSize(string filename)
        {
            string target = GetFullPath(filename);
            try
            {
                // A refused SIZE becomes FileNotFoundException with the task path.
                return _channel.SIZE(ServerPath(target));
            }
            catch (FTPException)
            {
                throw new FileNotFoundException("File not found", target);
            }
        }

        public bool Rename(string sourceFilename, string newName)
        {
            // Both the source and the target are checked with FileExists, so a folder can't be
            // renamed through here; RenameDirectory checks with DirectoryExists.
            return Move(sourceFilename, newName, FileExists);
        }

        public bool RenameDirectory(string sourceFilename, string newName)
        {
            return Move(sourceFilename, newName, DirectoryExists);
        }

        // Renames a file or folder; exists tells whether one of that kind is at a path.
        private bool Move(string sourceFilename, string newName, Func<string, bool> exists)
        {
            string source = GetFullPath(sourceFilename);
            // A missing source, an unchanged path or an existing target throws before the server
            // is asked to rename.
            if (!exists(source))
                throw new FileNotFoundException("File not found", source);
            string target = GetFullPath(newName);
            if (target == source)
                throw new ArgumentException("Source and target are the same");
            if (exists(target))
                throw new ArgumentException("Target file " + target + " already exists");
            try
            {
                _channel.Rename(ServerPath(target), ServerPath(source));
                return true;
            }
            catch (FTPException)
            {
                return false;
            }
        }

        public bool CreateDirectory(string dirpath)
        {
            try
            {
                // AdjustDir counts the path from the root, never from the current folder as file
                // names are. A refusal, such as an existing folder, gives false.
                _channel.MKDIR(ServerPath(AdjustDir(dirpath)));
                return true;
            }
            catch (FTPException)
            {
                return false;
            }
        }

        public bool DeleteDirectory(string dirpath)
        {
            try
            {
                _channel.RMD(ServerPath(AdjustDir(dirpath)));
                return true;
            }
            catch (FTPException)
            {
                return false;
            }
        }

        /// <summary>
        /// Times are turned into local time as they are read, so there is no offset.
        /// </summary>
        public TimeSpan TimeDiff()
        {
            return new TimeSpan(0);
        }

        public bool SetTime(string path, DateTime newtime)
        {
            try
            {
                // FTP times are UTC, so the local time is converted first. A refusal gives false.
                _channel.MDTM(ServerPath(GetFullPath(path)), newtime.ToUniversalTime());
                return true;
            }
            catch (FTPException)
            {
                return false;
            }
        }

        #region paths and listings

        /// <summary>
        /// Takes a server path, not a task path; callers pass ServerPath results or the server
        /// paths built in Open.
        /// </summary>
        private bool Exists(string serverpath)
        {
            try
            {
                // The listing itself is not used; a successful reply is enough.
                _channel.MLSD(serverpath);
                return true;
            }
            catch (FTPException)
            {
                // A refused listing leaves an unused data connection, which is abandoned before
                // false is returned.
                AbandonDataStream();
                return false;
            }
        }

        // The path on the server, with "/" as FTP has it.
        private string ServerPath(string path)
        {
            // With Root "\backup" and separator "\", "docs\" gives "\backup\docs\", then
            // "/backup/docs/", then "/backup/docs". With Root "" and path "", AdjustDir gives "\",
            // which becomes "/" and is kept because it is one character long.
            string full = (Root + AdjustDir(path)).Replace(DirectorySeperator, "/");
            return full.Length > 1 ? full.TrimEnd('/') : full;
        }

        private string GetFullPath(string file)
        {
            // With current folder "\docs\", "a.txt" gives "\docs\a.txt", but "sub\a.txt" gives
            // "\sub\a.txt" from the root.
            return file.Contains(DirectorySeperator) ? AdjustDir(file) : CurrentDirectory + file;
        }

        private string AdjustDir(string path)
        {
            return (path.StartsWith(DirectorySeperator) ? "" : DirectorySeperator) + path;
        }

        /// <summary>
        /// The folder relative to the root, ending with the separator; "" is the current one.
        /// </summary>
        private string GetDirectory(string directory)
        {
            // "\docs" becomes "\docs\". "" gives the current folder, which already ends with the
            // separator.
            string dir = directory == "" ? CurrentDirectory : directory;
            if (!dir.StartsWith(DirectorySeperator))
                throw new ApplicationException("Directory should start with " + DirectorySeperator);
            return dir.EndsWith(DirectorySeperator) ? dir : dir + DirectorySeperator;
        }

        private static string Fact(string line, string name)
        {
            // The facts are everything before the first space. Each fact is split at its first
            // "=", and names are compared ignoring case. In "type=file;size=12; a.txt", Fact size
            // gives "12"; the empty piece after the last ";" is passed over because it has no "=".
            int space = line.IndexOf(' ');
            foreach (string fact in (space < 0 ? "" : line.Substring(0, space)).Split(';'))
            {
                int equals = fact.IndexOf('=');
                if (equals > 0 && string.Equals(fact.Substring(0, equals), name, StringComparison.OrdinalIgnoreCase))
                    return fact.Substring(equals + 1);
            }
            return null;
        }

        private static DateTime ParseTime(string value)
        {
            DateTime time;
            // Only the first 14 characters are read, so a fraction after the seconds such as
            // ".500" is dropped. The time is read as UTC and returned as local, and a null or
            // unparsable value gives default(DateTime).
            if (value != null && DateTime.TryParseExact(value.Length > 14 ? value.Substring(0, 14) : value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
                return time.ToLocalTime();
            return default(DateTime);
        }

        /// <summary>
        /// One MLSD line, "type=file;size=12;modify=20260101120000; name"; the entries of the
        /// folder itself and its parent give null.
        /// </summary>
        private FileInformation ParseFact(string dir, string line)
        {
            int space = line.IndexOf(' ');
            if (space < 0)
                return null;
            // The name is everything after the first space, so names that contain spaces keep
            // them.
            string name = line.Substring(space + 1);
            // A line with no type fact counts as a file.
            string type = (Fact(line, "type") ?? "").ToLowerInvariant();
            if (type == "cdir" || type == "pdir" || name == "." || name == "..")
                return null;
            // Only "dir" is a folder; "file" and any other type are taken as files.
            bool folder = type == "dir";
            long size;
            // A missing or unparsable size leaves 0, and folders get 0 whatever the line says.
            long.TryParse(Fact(line, "size"), out size);
            IConnection connection = this;
            return new FileInformation(dir, name, folder ? FileInformation.DirectoryEntryTypes.Directory : FileInformation.DirectoryEntryTypes.File, folder ? 0 : size, ParseTime(Fact(line, "modify")), true, folder ? FileAttributes.Directory : FileAttributes.Normal, ref connection);
        }

        #endregion

        #region properties

        public int Port
        {
            get { return _port; }
        }

        public string Hostname
        {
            get { return _hostname; }
            set { _hostname = value; }
        }

        public string Root
        {
            get { return _root; }
            set
            {
                // The setter stores the value as given, without the separator handling the
                // constructor applies.
                if (_connected)
                    throw new Exception("Cannot change root when connected");
                _root = value;
            }
        }

        /// <summary>
        /// An empty user name logs in as "anonymous".
        /// </summary>
        public string Username
        {
            get { return string.IsNullOrEmpty(_username) ? "anonymous" : _username; }
            set { _username = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string CurrentDirectory
        {
            // "\docs" is returned as "\docs\".
            get { return _currentDirectory + (_currentDirectory.EndsWith(DirectorySeperator) ? "" : DirectorySeperator); }
            set
            {
                if (!value.StartsWith(DirectorySeperator))
                    throw new ApplicationException("Directory should start with the directory separator '" + DirectorySeperator + "'");
                _currentDirectory = value;
            }
        }

        public string DirectorySeperator
        {
            get { return _directorySeperator; }
            set { _directorySeperator = value; }
        }

        public bool Connected
        {
            get
            {
                // Once false, it stays false until Open; while true, it follows the channel.
                if (_connected)
                    _connected = _channel.Connected;
                return _connected;
            }
        }

        public string Displayname
        {
            get { return Hostname; }
        }

        public IConnection.ConnectionType Type
        {
            get { return IConnection.ConnectionType.FTP; }
        }

        public ConnectionInfo Info
        {
            // Username is read through its property, so an empty name is stored as "anonymous".
            get { return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, Port, null, null, null); }
        }

        #endregion
    }
}
