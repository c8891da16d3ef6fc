using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.InteropServices;

namespace sync
{
	public class USBConnection : IConnection
	{
		public USBConnection(string Hostname)
		{
			this._connected = false;
			_directorySeperator = "\\";

			_hostname = Hostname;
			_currentDirectory = _directorySeperator;

			_root = "";
			_password = "";
			_username = "";

			try {
				// Hostname is a volume serial, not a path. Trimming the separator turns "E:\" into
				// "E:" when the separator is "\"; other separators leave the root unchanged. If no
				// drive matches, the display name falls back to the serial.
				this._domain = GetDriveLetter(Hostname).TrimEnd(Conversions.ToChar(this.DirectorySeperator));
				this._displayname = GetLabel(this._domain);
			} catch (ArgumentException ex) {
				this._displayname = this._hostname;
			}
		}
		public USBConnection(string Hostname, string Seperator)
		{
			this._connected = false;
			this._directorySeperator = Seperator;

			_hostname = Hostname;
			_currentDirectory = Seperator;
			_root = "";
			_password = "";
			_username = "";

			try {
				this._domain = GetDriveLetter(Hostname).TrimEnd(Conversions.ToChar(this.DirectorySeperator));
				this._displayname = GetLabel(this._domain);
			} catch (ArgumentException ex) {
				this._displayname = this._hostname;
			}
		}
		public USBConnection(string Hostname, string Username, string Password)
		{
			this._connected = false;
			this._directorySeperator = "\\";

			_hostname = Hostname;
			_currentDirectory = "\\";
			_root = "";

			_password = Password;
			_username = Username;

			try {
				this._domain = GetDriveLetter(Hostname).TrimEnd(Conversions.ToChar(this.DirectorySeperator));
				this._displayname = GetLabel(this._domain);
			} catch (ArgumentException ex) {
				this._displayname = this._hostname;
			}
		}
		public USBConnection(string Hostname, string Seperator, string Username, string Password)
		{
			this._connected = false;
			this._directorySeperator = Seperator;

			_hostname = Hostname;
			_currentDirectory = _directorySeperator;
			_root = "";

			_password = Password;
			_username = Username;

			try {
				this._domain = GetDriveLetter(Hostname).TrimEnd(Conversions.ToChar(this.DirectorySeperator));
				this._displayname = GetLabel(this._domain);
			} catch (ArgumentException ex) {
				this._displayname = this._hostname;
			}
		}
		public USBConnection(string Hostname, string Seperator, string Username, string Password, string Root)
		{
			this._connected = false;
			this._directorySeperator = Seperator;

			_hostname = Hostname;
			_currentDirectory = Seperator;

			_password = Password;
			_username = Username;

			// Add the slash before the directory and remove the slash at the end
			if (!Root.StartsWith(Seperator)) {
				Root = Seperator + Root;
			}
			if ((Root.EndsWith(Seperator))) {
				Root = Root.Substring(0, Root.Length - 1);
			}

			_root = Root;

			try {
				_domain = GetDriveLetter(Hostname).TrimEnd(Conversions.ToChar(this.DirectorySeperator));
				this._displayname = GetLabel(this._domain);
			} catch (ArgumentException ex) {
				this._displayname = this._hostname;
			}
		}

		/// <summary>
		/// Nothing is looked up on the drive here. Domain comes from info.Extra and is replaced by
		/// the current letter on Open.
		/// </summary>
		public USBConnection(ConnectionInfo info)
		{
			this._connected = false;

			this._hostname = info.Hostname;
			this._username = info.Username;
			this._password = info.Password;
			this._root = info.Root;
			this._directorySeperator = info.DirectorySeperator;
			this._currentDirectory = info.DirectorySeperator;

			this._domain = Conversions.ToString(info.Extra);
			this._displayname = info.Displayname;
		}

		public bool Open()
		{
			try {
				// The drive is looked up again on every Open because it may have been given
				// another letter since construction. A missing drive becomes a Host
				// ConnectionException, and nothing further is opened.
				this._domain = GetDriveLetter(_hostname).TrimEnd(Conversions.ToChar(this.DirectorySeperator));
			} catch (ArgumentException ex) {
				_connected = false;
				throw new ConnectionException("Host error", ConnectionException.errortype.Host);
			}
			this._displayname = GetLabel(this._domain);

			#region "Open and return"
			try {
				// All later file and folder calls go to this local connection on the drive. It
				// exists only after Open, so Close and the other calls need Open first.
				this.con = new LocalConnection(this.Domain, this.DirectorySeperator, this.Username, this.Password, this.Root);
				this._connected = this.con.Open();
				return this._connected;
			} catch (ConnectionException e) {
				throw e;
			} catch (Exception e) {
				this._connected = false;
				throw new ConnectionException("Login error", ConnectionException.errortype.Unknown);
			}
			#endregion
		}

