using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;
using System.Text.RegularExpressions;
using System.IO;

namespace FTPSession
{
/// <summary>
/// Client for one FTP control connection. Each command replaces LastResponse, which callers read
/// for the reply code.
/// </summary>
public class ControlChannel
{
	private string _host;
	private int _port;
	private string _username;
	private string _password;
	private System.Net.Sockets.TcpClient _connection;

	private FtpDataStream _dataStream;

	/// <summary>
	/// Greedy: captures everything between the first "(" and the last ")" of the reply.
	/// </summary>
	private static Regex m_regularExpression = new Regex("(\\()(.*)(\\))");
	private static Regex m_pwdExpression = new Regex("(\")(.*)(\")");

	private TransferMode _currentTransferMode;
	private FtpResponse _lastResponse;

	//Construction
	public ControlChannel(string host, int port, string username, string password)
	{
		_host = host;
		_port = port;
		_username = username;
		_password = password;
		_connection = new System.Net.Sockets.TcpClient();
		_currentTransferMode = TransferMode.Unknown;
	}

	//Last FTP Response
	public FtpResponse LastResponse {
		get { return _lastResponse; }
	}

	public bool Connected{
		get {
			// TcpClient.Connected reflects the last socket operation, so it can stay true after
			// the server has dropped the connection.
			return _connection.Connected;
			}
	}

	//Open control connecton
	public void Connect()
	{
		_connection.Connect(_host, _port);
		try {
			// The 220 greeting must be read before the first command, or every later reply would
			// be read one behind. On failure the client is closed, and a closed TcpClient cannot
			// connect again.
			_lastResponse = new FtpResponse(_connection.GetStream());
			if (_lastResponse.Code != 220)
				throw new FTPException("Ftp service unavailable.", _lastResponse);
		} catch (Exception ex) {
			Close();
			throw;
		}
	}

	//Close control connection
	public void Close()
	{
		_connection.Close();
	}

	#region "Execute ftp commands"

	//Excute any ftp command on control connection, and store reply into LastReply
	public void FtpCommand(string cmd)
	{
		// FTP commands end in CRLF. Encoding.Default is the machine's ANSI code page, so non-ASCII
		// names depend on the local system.
		byte[] cmdBytes = System.Text.Encoding.Default.GetBytes(cmd + "\r" + "\n");
		System.IO.Stream serverStream = _connection.GetStream();
		// Holding the lock from the write until the reply is read keeps concurrent callers from
		// taking each other's replies; BeginDataTransfer and EndDataTransfer share this lock.
		lock (this) {
			serverStream.Write(cmdBytes, 0, cmdBytes.Length);
			_lastResponse = new FtpResponse(serverStream);
		}
	}

	/// <summary>
	/// Reads a reply without sending a command, for replies the server sends on its own, such as
	/// the completion reply after a data transfer.
	/// </summary>
	public void RefreshResponse()
	{
		lock (this) {
			_lastResponse = new FtpResponse(_connection.GetStream());
		}
	}

	//Login to server
	public void Login()
	{
		FtpCommand("USER " + _username);
		// 331 asks for a password; when the server answers USER with 230, PASS is skipped.
		if (_lastResponse.Code == 331)
			FtpCommand("PASS " + _password);
		if (_lastResponse.Code != 230)
			throw new FTPException("Failed to login.", _lastResponse);
	}

	//Change time of the selected file/directory
	public void MDTM(string name, DateTime time)
	{
		// Fourteen digits: year, month, day, hour, minute and second in 24-hour form. The value is
		// sent as given, with no conversion to UTC.
		string strTime = time.ToString("yyyyMMddHHmmss");
		FtpCommand("MDTM " + strTime + " " + name);
		// Servers that set a time with MDTM answer 350 or 213; the others take MFMT.
		if (_lastResponse.Code != 350 && _lastResponse.Code != 213)
			FtpCommand("MFMT " + strTime + " " + name);
		if (_lastResponse.Code != 350 && _lastResponse.Code != 213)
			throw new FTPException("Change time failed", _lastResponse);
	}

