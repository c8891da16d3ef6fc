using System.IO;
using System.Text;

namespace FTPSession
{
	/// <summary>
	/// One reply of the server on the control connection, read byte by byte up to its last line:
	/// a single "ddd text" line, or "ddd-text" lines up to the one that starts with the same code
	/// and a space. Message is the whole text from the code on, lines joined with CRLF.
	/// </summary>
	public class FtpResponse
	{
		private int _code;
		private string _message;

		public FtpResponse(Stream stream)
		{
			string line = ReadLine(stream);
			StringBuilder message = new StringBuilder(line);
			if (line.Length > 3 && line[3] == '-') {
				string last = line.Substring(0, 3) + " ";
				do {
					line = ReadLine(stream);
					message.Append("\r\n").Append(line);
				} while (!line.StartsWith(last));
			}
			_message = message.ToString();
			int.TryParse(_message.Length >= 3 ? _message.Substring(0, 3) : "", out _code);
		}

		private static string ReadLine(Stream stream)
		{
			MemoryStream line = new MemoryStream();
			int previous = -1;
			while (true) {
				int b = stream.ReadByte();
				if (b == -1)
					throw new IOException("The server closed the connection.");
				if (previous == '\r' && b == '\n')
					break;
				if (previous != -1)
					line.WriteByte((byte)previous);
				previous = b;
			}
			return Encoding.Default.GetString(line.ToArray());
		}

		public int Code {
			get { return _code; }
		}

		public string Message {
			get { return _message; }
		}
	}
}
