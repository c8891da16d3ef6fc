using System;

namespace FTPSession
{
	/// <summary>
	/// Ftp Exception.
	/// </summary>
	public class FTPException : Exception
	{
		/// <summary>
		/// Null when built without a response. ResponseCode then returns 0 and ResponseMessage
		/// returns an empty string, so a code of 0 means no server reply was kept.
		/// </summary>
		private FtpResponse m_ftpResponse;

		/// <summary>
		/// Creates a ftp exception with the given message.
		/// </summary>
		public FTPException(string message) : base(message)
		{
			m_ftpResponse = null;
		}

		/// <summary>
		/// Creates a ftp exception with the given message and inner exception.
		/// </summary>
		public FTPException(string message, Exception inner) : base(message, inner)
		{
			// ControlChannel uses this to wrap IOException and SocketException, so those errors
			// carry no server response.
			m_ftpResponse = null;
		}

		/// <summary>
		/// Creates a ftp exception with the given message and ftp response.
		/// </summary>
		public FTPException(string message, FtpResponse ftpResponse) : base(message)
		{
			m_ftpResponse = null;
			m_ftpResponse = ftpResponse;
		}

		/// <summary>
		/// Ftp Response
		/// </summary>
		public string ResponseMessage {
			get {
				if (!object.ReferenceEquals(m_ftpResponse, null)) {
					return m_ftpResponse.Message;
				} else {
					return "";
				}
			}
		}

		/// <summary>
		/// Ftp Response Code
		/// </summary>
		public int ResponseCode {
			get {
				if (!object.ReferenceEquals(m_ftpResponse, null)) {
					return m_ftpResponse.Code;
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Error message, if ftp code = 421, please use ResponseMessage property.
		/// </summary>
		public override string Message {
			// Holds only the local text given to the constructor; the server's text is never
			// merged in and is read through ResponseMessage instead.
			get { return base.Message; }
		}

	}

	/// <summary>
	/// FTP Service Not Available
	/// </summary>
	public class FtpServerDownException : FTPException
{
		/// <summary> Creates an ftp exception with the given message(ftp response)</summary>
		/// <param name="ftpResponse">FTP response message</param>
		public FtpServerDownException(FtpResponse ftpResponse) : base("FTP service was down.", ftpResponse)
		{
		}
	}

	/// <summary>
	/// FTP Data Connection Open Error
	/// </summary>
	public class FtpDataTransferException : FTPException
	{
		/// <summary>
		/// Creates a ftp data transfer exception.
		/// </summary>
		public FtpDataTransferException() : base("Data transfer error: pervious transfer not finished.")
		{
		}

	}

	/// <summary>
	/// FTP User Abort Sessoin
	/// </summary>
	public class FtpUserAbortException : FTPException
	{

		/// <summary>
		/// Creates a ftp transfer aborted exception.
		/// </summary>
		public FtpUserAbortException() : base("File Transfer aborted by user.")
		{
		}

	}

	/// <summary>
	/// FTP Resume Not Supported
	/// </summary>
	public class FtpResumeNotSupportedException : FTPException
{

		/// <summary>
		/// Creates a ftp resume not supported exception.
		/// </summary>
		public FtpResumeNotSupportedException(FtpResponse ftpResponse) : base("Data transfer error: server don't support resuming", ftpResponse)
		{
		}
	}

}
