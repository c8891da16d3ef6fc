using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace sync
{
    /// <summary>
    /// Class ServerConnection.
    /// </summary>
    public class ServerConnection : IConnection
    {
        /// <summary>
        /// The _port
        /// </summary>
        int _port;
        /// <summary>
        /// The _host
        /// </summary>
        String _host;
        /// <summary>
        /// The _username
        /// </summary>
        String _username;
        /// <summary>
        /// The _password
        /// </summary>
        String _password;
        /// <summary>
        /// The _directory seperator
        /// </summary>
        String _directorySeperator;
        /// <summary>
        /// The _root
        /// </summary>
        String _root;
        /// <summary>
        /// The _current directory
        /// </summary>
        String _currentDirectory;
        /// <summary>
        /// The con
        /// </summary>
        FTPConnection con;
        /// <summary>
        /// The _connected
        /// </summary>
        bool _connected;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnection"/> class.
        /// </summary>
        /// <param name="Hostname">The hostname.</param>
        /// <param name="Seperator">The seperator.</param>
        /// <param name="Username">The username.</param>
        /// <param name="Password">The password.</param>
        /// <param name="Root">The root.</param>
        /// <param name="Port">The port.</param>
        public ServerConnection(String Hostname, String Seperator, String Username, String Password, String Root, int Port)
        {
            _connected = false;

            _port = Port;

            // A port of 0 means "not given" and falls back to 21, the standard FTP control port.
            if (_port == 0)
                _port = 21;

            _host = Hostname;
            _username = Username;
            _password = Password;

            // The root is normalised to begin with the separator and not end with it, so "backup/"
            // with "/" becomes "/backup".
            if (!Root.StartsWith(Seperator))
                Root = Seperator + Root;

            // Only one trailing separator is removed; a root of just "/" becomes an empty string.
            if (Root.EndsWith(Seperator))
                Root = Root.Substring(0, Root.Length - 1);


            _directorySeperator = Seperator;
            // The current directory starts at the separator alone, which the CurrentDirectory
            // setter also requires.
            _currentDirectory = _directorySeperator;
            _root = Root;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnection"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        public ServerConnection(ConnectionInfo info)
        {
            _connected = false;

            _port = info.Port;

            if (_port == 0)
                _port = 21;

            _host = info.Hostname;
            _username = info.Username;
            _password = info.Password;
            // Unlike the other constructor, the root from info is kept as given without
            // normalising, so a stored root is assumed to be in normal form already, as Info
            // produces it.
            _root = info.Root;
            _directorySeperator = info.DirectorySeperator;
            _currentDirectory = info.DirectorySeperator;

        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Open()
        {
            try
            {
                // A fresh FTP connection is built on each Open from the current property values,
                // so changes to host, port or credentials take effect on the next Open.
                con = new FTPConnection(Hostname, DirectorySeperator, Username, Password, Root, Port);

                _connected = con.Open();
                return _connected;
            }
            catch (ConnectionException ce) { throw ce; }
            catch (Exception e)
            {
                _connected = false;
                // Failures other than a ConnectionException are all reported as Unknown;
                // ConnectionExceptions pass through unchanged.
                throw new ConnectionException("Login error", ConnectionException.errortype.Unknown);
            }
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public bool Close()
        {
            // con is only created by Open, so calling Close before Open throws on the null field.
            con.Close();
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
        public void endUpload(){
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
            // The offset is measured by the FTP connection; nothing is cached at this level.
            return con.TimeDiff();
        }

        /// <summary>
        /// Sets the time.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="newtime">The newtime.</param>
        /// <returns>Always <c>false</c>.</returns>
        public bool SetTime(String filename, DateTime newtime)
        {
            // The result of the FTP call is ignored and this method always reports false, as the
            // summary states.
            con.SetTime(filename, newtime);
            return false;
        }


        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Gets or sets the hostname.
        /// </summary>
        /// <value>The hostname.</value>
        public String Hostname
        {
            get { return _host; }
            set { _host = value; }
        }
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public String Username
        {
            // An empty or null username is reported as "anonymous", the conventional FTP anonymous
            // login name, so Open logs on anonymously.
            get { return Conversions.ToString(Interaction.IIf(String.IsNullOrEmpty(_username), "anonymous", _username)); }
            set { _username = value; }
        }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public String Password
        {
            get { return _password; }
            set { _password = value; }
        }
        /// <summary>
        /// Gets or sets the directory seperator.
        /// </summary>
        /// <value>The directory seperator.</value>
        public String DirectorySeperator
        {
            get { return _directorySeperator; }
            set { _directorySeperator = value; }
        }
        /// <summary>
        /// Gets or sets the root.
        /// </summary>
        /// <value>The root.</value>
        public String Root
        {
            get { return _root; }
            // The root cannot change while connected; a new root is normalised the same way as in
            // the first constructor.
            set { if (_connected) throw new Exception("Cannot change root when connected"); _root = value;
                if (!_root.StartsWith(DirectorySeperator))
                    _root = DirectorySeperator + _root;

                if (_root.EndsWith(DirectorySeperator))
                    _root = _root.Substring(0, _root.Length - 1);
            }
        }
        /// <summary>
        /// Gets or sets the current directory.
        /// </summary>
        /// <value>The current directory.</value>
        public String CurrentDirectory
        {
            // The getter always ends with a separator, for example "/data" with "/" reads as
            // "/data/", while the stored value keeps its original form.
            get { return _currentDirectory + Conversions.ToString(Interaction.IIf(_currentDirectory.EndsWith(DirectorySeperator), "", DirectorySeperator)); }
            // Only absolute paths are accepted, so a relative path such as "data" throws before
            // anything is stored.
            set { if (!value.StartsWith(DirectorySeperator)) throw new ApplicationException("Directory should start with the directory separator '" + DirectorySeperator + "'"); _currentDirectory = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ServerConnection"/> is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool Connected
        {
            get
            {
                // Once false the flag stays false until Open runs again; while true it follows the
                // FTP connection's state.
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
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public IConnection.ConnectionType Type
        {
            get { return IConnection.ConnectionType.Server; }
        }
        /// <summary>
        /// Gets the information.
        /// </summary>
        /// <value>The information.</value>
        public ConnectionInfo Info
        {
            // Username goes through its getter, so an empty stored name is saved as "anonymous";
            // there is no domain for FTP.
            get { return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, Port, null, null, null); }
        }
    }
}