	//Get time of the selected file/directory
	public DateTime MDTM(string name)
	{
		FtpCommand("MDTM " + name);
		if (_lastResponse.Code != 213)
			throw new FTPException("Get time failed", _lastResponse);

		try {
			int year;
			int month;
			int day;
			int hour;
			int minute;
			int second;

			// Assumes Message starts with the three-digit code. Digits past the fourteenth, such
			// as fractional seconds, are ignored, and any parse or range error becomes
			// FTPException.
			string time = _lastResponse.Message.Substring(3).Trim();
			year = int.Parse(time.Substring(0, 4));
			month = int.Parse(time.Substring(4, 2));
			day = int.Parse(time.Substring(6, 2));
			hour = int.Parse(time.Substring(8, 2));
			minute = int.Parse(time.Substring(10, 2));
			second = int.Parse(time.Substring(12, 2));

			DateTime retTime = new DateTime(year, month, day, hour, minute, second);
			return retTime;
		} catch (Exception ex) {
			throw new FTPException("Get time failed", _lastResponse);
		}
	}

	//REST Issues a REST FTP Command
	public void REST(long offset)
	{
		// The next STOR or RETR starts at this offset.
		FtpCommand("REST " + Conversions.ToString(offset));
		if (_lastResponse.Code != 350)
			throw new FTPException("Resume not supported", _lastResponse);
	}

	//Store a file on the server
	public void STOR(string name)
	{
		// PASV must precede STOR, so the passive data stream has to be open before this call.
		Type(TransferMode.Binary);
		FtpCommand("STOR " + name);
            // 350 - File action pending. Requested file action ok, but waiting for destination name.
            // 125 - Data connection already open; Transfer starting.
            // 150 - File status okay; about to open data connection.
		if (_lastResponse.Code != 125 && _lastResponse.Code != 150)
			throw new FTPException("Failed to send file " + name, _lastResponse);
	}

	//Retrieve a file from the ftp server
	public void RETR(string name)
	{
		Type(TransferMode.Binary);
		FtpCommand("RETR " + name);
		if (_lastResponse.Code != 125 && _lastResponse.Code != 150)
			throw new FTPException("Failed to retrive file " + name, _lastResponse);
	}

	//Create directory on the server
	public void MKDIR(string fileName)
	{
		FtpCommand("MKD " + fileName);
		if (_lastResponse.Code != 257)
			throw new FTPException("Failed to create directory " + fileName, _lastResponse);
	}

	//Delete file from the server
	public void DELE(string fileName)
	{
		FtpCommand("DELE " + fileName);
		if (_lastResponse.Code != 250)
			throw new FTPException("Failed to delete file " + fileName, _lastResponse);
	}

	//Delete empty directory from the server
	public void RMD(string dirName)
	{
		FtpCommand("RMD " + dirName);
		if (_lastResponse.Code != 250)
			throw new FTPException("Failed to subdirectory " + dirName, _lastResponse);
	}

	//PWD Issues PWD Command
	public string PWD()
	{
		FtpCommand("PWD");
		if (_lastResponse.Code != 257)
			throw new FTPException("Cannot print (get) current directory.", _lastResponse);

		Match m = m_pwdExpression.Match(_lastResponse.Message);
		// Text between the first and last double quote; an empty string when the reply has none.
		return m.Groups[2].Value;
	}

	//Get the file size
	public long SIZE(string fileName)
	{
		FtpCommand("SIZE " + fileName);
		if (_lastResponse.Code != 213)
			throw new FTPException("Failed to get file size " + fileName, _lastResponse);

		string strSize = _lastResponse.Message.Substring(3);

		// The remainder keeps its leading space, which long.Parse accepts by default, so "213
		// 1024" gives 1024.
		return long.Parse(strSize);
	}

	//CDUP Issues CDUP Command
	public void CDUP()
	{
		FtpCommand("CDUP");
		if (_lastResponse.Code != 250)
			throw new FTPException("Cannot move to parent directory (CDUP).", _lastResponse);
	}

