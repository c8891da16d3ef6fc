using System;
using System.IO;
using System.Net.Sockets;

namespace FTPSession
{
	public enum TransferMode
	{
		Unknown,
		Ascii,
		Binary
	}

	public enum TransferDirection
	{
		Download,
		Upload
	}

	/// <summary>
	/// A passive data connection. It registers with its control channel when made, and when it is
	/// closed it reads the reply that ends the transfer (226) and unregisters.
	/// </summary>
	public abstract class FtpDataStream : Stream
	{
		private ControlChannel _channel;
		private TcpClient _connection;
		protected NetworkStream _stream;
		private bool _closed;

		protected FtpDataStream(ControlChannel channel, TcpClient connection)
		{
			_channel = channel;
			_connection = connection;
			_stream = connection.GetStream();
			channel.BeginDataTransfer(this);
		}

		public override void Close()
		{
			if (!_closed) {
				_closed = true;
				_stream.Close();
				_connection.Close();
				try {
					_channel.RefreshResponse();
				} finally {
					_channel.EndDataTransfer();
				}
			}
			base.Close();
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override long Length {
			get { throw new NotSupportedException(); }
		}

		public override long Position {
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// The data connection of a download or listing.
	/// </summary>
	public class FtpInputDataStream : FtpDataStream
	{
		public FtpInputDataStream(ControlChannel channel, TcpClient connection) : base(channel, connection)
		{
		}

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanWrite {
			get { return false; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return _stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// The data connection of an upload; closing it ends the file.
	/// </summary>
	public class FtpOutputDataStream : FtpDataStream
	{
		public FtpOutputDataStream(ControlChannel channel, TcpClient connection) : base(channel, connection)
		{
		}

		public override bool CanRead {
			get { return false; }
		}

		public override bool CanWrite {
			get { return true; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_stream.Write(buffer, offset, count);
		}
	}
}