		public bool Close()
		{
			this.con.Close();
			this._connected = false;
			return true;
		}

		public List<string> ListDirectory(string directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders)
		{
			return this.con.ListDirectory(directory, resulttype);
		}

		public DirectoryList ListDirectoryDetail(string directory = "")
		{
			return this.con.ListDirectoryDetail(directory);
		}

		public DirectoryInformation DirectoryDetail(string directory = "")
		{
			return this.con.DirectoryDetail(directory);
		}

		public FileInformation FileDetail(string file, string directory = "")
		{
			return this.con.FileDetail(file, directory);
		}

		public bool Upload(FileInformation sourceFile, ref Stream sourceStream, string targetFilename)
		{
			return this.con.Upload(sourceFile, ref sourceStream, targetFilename);
		}

		public Stream Upload(FileInformation sourceFile, string targetFilename)
		{
			return this.con.Upload(sourceFile, targetFilename);
		}

		public void endUpload()
		{
			this.con.endUpload();
		}

		public bool Download(FileInformation sourceFile, ref Stream targetStream)
		{
			return this.con.Download(sourceFile, ref targetStream);
		}

		public Stream Download(FileInformation sourceFile)
		{
			return this.con.Download(sourceFile);
		}

		public void endDownload()
		{
			this.con.endDownload();
		}

		public bool Delete(string filename)
		{
			return this.con.Delete(filename);
		}

		public bool FileExists(string filename)
		{
			return this.con.FileExists(filename);
		}

		public bool DirectoryExists(string filename)
		{
			return this.con.DirectoryExists(filename);
		}

		public long GetFileSize(string filename)
		{
			return this.con.GetFileSize(filename);
		}

		public bool Rename(string sourceFilename, string newName)
		{
			return this.con.Rename(sourceFilename, newName);
		}

		public bool RenameDirectory(string sourceFilename, string newName)
		{
			return this.con.RenameDirectory(sourceFilename, newName);
		}

		public bool CreateDirectory(string dirpath)
		{
			return this.con.CreateDirectory(dirpath);
		}

		public bool DeleteDirectory(string dirpath)
		{
			return this.con.DeleteDirectory(dirpath);
		}

		public TimeSpan TimeDiff()
		{
			// Always reports no clock offset, since both sides are on this machine.
			TimeSpan returntype = new TimeSpan(0);
			return returntype;
		}

		public bool SetTime(string filename, System.DateTime newtime)
		{
			return con.SetTime(filename, newtime);
		}

		#region "VolumeSerial"
		//This part of the code is used to derive the drive letter from the volume serial number

		//A function which will get the volume serial number of the drive
		//This is needed because without some special trick you can not obtain this number
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
		private static extern long GetVolumeInformation(string PathName, System.Text.StringBuilder VolumeNameBuffer, uint VolumeNameSize, ref uint VolumeSerialNumber, ref uint MaximumComponentLength, ref uint FileSystemFlags, System.Text.StringBuilder FileSystemNameBuffer, uint FileSystemNameSize);

		internal string GetVolumeSerial(string strDriveLetter)
		{
			//Obtains the volume serial number of the host

			//Changed to a string as I deemed it more comparable with the rest of the programm.

			// kernel32 is Windows only; elsewhere the serial is that of the volume mounted there.
			if (Path.DirectorySeparatorChar == '/')
				return MountedVolumeSerial(strDriveLetter);

			int MAX_FILENAME = 256;
			uint VolumeSerialNumber = 0;
			uint MaximumComponentLength = 0;
			uint FileSystemFlags = 0;

			StringBuilder VolumeName = new StringBuilder(MAX_FILENAME);
			StringBuilder FileSystemName = new StringBuilder(MAX_FILENAME);

			// The serial starts at 0 and is returned as "0" if the call leaves it unchanged. Both
			// buffers hold 256 characters.
			long rValue = GetVolumeInformation(strDriveLetter, VolumeName, (uint)MAX_FILENAME, ref VolumeSerialNumber, ref MaximumComponentLength, ref FileSystemFlags, FileSystemName, (uint)MAX_FILENAME);
			return Conversions.ToString(VolumeSerialNumber);
		}

