using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace sync
{
    /// <summary>
    /// A file to be written into an archive. The archive reads it only when it is written out
    /// (ZipConnection.Close), so the file is opened then, through its own connection's Download;
    /// opening and each read are reported, and the download is ended when the archive is done with
    /// the stream.
    /// </summary>
    public class UploadSource : IStaticDataSource
    {
        public delegate void OpenCallBack(FileInformation file);
        public delegate void ReadCallBack(long bytesdone, long bytestotal, long newbytes);

        private FileInformation _file;
        private OpenCallBack _open;
        private ReadCallBack _read;

        public UploadSource(FileInformation file, ref OpenCallBack open, ref ReadCallBack read)
        {
            _file = file;
            _open = open;
            _read = read;
        }

        public Stream GetSource()
        {
            if (_open != null)
                _open(_file);
            IConnection connection = _file.Connection;
            Stream stream = connection.Download(_file);
            return new ProgressStream(stream, _file.Size, _read, connection.endDownload);
        }
    }

    /// <summary>
    /// Reads through another stream, reporting each read, and calls finished once: when all of
    /// its length or the end is read, or the stream is closed, whichever comes first.
    /// </summary>
    internal class ProgressStream : Stream
    {
        private Stream _inner;
        private long _length;
        private long _done;
        private UploadSource.ReadCallBack _read;
        private Action _finished;

        public ProgressStream(Stream inner, long length, UploadSource.ReadCallBack read, Action finished)
        {
            _inner = inner;
            _length = length;
            _read = read;
            _finished = finished;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_finished == null)
                return 0;
            int n = _inner.Read(buffer, offset, count);
            _done += n;
            if (n > 0 && _read != null)
                _read(_done, _length, n);
            if (n == 0 || _done >= _length)
                Finish();
            return n;
        }

        private void Finish()
        {
            Action finished = _finished;
            _finished = null;
            if (finished != null)
                finished();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Finish();
            base.Dispose(disposing);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return _length; }
        }

        public override long Position
        {
            get { return _done; }
            set { throw new NotSupportedException(); }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
