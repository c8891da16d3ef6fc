/*
 * Describes one endpoint of a sync: host, root folder, credentials, separator, port, an opaque
 * extra object, and include/exclude path filters. GetConnection passes this object to the
 * IConnection implementation that matches its Type. The constructor and the filter getters keep
 * both lists non-null, and Include falls back to a single backslash entry when empty. FolderName
 * derives a name usable as a local folder from the root or host. Equals compares the connection
 * fields but not the filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.VisualBasic.CompilerServices;

namespace sync
{
    [Serializable]
    public class ConnectionInfo : ICloneable
    {
        private IConnection.ConnectionType _Type;
        private string _Host;
        private string _Root;
        private string _Username;
        private string _Password;
        private string _DirectorySeperator;
        private string _DisplayName;

        /// <summary>
        /// Passed through unchanged, and compared with its own Equals in Equals.
        /// </summary>
        private object _Extra;
        private int _Port;
        private List<string> _Include;
        private List<string> _Exclude;

        public ConnectionInfo(string Hostname, string Seperator, string Username, string Password, string Root, IConnection.ConnectionType type, string DisplayName, int Port, object extra, List<string> Include, List<string> Exclude)
        {
            _Host = Hostname;
            _Username = Username;
            _Password = Password;
            _DirectorySeperator = Seperator;
            _Root = Root;
            _Type = type;
            _DisplayName = DisplayName;
            _Extra = extra;
            _Port = Port;
            _Include = Include;
            _Exclude = Exclude;
            // Null lists become empty ones, and an empty include list gets a single backslash, so
            // callers never see an empty include filter; an empty list passed in is changed in
            // place, so the caller's list gains that entry too.
            if (_Include == null)
                _Include = new List<string>();
            if (_Exclude == null)
                _Exclude = new List<string>();
            if (_Include.Count == 0)
                _Include.Add("\\");
        }

        public string Hostname
        {
            get
            {
                return _Host;
            }
            set
            {
                _Host = value;
            }
        }

        public string Displayname
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                _DisplayName = value;
            }
        }

        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                _Username = value;
            }
        }

        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

        public string DirectorySeperator
        {
            get
            {
                return _DirectorySeperator;
            }
            set
            {
                _DirectorySeperator = value;
            }
        }

        public string Root
        {
            get
            {
                return _Root;
            }
            set
            {
                _Root = value;
            }
        }

        /// <summary>
        /// Type, Extra and Port have no setters; changing them means building a new ConnectionInfo.
        /// </summary>
        public IConnection.ConnectionType Type
        {
            get
            {
                return _Type;
            }
        }

        public object Extra
        {
            get
            {
                return _Extra;
            }
        }

        public int Port
        {
            get
            {
                return _Port;
            }
        }

        /// <summary>
        /// With no root, or a root equal to the separator, removable media are named by Displayname
        /// and other types by the last segment of Hostname; otherwise the last segment of Root is
        /// used.
        /// </summary>
        public string FolderName
        {
            get
            {
                string foldername = "";
                if (string.IsNullOrEmpty(Root) | Root == DirectorySeperator)
                {
                    if (Type == IConnection.ConnectionType.Removable)
                    {
                        foldername = Displayname;
                    }
                    else
                    {
                        // Conversions.ToChar takes the separator's first character; trimming it
                        // first keeps a trailing separator from making the last segment empty.
                        int p = Hostname.TrimEnd(Conversions.ToChar(DirectorySeperator)).LastIndexOf(DirectorySeperator);
                        // When no separator is found, the whole string is used, e.g. host server
                        // gives server.
                        if (p == -1)
                            p = 0;
                        foldername = Hostname.Substring(p);
                    }
                }
                else
                {
                    int p = Root.TrimEnd(Conversions.ToChar(DirectorySeperator)).LastIndexOf(DirectorySeperator);
                    if (p == -1)
                        p = 0;
                    foldername = Root.Substring(p);
                }
                // Strips the characters Windows forbids in file names, which also removes the
                // separators left around the segment. Example: Root /home/user/docs/ trims to
                // /home/user/docs, whose last / is at index 10, so Substring gives /docs/ and
                // stripping gives docs.
                foldername = foldername.Replace("\\", "");
                foldername = foldername.Replace("/", "");
                foldername = foldername.Replace(":", "");
                foldername = foldername.Replace("*", "");
                foldername = foldername.Replace("?", "");
                foldername = foldername.Replace("\"", "");
                foldername = foldername.Replace("<", "");
                foldername = foldername.Replace(">", "");
                foldername = foldername.Replace("|", "");

                return foldername;
            }
        }

        public List<string> Include
        {
            get
            {
                if (_Include == null)
                    _Include = new List<string>();

                // Repeats the constructor's rule for lists assigned later through the setter.
                if (_Include.Count == 0)
                    _Include.Add("\\");
                return _Include;
            }
            set
            {
                _Include = value;
            }
        }

        public List<string> Exclude
        {
            get
            {
                if (_Exclude == null)
                    _Exclude = new List<string>();
                return _Exclude;
            }
            set
            {
                _Exclude = value;
            }
        }

        /// <summary>
        /// Each connection receives this object itself, not a copy.
        /// </summary>
        public IConnection GetConnection()
        {
            switch (Type)
            {
                case IConnection.ConnectionType.FTP:
                    return new FTPConnection(this);
                case IConnection.ConnectionType.Local:
                    return new LocalConnection(this);
                case IConnection.ConnectionType.Mobile:
                    return new MobileConnection(this);
                case IConnection.ConnectionType.Network:
                    return new NetworkConnection(this);
                case IConnection.ConnectionType.SFTP:
                    return new SFTPConnection(this);
                case IConnection.ConnectionType.Removable:
                    return new USBConnection(this);
                case IConnection.ConnectionType.Zip:
                    return new ZipConnection(this);
                case IConnection.ConnectionType.Server:
                    return new ServerConnection(this);
                default:
                    // Any other Type value throws.
                    throw new Exception("Unknown connection type");
            }
        }

        #region "ICloneable Support"
        public object Clone()
        {
            // The clone shares the same Include, Exclude and Extra instances, so editing one
            // clone's filter lists also changes the other's.
            return new ConnectionInfo(Hostname, DirectorySeperator, Username, Password, Root, Type, Displayname, Port, Extra, Include, Exclude);
        }
        #endregion
        #region "Object Overrides"
        /// <summary>
        /// The non-short-circuit &amp; compares every field; Include and Exclude are not part of
        /// equality, and Hostname, DirectorySeperator, Username, Password, Root and Displayname
        /// must be non-null on this instance.
        /// </summary>
        public override bool Equals(object Obj)
        {
            ConnectionInfo C = (ConnectionInfo)Obj;
            bool ret = true;
            ret = ret & Hostname.Equals(C.Hostname);
            ret = ret & DirectorySeperator.Equals(C.DirectorySeperator);
            ret = ret & Username.Equals(C.Username);
            ret = ret & Password.Equals(C.Password);
            ret = ret & Type.Equals(C.Type);
            ret = ret & Root.Equals(C.Root);
            ret = ret & Displayname.Equals(C.Displayname);
            ret = ret & Port.Equals(C.Port);
            // Two null Extras leave the field result as it is, one null Extra makes the objects
            // unequal, and otherwise Extra's own Equals decides.
            if (Extra == null & C.Extra == null)
                return ret;
            if (Extra == null | C.Extra == null)
                return false;
            ret = ret & Extra.Equals(C.Extra);
            return ret;
        }
        #endregion
    }
}