		/// <summary>
		/// Finds the drive whose volume serial, written as a decimal string, equals the given one,
		/// so the same drive is found whatever letter it is mounted under. It returns the root
		/// path, e.g. "E:\". If no drive matches it throws ArgumentException, which the
		/// constructors and Open catch.
		/// </summary>
		private string GetDriveLetter(string serial)
		{
			//function will return the drive letter of the drive based on the serial number.

			//ReturnValue: Full path (Rootdirectory)

			DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
			foreach (DriveInfo drive in drives) {
				//Only the current drives
				if (string.Compare(this.GetVolumeSerial(drive.RootDirectory.ToString()), serial, false) == 0) {
					//drive.Name can also be used but you have a chance of getting a different drive letter if the drive is mapped somewhere else..
					return drive.RootDirectory.FullName;
				}
			}
			throw new ArgumentException("Drive serial not found");
		}

		/// <summary>
		/// The serial of the volume mounted at the folder, as a decimal string like Windows gives
		/// it: Linux shows a FAT volume's serial as its UUID, e.g. "ABCD-1234" is 0xABCD1234. "0"
		/// when nothing with such a UUID is mounted there.
		/// </summary>
		private static string MountedVolumeSerial(string mountpoint)
		{
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("findmnt", "-n -o UUID --mountpoint \"" + mountpoint + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (System.Diagnostics.Process findmnt = System.Diagnostics.Process.Start(start))
			{
				string uuid = findmnt.StandardOutput.ReadToEnd().Trim().Replace("-", "");
				findmnt.WaitForExit();
				uint serial;
				return uint.TryParse(uuid, System.Globalization.NumberStyles.HexNumber, null, out serial) ? serial.ToString() : "0";
			}
		}

		private string GetLabel(string strDriveLetter)
		{
			// DriveInfo accepts the trimmed form such as "E:".
			DriveInfo device = new DriveInfo(strDriveLetter);

			return device.VolumeLabel;
		}
		#endregion

		#region "Properties"
		//You should not set the host to a MY COMPUTER path as this will take the drive letter this can cause serious problems..
		public string Hostname {
			get { return _hostname; }
			set { _hostname = value; }
		}

		public string Root {
			get { return _root; }
			set {
				// The root is handed to the local connection when Open runs, so it cannot change
				// while connected.
				if (this._connected) {
					throw new Exception("Cannot change root when connected");
				}
				this._root = value;
			}
		}
		//read only
		public string Domain {
			get { return _domain; }
		}

		public string Username {
			get { return _username; }
			set { _username = value; }
		}

		public string Password {
			get { return _password; }
			set { _password = value; }
		}

		public string CurrentDirectory {
			// Always ends with the separator, e.g. "\data" reads back as "\data\".
			get { return _currentDirectory + (_currentDirectory.EndsWith(_directorySeperator) ? "" : _directorySeperator); }
			set {
				// A value that does not start with the separator is rejected, so the stored
				// directory is always absolute.
				if (!value.StartsWith(this._directorySeperator))
					throw new ApplicationException("Directory should start with the directory separator '" + this._directorySeperator + "'");
				this._currentDirectory = value;
			}
		}

		public string DirectorySeperator {
			get { return this._directorySeperator; }
			set { this._directorySeperator = value; }
		}

		public bool Connected {
			get {
				// The flag is refreshed from the local connection only while it is true. Once
				// false, it stays false until Open succeeds.
				if (this._connected)
					this._connected = con.Connected;
				return this._connected;
			}
		}

		public string Displayname {
			get { return _displayname; }
		}

		public IConnection.ConnectionType Type {
			get { return IConnection.ConnectionType.Removable; }
		}

		public ConnectionInfo Info {
			// Hostname here is the serial, so a connection rebuilt from this info finds the drive
			// again on Open.
			get { return new ConnectionInfo(this.Hostname, this.DirectorySeperator, this.Username, this.Password, this.Root, this.Type, this.Displayname, 0, null, null, null); }
		}
		#endregion



		LocalConnection con;
		private string _hostname;
		private string _root;
		private string _domain;
		private string _username;
		//Each connection needs a username and password
		private string _password;
		//keep track of the current dir, changes will only be made on a 'need-to'-base
		private string _currentDirectory;
		//Directory separator '/' or '\' or '|'
		//Please set if you wish to use a diffrent directory separator
		private string _directorySeperator;

		//Has a connection been made with the host
		private bool _connected;
		//Display name: consists of hostname, port, display-label (user defined),...
		private string _displayname;
	}

}
