/*
 * Exposes a Windows Mobile device as an IConnection by driving the OpenNETCF RAPI desktop library
 * over an ActiveSync link. Every file operation maps a caller path into a device path the same
 * way: a path holding the separator is made absolute with AdjustDir, a bare name is joined to
 * CurrentDirectory, and Root is put in front. Open must succeed before any other call, because it
 * creates the RAPI object that every operation uses. The fs field holds the one transfer stream
 * that the stream-returning Upload or Download opens, and endUpload or endDownload disposes it.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{

public class MobileConnection : IConnection
{
	private System.IO.Stream fs;
	private OpenNETCF.Desktop.Communication.RAPI myrapi;

	private System.TimeSpan _timediff;
	private string _hostname;
	private string _root;
	private string _username;
	private string _password;
	private string _currentDirectory;
	private string _directorySeperator;
	private string _lastDirectory;
	
	public MobileConnection(ConnectionInfo info)
	{
		_hostname = info.Hostname;
		_root = info.Root;
		_username = info.Username;
		_password = info.Password;
		_directorySeperator = info.DirectorySeperator;
		_currentDirectory = info.DirectorySeperator;
		_lastDirectory = "";
	}

	/// <summary>
	/// Creates the RAPI object, retrying once after a forced garbage collection if the first
	/// attempt throws. If the retry also fails, myrapi is left null, and Open reports that as the
	/// ActiveSync host error.
	/// </summary>
	private void Initialise()
	{
		try
		{
			myrapi = new OpenNETCF.Desktop.Communication.RAPI();
		}
		catch (Exception ex)
		{
			System.GC.Collect();
			try
			{
				myrapi = new OpenNETCF.Desktop.Communication.RAPI();
			}
			catch (Exception ex1)
			{
				myrapi = null;
			}
		}
	}


	/// <summary>
	/// Connects, fills an empty Hostname from the device's Ident\Name registry value, and makes
	/// sure the Root directory exists on the device. Any failure throws ConnectionException rather
	/// than returning false.
	/// </summary>
	public bool Open()
	{
		Initialise();
		if (myrapi is null)
		{
			throw new ConnectionException("Host error, Mobile connection requires Microsoft ActiveSync", ConnectionException.errortype.Host);
		}
		if ((myrapi.DevicePresent == false))
		{
			throw new ConnectionException("Host error", ConnectionException.errortype.Host);
		}
		myrapi.Connect(true, 5);
		if ((myrapi.Connected == false))
		{
			throw new ConnectionException("Connection timeout error", ConnectionException.errortype.Timeout);
		}
		OpenNETCF.Desktop.Communication.CERegistryKey ident = OpenNETCF.Desktop.Communication.CERegistry.LocalMachine.OpenSubKey("Ident");
		string hostname = ident.GetValue("Name").ToString();
		if (string.IsNullOrEmpty(Hostname))
		{
			Hostname = hostname;
		}

		string dir = Root;

		OpenNETCF.Desktop.Communication.FileList fl = myrapi.EnumFiles(dir);
		// A null listing with an empty Root is accepted as is; only a non-empty Root is created
		// and then listed again to confirm it exists.
		if ((fl is null & !string.IsNullOrEmpty(dir)))
		{
			if (CreatePath(Root))
			{
				fl = myrapi.EnumFiles(dir);
				if (fl is null)
				{
					throw new ConnectionException("Host error", ConnectionException.errortype.Host);
				}
			}
			else
			{
				throw new ConnectionException("Host error", ConnectionException.errortype.Host);
			}
		}
		return true;
	}

	/// <summary>
	/// Walks the path one level at a time and creates each missing level. For "\a\b", Split gives
	/// ["", "a", "b"]; starting at index 1 skips the empty leading piece, so "\a" and then "\a\b"
	/// are checked. It returns false at the first level that cannot be created.
	/// </summary>
	private bool CreatePath(string path)
	{
		string[] paths = path.Split(Conversions.ToChar(DirectorySeperator));
		string fp = DirectorySeperator;
		for (int cnt = 1; cnt < paths.Length; cnt++)
		{
			string np = fp + paths[cnt];
			OpenNETCF.Desktop.Communication.FileList fl = myrapi.EnumFiles(np);
			if ((fl is null))
			{
				// create
				try
				{
					myrapi.CreateDeviceDirectory(np);
				}
				catch (Exception ex)
				{
					return false;
				}
			}
			fp += paths[cnt] + DirectorySeperator;
		}
		return true;
	}

	/// <summary>
	/// Can be called more than once: after the first call myrapi is null and the method just
	/// returns true.
	/// </summary>
	public bool Close()
	{
		if ((myrapi is null))
		{
			return true;
		}
		myrapi.Disconnect();
		myrapi.Dispose();
		myrapi = null;
		return true;
	}

	/// <summary>
	/// Lists the directory with a "*" wildcard and keeps entries by the 16 attribute bit, which
	/// MobileFileInfo also treats as the directory flag. With no listing, an empty list is
	/// returned.
	/// </summary>
	public List<string> ListDirectory(string directory = "", IConnection.ResultType resulttype = IConnection.ResultType.FilesAndFolders)
	{
		OpenNETCF.Desktop.Communication.FileList fl = myrapi.EnumFiles(GetDirectory(directory) + "*");
		List<string> lst = new List<string>();
		if ((fl != null))
		{
			foreach (OpenNETCF.Desktop.Communication.FileInformation fi in fl)
			{
				if (((fi.FileAttributes & 16) == 0 & (resulttype == IConnection.ResultType.FilesAndFolders | resulttype == IConnection.ResultType.FilesOnly)))
				{
					lst.Add(fi.FileName);
				}
				else if (((fi.FileAttributes & 16) != 0 & (resulttype == IConnection.ResultType.FilesAndFolders | resulttype == IConnection.ResultType.FolderOnly)))
				{
					lst.Add(fi.FileName);
				}
			}
		}
		return lst;
	}

	/// <summary>
	/// Returns an empty DirectoryList when the device gives no listing, so callers cannot tell a
	/// missing directory from an empty one.
	/// </summary>
	public DirectoryList ListDirectoryDetail(string directory = "")
	{
		string dir = GetDirectory(directory);
		if ((dir != DirectorySeperator))
		{
			dir = dir.TrimEnd(Conversions.ToChar(DirectorySeperator));
		}
		OpenNETCF.Desktop.Communication.FileList fl = myrapi.EnumFiles(GetDirectory(directory) + "*");
		if ((fl is null))
		{
			return new DirectoryList();
		}
		return MobileDirectoryList(GetDirectory(directory), fl);
	}

	/// <summary>
	/// Makes two calls: the directory path without its trailing separator returns the directory's
	/// own entry, and the path plus "*" returns its children.
	/// </summary>
	public DirectoryInformation DirectoryDetail(string directory = "")
	{
		string dir = GetDirectory(directory);
		if ((dir != DirectorySeperator))
		{
			dir = dir.TrimEnd(Conversions.ToChar(DirectorySeperator));
		}
		OpenNETCF.Desktop.Communication.FileList fl = myrapi.EnumFiles(dir);
		OpenNETCF.Desktop.Communication.FileList fls = myrapi.EnumFiles(GetDirectory(directory) + "*");
		IConnection conn = this;
		if ((fl is null))
		{
			return new DirectoryInformation(new FileInformation(RelativePath(GetDirectory(directory)), FileInformation.DirectoryEntryTypes.Directory, 0, new DateTime(), false, new System.IO.FileAttributes(), ref conn));
		}
		// Only a single match is taken as the directory itself; otherwise a placeholder with zero
		// size and a default date is returned.
		if ((fl.Count == 1))
		{
			return MobileDirectoryInfo(fl[0], GetDirectory(directory), fls);
		}
		return new DirectoryInformation(new FileInformation(RelativePath(GetDirectory(directory)), FileInformation.DirectoryEntryTypes.Directory, 0, new DateTime(), false, new System.IO.FileAttributes(), ref conn));
	}

	/// <summary>
	/// Accepts either a bare name plus a directory or a full path in file. For "\a\b.txt" with no
	/// directory, ls is 2, so directory becomes "\a\" and file becomes "b.txt". Giving both a path
	/// in file and a directory throws ArgumentException.
	/// </summary>
	public FileInformation FileDetail(string file, string directory = "")
	{
		if ((file.Contains(DirectorySeperator) & directory == ""))
		{
			file = file.TrimEnd(Conversions.ToChar(DirectorySeperator));
			int ls = file.LastIndexOf(DirectorySeperator);
			if (ls >= 0)
				directory = file.Substring(0, ls + 1);
			else
				directory = "";
			if ((ls >= 0 & ls < (file.Length - 1)))
				file = file.Substring(ls + 1);
		}
		else if ((file.Contains(DirectorySeperator) & !(directory == "")))
		{
			throw new ArgumentException("File cannot specify a directory if a directory has been given");
		}

		file = file.TrimEnd(Conversions.ToChar(DirectorySeperator));

		IConnection conn = this;
		OpenNETCF.Desktop.Communication.FileList fl = myrapi.EnumFiles(GetDirectory(directory) + file);
		if ((fl != null))
		{
			// Any count other than one, like a null listing below, gives a synthesized entry. It
			// is typed by whether the name has a dot, has zero size and a default date, and passes
			// false where MobileFileInfo passes true.
			if ((fl.Count == 1))
			{
				return MobileFileInfo(GetDirectory(directory), fl[0]);
			}
			else
			{
				FileInformation.DirectoryEntryTypes det;
				if (file.Contains("."))
					det = FileInformation.DirectoryEntryTypes.File;
				else
					det = FileInformation.DirectoryEntryTypes.Directory;
				return new FileInformation(RelativePath(GetDirectory(directory)), file, det, 0, new DateTime(), false, new System.IO.FileAttributes(), ref conn);
			}
		}

		FileInformation.DirectoryEntryTypes det2;
		if (file.Contains("."))
			det2 = FileInformation.DirectoryEntryTypes.File;
		else
			det2 = FileInformation.DirectoryEntryTypes.Directory;
		return new FileInformation(RelativePath(GetDirectory(directory)), file, det2, 0, new DateTime(), false, new System.IO.FileAttributes(), ref conn);
	}

	/// <summary>
	/// Writes the caller's stream to the device. A blank target reuses the source file name in
	/// CurrentDirectory. Copy errors become a false result.
	/// </summary>
	public bool Upload(FileInformation sourceFile, ref System.IO.Stream sourceStream, string targetFilename)
	{
		if ((sourceFile.Exists == false))
		{
			return false;
		}
		string tr;
		if ((targetFilename.Trim() == ""))
		{
			tr = CurrentDirectory + sourceFile.Filename;
		}
		else if (targetFilename.Contains(DirectorySeperator))
		{
			tr = AdjustDir(targetFilename);
		}
		else
		{
			tr = CurrentDirectory + targetFilename;
		}
		string target = Root + tr;
		try
		{
			myrapi.CopyFileToDevice(sourceStream, target, true);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Opens a device-side write stream, keeps it in fs, and returns it. The caller writes to it
	/// and then calls endUpload. A failure is reported as FileNotFoundException with the path
	/// relative to Root.
	/// </summary>
	public System.IO.Stream Upload(FileInformation sourceFile, string targetFilename)
	{
		string tr;
		if ((targetFilename.Trim() == ""))
		{
			tr = CurrentDirectory + sourceFile.Filename;
		}
		else if (targetFilename.Contains(DirectorySeperator))
		{
			tr = AdjustDir(targetFilename);
		}
		else
		{
			tr = CurrentDirectory + targetFilename;
		}
		string target = Root + tr;
		try
		{
			fs = myrapi.CopyFileToDevice(target, true);
			return fs;
		}
		catch (Exception ex)
		{
			throw new System.IO.FileNotFoundException("File not found", tr);
		}
	}

	/// <summary>
	/// Disposes the shared transfer stream. It does nothing when no stream is open.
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
	/// The cast happens inside the try, so a target stream that is not a FileStream gives false,
	/// just like a failed copy.
	/// </summary>
	public bool Download(FileInformation sourceFile, ref System.IO.Stream targetStream)
	{
		if ((sourceFile.FullName.Trim() == ""))
			throw new ArgumentException("File not specified");
		string sr;
		if (sourceFile.FullName.Contains(DirectorySeperator))
		{
			sr = AdjustDir(sourceFile.FullName);
		}
		else
		{
			sr = CurrentDirectory + sourceFile.FullName;
		}
		string source = Root + sr;
		try
		{
			myrapi.CopyFileFromDevice((System.IO.FileStream)targetStream, source, true);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks Exists before opening the read stream. The stream is kept in fs until endDownload
	/// disposes it.
	/// </summary>
	public System.IO.Stream Download(FileInformation sourceFile)
	{
		if ((sourceFile.Exists == false))
			throw new System.IO.FileNotFoundException("File not found", sourceFile.FullName);
		if ((sourceFile.FullName.Trim() == ""))
			throw new ArgumentException("File not specified");
		string sr;
		if (sourceFile.FullName.Contains(DirectorySeperator))
		{
			sr = AdjustDir(sourceFile.FullName);
		}
		else
		{
			sr = CurrentDirectory + sourceFile.FullName;
		}
		string source = Root + sr;
		try
		{
			fs = myrapi.CopyFileFromDevice(source, true);
			return fs;
		}
		catch (Exception ex)
		{
			throw new System.IO.FileNotFoundException("File not found", sr);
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

	public bool Delete(string filename)
	{
		string target = Root + GetFullPath(filename);
		try
		{
			myrapi.DeleteDeviceFile(target);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	public bool FileExists(string filename)
	{
		string target = Root + GetFullPath(filename);
		try
		{
			return myrapi.DeviceFileExists(target);
		}
		catch (Exception ex)
		{
			return false;
		}
	}

	/// <summary>
	/// Uses the same existence call as FileExists, so a directory path is checked the same way a
	/// file path is.
	/// </summary>
	public bool DirectoryExists(string filename)
	{
		string target = Root + GetFullPath(filename);
		try
		{
			return myrapi.DeviceFileExists(target);
		}
		catch (Exception ex)
		{
			return false;
		}
	}

	/// <summary>
	/// Unlike FileExists, a failure here throws, and the exception carries the path relative to
	/// Root.
	/// </summary>
	public long GetFileSize(string filename)
	{
		string target;
		if (filename.Contains(DirectorySeperator))
		{
			target = AdjustDir(filename);
		}
		else
		{
			target = CurrentDirectory + filename;
		}
		string tr = Root + target;
		try
		{
			return myrapi.GetDeviceFileSize(tr);
		}
		catch (Exception ex)
		{
			throw new System.IO.FileNotFoundException("File not found", target);
		}
	}

	/// <summary>
	/// The existence, sameness and collision checks run on paths relative to Root and throw; only a
	/// failed move on the device returns false.
	/// </summary>
	public bool Rename(string sourceFilename, string newName)
	{
		string source = GetFullPath(sourceFilename);
		if (!FileExists(source))
			throw new System.IO.FileNotFoundException("File not found", source);
		string target = GetFullPath(newName);
		if ((target == source))
			throw new ArgumentException("Source and target are the same");
		if (FileExists(target))
			throw new ArgumentException("Target file " + target + " already exists");
		string s = Root + source;
		string n = Root + target;
		try
		{
			myrapi.MoveDeviceFile(s, n);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	public bool RenameDirectory(string sourceFilename, string newName)
	{
		string source = GetFullPath(sourceFilename);
		if (!DirectoryExists(source))
			throw new System.IO.FileNotFoundException("File not found", source);
		string target = GetFullPath(newName);
		if ((target == source))
			throw new ArgumentException("Source and target are the same");
		if (DirectoryExists(target))
			throw new ArgumentException("Target file " + target + " already exists");
		string s = Root + source;
		string n = Root + target;
		try
		{
			myrapi.MoveDeviceFile(s, n);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	public bool CreateDirectory(string dirpath)
	{
		string tr = Root + AdjustDir(dirpath);
		try
		{
			myrapi.CreateDeviceDirectory(tr);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true without removing anything when FileExists does not find the path, so deleting
	/// an absent directory counts as success.
	/// </summary>
	public bool DeleteDirectory(string dirpath)
	{
		string tr = Root + AdjustDir(dirpath);
		if (!FileExists(dirpath))
		{
			return true;
		}
		try
		{
			myrapi.RemoveDeviceDirectory(tr);
		}
		catch (Exception ex)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Measures how far the host clock is ahead of the device clock. It writes a one-byte temporary
	/// file under Root, reads the file's time back through FileDetail, and subtracts that time from
	/// the host time taken right after the write. The result is cached; a stored value of zero
	/// ticks is treated as not yet measured.
	/// </summary>
	public TimeSpan TimeDiff()
	{
		if ((_timediff.Ticks == 0))
		{
			// due to the way we get FileInfo from a file, we need to create the file and look at the creation date
			string r = GetRandomString(10) + ".tmp";
			// Picks new random names until one is not already in use, so an existing file is never
			// overwritten and then deleted.
			while (FileExists(DirectorySeperator + r))
				r = GetRandomString(10) + ".tmp";
			string rr = Root + DirectorySeperator + r;
			System.IO.Stream tfs = myrapi.CopyFileToDevice(rr, true);
			byte[] b = new byte[2] { 255, new byte() };
			tfs.Write(b, 0,1);
			tfs.Close();
			DateTime ct = DateAndTime.Now;
			FileInformation fi = FileDetail(r, DirectorySeperator);
			DateTime ft = fi.FileDateTime;
			Delete(DirectorySeperator + r);
			_timediff = ct.Subtract(ft);
		}
		return _timediff;
	}

	/// <summary>
	/// Splits a full path the same way FileDetail does. A bare name resolves against Root plus
	/// CurrentDirectory through GetDirectory. Only the last-modified time is set, and errors return
	/// false.
	/// </summary>
	public bool SetTime(string file, DateTime newtime)
	{
		string fullPath = "";
		if (file.Contains(DirectorySeperator))
		{
			file = file.TrimEnd(Conversions.ToChar(DirectorySeperator));
			int ls = file.LastIndexOf(DirectorySeperator);
			if (ls >= 0)
				fullPath = file.Substring(0, ls + 1);
			else
				fullPath = "";
			if ((ls >= 0 & ls < (file.Length - 1)))
				file = file.Substring(ls + 1);
		}
		file = file.TrimEnd(Conversions.ToChar(DirectorySeperator));

		string source = GetDirectory(fullPath) + file;

		try
		{
			myrapi.SetDeviceFileTime(source, OpenNETCF.Desktop.Communication.RAPI.RAPIFileTime.LastModifiedTime, newtime);
			return true;
		}
		catch (Exception ex)
		{
			return false;
		}
	}

	public string GetRandomString(int NumberOfChars)
	{
		if (NumberOfChars <= 1)
		{
			return "";
		}
		string rs = "";
		Random r = new Random();
		string v = "abcdefghijklmnopqrstuvwxyz" + "0123456789";
		char[] ch = v.ToCharArray();
		for (int cnt = 0, loopTo = NumberOfChars; cnt <= loopTo; cnt++)
		{
			int n = r.Next(0, ch.Length - 2);
			rs += Conversions.ToString(ch[n]);
		}
		return rs;
	}

	/// <summary>
	/// Gives a path relative to Root: a path with a separator is made absolute, and a bare name is
	/// placed in CurrentDirectory.
	/// </summary>
	private string GetFullPath(string file)
	{
		if (file.Contains(DirectorySeperator))
		{
			return AdjustDir(file);
		}

		return CurrentDirectory + file;
	}

	/// <summary>
	/// Adds a leading separator only when it is missing, so "a\b" becomes "\a\b" and "\a\b" stays
	/// unchanged.
	/// </summary>
	private string AdjustDir(string path)
	{
		return Conversions.ToString(Interaction.IIf(path.StartsWith(DirectorySeperator), "", DirectorySeperator)) + path ;
	}

	/// <summary>
	/// Builds the device path Root plus the directory, ending with a separator. An empty argument
	/// means CurrentDirectory, and anything else must start with the separator. For Root "\data"
	/// and CurrentDirectory "\sync\" the result is "\data\sync\". As a side effect, it records the
	/// directory relative to Root in LastDirectory.
	/// </summary>
	private string GetDirectory(string directory = "")
	{
		string path;
		if ((directory == ""))
		{
			path = Root + CurrentDirectory;
			LastDirectory = CurrentDirectory;
		}
		else
		{
			if ((directory.StartsWith(_directorySeperator) == false))
			{
				throw new System.ApplicationException("Directory should start with " + _directorySeperator);
			}
			path = Root + directory;
			LastDirectory = directory;
		}

		return path + Conversions.ToString(Interaction.IIf(path.EndsWith(DirectorySeperator), "", DirectorySeperator));
	}

	/// <summary>
	/// Turns a device path back into one relative to Root, always starting with the separator. A
	/// path that does not begin with Root is only given the leading separator.
	/// </summary>
	private string RelativePath(string directory)
	{
		if (directory.StartsWith(Root))
		{
			return AdjustDir(directory.Substring(Root.Length));
		}
		else
		{
			return AdjustDir(directory);
		}
	}
	/// <summary>
	/// Builds the directory's own entry from its single match, then adds one entry for each child
	/// from the wildcard listing.
	/// </summary>
	private DirectoryInformation MobileDirectoryInfo(OpenNETCF.Desktop.Communication.FileInformation dir, string path, OpenNETCF.Desktop.Communication.FileList children)
	{
		DirectoryInformation di = new DirectoryInformation(MobileFileInfo(path, dir));
		if ((children != null))
		{
			foreach (OpenNETCF.Desktop.Communication.FileInformation fi in children)
			{
				di.Add(MobileFileInfo(path, fi));
			}
		}
		return di;
	}
	private DirectoryList MobileDirectoryList(string path, OpenNETCF.Desktop.Communication.FileList children)
	{
		DirectoryList dl = new DirectoryList();
		if ((children != null))
		{
			foreach (OpenNETCF.Desktop.Communication.FileInformation fi in children)
			{
				dl.Add(MobileFileInfo(path, fi));
			}
		}
		return dl;
	}

	/// <summary>
	/// Maps a RAPI entry to FileInformation, using the 16 attribute bit to choose between directory
	/// and file. The path given is made relative to Root before it is stored.
	/// </summary>
	private FileInformation MobileFileInfo(string path, OpenNETCF.Desktop.Communication.FileInformation file)
	{
		FileInformation.DirectoryEntryTypes det;
		if ((file.FileAttributes & 16) != 0)
		{
			det = FileInformation.DirectoryEntryTypes.Directory;
		}
		else
		{
			det = FileInformation.DirectoryEntryTypes.File;
		}
		IConnection conn = this;
		return new FileInformation(RelativePath(path), file.FileName, det, file.FileSize, file.LastWriteTime, true, (System.IO.FileAttributes)file.FileAttributes, ref conn);
	}

	// hostname is the last computername that has been connected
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

	// root directory is the base directory where files loaded / received is located
	public string Root
	{
		get
		{
			return _root;
		}
		// Refused while connected, because Open has already checked or created the old Root on the
		// device.
		set
		{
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
	/// The getter always ends the value with the separator, so callers can append a file name
	/// directly. The setter rejects values that do not start with the separator.
	/// </summary>
	public string CurrentDirectory
	{
		get
		{
			return _currentDirectory + Conversions.ToString(Interaction.IIf(_currentDirectory.EndsWith(DirectorySeperator), "", DirectorySeperator));
		}
		set
		{
			if (value.StartsWith(DirectorySeperator) == false)
			{
				throw new System.ApplicationException("Directory should start with the directory separator '" + DirectorySeperator + "'");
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

	// check connectivity
	public bool Connected
	{
		// Reports false before Open and after Close, because myrapi is null then.
		get
		{
			if (myrapi is null)
			{
				return false;
			}
			else
			{
				return myrapi.Connected;
			}
		}
	}


	// remembering the last directory relative to the root
	private string LastDirectory
	{
		get
		{
			return _lastDirectory;
		}
		// Stores the value with a trailing separator added when it is missing.
		set
		{
			_lastDirectory = value + Conversions.ToString(Interaction.IIf(value.EndsWith(_directorySeperator), "", _directorySeperator));
		}
	}

	// a name/label for a connection, used for displaying the connection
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
			return IConnection.ConnectionType.Mobile;
		}
	}

	/// <summary>
	/// Builds a new ConnectionInfo from the current property values on every read, so later changes
	/// to Hostname or Root show up in it.
	/// </summary>
	public ConnectionInfo Info
	{
		get
		{
			return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, 0, null, null, null);
		}
	}
}

} // Namespace