		//CD Issues CWD Command
	public void CWD(string path)
	{
		// A path like "a\b" is sent as "a/b/".
		path = path.Replace("\\", "/");
		if (!path.EndsWith("/")) {
			path += "/";
		}
		FtpCommand("CWD " + path);
		if (_lastResponse.Code != 250)
			throw new FTPException("Cannot change directory to " + path + ".", _lastResponse);
	}

	//QUIT Issues QUIT Command
	public void Quit()
	{
		FtpCommand("QUIT");
 		//server closes the control connection
	}

	//TYPE Issues TYPE FTP Command, user transfer mode cache
	public void Type(TransferMode mode)
	{
		// Unknown sends nothing and leaves the cache as it was.
		if (mode == TransferMode.Unknown)
			return;

		// TYPE is sent only when the cached mode differs. The reply is not checked and the cache
		// is set regardless, and a TYPE sent directly through FtpCommand bypasses the cache.
		if (mode == TransferMode.Ascii && _currentTransferMode != TransferMode.Ascii) {
			FtpCommand("TYPE A");
		} else if (mode == TransferMode.Binary && _currentTransferMode != TransferMode.Binary) {
			FtpCommand("TYPE I");
		}

		_currentTransferMode = mode;
	}

	//Rename a file on the server
	public void Rename(string newName, string oldName)
	{
		FtpCommand("RNFR " + oldName);
		if (LastResponse.Code != 350)
			throw new FTPException("Failed to rename file from " + oldName + " to " + newName, _lastResponse);

		FtpCommand("RNTO " + newName);
            // 350 - File action pending. Requested file action ok, but waiting for destination name.
            // 250 - Requested file action okay, completed.
		if (LastResponse.Code != 250)
			throw new FTPException("Failed to rename file from " + oldName + " to " + newName, _lastResponse);
	}


	/// <summary>
	/// Returns the raw listing lines unparsed. An empty path lists the current directory.
	/// IOException and SocketException are wrapped in FTPException.
	/// </summary>
	public List<string> List(string path = "")
	{
		try {
			Type(TransferMode.Ascii);

			// PASV must precede the transfer command, so the data connection is opened before LIST
			// is sent.
			FtpDataStream dstream = GetPassiveDataStream();

			List<string> listing = new List<string>();

			if (path == "")
				FtpCommand("LIST");
			else
				FtpCommand("LIST " + path);

			// 425 And Cannot open data connection
			// 250 Requested file action okay, competed.
			// 125 Data connected already; Transfer starting
			// 150 File opening
			if (_lastResponse.Code != 125 && _lastResponse.Code != 150)
				throw new FTPException("Error when listing server directory.", _lastResponse);


			System.IO.StreamReader reader = new System.IO.StreamReader(dstream, System.Text.Encoding.Default);
			string line = null;

			while (((line = reader.ReadLine()) != null)) {
				listing.Add(line);
			}

			reader.Close();

			// 226 Closing data connection
			// 250 Requested file action okay, completed
			if (_lastResponse.Code != 226)
				throw new FTPException("Error when listing server directory.", _lastResponse);

			return listing;
		} catch (System.IO.IOException ex) {
			throw new FTPException("Error when listing server directory.", ex);
		} catch (System.Net.Sockets.SocketException ex) {
			throw new FTPException("Error when listing server directory.", ex);
		}
	}

	public string MLST(string path = "")
	{
		try {
			if (path == "")
				FtpCommand("MLST");
			else
				FtpCommand("MLST " + path);

			// MLST answers on the control connection, with no data connection:
			// 250 - Requested file action okay, completed; the facts line stands between the
			//       reply's first and last line, after a space
			// 550 - Requested action not taken; FTP operation failed
			if (_lastResponse.Code != 250)
				throw new FTPException("Error when listing server directory.", _lastResponse);

			string[] lines = _lastResponse.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			string value = null;

			// One line is expected here: a second line throws, and no lines at all returns null.
			for (int i = 1; i < lines.Length - 1; i++) {
				if (value == null) {
					value = lines[i].TrimStart(' ');
				} else {
					throw new FTPException("Unexpected responce", _lastResponse);
				}
			}

			return value;
		} catch (System.IO.IOException ex) {
			throw new FTPException("Error when listing server directory.", ex);
		} catch (System.Net.Sockets.SocketException ex) {
			throw new FTPException("Error when listing server directory.", ex);
		}
	}

