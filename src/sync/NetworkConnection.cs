using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace sync
{
    /// <summary>
    /// Class NetworkConnection.
    /// </summary>
    public class NetworkConnection : IConnection
    {
        /// <summary>
        /// The con
        /// </summary>
        LocalConnection con;
        /// <summary>
        /// The wic
        /// </summary>
        WindowsImpersonationContext wic;
        [DllImport("advapi32.DLL", SetLastError = true)]
        public static extern int LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int 
    dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// The share is reached as a folder through a LocalConnection; the domain for the logon
        /// is the information's Extra.
        /// </summary>
        public NetworkConnection(ConnectionInfo info)
        {
            con = new LocalConnection(info);
            _domain = info.Extra as string;
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Open()
        {
            // Stays zero unless LogonUser fills it in; it is passed by ref so the native call can
            // write the token handle back.
            IntPtr tokenHandle = new IntPtr(0);
            try
            {
                // With no username the share is reached under the current Windows account and no
                // logon or impersonation happens; where Windows doesn't run, a mounted share is
                // used as it is.
                if (!String.IsNullOrEmpty(Username) && Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
                    WindowsIdentity newId = null;

                    const int LOGON32_PROVIDER_DEFAULT = 0;
                    // Logon type 9 makes the token carry the given credentials for outgoing
                    // network access only, so local access keeps the current account; the returned
                    // token is not checked against the share.
                    const int LOGON32_LOGON_NEW_CREDENTIALS = 9;

                    // Call LogonUser to obtain a handle to an access token.
                    bool returnValue = LogonUser(Username, Domain, Password,
                        LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_DEFAULT,
                        ref tokenHandle) != 0;

                    // LogonUser returns nonzero on success, which the comparison above turns into
                    // a bool.
                    if (returnValue)
                    {
                        newId = new WindowsIdentity(tokenHandle);
                        // Impersonation lasts until Close calls Undo on this context, so every
                        // file call made through con in between runs under the new credentials.
                        wic = newId.Impersonate();
                        if (wic == null)
                        {
                            _connected = false;
                            // Both failure paths raise the same LoginDetails error, so a caller
                            // can't tell a refused logon from a failed impersonation.
                            throw new ConnectionException("Login error", ConnectionException.errortype.LoginDetails);
                        }
                    }
                    else
                    {
                        _connected = false;
                        throw new ConnectionException("Login error", ConnectionException.errortype.LoginDetails);
                    }
                }

                // The local handler opens only after impersonation is in place, so its first
                // access to the share already uses the given credentials.
                _connected = con.Open();
                return _connected;
            }
            catch (ConnectionException ce) { throw ce; }
            catch (Exception e)
            {
                _connected = false;
                // Any other failure, including one thrown by con.Open, is reported as Unknown; a
                // ConnectionException raised above passes through the previous catch unchanged.
                throw new ConnectionException("Login error", ConnectionException.errortype.Unknown);
            }
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Close()
        {
            // The handler closes before impersonation is undone, so its last access still runs
            // under the share credentials.
            con.Close();
            // wic is null when Open never impersonated, for example when no username was set.
            if (wic != null)
                wic.Undo();
            _connected = false;
            return true;
        }
        /// <summary>
        /// Lists the directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="resulttype">The resulttype.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        public List<String> ListDirectory(String directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders){
            return con.ListDirectory(directory, resulttype);
        }
        /// <summary>
        /// Lists the directory detail.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>DirectoryList.</returns>
        public DirectoryList ListDirectoryDetail(String directory = ""){
            return con.ListDirectoryDetail(directory);
        }
        /// <summary>
        /// Directories the detail.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>DirectoryInformation.</returns>
        public DirectoryInformation DirectoryDetail(String directory = ""){
            return con.DirectoryDetail(directory);
        }
    /// <summary>
    /// Files the detail.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <param name="directory">The directory.</param>
    /// <returns>FileInformation.</returns>
    public FileInformation FileDetail(String file, String directory = "")
        {
            return con.FileDetail(file, directory);
        }
    /// <summary>
    /// Uploads the specified source file.
    /// </summary>
    /// <param name="sourceFile">The source file.</param>
    /// <param name="sourceStream">The source stream.</param>
    /// <param name="targetFilename">The target filename.</param>
    /// <returns>bool.</returns>
    public bool Upload(FileInformation sourceFile, ref Stream sourceStream, String targetFilename){
            return con.Upload(sourceFile, ref sourceStream, targetFilename);
        }
    /// <summary>
    /// Uploads the specified source file.
    /// </summary>
    /// <param name="sourceFile">The source file.</param>
    /// <param name="targetFilename">The target filename.</param>
    /// <returns>Stream.</returns>
    public Stream Upload(FileInformation sourceFile, String targetFilename){
            return con.Upload(sourceFile, targetFilename);
        }
        /// <summary>
        /// Ends the upload.
        /// </summary>
        public void endUpload() {
            con.endUpload();
        }
        /// <summary>
        /// Downloads the specified source file.
        /// </summary>
        /// <param name="sourceFile">The source file.</param>
        /// <param name="targetStream">The target stream.</param>
        /// <returns>bool.</returns>
        public bool Download(FileInformation sourceFile, ref Stream targetStream)
        {
            return con.Download(sourceFile, ref targetStream);
        }
    /// <summary>
    /// Downloads the specified source file.
    /// </summary>
    /// <param name="sourceFile">The source file.</param>
    /// <returns>Stream.</returns>
    public Stream Download(FileInformation sourceFile)
        {
            return con.Download(sourceFile);
        }
        /// <summary>
        /// Ends the download.
        /// </summary>
        public void endDownload()
        {
            con.endDownload();
        }
        /// <summary>
        /// Deletes the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>bool.</returns>
        public bool Delete(String filename){
            return con.Delete(filename);
        }
        /// <summary>
        /// Files the exists.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>bool.</returns>
        public bool FileExists(String filename){
            return con.FileExists(filename);
        }
        /// <summary>
        /// Directories the exists.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>bool.</returns>
        public bool DirectoryExists(String filename){
            return con.DirectoryExists(filename);
        }
        /// <summary>
        /// Gets the size of the file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>long.</returns>
        public long GetFileSize(String filename){
            return con.GetFileSize(filename);
        }
        /// <summary>
        /// Renames the specified source filename.
        /// </summary>
        /// <param name="sourceFilename">The source filename.</param>
        /// <param name="newName">The new name.</param>
        /// <returns>bool.</returns>
        public bool Rename(String sourceFilename, String newName){
            return con.Rename(sourceFilename, newName);
        }
        /// <summary>
        /// Renames the directory.
        /// </summary>
        /// <param name="sourceFilename">The source filename.</param>
        /// <param name="newName">The new name.</param>
        /// <returns>bool.</returns>
        public bool RenameDirectory(String sourceFilename, String newName)
        {
            return con.RenameDirectory(sourceFilename, newName);
        }
        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="dirpath">The dirpath.</param>
        /// <returns>bool.</returns>
        public bool CreateDirectory(String dirpath)
        {
            return con.CreateDirectory(dirpath);
        }
        /// <summary>
        /// Deletes the directory.
        /// </summary>
        /// <param name="dirpath">The dirpath.</param>
        /// <returns>bool.</returns>
        public bool DeleteDirectory(String dirpath)
        {
            return con.DeleteDirectory(dirpath);
        }
        /// <summary>
        /// Times the difference.
        /// </summary>
        /// <returns>TimeSpan.</returns>
        public TimeSpan TimeDiff(){
            // A zero span marks "not yet measured", so the offset is measured once and then
            // cached; a measured offset of exactly zero is measured again on every call.
            if (_timediff.Ticks == 0)
            {
                //find a random temp file on server that doesnt exist
                String filename = GetRandomString(10) + ".tmp";

                // Retries until a name is free so the probe file never overwrites or later deletes
                // an existing file.
                while (this.FileExists(filename))
                    filename = GetRandomString(10) + ".tmp";


                //generate the filename including path and separator
                String filepath = Hostname + Root + DirectorySeperator + filename;
                //create fileinfo object to open file
                FileInfo remotefile = new FileInfo(filepath);
                //open file for writing
                Stream fw = remotefile.OpenWrite();
                //write a byte
                fw.Write(new byte[]{0xFF}, 0, 1);
                //close file
                fw.Close();
                //get server time before file is timestamped
                DateTime stime = DateTime.Now;
                //get file timestamp;
                FileInformation fi = this.FileDetail(filename, this.DirectorySeperator);
                // The share's timestamp for the new file stands for the remote clock.
                DateTime ftime = fi.FileDateTime;
                //delete the file
                this.Delete(filename);
                //calculate the time difference
                _timediff = stime.Subtract(ftime);
            }
            return _timediff;
        }

        public bool SetTime(String filename, DateTime newtime)
        {
            return con.SetTime(filename, newtime);
        }

        /// <summary>
        /// A count of 0 or 1 gives an empty string; otherwise the result has one more character
        /// than asked, for example 10 gives 11 characters.
        /// </summary>
        public String GetRandomString(int NumberOfChars)
        {
            if (NumberOfChars <= 1)
                return "";

            String result = "";
            // A new Random per call is seeded from the clock, so two calls in quick succession can
            // return the same string.
            Random random = new Random();
            char[] chars = { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

            // The loop runs NumberOfChars + 1 times because of the <= bound.
            for (int i = 0; i <= NumberOfChars; i++)
                result += chars[random.Next(0, 34)];
            return result;
        }
        /// <summary>
        /// Gets or sets the hostname.
        /// </summary>
        /// <value>The hostname.</value>
        public String Hostname
        {
            get { return con.Hostname; }
            set { con.Hostname = value; }
        }
        /// <summary>
        /// Gets or sets the root.
        /// </summary>
        /// <value>The root.</value>
        public String Root
        {
            get { return con.Root; }
            // The root is fixed while connected so open paths and the cached offset stay
            // consistent with one share location.
            set { if (Connected) throw new Exception("Cannot change root when connected");  con.Root = value; }
        }
        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <value>The domain.</value>
        public String Domain
        {
            // Set from the connection information's Extra.
            get { return _domain; }
        }
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public String Username
        {
            get { return con.Username; }
            set { con.Username = value; }
        }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public String Password
        {
            get { return con.Password; }
            set { con.Password = value; }
        }
        /// <summary>
        /// Gets or sets the current directory.
        /// </summary>
        /// <value>The current directory.</value>
        public String CurrentDirectory
        {
            get { return con.CurrentDirectory; }
            set { con.CurrentDirectory = value; }
        }
        /// <summary>
        /// Gets or sets the directory seperator.
        /// </summary>
        /// <value>The directory seperator.</value>
        public String DirectorySeperator
        {
            get { return con.DirectorySeperator; }
            set { con.DirectorySeperator = value; }
        }
        /// <summary>
        /// The _connected
        /// </summary>
        bool _connected;
        /// <summary>
        /// Gets a value indicating whether this <see cref="NetworkConnection"/> is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool Connected
        {
            get
            {
                // Once false the flag stays false until Open runs again; while true it follows the
                // handler's own state.
                if (_connected)
                    _connected = con.Connected;

                return _connected;
                
            }
        }
        /// <summary>
        /// Gets the displayname.
        /// </summary>
        /// <value>The displayname.</value>
        public String Displayname
        {
            get { return Hostname; }
        }
        /// <summary>
        /// The _timediff
        /// </summary>
        TimeSpan _timediff;
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public IConnection.ConnectionType Type
        {
            get { return IConnection.ConnectionType.Network; }
        }
        /// <summary>
        /// The _domain
        /// </summary>
        String _domain;
        /// <summary>
        /// Gets the information.
        /// </summary>
        /// <value>The information.</value>
        public ConnectionInfo Info
        {
            // Port is 0 for a share since no network port applies; credentials and domain are
            // carried so the connection can be rebuilt.
            get { return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, 0, _domain, null, null); }
        }
    }
}
