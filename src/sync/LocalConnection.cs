/*
 * Gives file access to a local drive or a UNC share. Every real path is built as Hostname + Root +
 * a path that starts with the separator, relative to a current directory. GetDirectory, AdjustDir
 * and GetFullPath turn caller paths into that form, and RelativePath strips the prefix again for
 * returned entries. The stream-returning Upload and Download keep their stream in the shared fs
 * field, so each must be followed by endUpload or endDownload. When the indexer enables VSS, a
 * download of a locked file falls back to a lazily created snapshot object, which lives until
 * Close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;


namespace sync
{
    public class LocalConnection : IConnection
    {
        /// <summary>
        /// Holds the stream handed out by the stream-returning Upload or Download. endUpload and
        /// endDownload both dispose whatever this field holds, so only one such stream is tracked
        /// at a time.
        /// </summary>
        Stream fs;
       
        /// <summary>
        /// Called before a snapshot read is attempted for a locked file. It is called with null
        /// when that attempt hits an access error.
        /// </summary>
        public delegate void VSSCallback(FileInformation file);
        /// <summary>
        /// Created on the first locked-file download and reused for later ones. It is disposed and
        /// cleared only by Close.
        /// </summary>
        private AlphaVss.VssBackup _vss;
        private VSSCallback _vsscallback;

        private string _hostname;
        private string _root;
        private string _username;
        private string _password;
        private string _currentDirectory;
        /// <summary>
        /// Single-character separator used to build and split every path; CreatePath converts it
        /// with Convert.ToChar.
        /// </summary>
        private string _directorySeperator;
        /// <summary>
        /// Set only by Open and cleared by Close or by the Connected getter; it also blocks changes
        /// to Root.
        /// </summary>
        private bool _connected;
        private string _lastDirectory;
        private bool _usevss;


        /// <summary>
        /// Drops one trailing separator from the host so later concatenation adds exactly one:
        /// "C:\data\" is stored as "C:\data". The current directory starts at the root "\".
        /// </summary>
        public LocalConnection(string Hostname)
        {
            _connected = false;
            _lastDirectory = "";
            _usevss = false;
            _directorySeperator = "\\";
            if (Hostname.EndsWith(_directorySeperator))
            {
                _hostname = Hostname.Substring(0, Hostname.Length - 1);
            }
            else
            {
                _hostname = Hostname;
            }
            _currentDirectory = _directorySeperator;
            _root = "";
            _password = "";
            _username = "";
            _vss = null;
        }
        public LocalConnection(string Hostname, string Seperator)
        {
            _connected = false;
            _lastDirectory = "";
            _usevss = false;
            _directorySeperator = Seperator;
            if (Hostname.EndsWith(_directorySeperator))
            {
                _hostname = Hostname.Substring(0, Hostname.Length - 1);
            }
            else
            {
                _hostname = Hostname;
            }
            _currentDirectory = _directorySeperator;
            _root = "";
            _password = "";
            _username = "";
            _vss = null;
        }
        public LocalConnection(string Hostname, string Username, string Password)
        {
            _connected = false;
            _lastDirectory = "";
            _usevss = false;
            _username = Username;
            _password = Password;
            _directorySeperator = "\\";
            if (Hostname.EndsWith(_directorySeperator))
            {
                _hostname = Hostname.Substring(0, Hostname.Length - 1);
            }
            else
            {
                _hostname = Hostname;
            }
            _currentDirectory = _directorySeperator;
            _root = "";
            _vss = null;
        }
       public LocalConnection(string Hostname, string Seperator, string Username, string Password)
        {
            _connected = false;
            _lastDirectory = "";
            _usevss = false;
            _username = Username;
            _password = Password;
            _directorySeperator = Seperator;
            if (Hostname.EndsWith(_directorySeperator))
            {
                _hostname = Hostname.Substring(0, Hostname.Length - 1);
            }
            else
            {
                _hostname = Hostname;
            }
            _currentDirectory = _directorySeperator;
            _root = "";
            _vss = null;
        }
        /// <summary>
        /// Normalises Root to start with the separator and not end with it: "backup\" becomes
        /// "\backup". That way Hostname + Root + "\x" gives "C:\data\backup\x".
        /// </summary>
        public LocalConnection(string Hostname, string Seperator, string Username, string Password, string Root)
        {
            _connected = false;
            _lastDirectory = "";
            _usevss = false;
            _username = Username;
            _password = Password;
            _directorySeperator = Seperator;
            if (Hostname.EndsWith(_directorySeperator))
            {
                _hostname = Hostname.Substring(0, Hostname.Length - 1);
            }
            else
            {
                _hostname = Hostname;
            }
            _currentDirectory = _directorySeperator;
            if (!Root.StartsWith(Seperator))
            {
                Root = Seperator + Root;
            }
            if (Root.EndsWith(Seperator))
            {
                Root = Root.Substring(0, Root.Length - 1);
            }
            _root = Root;
            _vss = null;
        }
        /// <summary>
        /// Takes all values from info as they are, with no trimming of host or root, unlike the
        /// other constructors.
        /// </summary>
        public LocalConnection(ConnectionInfo info)
        {
            _connected = false;
            _lastDirectory = "";
            _usevss = false;
            _hostname = info.Hostname;
            _username = info.Username;
            _password = info.Password;
            _root = info.Root;
            _directorySeperator = info.DirectorySeperator;
            _currentDirectory = info.DirectorySeperator;
            _vss = null;
        }

        /// <summary>
        /// Checks that Hostname + Root + separator exists and creates the missing folders if not.
        /// Any failure, including the ConnectionException thrown inside the try, surfaces as a
        /// single Host ConnectionException.
        /// </summary>
        public bool Open()
        {
            try
            {
                if (!Microsoft.Experimental.IO.LongPathDirectory.Exists(GetDirectory(DirectorySeperator)))
                {
                    if (!CreatePath(GetDirectory(DirectorySeperator)))
                    {
                        throw new ConnectionException("Host error", ConnectionException.errortype.Host);

                    }
                }

            }
            catch (Exception ex)
            {
                throw new ConnectionException("Host error", ConnectionException.errortype.Host);
            }
            
                _connected = true;
            

            return true;
        }

        /// <summary>
        /// Creates each missing folder along path, one level at a time. Example: "C:\data\backup\"
        /// splits into "C:", "data", "backup", "". Starting at "C:\" with i = 1, it creates
        /// "C:\data", then "C:\data\backup". The last element is skipped because GetDirectory
        /// always ends paths with a separator.
        /// </summary>
        private bool CreatePath(string path)
        {
            string[] dirs = path.Split(Convert.ToChar(DirectorySeperator));
            string dir = dirs[0] + DirectorySeperator;
            int i = 1;
            // For a UNC host such as "\\srv\share", the share itself cannot be created, so
            // creation starts after it. "\\srv\share\" holds 4 separators, so i = 4 skips "", "",
            // "srv", "share".
            if (path.StartsWith("\\\\") && path.StartsWith(this.Hostname) )
            {
                dir = Hostname;
                if (!dir.EndsWith(DirectorySeperator))
                {
                    dir += DirectorySeperator;
                }
                i = 0;
                for (int j = 0; j <= dir.Length - 1; j++)
                {
                    if (dir[j].ToString() == DirectorySeperator)
                    {
                        i += 1;
                    }
                }
            }
            
            // A false return means one CreateDirectory call threw; the folders made before it are
            // left in place.
            while (i < dirs.Length - 1)
            {
                string newpath = dir + dirs[i];
                try
                {
                    Microsoft.Experimental.IO.LongPathDirectory.CreateDirectory(newpath);
                }
                catch (Exception ex)
                {
                    return false;
                }

                dir = dir + dirs[i] + DirectorySeperator;

                i += 1;
            }
            return true;
        }

        public bool Close()
        {
                if (_vss != null)
                {
                    _vss.Dispose();
                    _vss = null;
                }
                _connected = false;
                return true;
        }

        /// <summary>
        /// Returns bare names, folders before files, for the chosen result type. A missing
        /// directory gives an empty list. An exception part way through returns whatever names were
        /// already collected.
        /// </summary>
        public List<string> ListDirectory(string directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders)
        {
            List<string> result = new List<string>();
            try
            {
                string dir = GetDirectory(directory);
                if (Microsoft.Experimental.IO.LongPathDirectory.Exists(dir))
                {
                    if ((resulttype == IConnection.ResultType.FilesAndFolders) || (resulttype == IConnection.ResultType.FolderOnly))
                    {
                        foreach (string dirname in Microsoft.Experimental.IO.LongPathDirectory.EnumerateDirectories(dir))
                        {
                            result.Add(Microsoft.Experimental.IO.LongPathDirectory.GetName (dirname));
                        }
                    }
                    if ((resulttype == IConnection.ResultType.FilesAndFolders) || (resulttype == IConnection.ResultType.FilesOnly))
                    {
                        foreach (string filename in Microsoft.Experimental.IO.LongPathDirectory.EnumerateFiles(dir))
                        {
                            result.Add(Microsoft.Experimental.IO.LongPathFile.GetName (filename));
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return result;
        }
        /// <summary>
        /// Any failure, including a directory path without a leading separator, yields an empty
        /// DirectoryList instead of an exception.
        /// </summary>
        public DirectoryList ListDirectoryDetail(string directory = "")
        {
            try
            {
                return LocalDirectoryList(GetDirectory(directory));
            }
            catch (Exception ex)
            {
                return new DirectoryList();
            }
        }
        public DirectoryInformation DirectoryDetail(string directory = "")
        {
            try
            {
                return LocalDirectoryInfo(GetDirectory(directory));
            }
            catch (Exception ex)
            {
                IConnection connection = this;
                return new DirectoryInformation(new FileInformation(RelativePath(GetDirectory(directory)), FileInformation.DirectoryEntryTypes.Directory,0, DateTime.MinValue,false,0,ref connection));
            }
        }

        public FileInformation FileDetail(string file, string directory = "")
        {

            // Splits a path given in file into directory and name. "\a\b.txt" gives "\a\" and
            // "b.txt". "\b.txt" has its slash at index 0 and gives directory "\", the root. A
            // trailing separator is trimmed first, so "\a\dir\" gives "dir".
            if (file.Contains(DirectorySeperator) && (directory == ""))
            {
                string strippedfile = file.TrimEnd(Convert.ToChar(DirectorySeperator));
                int lastslash = strippedfile.LastIndexOf(DirectorySeperator);
                if (lastslash >= 0)
                {
                    directory = strippedfile.Substring(0, lastslash + 1);
                }
                else
                {
                    directory = "";
                }

                if ((lastslash >= 0) && (lastslash < (strippedfile.Length - 1)))
                {
                    file = strippedfile.Substring(lastslash + 1);
                }
                else
                {
                    file = strippedfile;
                }
            }
            else if (file.Contains(DirectorySeperator) && (directory != ""))
            {
                throw new System.ArgumentException("File cannot specify a directory if a directory has been given");
            }

            try
            {
                return LocalFileInfo(GetDirectory(directory) + file);
            }
            catch (Exception ex)
            {
                FileInformation.DirectoryEntryTypes detype;
                if (file.Contains("."))
                {
                    detype = FileInformation.DirectoryEntryTypes.File;
                }
                else
                {
                    detype = FileInformation.DirectoryEntryTypes.Directory;
                }
                IConnection connection = this;
                return new FileInformation(RelativePath(GetDirectory(directory) + file), detype, 0, DateTime.MinValue,false,0,ref connection);
            }
        }

        /// <summary>
        /// Copies sourceStream into the target in 2048-byte blocks until Read returns 0. It closes
        /// sourceStream on both success and copy failure. A source whose Exists is false returns
        /// false without touching the disk.
        /// </summary>
        public bool Upload(FileInformation sourceFile, ref Stream sourceStream, string targetFilename)
        {

            if (!sourceFile.Exists)
            {
                return false;
            }

            

            string targetfile ;
            // Target resolution: blank uses the current directory plus the source name. A name
            // with a separator is taken from the root, so "a\b.txt" becomes "\a\b.txt". A bare
            // name goes into the current directory.
            if (targetFilename.Trim() == "" )
            {
                targetfile = CurrentDirectory + sourceFile.Filename;
            }
            else if (targetFilename.Contains(DirectorySeperator))
            {
                targetfile = AdjustDir(targetFilename);
            }
            else
            {
                targetfile = CurrentDirectory + targetFilename;
            }

            string Filename = Hostname + Root + targetfile;
            using (System.IO.Stream fs = Microsoft.Experimental.IO.LongPathFile.Open(Filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
            {
                // The file is opened with OpenOrCreate, so the length is set to the source size
                // before writing.
                fs.SetLength(sourceFile.Size);
                byte[] buffer = new byte[2048];
                try
                {
                    int count;
                    do
                    {
                        count = sourceStream.Read(buffer, 0, 2048);
                        fs.Write(buffer, 0, count);
                    } while (count > 0);

                    fs.Close();
                }
                catch (Exception ex)
                {
                    sourceStream.Close();
                    Filename = null;
                    return false;
                }
                sourceStream.Close();
            }
            Filename = null;
            return true;
        }
        /// <summary>
        /// Opens the target for writing and hands the stream to the caller; the same stream is kept
        /// in fs for endUpload. An open failure is reported as FileNotFoundException carrying the
        /// relative path.
        /// </summary>
        public Stream Upload(FileInformation sourceFile, string targetFilename)
        {


            string targetfile;
            if (targetFilename.Trim() == "")
            {
                targetfile = CurrentDirectory + sourceFile.Filename;
            }
            else if (targetFilename.Contains(DirectorySeperator))
            {
                targetfile = AdjustDir(targetFilename);
            }
            else
            {
                targetfile = CurrentDirectory + targetFilename;
            }

            string Filename = Hostname + Root + targetfile;
            try
            {
                fs = Microsoft.Experimental.IO.LongPathFile.Open(Filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                return fs;
            }
            catch (Exception ex)
            {

                throw new FileNotFoundException("File not found", targetfile);
            }
            

        }

        public void endUpload()
        {
            if (fs !=null)
            {
                fs.Dispose();
                fs = null;
            }
        }


        /// <summary>
        /// Copies the source file into targetStream and closes both. It returns false for a missing
        /// source, an unopenable file or a copy error. Only an access error during the snapshot
        /// fallback is rethrown.
        /// </summary>
        public bool Download(FileInformation sourceFile, ref Stream targetStream)
        {
            if (!sourceFile.Exists)
            {
                return false;
            }

            if (sourceFile.FullName.Trim() == "")
            {
                throw new System.ArgumentException("File not specified");
            }
            string sourcefile;
            // FullName with a separator is taken from the root; a bare name is looked up in the
            // current directory.
            if (sourceFile.FullName.Contains(DirectorySeperator))
            {
                sourcefile = AdjustDir(sourceFile.FullName);
            }
            else
            {
                sourcefile = CurrentDirectory + sourceFile.FullName;
            }

            string Filename = Hostname + Root + sourcefile;
            

                Stream fs;
                try
                {
                    fs = Microsoft.Experimental.IO.LongPathFile.Open(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    
                }
                catch (Exception ex)
                {
                    // Not found
                    try
                    {
                            if (FileIsLocked(Filename) && (Filename.Contains(":")) && (_usevss))
                            {
                                if (_vsscallback !=null) 
                                {
                                    _vsscallback.Invoke(sourceFile);
                                }
                                
                                // The snapshot object is set up once for the host's root, which
                                // always ends with a separator, and later locked files reuse it.
                                if (_vss == null)
                                {
                                    string root = Hostname;
                                    if (!root.EndsWith(DirectorySeperator))
                                    {
                                        root = root + DirectorySeperator;
                                    }

                                    // Writes the helper library to disk, if absent, before the
                                    // snapshot object is created.
                                    loadVss();

                                    _vss = new AlphaVss.VssBackup();
                                    _vss.Setup(root);
                                  
                                }

                                fs = _vss.GetStream(Filename);
                            }
                            else
                            {
                                return false;
                            }
                        
                    }
                    catch (UnauthorizedAccessException uaex)
                    {
                        if (_vsscallback != null)
                        {
                            _vsscallback.Invoke(null);
                        }
                        throw uaex;
                    }
                    catch (Exception Ex)
                    {
                        return false;
                    }

                }


                try
                {
                    byte[] buffer = new byte[2048];
                    int count = 0;
                    // The final pass writes zero bytes when Read returns 0, which ends the loop.
                    do
                    {
                        count = fs.Read(buffer, 0, buffer.Length);
                        targetStream.Write(buffer, 0, count);
                    } while (count != 0);
                    targetStream.Flush();
                    targetStream.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    Filename = null;
                    return false;
                }
                
                Filename = null;
                return true;
        }

        /// <summary>
        /// Stream version of Download: the caller reads the returned stream and must call
        /// endDownload to release it. Failures throw instead of returning false, and a locked file
        /// may be served from the snapshot as in the other overload.
        /// </summary>
        public Stream Download(FileInformation sourceFile)
        {
            if (!sourceFile.Exists)
            {
                throw new FileNotFoundException("File not found", sourceFile.FullName);
            }

            if (sourceFile.FullName.Trim() == "")
            {
                throw new System.ArgumentException("File not specified");
            }
            string sourcefile;
            if (sourceFile.FullName.Contains(DirectorySeperator))
            {
                sourcefile = AdjustDir(sourceFile.FullName);
            }
            else
            {
                sourcefile = CurrentDirectory + sourceFile.FullName;
            }

            string Filename = Hostname + Root + sourcefile;

            try
            {
                fs = Microsoft.Experimental.IO.LongPathFile.Open(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                return fs;
            }
            catch (Exception ex)
            {
                // Not found
                try
                {
                    if (FileIsLocked(Filename) && (Filename.Contains(":")) && (_usevss))
                    {
                        if (_vsscallback != null)
                        {
                            _vsscallback.Invoke(sourceFile);
                        }

                        if (_vss == null)
                        {
                            string root = Hostname;
                            if (!root.EndsWith(DirectorySeperator))
                            {
                                root = root + DirectorySeperator;
                            }
                            loadVss();

                            _vss = new AlphaVss.VssBackup();
                            _vss.Setup(root);

                        }

                        fs = _vss.GetStream(Filename);
                        return fs;
                    }
                    else
                    {
                        // Not locked, or VSS not usable for this path: reported as missing, with
                        // the relative path in the exception.
                        throw new FileNotFoundException("File not found", sourcefile);
                    }

                }
                catch (UnauthorizedAccessException uaex)
                {
                    if (_vsscallback != null)
                    {
                        _vsscallback.Invoke(null);
                    }
                    throw uaex;
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

            }
        }
        public void endDownload()
        {
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
        }

        /// <summary>
        /// A bare name is resolved in the current directory and a name with a separator from the
        /// root. Any failure returns false.
        /// </summary>
        public bool Delete(string filename)
        {
            string fullfilename = Hostname + Root + GetFullPath(filename);

            try
            {
                Microsoft.Experimental.IO.LongPathFile.Delete(fullfilename);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Path errors are reported as false rather than thrown, so false means either absent or
        /// unreadable.
        /// </summary>
        public bool FileExists(string filename)
        {
            string fullfilename = Hostname + Root + GetFullPath(filename);

            try
            {
                return Microsoft.Experimental.IO.LongPathFile.Exists(fullfilename);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool DirectoryExists(string filename)
        {
            string fullfilename = Hostname + Root + GetFullPath(filename);

            try
            {
                return Microsoft.Experimental.IO.LongPathDirectory.Exists(fullfilename);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Resolves the name as GetFullPath does, but reports any failure as FileNotFoundException
        /// with the relative path.
        /// </summary>
        public long GetFileSize(string filename)
        {
            string targetfile;
            if (filename.Contains(DirectorySeperator))
            {
                targetfile = AdjustDir(filename);
            }
            else
            {
                targetfile = CurrentDirectory + filename;
            }
            string fullfilename = Hostname + Root + targetfile;

            try
            {
                return Microsoft.Experimental.IO.LongPathFile.GetFileLength(fullfilename);
            }
            catch (Exception ex)
            {
                throw new FileNotFoundException("File not found", targetfile);
            }
        }
        /// <summary>
        /// Both names are resolved through GetFullPath, so a bare new name stays in the current
        /// directory. Missing source, identical names and an existing target throw; only the move
        /// itself reports failure as false.
        /// </summary>
        public bool Rename(string sourceFilename, string newName)
        {
            string sourcefile = GetFullPath(sourceFilename);

            if (!FileExists(sourcefile))
            {
                throw new FileNotFoundException("File not found", sourcefile);
            }

            string targetfile = GetFullPath(newName);

            if (targetfile == sourcefile)
            {
                throw new System.ArgumentException("Source and target are the same");
            }

            if (FileExists(targetfile))
            {
                throw new System.ArgumentException("Target file " + targetfile + " already exists");
            }

            string fullpathsource = Hostname + Root + sourcefile;
            string fullpathtarget = Hostname +Root + targetfile;

            try
            {
                Microsoft.Experimental.IO.LongPathFile.Move(fullpathsource, fullpathtarget);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Same checks and resolution as Rename, but against directories.
        /// </summary>
        public bool RenameDirectory(string sourceFilename, string newName)
        {

            string sourcefile = GetFullPath(sourceFilename);

            if (!DirectoryExists(sourcefile))
            {
                throw new FileNotFoundException("File not found", sourcefile);
            }

            string targetfile = GetFullPath(newName);

            if (targetfile == sourcefile)
            {
                throw new System.ArgumentException("Source and target are the same");
            }

            if (DirectoryExists(targetfile))
            {
                throw new System.ArgumentException("Target file " + targetfile + " already exists");
            }

            string fullpathsource = Hostname + Root + sourcefile;
            string fullpathtarget = Hostname + Root + targetfile;

            try
            {
                Microsoft.Experimental.IO.LongPathDirectory.Move(fullpathsource, fullpathtarget);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// AdjustDir is used directly, so a bare name is placed under the root, not the current
        /// directory: "x" becomes Hostname + Root + "\x".
        /// </summary>
        public bool CreateDirectory(string dirpath)
        {
            string fulldirectory = Hostname + Root + AdjustDir(dirpath);
            try
            {
                Microsoft.Experimental.IO.LongPathDirectory.CreateDirectory(fulldirectory);
                
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        public bool DeleteDirectory(string dirpath)
        {
            string fulldirectory = Hostname + Root + AdjustDir(dirpath);
            try
            {
                Microsoft.Experimental.IO.LongPathDirectory.Delete(fulldirectory);
                
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Local files share this machine's clock, so the offset is always zero.
        /// </summary>
        public TimeSpan TimeDiff()
        {
            TimeSpan val = new TimeSpan(0);
            return val;
        }
        /// <summary>
        /// Splits the path the same way FileDetail does. With no separator, the file is taken from
        /// the current directory. A directory part without a leading separator makes GetDirectory
        /// throw, which returns false.
        /// </summary>
        public bool SetTime(string file, DateTime newtime)
        {
            string directory = "";
            if (file.Contains(DirectorySeperator))
            {

                string strippedfile = file.TrimEnd(Convert.ToChar(DirectorySeperator));
                int lastslash = strippedfile.LastIndexOf(DirectorySeperator);
                if (lastslash >= 0)
                {
                    directory = strippedfile.Substring(0, lastslash + 1);
                }
                else
                {
                    directory = "";
                }

                if ((lastslash >= 0) && (lastslash < (strippedfile.Length - 1)))
                {
                    file = strippedfile.Substring(lastslash + 1);
                }
                else
                {
                    file = strippedfile;
                }
            }

            try
            {
                string fullname = GetDirectory(directory) + file;
                Microsoft.Experimental.IO.LongPathFile.SetLastWriteTime(fullname, newtime);
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Exposed as an indexer named UseVSS so the callback can travel with the flag:
        /// conn[callback] = true enables VSS and stores the callback. The getter ignores its
        /// argument.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("UseVSS")]
        public bool this[VSSCallback callback = null]
        {
            get
            {
                return _usevss;
            }
            set
            {
                _usevss = value;
                _vsscallback = callback;
            }
        }

        /// <summary>
        /// If AlphaVSS.Common.dll is absent from the working directory, writes it from an embedded
        /// resource. Any error is swallowed, and the snapshot setup that follows is left to fail on
        /// its own.
        /// </summary>
        void loadVss()
        {
            try
            {
                if (!System.IO.File.Exists("AlphaVSS.Common.dll"))
                {
                    Byte[] alphaBytes = My.Resources.Resources.AlphaVSS_Common;
                    System.IO.FileStream fsvss = new System.IO.FileStream("AlphaVSS.Common.dll", System.IO.FileMode.Create);
                    fsvss.Write(alphaBytes, 0, alphaBytes.Length);
                    fsvss.Close();
                }
            }
            catch (Exception e)
            {
            }
        }
       
         /// <summary>
         /// Tries to open the file for read-write with no sharing. Any exception counts as locked,
         /// including one for a missing file or denied access.
         /// </summary>
         bool FileIsLocked(string fileFullPathName)
        {
            bool fileLocked = false;

            System.IO.FileStream fileStream = null;
            try
            {
                 fileStream = new System.IO.FileStream(fileFullPathName,
                    System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
            }
            catch (Exception ex)
            {
                fileLocked = true;
            }

            finally
            {
                // Close the file, to throw away the handle
                // If the file was closed by another thread in the meantime,
                // this would throw an exception that we ignore.
                if (fileStream != null)
                    fileStream.Close();
            }

            return fileLocked;
        }

        public string Hostname
        {
            get
            {
                return _hostname;
            }
            set
            {
                _hostname = value;
            }
        }
        /// <summary>
        /// Root can change only while not connected, because every path built after Open includes
        /// it.
        /// </summary>
        public string Root
        {
            get
            {
                return _root;
            }
            set
            {
                if (_connected)
                {
                    throw new Exception("Cannot change root when connected");
                }
                _root = value;
            }
        }
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }
        /// <summary>
        /// Reads always end with the separator: a stored "\a" is returned as "\a\", so a name can
        /// be appended directly. Values must start with the separator, and nothing checks that the
        /// directory exists.
        /// </summary>
        public string CurrentDirectory
        {
            get
            {
                return _currentDirectory + ((_currentDirectory.EndsWith(DirectorySeperator)) ? "" : DirectorySeperator);
            }
            set
            {
                if (!value.StartsWith(DirectorySeperator))
                {
                    throw new System.ApplicationException("Directory should start with the directory separator '" + DirectorySeperator + "'");
                }
                else
                {
                    _currentDirectory = value;
                }
            }
        }
        public string DirectorySeperator
        {
            get
            {
                return _directorySeperator;
            }
            set
            {
                _directorySeperator = value;
            }
        }
        /// <summary>
        /// Each read rechecks that the root folder still exists. Once it is gone or unreadable, the
        /// flag stays false until Open succeeds again.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (_connected)
                {
                    try
                    {
                        if (!Microsoft.Experimental.IO.LongPathDirectory.Exists(GetDirectory(DirectorySeperator)))
                        {
                            _connected = false;
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        _connected = false;
                    }
                }
                return _connected;
            }
        }
        /// <summary>
        /// Written by GetDirectory on each call and stored with a trailing separator: "\a" becomes
        /// "\a\".
        /// </summary>
        private string LastDirectory
        {
            get
            {
                return _lastDirectory;
            }
            set
            {
                _lastDirectory = value + ((value.EndsWith(_directorySeperator)) ? "" :_directorySeperator);
            }
        }


        public string Displayname
        {
            get
            {
                return Hostname;
            }
        }
        public IConnection.ConnectionType Type
        {
            get
            {
                return IConnection.ConnectionType.Local;
            }
        }
        /// <summary>
        /// Builds a fresh ConnectionInfo on each read, with 0 and nulls for the settings a local
        /// connection does not use.
        /// </summary>
        public ConnectionInfo Info
        {
            get
            {
                return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, 0, null, null, null);
            }
        }

        /// <summary>
        /// A name with a separator is treated as a path from the root, otherwise as a name in the
        /// current directory: "f.txt" with current "\a\" gives "\a\f.txt".
        /// </summary>
        private string GetFullPath(string file)
        {
            if (file.Contains(DirectorySeperator))
            {
                return AdjustDir(file);
            }
            else
            {
                return CurrentDirectory + file;
            }
        }

        /// <summary>
        /// Adds a leading separator only when missing: "a\b" gives "\a\b", and "\a\b" is unchanged.
        /// </summary>
        private string AdjustDir(string path)
        {
            return ((path.StartsWith(DirectorySeperator)) ? "" : DirectorySeperator) + path;
        }
        /// <summary>
        /// Turns a rooted relative directory, or the current directory for "", into a full path
        /// ending with a separator. Example: host "C:\data", root "\backup", directory "\x" gives
        /// "C:\data\backup\x\". A non-empty directory without a leading separator throws.
        /// </summary>
        private string GetDirectory(string directory = "")
        {
            string dir;
            if (directory == "")
            {
                dir = Hostname + Root + CurrentDirectory;
                LastDirectory = this.CurrentDirectory;
            }
            else
            {
                if (!directory.StartsWith(_directorySeperator))
                {
                    throw new System.ApplicationException("Directory should start with " + _directorySeperator);
                }
                else
                {
                    dir = Hostname + Root + directory;
                    LastDirectory = directory;
                }
            }

            return dir + ((dir.EndsWith(DirectorySeperator)) ? "" : DirectorySeperator);
        }
        /// <summary>
        /// Strips Hostname + Root from a full path to give the path callers see:
        /// "C:\data\backup\x\f.txt" gives "\x\f.txt". Paths outside that prefix are returned whole,
        /// with a leading separator added.
        /// </summary>
        private string RelativePath(string directory)
        {
            if ( directory.StartsWith(Hostname + Root))
            {
                return AdjustDir(directory.Substring(Hostname.Length + Root.Length));
            }
            return AdjustDir(directory);
        }

        /// <summary>
        /// Lists full entries, folders before files. A missing directory gives an empty list.
        /// </summary>
        private DirectoryList LocalDirectoryList(string dir)
        {
            DirectoryList list = new DirectoryList();

            if (Microsoft.Experimental.IO.LongPathDirectory.Exists(dir))
            {
                foreach (string cd in Microsoft.Experimental.IO.LongPathDirectory.EnumerateDirectories(dir))
                {
                    list.Add(LocalFileInfo(cd));
                }

                foreach (string fil in Microsoft.Experimental.IO.LongPathDirectory.EnumerateFiles(dir))
                {
                    list.Add(LocalFileInfo(fil));
                }
            }

            return list;
        }

        /// <summary>
        /// Builds an entry for the directory itself and adds its folders, then its files, only when
        /// that entry exists.
        /// </summary>
        private DirectoryInformation LocalDirectoryInfo(string dir)
        {
            DirectoryInformation info = new DirectoryInformation (LocalFileInfo(dir));
            if (info.Exists)
            {
                foreach (string cd in Microsoft.Experimental.IO.LongPathDirectory.EnumerateDirectories(dir))
                {
                    info.Add(LocalFileInfo(cd));
                }

                foreach (string fil in Microsoft.Experimental.IO.LongPathDirectory.EnumerateFiles(dir))
                {
                    info.Add(LocalFileInfo(fil));
                }
            }


            return info;
        }

        /// <summary>
        /// The directory attribute decides the entry type, and size is filled only for existing
        /// files, 0 otherwise. The stored name is passed through RelativePath, so entries carry
        /// connection-relative paths.
        /// </summary>
        private FileInformation LocalFileInfo(string file)
        {
            FileInformation.DirectoryEntryTypes Type;
            IConnection connection = this;
            var attr = Microsoft.Experimental.IO.LongPathFile.GetAttributes(file);
            if ((attr & System.IO.FileAttributes.Directory) != 0)
            {
                Type = FileInformation.DirectoryEntryTypes.Directory;

                if (Microsoft.Experimental.IO.LongPathDirectory.Exists(file))
                {
                    return new FileInformation(RelativePath(Microsoft.Experimental.IO.LongPathDirectory.GetFullName(file)), Type,0, Microsoft.Experimental.IO.LongPathFile.GetLastWriteTime(file),true, attr,ref connection);
                }
                else
                {
                    return new FileInformation(RelativePath(Microsoft.Experimental.IO.LongPathDirectory.GetFullName(file)), Type, 0, Microsoft.Experimental.IO.LongPathFile.GetLastWriteTime(file), false, attr,ref connection);
                }
            }
            else
            {
                Type = FileInformation.DirectoryEntryTypes.File;

                if (Microsoft.Experimental.IO.LongPathFile.Exists(file))
                {
                    return new FileInformation(RelativePath(Microsoft.Experimental.IO.LongPathFile.GetFullName(file)), Type, Microsoft.Experimental.IO.LongPathFile.GetFileLength(file), Microsoft.Experimental.IO.LongPathFile.GetLastWriteTime(file),true,attr,ref connection);
                }
                else
                {
                    return new FileInformation(RelativePath(Microsoft.Experimental.IO.LongPathFile.GetFullName(file)), Type, 0, Microsoft.Experimental.IO.LongPathFile.GetLastWriteTime(file), false, attr,ref connection);
                }
            }
        }
    }
}
