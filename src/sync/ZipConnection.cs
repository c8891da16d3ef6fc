/*
 * Exposes a zip archive on local disk through the same connection interface as other targets,
 * turning paths built from Root, CurrentDirectory and DirectorySeperator into entry names without
 * a leading separator. Open must run first: it opens or creates the archive and starts one update
 * batch, into which every Add, Delete and AddDirectory call is queued until Close commits it. At
 * commit the archive reads each queued source through EntrySource, which raises UpdateStart and
 * UpdateFinish around an upload's read. Download(FileInformation) keeps its returned stream in fs
 * until endDownload disposes it. Backup state lives in an entry named by a setting, read back
 * through a binder limited to BackupState's types.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Runtime.CompilerServices;
using System.Net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace sync {
    public class ZipConnection : IConnection {

        private ZipFile _archive;
        private ZipFile archive {
            get {
                return _archive;
            }
            // Only the setter runs under a lock on this instance; reads of the archive take no
            // lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set {
                _archive = value;
            }
        }
        public event UpdateStartEventHandler UpdateStart;
        public event UpdateFinishEventHandler UpdateFinish;


        /// <summary>
        /// The stream handed out by the stream-returning Download, kept so endDownload can dispose
        /// it; each such call overwrites it.
        /// </summary>
        private Stream fs;

        #region "fields"
        /// <summary>
        /// _root is either empty or starts with the separator and has no trailing one, so Root +
        /// "/docs/a.txt" joins without a doubled or missing separator.
        /// </summary>
        private string _hostname, _root, _username, _password, _currentDirectory, _directorySeperator;
        private bool _connected;
        private string _lastDirectory;
        #endregion

        #region "construction"
        /// <summary>
        /// Create a new instance of ZipConnection
        /// </summary>
        /// <param name="Hostname">Path of the zip archive</param>
        public ZipConnection(string Hostname) {
            // Without an explicit separator "/" is used, which is also the separator zip entry
            // names use.
            _connected = false;
            _lastDirectory = "";
            _hostname = Hostname;
            _directorySeperator = "/";
            _currentDirectory = _directorySeperator;
            _root = "";
            _password = "";
            _username = "";
        }

        /// <summary>
        /// Create a new instance of ZipConnection
        /// </summary>
        /// <param name="Hostname">Path of the zip archive</param>
        /// <param name="Seperator">Directory path separator. Default is "/"</param>
        public ZipConnection(string Hostname, string Seperator) {
            _connected = false;
            _lastDirectory = "";
            _hostname = Hostname;
            _directorySeperator = Seperator;
            _currentDirectory = _directorySeperator;
            _root = "";
            _password = "";
            _username = "";
        }

        public ZipConnection(string Hostname, string Username, string Password) {
            _connected = false;
            _lastDirectory = "";
            _hostname = Hostname;
            _username = Username;
            _password = Password;
            _directorySeperator = "/";
            _currentDirectory = _directorySeperator;
            _root = "";
        }

        public ZipConnection(string Hostname, string Seperator, string Username, string Password) {
            _connected = false;
            _lastDirectory = "";
            _hostname = Hostname;
            _username = Username;
            _password = Password;
            _directorySeperator = Seperator;
            _currentDirectory = _directorySeperator;
            _root = "";
        }

        /// <summary>
        /// Root is normalised to a leading separator and no trailing one. With separator "/",
        /// "backup/" becomes "/backup"; an empty Root first becomes "/" and is then trimmed back to
        /// "", so it adds nothing to paths.
        /// </summary>
        public ZipConnection(string Hostname, string Seperator, string Username, string Password, string Root) {
            _connected = false;
            _lastDirectory = "";
            _hostname = Hostname;
            _username = Username;
            _password = Password;
            _directorySeperator = Seperator;
            _currentDirectory = _directorySeperator;
            if (!Root.StartsWith(Seperator))
                Root = Seperator + Root;
            if (Root.EndsWith(Seperator))
                Root = Root.Substring(0, Root.Length - 1);
            _root = Root;
        }

        /// <summary>
        /// Root and separator are taken as given here, without the normalisation the five-argument
        /// constructor applies.
        /// </summary>
        public ZipConnection(ConnectionInfo info) {
            _connected = false;
            _lastDirectory = "";
            _hostname = info.Hostname;
            _username = info.Username;
            _password = info.Password;
            _root = info.Root;
            _directorySeperator = info.DirectorySeperator;
            _currentDirectory = info.DirectorySeperator;
        }
        #endregion

        #region "main methods"
        /// <summary>
        /// Opens the zip archive, creating it when needed. 
        /// </summary>
        public bool Open() {

            try {
                // A local path written with backslashes, as the program makes them
                string archivefile = Hostname.Replace('\\', Path.DirectorySeparatorChar);
                // The path is resolved against the process's working directory when it is
                // relative.
                FileInfo fi = new FileInfo(archivefile);
                bool isSFX = (fi.Extension == ".sxp");
                // An existing zero-length file is handled like a missing one: ZipFile.Create
                // starts a new archive at that path instead of reading the empty file as an
                // existing archive.
                if (fi.Exists) {
                    if (fi.Length == 0) {
                        //create an empty archive already
                        archive = ZipFile.Create(archivefile);
                    } else {
                        archive = new ZipFile(archivefile);
                    }
                } else {
                    archive = ZipFile.Create(archivefile);
                }
            } catch (Exception ex) {
                // Any failure while opening, a corrupt archive included, surfaces as a
                // ConnectionException of the Host type; the inner exception is not attached.
                throw new ConnectionException("Host error", ConnectionException.errortype.Host);
            }
            archive.Password = Password;
            // BeginUpdate opens the batch that later Add and Delete calls join; nothing reaches
            // the disk until Close calls CommitUpdate.
            archive.BeginUpdate();
            archive.Password = Password;
            // Connected rechecks IsUpdating on each read, so this flag alone does not keep the
            // connection reported as open.
            _connected = true;
            return true;
        }
        public bool Close() {
            // CommitUpdate writes every queued change; this is when EntrySource.GetSource runs for
            // each upload and rename copy. With archive set to null afterwards, any further
            // operation needs Open again.
            archive.CommitUpdate();
            archive.Close();
            archive = null;
            _connected = false;
            return true;
        }
        public List<string> ListDirectory(string directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders) {
            throw new Exception("Feature not implemented");
        }
        public DirectoryList ListDirectoryDetail(string directory = "") {
            throw new Exception("Feature not implemented");
        }
        public DirectoryInformation DirectoryDetail(string directory = "") {
            throw new Exception("Feature not implemented");
        }

        /// <summary>
        /// A separator in file with no directory splits it into both. "/docs/a.txt" gives directory
        /// "/docs/" and file "a.txt"; "/docs/" is trimmed to "/docs" first, giving directory "/"
        /// and file "docs", so a folder is looked up without its trailing separator.
        /// </summary>
        public FileInformation FileDetail(string file, string directory = "") {
            // Make sure file is specified
            if (file.Contains(DirectorySeperator) && directory == "") {
                string directory2 = file.TrimEnd(Conversions.ToChar(DirectorySeperator));
                int idx = directory2.LastIndexOf(DirectorySeperator);
                if (idx >= 0)
                    directory = directory2.Substring(0, idx+1);
                else
                    directory = "";
                if (idx >= 0 && idx < directory2.Length - 1)
                    file = directory2.Substring(idx + 1);
                else
                    file = directory2;
            } else if (file.Contains(DirectorySeperator) && directory != "")
                throw new ArgumentException("File cannot specify a directory if a directory has been given");
            // GetDirectory prepends Root, guarantees a trailing separator and records
            // LastDirectory as a side effect.
            string path = GetDirectory(directory) + file;
            return ZipFileInfo(path);
        }

        // upload a file
        public bool Upload(FileInformation sourceFile, ref Stream sourceStream, string targetFilename) {
            throw new Exception("Feature not implemented");
        }
        /// <summary>
        /// A missing source returns false without touching the archive.
        /// </summary>
        public bool Upload(FileInformation sourceFile, ref UploadSource sourceStream, string targetFilename) {
            if (!sourceFile.Exists)
                return false;
            string targetFile;
            // An empty target keeps the source's name under CurrentDirectory; a target with a
            // separator gets a leading one from AdjustDir; a bare name goes under
            // CurrentDirectory.
            if (targetFilename.Trim() == "")
                targetFile = CurrentDirectory + sourceFile.Filename;
            else
                if (targetFilename.Contains(DirectorySeperator))
                    targetFile = AdjustDir(targetFilename);
                else
                    targetFile = CurrentDirectory + targetFilename;

            try {
                // Zip entry names carry no leading separator, so it is trimmed after Root is
                // prepended: Root "/backup" and target "/docs/a.txt" give "backup/docs/a.txt".
                string entry = (Root + targetFile).TrimStart(Conversions.ToChar(DirectorySeperator));
                // The archive reads the source when it is written out (Close); the update events
                // are raised around that read.
                // The entry keeps the file's date, as the engines record it in the task's tree.
                ZipEntry zipentry = archive.EntryFactory.MakeFileEntry(entry, false);
                zipentry.DateTime = sourceFile.FileDateTime;
                // Only the entry is queued here; sourceStream is read when Close commits, so it
                // has to stay readable until then.
                archive.Add(new EntrySource(sourceStream, entry, this), zipentry);
            } catch (Exception ex) {
                // False covers only failures while queueing; a failure while reading the source
                // shows up later, in Close.
                return false;
            }
            return true;
        }

        // upload a file
        public System.IO.Stream Upload(FileInformation sourceFile, string targetFilename) {
            throw new Exception("Feature not implemented");
        }

        public void endUpload() {
            throw new Exception("Feature not implemented");
        }

        // download a file
        public bool Download(FileInformation sourceFile, ref Stream targetStream) {
            // An empty name is an argument error, while a name missing from the archive only
            // returns false below.
            if (sourceFile.FullName.Trim() == "")
                throw new ArgumentException("File not specified");
            string srcFile;
            // A name with a separator is taken from the archive root, a bare name from
            // CurrentDirectory.
            if (sourceFile.FullName.Contains(DirectorySeperator))
                srcFile = AdjustDir(sourceFile.FullName);
            else
                srcFile = CurrentDirectory + sourceFile.FullName;

            // see if the file exists
            ZipEntry file = archive.GetEntry((Root + srcFile).TrimStart(Conversions.ToChar(DirectorySeperator)));
            if (file == null)
                    return false;

            //copy the file from the archive
            try {
                // Zero-size entries skip opening an archive stream; the target is still flushed
                // and closed, so the caller ends up with an empty file.
                if (file.Size > 0) {
                    Stream instream = archive.GetInputStream(file);

                    // Copies in 2048-byte chunks until Read returns 0; the last Write then writes
                    // zero bytes.
                    byte[] buf = new byte[2048];
                    int rCount = 0;
                    do {
                        rCount = instream.Read(buf, 0, buf.Length);
                        targetStream.Write(buf, 0, rCount);
                    } while (rCount != 0);

                    targetStream.Flush();
                    // This method closes the caller's targetStream in both branches, so the caller
                    // cannot write to it afterwards.
                    targetStream.Close();
                    instream.Close();
                } else {
                    targetStream.Flush();
                    targetStream.Close();
                }
            } catch (Exception ex) {
                return false;
            }
            return true;
        }
        public System.IO.Stream Download(FileInformation sourceFile) {
            // Unlike the other overload, a missing source or entry throws FileNotFoundException
            // instead of returning false.
            if (!sourceFile.Exists)
                throw new FileNotFoundException("File not found", sourceFile.FullName);
            if (sourceFile.FullName.Trim() == "")
                throw new ArgumentException("File not specified");
            string srcFile;
            if (sourceFile.FullName.Contains(DirectorySeperator))
                srcFile = AdjustDir(sourceFile.FullName);
            else
                srcFile = CurrentDirectory + sourceFile.FullName;

            // see if the file exists
            ZipEntry file = archive.GetEntry((Root + srcFile).TrimStart(Conversions.ToChar(DirectorySeperator)));
            if (file == null)
                    throw new FileNotFoundException("File not found", srcFile);

            // An empty entry yields an empty MemoryStream, still stored in fs so endDownload
            // disposes it the same way.
            if (file.Size == 0) {
                fs = new MemoryStream(0);
                return fs;
            }

            //return the file
            try {
                // The returned stream reads straight from the archive; the caller reads it and
                // then calls endDownload.
                fs = archive.GetInputStream(file);
                return fs;
            } catch (Exception ex) {
                // Any failure opening the entry stream is reported as a missing file.
                throw new FileNotFoundException("File not found", srcFile);
            }
        }

        /// <summary>
        /// Disposes the last downloaded stream and clears fs, so a second call does nothing.
        /// </summary>
        public void endDownload() {
            if (fs != null) {
                fs.Dispose();
                fs = null;
            }
        }

        // delete a file
        public bool Delete(string filename) {
            // The name is resolved like in Upload, then Root is prepended and leading separators
            // trimmed to match the entry name; the removal is queued until Close.
            string targetFile = Root + GetFullPath(filename);
            string target = targetFile.TrimStart(Conversions.ToChar(DirectorySeperator));
            try {
                archive.Delete(target);
            } catch (Exception ex) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Existence is tested by asking for the size: any exception, a missing entry or an
        /// unopened archive included, gives false.
        /// </summary>
        public bool FileExists(string filename) {
            try {
                long tmp = GetFileSize(filename);
                return true;
            } catch (Exception ex) {
                return false;
            }
        }

        public bool DirectoryExists(string filename) {
            throw new Exception("Feature not implemented");
        }

        /// <summary>
        /// A path with a separator is split into folder and name; a trailing separator is kept on
        /// the name, because zip folder entries end in one. "/docs/sub/" becomes directory "/docs/"
        /// and name "sub/"; "/a" has idx 0 and gives directory "/" and name "a". A bare name is
        /// looked up in CurrentDirectory.
        /// </summary>
        public long GetFileSize(string filename) {
            string filepath;
            string directory, name;
            if (filename.Contains(DirectorySeperator)) {
                filepath = AdjustDir(filename);
                bool isDirectory = filename.EndsWith(DirectorySeperator);
                filepath = filepath.TrimEnd(Conversions.ToChar(DirectorySeperator));
                int idx = filepath.LastIndexOf(DirectorySeperator);
                if (idx > 0)
                    directory = filepath.Substring(0, idx) + DirectorySeperator;
                else
                    directory = DirectorySeperator;
                if (idx >= 0 && idx < filepath.Length - 1)
                    name = filepath.Substring(idx + 1);
                else
                    name = filepath;
                if (isDirectory && name != "")
                    name = name + DirectorySeperator;
            } else {
                directory = CurrentDirectory;
                name = filename;
            }

            string targetFile = Root + directory + name;
            // Root is prepended and leading separators trimmed, as in Upload, before the lookup.
            ZipEntry file = archive.GetEntry(targetFile.TrimStart(Conversions.ToChar(DirectorySeperator)));
            if (file == null)
                throw new FileNotFoundException("File not found", targetFile);
            return file.Size;
        }

        // rename a specific file
        public bool Rename(string sourceFilename, string newName) {
            string sourcefilename = GetFullPath(sourceFilename);
            if (!FileExists(sourcefilename))
                throw new FileNotFoundException("File not found", sourcefilename);

            string targetFilename = GetFullPath(newName);
            if (targetFilename == sourcefilename)
                throw new ArgumentException("Source and target are the same");
            if (FileExists(targetFilename))
                throw new ArgumentException("Target file " + targetFilename + " already exists");

            // Get current ZipEntry and write its data again under the target name
            ZipEntry source = archive.GetEntry((Root + sourcefilename).TrimStart(Conversions.ToChar(DirectorySeperator)));
            // The new entry keeps the source's timestamp.
            ZipEntry target = new ZipEntry((Root + targetFilename).TrimStart(Conversions.ToChar(DirectorySeperator))) { DateTime = source.DateTime };

            try {
                // The copy reads the old entry's data from the archive when Close commits, and the
                // old entry's removal is queued in the same batch.
                archive.Add(new EntrySource(source, archive), target);
                archive.Delete(source);
            } catch (Exception ex) {
                return false;
            }
            return true;
        }

        // rename a specific directory
        public bool RenameDirectory(string sourceFilename, string newName) {
            throw new Exception("Feature not implemented");
        }

        // Create a new directory
        public bool CreateDirectory(string dirpath) {
            // AdjustDir supplies a leading separator so Root joins cleanly; it is trimmed again
            // because entry names have none.
            string targetDir = (Root+ AdjustDir(dirpath)).TrimStart(Conversions.ToChar(DirectorySeperator));
            try {
                archive.AddDirectory(targetDir);
            } catch (Exception ex) {
                return false;
            }
            return true;
        }

        //Remove a directory
        public bool DeleteDirectory(string dirpath) {
            string targetDir = (Root + AdjustDir(dirpath)).TrimStart(Conversions.ToChar(DirectorySeperator));
            // Folder entries are named with a trailing separator, so "/docs" with an empty Root is
            // looked up as "docs/".
            targetDir = targetDir + Conversions.ToString(Interaction.IIf(targetDir.EndsWith(DirectorySeperator), "", DirectorySeperator)); //Must end with / 
            // FileExists receives the path with a trailing separator, which GetFileSize keeps on
            // the name; a folder that has no entry of its own counts as already deleted.
            if (!FileExists(AdjustDir(dirpath).TrimEnd(Conversions.ToChar(DirectorySeperator)) + DirectorySeperator))
                return true;
            try {
                // The folder's own entry; what was in it is deleted entry by entry before this,
                // since the engines remove a folder's files and subfolders first.
                archive.Delete(archive.GetEntry(targetDir));
            } catch (Exception ex) {
                return false;
            }
            return true;
        }


        public bool SetTime(string filename, DateTime newtime) {
            throw new Exception("Feature not implemented");
        }

        /// <summary>
        /// Opens the archive, tries to open a stream for each encrypted, non-empty file entry with
        /// the current Password, and then closes it again. Any entry whose stream cannot be opened,
        /// or any failure to open or close the archive, makes the result false; the opened streams
        /// are never read.
        /// </summary>
        public bool checkPassword() {
            //verify the zip file
            bool correct = true;
            try {
                Open();
                foreach (ZipEntry i in archive) {
                    if (i.IsFile && i.IsCrypted && i.Size > 0) {
                        try {
                            var stream = archive.GetInputStream(i);
                        } catch (Exception ex) {
                            correct = false;
                        }
                    }
                }
                Close();
            } catch (Exception ex) {
                correct = false;
            }
            return correct;
        }
         
        #endregion
        #region "protected methods"
        private ICredentials GetCredentials() {
            return new NetworkCredential(Username, Password);
        }

        /// <summary>
        /// Returns fullpath of file in the archive
        /// </summary>
        /// <param name="file"></param>
        private string GetFullPath(string file) {
            if (file.Contains(DirectorySeperator))
                return AdjustDir(file);
            else
                return CurrentDirectory + file;
        }

        /// <summary>
        /// Adjust directory path
        /// </summary>
        /// <param name="path"></param>
        private string AdjustDir(string path) {
            // Puts the separator in front of a path that lacks it: "docs/a" becomes "/docs/a",
            // "/docs" stays as it is.
            return Conversions.ToString(Interaction.IIf(path.StartsWith(DirectorySeperator), "", DirectorySeperator)) + path;
        }

        /// <summary>
        /// Get directorypath
        /// </summary>
        /// <param name="directory">The directory to get path for</param>
        private string GetDirectory(string directory = "") {
            string directory2;
            if (directory == "") {
                directory2 = Root + CurrentDirectory;
                LastDirectory = CurrentDirectory;
            } else {
                if (!directory.StartsWith(_directorySeperator)) {
                    throw new ApplicationException("Directory should start with " + _directorySeperator);
                }
                directory2 = Root + directory;
                LastDirectory = directory;
            }
            return directory2 + Conversions.ToString(Interaction.IIf(directory2.EndsWith(DirectorySeperator), "", DirectorySeperator));
        }

        /// <summary>
        /// Always a zero span, so no clock offset is applied for this connection.
        /// </summary>
        public TimeSpan TimeDiff() {
            TimeSpan diff = new TimeSpan(0);
            return diff;
        }

        public delegate void UpdateStartEventHandler(string filename);
        /// <summary>
        /// Receives an entry name as built in Upload (Root included, no leading separator),
        /// restores the leading separator and switches to backslashes: "backup/docs/a.txt" is
        /// reported as "\backup\docs\a.txt". The handler is copied first so it cannot become null
        /// between the check and the call.
        /// </summary>
        public void UpdateStarted(string filename) {
            filename = DirectorySeperator + filename; //make it a full path again
            var temp1 = UpdateStart;
            if (temp1 != null) {
                temp1(filename.Replace(DirectorySeperator, "\\"));
            }
        }

        public delegate void UpdateFinishEventHandler(string filename);
        /// <summary>
        /// Same conversion as UpdateStarted, raised through UpdateFinish.
        /// </summary>
        public void UpdateFinished(string filename) {
            filename = DirectorySeperator + filename; //make it a full path again
            var temp1 = UpdateFinish;
            if (temp1 != null) {
                temp1(filename.Replace(DirectorySeperator, "\\"));
            }
        }

        public void SetIndex(int index) {
            // The index is stored as the archive's comment text and written with the other changes
            // on Close.
            archive.SetComment(index.ToString());
        }

        /// <summary>
        /// The data of an entry as the archive writes it out: a file being uploaded, with the
        /// update events raised around its read, or an entry already in the archive.
        /// </summary>
        private class EntrySource : IStaticDataSource {
            /// <summary>
            /// The constructor that was used picks the mode: _entry is set only for a copy of an
            /// existing entry, and the other fields only for an upload.
            /// </summary>
            private IStaticDataSource _upload;
            private string _name;
            private ZipConnection _connection;
            private ZipEntry _entry;
            private ZipFile _archive;

            public EntrySource(IStaticDataSource upload, string name, ZipConnection connection) {
                _upload = upload;
                _name = name;
                _connection = connection;
            }

            public EntrySource(ZipEntry entry, ZipFile archive) {
                _entry = entry;
                _archive = archive;
            }

            /// <summary>
            /// For an upload, UpdateStarted is raised before the source is fetched, and the
            /// wrapping ProgressStream is given a callback that raises UpdateFinished. The source
            /// stream must report its Length, since that is passed on to ProgressStream.
            /// </summary>
            public Stream GetSource() {
                if (_entry != null)
                    return _archive.GetInputStream(_entry);
                _connection.UpdateStarted(_name);
                Stream stream = _upload.GetSource();
                return new ProgressStream(stream, stream.Length, null, () => _connection.UpdateFinished(_name));
            }
        }

        /// <summary>
        /// Lets the state entry name only the types a BackupState is made of, so an archive
        /// written elsewhere can't have other objects built when it is read.
        /// </summary>
        private class StateBinder : System.Runtime.Serialization.SerializationBinder {
            /// <summary>
            /// A Dictionary serializes its comparer and its pairs as a KeyValuePair array, so those
            /// runtime types must be allowed alongside BackupState.
            /// </summary>
            private static readonly System.Type[] _types = { typeof(BackupState), typeof(Dictionary<string, BackupState>), typeof(KeyValuePair<string, BackupState>), typeof(KeyValuePair<string, BackupState>[]), EqualityComparer<string>.Default.GetType() };

            public override System.Type BindToType(string assemblyName, string typeName) {
                // A name that cannot be resolved gives null, which is not in the list either, so
                // it is refused as well.
                System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
                if (Array.IndexOf(_types, type) < 0)
                    throw new System.Runtime.Serialization.SerializationException("The backup state holds an unexpected type: " + typeName);
                return type;
            }
        }

        /// <summary>
        /// Works whether or not the archive is open: it opens it if needed and closes it
        /// afterwards, leaving an open connection as it was. Null means the archive has no state
        /// entry.
        /// </summary>
        public BackupState GetBackupState() {
            bool wasnotconnected = !Connected; 
            if (wasnotconnected)
                Open();
            BackupState state = null;
            ZipEntry file = archive.GetEntry(My.MySettingsProperty.Settings.statefilename);
            if (file != null) {
                Stream filestream = archive.GetInputStream(file);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                serializer.Binder = new StateBinder();
                state = (BackupState)serializer.Deserialize(filestream);
                filestream.Close();
            }
            if (wasnotconnected)
                Close();
            return state;
        }

        /// <summary>
        /// Needs an open archive; the local state file is queued under the settings name and read
        /// from disk when Close commits.
        /// </summary>
        public void SetBackupState(string statefile) {
            archive.Add(statefile, My.MySettingsProperty.Settings.statefilename);
        }
        #endregion

        #region "Private methods"
        /// <summary>
        /// Builds file information for a full path that starts with Root. The bare separator is the
        /// root folder and always exists. A missing entry gets its type guessed: a trailing
        /// separator or no "." anywhere in the path means folder, otherwise file, so "/docs/sub" is
        /// a folder and "/v1.2/readme" a file, both marked as not existing.
        /// </summary>
        private FileInformation ZipFileInfo(string path) {
            IConnection connection = this;
            if (path == DirectorySeperator) {
                DateTime howLong = new DateTime();
                return new FileInformation(path, FileInformation.DirectoryEntryTypes.Directory, 0, howLong, true, default(System.IO.FileAttributes), ref connection);
            } else {
                ZipEntry file = archive.GetEntry(path.TrimStart(Conversions.ToChar(DirectorySeperator)));
                if (file == null) {
                    FileInformation.DirectoryEntryTypes ztype;
                    if (path.EndsWith(DirectorySeperator)) {
                        ztype = FileInformation.DirectoryEntryTypes.Directory;
                    } else {
                        if (path.Contains(".")) {
                            ztype = FileInformation.DirectoryEntryTypes.File;
                        } else {
                            ztype = FileInformation.DirectoryEntryTypes.Directory;
                        }
                    }
                    return new FileInformation(RelativePath(path), ztype, 0, new DateTime(), false, default(System.IO.FileAttributes), ref connection);
                } else {
                    FileInformation.DirectoryEntryTypes ztype;
                    if (file.IsDirectory) {
                        ztype = FileInformation.DirectoryEntryTypes.Directory;
                    } else {
                        ztype = FileInformation.DirectoryEntryTypes.File;
                    }
                    // The entry's external attributes are cast directly to FileAttributes, and the
                    // path returned has Root removed.
                    return new FileInformation(RelativePath(path), ztype, file.Size, file.DateTime, true, (System.IO.FileAttributes)file.ExternalFileAttributes, ref connection);
                }
            }
        }

        /// <summary>
        /// Strips the root folder from a path
        /// </summary>
        /// <param name="directory"></param>
        private string RelativePath(string directory) {
            // Root "/backup" turns "/backup/docs/a.txt" into "/docs/a.txt"; with an empty Root
            // every path starts with it and comes back unchanged.
            if (directory.StartsWith(Root))
                return directory.Substring(Root.Length);
            else
                return directory;
        }
        #endregion
        #region "properties"
        /// <summary>
        /// The path of the zip archive
        /// </summary>
        public string Hostname {
            get { return _hostname; }
            set { _hostname = value; }
        }

        /// <summary>
        /// Gets/sets the rootfolder in the archive
        /// </summary>
        public string Root {
            get { return _root; }
            set { _root = value; }
        }

        /// <summary>
        /// Gets/sets the username to use when logging on
        /// </summary>
        public string Username {
            // An empty username is reported as "anonymous".
            get { return Conversions.ToString(Interaction.IIf(_username == "", "anonymous", _username)); }
            set { _username = value; }
        }

        /// <summary>
        /// Get/sets the current password of the user logging on
        /// </summary>
        public string Password {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Gets/sets the current directory in the archive. Starts with "/"
        /// </summary>
        public string CurrentDirectory {
            // Always returned with a trailing separator, even though it is stored as set; the
            // setter only requires a leading one.
            get { return _currentDirectory + Conversions.ToString(Interaction.IIf(_currentDirectory.EndsWith(DirectorySeperator), "", DirectorySeperator)); }
            set {
                if (!value.StartsWith(DirectorySeperator))
                    throw new ApplicationException("Directory should start with the directory separator '" + DirectorySeperator + "'");
                _currentDirectory = value;
            }
        }

        /// <summary>
        /// Gets/sets the directory seperator "/" or "\"
        /// </summary>
        public string DirectorySeperator {
            get { return _directorySeperator; }
            set { _directorySeperator = value; }
        }

        /// <summary>
        /// Checks if the connection is established. Read only
        /// </summary>
        public bool Connected {
            // Once connected, each read checks whether the archive is still in its update batch
            // and stays false once it is not.
            get {
                if (_connected)
                    _connected = archive.IsUpdating;
                return _connected;
            }
        }

        private string LastDirectory {
            get { return _lastDirectory; }
            // Stored with a trailing separator so it has the same form as GetDirectory's result.
            set { _lastDirectory = value + Conversions.ToString(Interaction.IIf(value.EndsWith(_directorySeperator), "", _directorySeperator));}
        }

        public string Displayname {
            get { return Hostname; }
        }

        public IConnection.ConnectionType Type {
            get { return IConnection.ConnectionType.Zip; }
        }

        public ConnectionInfo Info {
            // Rebuilds a ConnectionInfo from the current settings, with the connection's own type
            // and display name.
            get { return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, 0, null, null, null); }
        }
        #endregion
    }
}
