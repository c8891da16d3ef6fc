// Replacement for the members of the Tamir.SharpSsh SFTP library (not served) that
// SFTPConnection calls. The work is handed to SSH.NET. Listings come as the old library gave
// them: a folder lists its entries with "." and "..", a file lists itself. Errors are worded as
// SFTPConnection tells them apart: "Auth fail" for a refused login, "SocketException ..." for a
// host that can't be reached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace Tamir.SharpSsh
{
    public class Sftp
    {
        private string _host;
        private string _user;
        private string _password;
        private List<string> _identityFiles = new List<string>();
        private SftpClient _client;

        public Sftp(string host, string user)
        {
            _host = host;
            _user = user;
        }

        public string Password
        {
            set { _password = value; }
        }

        /// <summary>
        /// A private key file (OpenSSH or PEM form, without a pass phrase) to log in with.
        /// </summary>
        public void AddIdentityFile(string file)
        {
            new PrivateKeyFile(file).Dispose();
            _identityFiles.Add(file);
        }

        public void Connect(int port)
        {
            List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
            if (_identityFiles.Count > 0)
                methods.Add(new PrivateKeyAuthenticationMethod(_user, _identityFiles.Select(f => (IPrivateKeySource)new PrivateKeyFile(f)).ToArray()));
            if (_password != null)
                methods.Add(new PasswordAuthenticationMethod(_user, _password));
            if (methods.Count == 0)
                methods.Add(new NoneAuthenticationMethod(_user));
            _client = new SftpClient(new ConnectionInfo(_host, port, _user, methods.ToArray()));
            try
            {
                _client.Connect();
            }
            catch (SshAuthenticationException)
            {
                throw new Exception("Auth fail");
            }
            catch (SocketException ex)
            {
                throw new Exception("SocketException: " + ex.Message);
            }
        }

        public void Close()
        {
            if (_client != null)
            {
                _client.Disconnect();
                _client.Dispose();
                _client = null;
            }
        }

        public bool Connected
        {
            get { return _client != null && _client.IsConnected; }
        }

        public List<string> GetFileList(string path)
        {
            List<string> names = new List<string>();
            foreach (jsch.ChannelSftp.LsEntry entry in GetFileListDetail(path))
                names.Add(entry.getFilename());
            return names;
        }

        public java.util.Vector GetFileListDetail(string path)
        {
            java.util.Vector list = new java.util.Vector();
            ISftpFile item = _client.Get(path);
            if (item.IsDirectory)
            {
                foreach (ISftpFile entry in _client.ListDirectory(path))
                    list.Add(new jsch.ChannelSftp.LsEntry(entry));
            }
            else
            {
                list.Add(new jsch.ChannelSftp.LsEntry(item));
            }
            return list;
        }

        public void Put(Stream source, string path)
        {
            _client.UploadFile(source, path, true);
        }

        public void Get(Stream target, string path)
        {
            _client.DownloadFile(path, target);
        }

        public Stream getPutStream(string path)
        {
            return _client.Create(path);
        }

        public Stream getGetStream(string path)
        {
            return _client.OpenRead(path);
        }

        public void Mkdir(string path)
        {
            _client.CreateDirectory(path);
        }

        public void Rmdir(string path)
        {
            _client.DeleteDirectory(path);
        }

        public void Rmfile(string path)
        {
            _client.DeleteFile(path);
        }

        public void Rename(string oldPath, string newPath)
        {
            _client.RenameFile(oldPath, newPath);
        }

        /// <summary>
        /// Sets the modification time, given in seconds since 1970 (UTC).
        /// </summary>
        public void SetTime(string path, int mtime)
        {
            _client.SetLastWriteTimeUtc(path, jsch.Util.Epoch.AddSeconds(mtime));
        }
    }
}

namespace Tamir.SharpSsh.java.util
{
    public class Vector : IEnumerable
    {
        private ArrayList _items = new ArrayList();

        public void Add(object item)
        {
            _items.Add(item);
        }

        public int size()
        {
            return _items.Count;
        }

        public object this[int index]
        {
            get { return _items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}

namespace Tamir.SharpSsh.jsch
{
    public class ChannelSftp
    {
        public class LsEntry
        {
            private ISftpFile _file;

            internal LsEntry(ISftpFile file)
            {
                _file = file;
            }

            public string getFilename()
            {
                return _file.Name;
            }

            public SftpATTRS getAttrs()
            {
                return new SftpATTRS(_file);
            }
        }
    }

    public class SftpATTRS
    {
        private ISftpFile _file;

        internal SftpATTRS(ISftpFile file)
        {
            _file = file;
        }

        public bool isDir()
        {
            return _file.IsDirectory;
        }

        public long getSize()
        {
            return _file.Length;
        }

        /// <summary>
        /// Seconds since 1970 (UTC).
        /// </summary>
        public int getMTime()
        {
            return (int)Math.Round((_file.LastWriteTimeUtc - Util.Epoch).TotalSeconds);
        }

        /// <summary>
        /// The Unix permission bits.
        /// </summary>
        public int getPermissions()
        {
            // Only the nine rwx bits are built, bit 0 for others' execute up to bit 8 for the
            // owner's read, so rw-r--r-- gives 420 (octal 644). The library's getPermissions
            // returns the whole mode the server sent, file-type, setuid, setgid and sticky bits
            // included; in this stub those are always zero.
            int bits = 0;
            bool[] flags = { _file.OthersCanExecute, _file.OthersCanWrite, _file.OthersCanRead, _file.GroupCanExecute, _file.GroupCanWrite, _file.GroupCanRead, _file.OwnerCanExecute, _file.OwnerCanWrite, _file.OwnerCanRead };
            for (int i = 0; i < flags.Length; i++)
                if (flags[i])
                    bits |= 1 << i;
            return bits;
        }
    }

    public class Util
    {
        internal static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970 (UTC) as this machine's local time.
        /// </summary>
        public static DateTime Time_T2DateTime(uint time)
        {
            return Epoch.AddSeconds(time).ToLocalTime();
        }

        public static long DateTime_T2Time(DateTime time)
        {
            return (long)Math.Round((time.ToUniversalTime() - Epoch).TotalSeconds);
        }
    }
}