	public List<string> MLSD(string path = "")
	{
		try{
		Type(TransferMode.Ascii);

		FtpDataStream dstream = GetPassiveDataStream();

		List<string> listing = new List<string>();

		if (path == "")
			FtpCommand("MLSD");
		else
			FtpCommand("MLSD " + path);

            // 425 - Unable to install data connection
            // 250 - Requested file action okay, completed
            // 550 - Requested action not taken; FTP operation failed 
            // 125 - Data connected already; Transfer starting
            // 150 - File opening; Just about to transfer
		if (_lastResponse.Code != 125 && _lastResponse.Code != 150)
			throw new FTPException("Error when listing server directory.", _lastResponse);

		System.IO.StreamReader reader = new System.IO.StreamReader(dstream, System.Text.Encoding.Default);
		string line = null;

		while (((line = reader.ReadLine()) != null)) {
			listing.Add(line);
		}

		reader.Close();

            // 226 Closing data connection
            // 250 Requested file action okay, completed
            // 550 - Requested action not taken; FTP operation failed 
		if (_lastResponse.Code != 226)
			throw new FTPException("Error when listing server directory.", _lastResponse);

		return listing;
		} catch (System.IO.IOException ex) {
			throw new FTPException("Error when listing server directory.", ex);
		} catch (System.Net.Sockets.SocketException ex) {
			throw new FTPException("Error when listing server directory.", ex);
		}
	}
		#endregion
	public FtpDataStream GetPassiveDataStream()
	{
		return GetPassiveDataStream(TransferDirection.Download);
	}
	public FtpDataStream GetPassiveDataStream(TransferDirection direction)
	{
		System.Net.Sockets.TcpClient dataConnection = new System.Net.Sockets.TcpClient();

		try {
			// The data socket goes to the control host; only the port is taken from the PASV
			// reply, and its address is ignored.
			dataConnection.Connect(_host, GetPassivePort());

			if (direction == TransferDirection.Download) {
				return new FtpInputDataStream(this, dataConnection);
			} else {
				return new FtpOutputDataStream(this, dataConnection);
			}
		} catch (System.IO.IOException ex) {
			throw new FTPException("Failed to open data connecton.", ex);
		} catch (System.Net.Sockets.SocketException ex) {
			throw new FTPException("Failed to open data connecton.", ex);
		}
	}

	private int GetPassivePort()
	{
		FtpCommand("PASV");
		if (_lastResponse.Code == 227) {
			string s = m_regularExpression.Match(_lastResponse.Message).Groups[2].Value;
			string[] vals = s.Split(',');
			// The PASV reply holds six numbers h1,h2,h3,h4,p1,p2, and the port is p1*256+p2, so a
			// reply ending 19,137 gives 5001. A reply with fewer than six numbers raises
			// IndexOutOfRangeException and one with non-digits raises FormatException, neither of
			// them FTPException.
			return int.Parse(vals[4]) * 256 + int.Parse(vals[5]);
		} else {
			throw new FTPException("Failed to enter passive mode.", _lastResponse);
		}
	}

	/// <summary>
	/// Only one data stream may be registered; a second call before EndDataTransfer throws
	/// FtpDataTransferException.
	/// </summary>
	public void BeginDataTransfer(FtpDataStream stream)
	{
		lock (this) {
			if ((_dataStream != null)) {
				throw new FtpDataTransferException();
			} else {
				_dataStream = stream;
			}
		}
	}

	/// <summary>
	/// Calling this with no registered stream throws InvalidOperationException.
	/// </summary>
	public void EndDataTransfer()
	{
		lock (this) {
			if ((_dataStream == null)) {
				throw new System.InvalidOperationException();
			} else {
				_dataStream = null;
			}
		}
	}

}

}
