/*
 * Implements an SFTP-backed IConnection. Open logs in with a password, a private key file or both,
 * then makes sure the configured Root exists, creating it one level at a time if needed. Remote
 * paths are built in steps: names become absolute through AdjustDir, GetFullPath or GetDirectory
 * against CurrentDirectory, and RelativePath then prefixes "." + Root. Listing methods turn
 * library entries into FileInformation, DirectoryList and DirectoryInformation, stamping them with
 * LastDirectory, which GetDirectory updates as a side effect. Most library failures become false,
 * empty results or placeholder entries. The stream-returning Upload and Download share one stream
 * that endUpload or endDownload must dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SharpSsh = Tamir.SharpSsh;
using LsEntry = Tamir.SharpSsh.jsch.ChannelSftp.LsEntry;

namespace sync
{
    public class SFTPConnection : IConnection
    {
        /// <summary>
        /// Holds the stream last handed out by the stream-returning Upload or Download. Both
        /// overloads share it, so a second call replaces the first reference, and endUpload or
        /// endDownload disposes whichever is stored and resets it to null.
        /// </summary>
        private System.IO.Stream fs;

        /// <summary>
        /// Session object created by Open and used by each remote operation. It stays null until
        /// Open runs, which is how Connected reports false.
        /// </summary>
        private Tamir.SharpSsh.Sftp sshCp;
        /// <summary>
        /// Cached offset of the local clock minus the server clock. Zero ticks means not yet
        /// measured, so TimeDiff measures again whenever the previous result was exactly zero.
        /// </summary>
        private TimeSpan _timediff;
        private int _port;
        private string _hostname;
        private string _root;
        private string _username;
        private string _password;
        private string _identityFile;
        /// <summary>
        /// Stored as given; the CurrentDirectory getter adds the trailing separator.
        /// </summary>
        private string _currentDirectory;
        private string _directorySeperator;
        /// <summary>
        /// Directory most recently resolved by GetDirectory; its setter adds a trailing separator.
        /// Listing and detail methods read it right after resolving, to stamp the path on the
        /// FileInformation they build.
        /// </summary>
        private string _lastDirectory;

        /// <summary>
        /// Port 0 means the SSH port, 22; Extra, when set, is the private key file to log in with.
        /// </summary>
        public SFTPConnection(ConnectionInfo info)
        {
            _hostname = info.Hostname;
            // 0 is treated as unset and mapped to the SSH default, so 0 can never be used as a
            // real port.
            _port = info.Port == 0 ? 22 : info.Port;
            _username = info.Username;
            _password = info.Password;
            // A non-string Extra yields null, which Open treats the same as having no key file.
            _identityFile = info.Extra as string;
            _root = info.Root;
            _directorySeperator = info.DirectorySeperator;
            // Sessions start at the top of Root. This assignment bypasses the CurrentDirectory
            // setter's leading-separator check.
            _currentDirectory = info.DirectorySeperator;
            _lastDirectory = "";
        }

        public bool Open()
        {
            // Username resolves to "anonymous" when none was configured. Password and IdentityFile
            // are applied only when non-empty, so either one or both can drive authentication.
            sshCp = new SharpSsh.Sftp(Hostname, Username);

            if ((Password ?? "") != "")
            {
                sshCp.Password = Password;
            }

            try
            {
                // A key file the library rejects is reported as a login-details problem before any
                // connection is attempted.
                if ((IdentityFile ?? "") != "")
                {
                    sshCp.AddIdentityFile(IdentityFile);
                }
            }
            catch (Exception ex)
            {
                throw new ConnectionException("Login error", ConnectionException.errortype.LoginDetails);
            }

            try
            {
                sshCp.Connect(Port);
            }
            catch (Exception ex)
            {
                // Errors are classified by message text. Exactly "Auth fail" means bad
                // credentials, a message mentioning SocketException means the host could not be
                // reached, and anything else is Unknown; the original exception is not attached.
                if (ex.Message == "Auth fail")
                {
                    throw new ConnectionException("Login error", ConnectionException.errortype.LoginDetails);
                }
                else if (ex.Message.Contains("SocketException"))
                {
                    throw new ConnectionException("Host error", ConnectionException.errortype.Host);
                }
                else
                {
                    throw new ConnectionException("Connection error", ConnectionException.errortype.Unknown);
                }
            }

            bool path_exists = false;
            System.Collections.Generic.List<string> ret = default(System.Collections.Generic.List<string>);

            // Root is probed by listing "." + Root, a path relative to the login directory. An
            // empty listing or any error counts as missing and triggers CreatePath. As a result,
            // Open either returns true or throws ConnectionException.
            try
            {
                ret = sshCp.GetFileList("." + Root);
                path_exists = ret.Count != 0;
            }
            catch (Exception ex)
            {
                path_exists = false;
            }

            if (!(path_exists))
            {
                if (!CreatePath(Root))
                {
                    throw new ConnectionException("Host error", ConnectionException.errortype.Host);
                }
            }

            return true;
        }

        /// <summary>
        /// Creates each missing level of an absolute path beneath the session's starting directory
        /// and returns false on the first Mkdir failure. Index 0 is skipped because the leading
        /// separator produces an empty first element. For "/a/b" the split is ["", "a", "b"], so
        /// "./a" is checked and created if needed, then "./a/b". Only the separator's first
        /// character is used for splitting, and levels created before a failure stay in place.
        /// </summary>
        private bool CreatePath(string path)
        {
            string[] paths = path.Split(Conversions.ToChar(DirectorySeperator));

            string partialpath = "." + DirectorySeperator;
            int i = 1;
            while (i < paths.Length)
            {
                string dir = partialpath + paths[i];

                bool path_exists = true;
                List<string> ret = new List<string>();

                try
                {
                    ret = sshCp.GetFileList(dir);
                    // A level whose listing is empty or throws is treated as absent and handed to
                    // Mkdir.
                    path_exists = ret.Count != 0;
                }
                catch (Exception ex)
                {
                    path_exists = false;
                }

                if (!path_exists)
                {
                    try
                    {
                        sshCp.Mkdir(dir);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }

                partialpath += paths[i] + DirectorySeperator;

                i += 1;
            }

            return true;
        }

        public bool Close()
        {
            sshCp.Close();
            return true;
        }

        /// <summary>
        /// Returns bare names rather than paths, without the "." and ".." entries. Any failure
        /// gives an empty list, including a directory argument that does not start with the
        /// separator, so an unreadable directory looks the same as an empty one. Also updates
        /// LastDirectory through GetDirectory.
        /// </summary>
        public List<string> ListDirectory(string directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders)
        {
            List<string> ss = new List<string>();
            try
            {
                // FilesAndFolders uses the plain name listing. The other two modes need the detail
                // listing to read each entry's directory flag. A resulttype matching none of the
                // three gives an empty list.
                if (resulttype == IConnection.ResultType.FilesAndFolders)
                {
                    ss = sshCp.GetFileList(RelativePath(GetDirectory(directory)));
                    ss.Remove(".");
                    ss.Remove("..");
                }
                else if (resulttype == IConnection.ResultType.FilesOnly)
                {
                    SharpSsh.java.util.Vector vvv = sshCp.GetFileListDetail(RelativePath(GetDirectory(directory)));
                    foreach (LsEntry temp in vvv)
                    {
                        if (!(temp.getFilename().ToString() == ".") & !(temp.getFilename().ToString() == "..") & !temp.getAttrs().isDir())
                        {
                            ss.Add(temp.getFilename().ToString());
                        }
                    }
                }
                else if (resulttype == IConnection.ResultType.FolderOnly)
                {
                    SharpSsh.java.util.Vector vvv = sshCp.GetFileListDetail(RelativePath(GetDirectory(directory)));
                    foreach (LsEntry temp in vvv)
                    {
                        if (!(temp.getFilename().ToString() == ".") & !(temp.getFilename().ToString() == "..") & temp.getAttrs().isDir())
                        {
                            ss.Add(temp.getFilename().ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ss = new List<string>();
            }

            return ss;
        }

        /// <summary>
        /// Lists a directory in detail as FileInformation entries stamped with the resolved
        /// directory. A failed listing gives an empty DirectoryList rather than an exception.
        /// </summary>
        public DirectoryList ListDirectoryDetail(string directory = "")
        {
            SharpSsh.java.util.Vector vv;
            try
            {
                vv = sshCp.GetFileListDetail(RelativePath(GetDirectory(directory)));
            }
            catch (Exception ex)
            {
                vv = new SharpSsh.java.util.Vector();
            }

            // LastDirectory is read here after GetDirectory in the try above has set it, so the
            // entries carry the directory just listed.
            return SFTPDirectoryList(vv, LastDirectory);
        }

        /// <summary>
        /// Works like ListDirectoryDetail, but wraps the entries in a DirectoryInformation whose
        /// own record comes from the parent listing (see SFTPDirectoryInfo).
        /// </summary>
        public DirectoryInformation DirectoryDetail(string directory = "")
        {
            SharpSsh.java.util.Vector vv;
            try
            {
                vv = sshCp.GetFileListDetail(RelativePath(GetDirectory(directory)));
            }
            catch (Exception ex)
            {
                vv = new SharpSsh.java.util.Vector();
            }

            return SFTPDirectoryInfo(vv, LastDirectory);
        }

        /// <summary>
        /// Looks up one entry by listing its exact path. If the listing returns exactly one entry,
        /// that entry is converted; any other outcome returns a placeholder FileInformation marked
        /// as not existing.
        /// </summary>
        public FileInformation FileDetail(string file, string directory = "")
        {
            // A path inside file is split only when no directory is given. "/a/b/c.txt" gives
            // directory "/a/b/" and file "c.txt", and "/a/b/" trims to "/a/b", naming entry "b" in
            // "/a/". Passing both a path in file and a directory throws ArgumentException.
            if (file.Contains(DirectorySeperator) & (directory ?? "") == "")
            {
                // 1. split the directory and the file
                string buffer = file.TrimEnd(Conversions.ToChar(DirectorySeperator));
                int pos = buffer.LastIndexOf(DirectorySeperator);
                // set the directory
                if (pos > -1)
                {
                    directory = buffer.Substring(0, pos + 1);
                }
                else
                {
                    // A name such as "a/" trims to "a", leaving no separator, so directory stays
                    // empty and GetDirectory falls back to CurrentDirectory.
                    directory = "";
                }

                // set the file
                if ((pos >= 0) & (pos < buffer.Length - 1))
                {
                    file = buffer.Substring(pos + 1);
                }
                else
                {
                    file = buffer;
                }
            }
            else if (file.Contains(DirectorySeperator) & (directory ?? "") != "")
            {
                throw new ArgumentException("File cannot specify a directory if a directory has been given");
            }

            SharpSsh.java.util.Vector vv;
            try
            {
                vv = sshCp.GetFileListDetail(RelativePath(GetDirectory(directory) + file));
            }
            catch (Exception ex)
            {
                vv = new SharpSsh.java.util.Vector();
            }

            // Exactly one entry is taken as the requested item; an empty or multi-entry listing
            // falls through to the placeholder.
            if (vv.size() == 1)
            {
                return SFTPFileInfo((LsEntry)vv[0], LastDirectory);
            }
            else
            {

                // The placeholder's kind is guessed from the name: "notes.txt" becomes File and
                // "backup" becomes Directory, with size 0 and Exists false.
                FileInformation.DirectoryEntryTypes type = default(FileInformation.DirectoryEntryTypes);

                if (file.Contains("."))
                {
                    type = FileInformation.DirectoryEntryTypes.File;
                }
                else
                {
                    type = FileInformation.DirectoryEntryTypes.Directory;
                }

                IConnection connection = this;
                return new FileInformation(LastDirectory, file, type, 0, default(DateTime), false, default(System.IO.FileAttributes), ref connection);
            }
        }

        /// <summary>
        /// Writes sourceStream to the server and closes it whether Put succeeds or fails. Returns
        /// false when Put fails. Also returns false, without touching the stream, when sourceFile
        /// does not exist.
        /// </summary>
        public bool Upload(FileInformation sourceFile, ref System.IO.Stream sourceStream, string targetFilename)
        {
            if (!(sourceFile.Exists))
            {
                return false;
            }

            string dest;

            // A blank target keeps the source file name in CurrentDirectory. A target containing a
            // separator is taken as a path under Root, with AdjustDir adding a missing leading
            // separator, so "x/y.txt" becomes "/x/y.txt". A bare name goes into CurrentDirectory:
            // with CurrentDirectory "/docs/" and target "a.txt", the remote path is "." + Root +
            // "/docs/a.txt".
            if (targetFilename.Trim() == "")
            {
                dest = CurrentDirectory + sourceFile.Filename;
            }
            else if (targetFilename.Contains(DirectorySeperator))
            {
                dest = AdjustDir(targetFilename);
            }
            else
            {
                dest = CurrentDirectory + targetFilename;
            }

            string ddd = RelativePath(dest);
            try
            {
                sshCp.Put(sourceStream, ddd);
            }
            catch (Exception ex)
            {
                sourceStream.Close();
                return false;
            }
            sourceStream.Close();
            return true;
        }

        /// <summary>
        /// Resolves the destination like the other overload but skips the Exists check, and returns
        /// a write stream kept in fs. The caller writes the data, then must call endUpload. A
        /// failure to open the stream surfaces as FileNotFoundException naming the resolved
        /// destination.
        /// </summary>
        public System.IO.Stream Upload(FileInformation sourceFile, string targetFilename)
        {
            string dest;

            if (targetFilename.Trim() == "")
            {
                dest = CurrentDirectory + sourceFile.Filename;
            }
            else if (targetFilename.Contains(DirectorySeperator))
            {
                dest = AdjustDir(targetFilename);
            }
            else
            {
                dest = CurrentDirectory + targetFilename;
            }

            string ddd = RelativePath(dest);

            try
            {
                fs = sshCp.getPutStream(ddd);
                return fs;
            }
            catch (Exception ex)
            {
                throw new System.IO.FileNotFoundException("File not found", dest);
            }
        }

        /// <summary>
        /// Disposes the stream kept in fs. Because fs is shared, this also disposes a stream from
        /// Download; with nothing stored it does nothing.
        /// </summary>
        public void endUpload()
        {
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
        }

        /// <summary>
        /// Copies the remote file into targetStream and closes targetStream in both outcomes.
        /// Unlike the stream-returning overload, it does not check Exists. A blank FullName throws
        /// ArgumentException, and a failed transfer returns false.
        /// </summary>
        public bool Download(FileInformation sourceFile, ref System.IO.Stream targetStream)
        {
            if (sourceFile.FullName.Trim() == "")
            {
                throw new ArgumentException("File not specified");
            }

            string src;

            // A FullName containing the separator is taken as a path under Root and made absolute
            // by AdjustDir; otherwise it is resolved against CurrentDirectory.
            if (sourceFile.FullName.Contains(DirectorySeperator))
            {
                src = AdjustDir(sourceFile.FullName);
            }
            else
            {
                src = CurrentDirectory + sourceFile.FullName;
            }


            string ddd = RelativePath(src);
            try
            {
                sshCp.Get(targetStream, ddd);
            }
            catch (Exception ex)
            {
                targetStream.Close();
                return false;
            }
            targetStream.Close();
            return true;
        }

        /// <summary>
        /// Returns a read stream kept in fs; the caller reads it, then calls endDownload. Exists is
        /// checked before the blank-name check, so a blank entry that does not exist raises
        /// FileNotFoundException.
        /// </summary>
        public System.IO.Stream Download(FileInformation sourceFile)
        {
            if (!(sourceFile.Exists))
            {
                throw new System.IO.FileNotFoundException("File not found", sourceFile.FullName);
            }

            if (sourceFile.FullName.Trim() == "")
            {
                throw new ArgumentException("File not specified");
            }

            string src;

            if (sourceFile.FullName.Contains(DirectorySeperator))
            {
                src = AdjustDir(sourceFile.FullName);
            }
            else
            {
                src = CurrentDirectory + sourceFile.FullName;
            }

            string ddd = RelativePath(src);
            try
            {
                fs = sshCp.getGetStream(ddd);
                return fs;
            }
            catch (Exception ex)
            {
                throw new System.IO.FileNotFoundException("File not found", src);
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
        /// Resolves the name with GetFullPath and removes the file. Any library error gives false.
        /// </summary>
        public bool Delete(string filename)
        {
            string dest = GetFullPath(filename);
            try
            {
                sshCp.Rmfile(RelativePath(dest));
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports whether a file's detail listing returns exactly one entry. A name containing the
        /// separator is made absolute and split: "/a/b.txt" gives dir "/a/" and file "b.txt". A
        /// bare name is looked up in CurrentDirectory. Any error gives false.
        /// </summary>
        public bool FileExists(string filename)
        {
            string dir;
            string file;

            if (filename.Contains(DirectorySeperator))
            {
                string buffer = AdjustDir(filename);
                buffer = buffer.TrimEnd(Conversions.ToChar(DirectorySeperator));
                // pos > 0 excludes 0, so "/b.txt" gets dir "/" instead of an empty string, which
                // GetDirectory would otherwise replace with CurrentDirectory.
                int pos = buffer.LastIndexOf(DirectorySeperator);
                // set the directory
                if (pos > 0)
                {
                    dir = buffer.Substring(0, pos) + DirectorySeperator;
                }
                else
                {
                    dir = DirectorySeperator;
                }


                // set the file - make sure the string is long enough
                if ((pos >= 0) & (pos < buffer.Length - 1))
                {
                    file = buffer.Substring(pos + 1);
                }
                else
                {
                    file = buffer;
                }
            }
            else
            {
                dir = CurrentDirectory;
                file = filename;
            }


            try
            {
                // GetDirectory also sets LastDirectory to dir as a side effect.
                SharpSsh.java.util.Vector vv = sshCp.GetFileListDetail(RelativePath(GetDirectory(dir) + file));
                if (vv != null && vv.size() == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the plain listing of the path returns any entries. An empty name
        /// checks CurrentDirectory. A name without a leading separator makes GetDirectory throw
        /// inside the try, so the answer is false.
        /// </summary>
        public bool DirectoryExists(string filename)
        {
            List<string> ret = new List<string>();
            try
            {
                ret = sshCp.GetFileList(RelativePath(GetDirectory(filename)));
                return ret.Count != 0;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits the name exactly like FileExists and returns the size attribute of the single
        /// matching entry. No match, more than one entry, or any library error all end as
        /// FileNotFoundException naming the directory plus file.
        /// </summary>
        public long GetFileSize(string filename)
        {
            string dir;
            string file;

            if (filename.Contains(DirectorySeperator))
            {
                string buffer = AdjustDir(filename);
                buffer = buffer.TrimEnd(Conversions.ToChar(DirectorySeperator));
                int pos = buffer.LastIndexOf(DirectorySeperator);
                // set the directory
                if (pos > 0)
                {
                    dir = buffer.Substring(0, pos) + DirectorySeperator;
                }
                else
                {
                    dir = DirectorySeperator;
                }


                // set the file - make sure the string is long enough
                if ((pos >= 0) & (pos < buffer.Length - 1))
                {
                    file = buffer.Substring(pos + 1);
                }
                else
                {
                    file = buffer;
                }
            }
            else
            {
                dir = CurrentDirectory;
                file = filename;
            }

            try
            {
                SharpSsh.java.util.Vector vv = sshCp.GetFileListDetail(RelativePath(GetDirectory(dir) + file));
                if (vv != null && vv.size() == 1)
                {
                    LsEntry file_info = (LsEntry)vv[0];
                    return file_info.getAttrs().getSize();
                }
                else
                {
                    throw new System.IO.FileNotFoundException("File not found", GetDirectory(dir) + file);
                }
            }
            catch (Exception ex)
            {
                throw new System.IO.FileNotFoundException("File not found", GetDirectory(dir) + file);
            }
        }

        /// <summary>
        /// Both names resolve through GetFullPath, so bare names refer to CurrentDirectory and
        /// names containing a separator refer to paths under Root. Preconditions throw:
        /// FileNotFoundException when the source is missing, and ArgumentException when source and
        /// target are the same string or the target already exists. Only a failure of the rename
        /// itself returns false.
        /// </summary>
        public bool Rename(string sourceFilename, string newName)
        {
            string src = GetFullPath(sourceFilename);
            string dst;

            if (!(FileExists(src)))
            {
                throw new System.IO.FileNotFoundException("File not found", src);
            }

            dst = GetFullPath(newName);

            if (dst == src)
            {
                throw new ArgumentException("Source and target are the same");
            }
            else if (FileExists(dst))
            {
                throw new ArgumentException("Target file " + dst + " already exists");
            }

            try
            {
                sshCp.Rename(RelativePath(src), RelativePath(dst));
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same flow as Rename but tests with DirectoryExists. GetFullPath always
        /// yields a leading separator, so DirectoryExists never rejects these names on format.
        /// </summary>
        public bool RenameDirectory(string sourceFilename, string newName)
        {
            string src = GetFullPath(sourceFilename);
            string dst;

            if (!(DirectoryExists(src)))
            {
                throw new System.IO.FileNotFoundException("File not found", src);
            }

            dst = GetFullPath(newName);

            if (dst == src)
            {
                throw new ArgumentException("Source and target are the same");
            }
            else if (DirectoryExists(dst))
            {
                throw new ArgumentException("Target file " + dst + " already exists");
            }

            try
            {
                sshCp.Rename(RelativePath(src), RelativePath(dst));

            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// AdjustDir ignores CurrentDirectory, unlike GetFullPath, so "x" creates "/x" under Root
        /// rather than a folder inside the working directory. Only one level is created, unlike
        /// CreatePath, and any error returns false.
        /// </summary>
        public bool CreateDirectory(string dirpath)
        {
            string path = AdjustDir(dirpath);

            try
            {
                sshCp.Mkdir(RelativePath(path));
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolved the same way as CreateDirectory; any error from the removal returns false.
        /// </summary>
        public bool DeleteDirectory(string dirpath)
        {
            string path = AdjustDir(dirpath);

            try
            {
                sshCp.Rmdir(RelativePath(path));
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Measures how far the local clock is ahead of the server. Writes a one-byte temporary
        /// file, records local time once the stream is closed, reads the server's modification time
        /// back through FileDetail, then deletes the file. If local time is 12:00:05 and the file's
        /// time is 12:00:00, the result is +5 seconds.
        /// </summary>
        public TimeSpan TimeDiff()
        {
            if (_timediff.Ticks == 0)
            {
                // Candidate temporary names are regenerated until FileExists reports no clash.
                string filename = GetRandomString(10) + ".tmp";
                while (FileExists(filename))
                {
                    filename = GetRandomString(10) + ".tmp";
                }

                // The file is written at the top of Root and looked up there again below, by
                // passing the separator as the directory to FileDetail.
                string relpath = RelativePath(DirectorySeperator + filename);

                byte[] buffer = { 255 };
                DateTime d1;

                using (System.IO.Stream file = sshCp.getPutStream(relpath))
                {
                    file.Write(buffer, 0, 1);
                    file.Close();
                    d1 = DateAndTime.Now;
                }

                FileInformation x = FileDetail(filename, DirectorySeperator);
                DateTime d2 = x.FileDateTime;
                Delete(filename);
                _timediff = d1.Subtract(d2);
            }

            return _timediff;
        }

        /// <summary>
        /// Converts newtime to a time_t value with the library helper. The checked cast throws
        /// OverflowException for values outside the int range, and that, like any other SetTime
        /// error, is caught and returns false.
        /// </summary>
        public bool SetTime(string filename, DateTime newtime)
        {
            string file = GetFullPath(filename);

            try
            {
                var t = Tamir.SharpSsh.jsch.Util.DateTime_T2Time(newtime);
                sshCp.SetTime(RelativePath(file), checked((int)t));
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a random string of lowercase letters and digits for temporary file names. A
        /// requested length of 1 or less yields an empty string.
        /// </summary>
        public string GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1)
            {
                return "";
            }
            string Results = "";

            Random RandomClass = new Random();
            char[] HexValues = { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

            int i = 0;
            int loopTo = NumberOfChars;
            for (i = 0; i <= loopTo; i++)
            {
                Results += HexValues[RandomClass.Next(0, 34)];
            }

            return Results;
        }

        private System.Net.ICredentials GetCredentials()
        {
            System.Net.NetworkCredential c = new System.Net.NetworkCredential();
            c.UserName = Username;
            c.Password = Password;
            return c;
        }

        /// <summary>
        /// A name containing the separator anywhere is treated as a path from Root, so "a/b"
        /// becomes "/a/b". Only a bare name is joined to CurrentDirectory.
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
        /// Maps an absolute path under Root to one relative to the session's starting directory by
        /// prefixing "." + Root. With Root "/data", "/a/b.txt" becomes "./data/a/b.txt". Strings
        /// already starting with "." pass through, so applying it twice does not double the prefix.
        /// </summary>
        private string RelativePath(string file)
        {
            if (file.StartsWith("."))
            {
                return file;
            }
            else
            {
                return "." + Root + file;
            }
        }

        /// <summary>
        /// Only ensures a leading separator: "a/b" becomes "/a/b" and "/a/b" is unchanged. It never
        /// joins the path with CurrentDirectory.
        /// </summary>
        private string AdjustDir(string path)
        {
            return Conversions.ToString(Interaction.IIf(path.StartsWith(DirectorySeperator), "", DirectorySeperator)) + path;
        }

        /// <summary>
        /// Resolves an optional directory to an absolute one ending in the separator, and records
        /// it in LastDirectory as a side effect. "" gives CurrentDirectory and "/a" gives "/a/". A
        /// non-empty value without a leading separator throws ApplicationException before
        /// LastDirectory changes.
        /// </summary>
        private string GetDirectory(string directory = "")
        {
            string retval;
            if ((directory ?? "") == "")
            {
                retval = CurrentDirectory;
                LastDirectory = CurrentDirectory;
            }
            else
            {
                if (!(directory.StartsWith(_directorySeperator)))
                {
                    throw new ApplicationException("Directory should start with " + _directorySeperator);
                }
                retval = directory;
                LastDirectory = directory;
            }
            return retval + Conversions.ToString(Interaction.IIf(retval.EndsWith(DirectorySeperator), "", DirectorySeperator));
        }

        /// <summary>
        /// Builds the DirectoryInformation for path. Its own record is found by listing the parent
        /// and matching the last segment, then the entries of dir are added. For "/a/b/", the
        /// folder is "b" and the parent is "/a/"; if "b" is missing from the parent listing, a
        /// placeholder marked as not existing is used. The root "/" trims to an empty string, has
        /// no parent, and gets a record marked as existing.
        /// </summary>
        private DirectoryInformation SFTPDirectoryInfo(SharpSsh.java.util.Vector dir, string path)
        {
            string dirpath = path;
            dirpath = dirpath.TrimEnd(Conversions.ToChar(DirectorySeperator));
            int pos = dirpath.LastIndexOf(DirectorySeperator);
            string folder;

            SharpSsh.java.util.Vector parent;


            DirectoryInformation retdir;
            IConnection connection = this;


            if (pos > -1)
            {
                folder = dirpath.Substring(pos + 1);
                dirpath = dirpath.Substring(0, pos + 1);

                try
                {
                    // This GetDirectory call moves LastDirectory to the parent, so after
                    // DirectoryDetail returns, LastDirectory names the parent rather than the
                    // listed directory.
                    parent = sshCp.GetFileListDetail(RelativePath(GetDirectory(dirpath)));
                }
                catch (Exception ex)
                {
                    parent = new SharpSsh.java.util.Vector();
                }

                retdir = new DirectoryInformation(new FileInformation(dirpath, folder, FileInformation.DirectoryEntryTypes.Directory, 0, default(DateTime), false, default(System.IO.FileAttributes), ref connection));

                foreach (LsEntry info in parent)
                {
                    if (info.getFilename().ToString() == folder)
                    {
                        retdir = new DirectoryInformation(SFTPFileInfo(info, dirpath));
                        break;

                    }
                }
            }
            else
            {
                retdir = new DirectoryInformation(new FileInformation(path, FileInformation.DirectoryEntryTypes.Directory, 0, default(DateTime), true, default(System.IO.FileAttributes), ref connection));

            }

            // Children are stamped with path, the value captured before the parent lookup changed
            // LastDirectory.
            foreach (LsEntry dirinfo in dir)
            {
                if (dirinfo.getFilename().ToString() != "." & dirinfo.getFilename().ToString() != "..")
                {
                    retdir.Add(SFTPFileInfo(dirinfo, path));
                }
            }

            return retdir;
        }

        /// <summary>
        /// Converts each listing entry except "." and ".." into FileInformation stamped with path;
        /// an empty vector gives an empty list.
        /// </summary>
        private DirectoryList SFTPDirectoryList(SharpSsh.java.util.Vector dir, string path)
        {
            DirectoryList retlist = new DirectoryList();
            foreach (LsEntry dirinfo in dir)
            {
                if (dirinfo.getFilename().ToString() != "." & dirinfo.getFilename().ToString() != "..")
                {
                    retlist.Add(SFTPFileInfo(dirinfo, path));
                }
            }
            return retlist;
        }

        /// <summary>
        /// Maps one listing entry. The directory flag picks Directory or File, and the modification
        /// time in seconds becomes a DateTime through the library helper. The entry is marked as
        /// existing, and the permission bits are cast unchanged to FileAttributes. The checked uint
        /// cast throws OverflowException for a negative time, and nothing here catches it.
        /// </summary>
        private FileInformation SFTPFileInfo(LsEntry file, string path)
        {
            FileInformation.DirectoryEntryTypes type = default(FileInformation.DirectoryEntryTypes);
            if (file.getAttrs().isDir())
            {
                type = FileInformation.DirectoryEntryTypes.Directory;
            }
            else
            {
                type = FileInformation.DirectoryEntryTypes.File;
            }

            IConnection connection = this;
            FileInformation f = new FileInformation(path, file.getFilename().ToString(), type, file.getAttrs().getSize(), SharpSsh.jsch.Util.Time_T2DateTime(checked((uint)file.getAttrs().getMTime())), true, (System.IO.FileAttributes)file.getAttrs().getPermissions(), ref connection);
            return f;
        }

        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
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

        public string Root
        {
            get
            {
                return _root;
            }
            set
            {
                // Root is read whenever a path is made relative, so it is locked while a session
                // is connected.
                if (Connected)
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
                // Null or empty usernames are reported as "anonymous", which is also the name Open
                // logs in with and the name Info copies.
                return Conversions.ToString(Interaction.IIf((_username ?? "") == "", "anonymous", _username));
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

        public string IdentityFile
        {
            get
            {
                return _identityFile;
            }
            set
            {
                _identityFile = value;
            }
        }

        public string CurrentDirectory
        {
            get
            {
                // Returns the stored directory with a trailing separator added when missing, so
                // callers can append a file name directly.
                return _currentDirectory + Conversions.ToString(Interaction.IIf(_currentDirectory.EndsWith(DirectorySeperator), "", DirectorySeperator));
            }
            set
            {
                // Only the leading separator is checked; the constructor sets the field directly
                // without this check.
                if (!(value.StartsWith(DirectorySeperator)))
                {
                    throw new ApplicationException("Directory should start with the directory separator '" + DirectorySeperator + "'");
                }
                _currentDirectory = value;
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

        public bool Connected
        {
            get
            {
                // False until Open has created a session; after that, the value comes from the
                // library's own connection state.
                if (sshCp == null)
                {
                    return false;
                }
                return sshCp.Connected;
            }
        }

        private string LastDirectory
        {
            get
            {
                return _lastDirectory;
            }
            set
            {
                // Adds a trailing separator when missing, so FileInformation paths built from it
                // can take a name directly.
                _lastDirectory = value + Conversions.ToString(Interaction.IIf(value.EndsWith(_directorySeperator), "", _directorySeperator));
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
                return IConnection.ConnectionType.SFTP;
            }
        }

        public ConnectionInfo Info
        {
            get
            {
                // Builds a new ConnectionInfo on each read. Username yields "anonymous" when none
                // was set, so this copy can differ from the ConnectionInfo given to the
                // constructor.
                return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, Port, _identityFile, null, null);
            }
        }
    }
}
