using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace sync
{
    /// <summary>
    /// Picks where a task reads or writes: the kind of connection and what it needs. Local folders
    /// are picked in the folder tree, several of them with check boxes when multi; OK gives one
    /// ConnectionInfo per chosen folder in Connections.
    /// </summary>
    public class BrowserForm : Form
    {
        private enum Kind { Local, Network, FTP, SFTP, Server, Removable, Mobile, Zip }
        private static readonly string[] KindNames = { "Local folder", "Network share", "FTP", "SFTP", "File server", "Removable drive", "Mobile device", "Zip file" };

        private readonly bool _multi;
        private readonly ComboBox _kind = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 10), Width = 200 };
        private readonly TextBox _host = new TextBox { Width = 260 };
        private readonly NumericUpDown _port = new NumericUpDown { Maximum = 65535, Width = 80 };
        private readonly TextBox _user = new TextBox { Width = 160 };
        private readonly TextBox _password = new TextBox { Width = 160, PasswordChar = '*' };
        /// <summary>The connection's Extra: an SFTP key file or a share's domain.</summary>
        private readonly TextBox _extra = new TextBox { Width = 260 };
        private readonly TextBox _folder = new TextBox { Width = 260 };
        private readonly ComboBox _drive = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly ExplorerTree.ExplorerTreeView _tree = new ExplorerTree.ExplorerTreeView();
        private readonly Dictionary<Control, Label> _labels = new Dictionary<Control, Label>();
        private List<string> _selected = new List<string>();
        private List<string> _removed = new List<string>();

        public List<ConnectionInfo> Connections = new List<ConnectionInfo>();

        public BrowserForm(bool multi)
        {
            _multi = multi;
            Text = multi ? "Add Source Folders" : "Select Target";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 470);
            Controls.Add(new Label { Text = "Connection:", Location = new Point(10, 13), AutoSize = true });
            Controls.Add(_kind);
            _kind.Items.AddRange(KindNames);
            foreach (var field in new[] { Tuple.Create<Control, string>(_host, "Host:"), Tuple.Create<Control, string>(_port, "Port:"), Tuple.Create<Control, string>(_user, "User name:"),
                Tuple.Create<Control, string>(_password, "Password:"), Tuple.Create<Control, string>(_extra, ""), Tuple.Create<Control, string>(_drive, "Drive:"), Tuple.Create<Control, string>(_folder, "Folder:") })
            {
                var label = new Label { Text = field.Item2, AutoSize = true };
                _labels[field.Item1] = label;
                Controls.Add(label);
                Controls.Add(field.Item1);
            }
            _tree.CheckBoxes = multi;
            _tree.Root = ExplorerTree.ShellItem.RootView.Computer;
            _tree.AfterCheck += Tree_AfterCheck;
            _tree.AfterSelect += Tree_AfterSelect;
            Controls.Add(_tree);
            var ok = new Button { Text = "OK", Location = new Point(250, 435), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, 435), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            ok.Click += OK_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            _kind.SelectedIndexChanged += (s, e) => ShowFields();
            _kind.SelectedIndex = 0;
        }

        private Kind Selected { get { return (Kind)_kind.SelectedIndex; } }

        /// <summary>The key file or domain box, or null when it is empty.</summary>
        private string Extra { get { return _extra.Text.Trim() == "" ? null : _extra.Text.Trim(); } }

        /// <summary>Shows the fields that the chosen kind needs, one under another.</summary>
        private void ShowFields()
        {
            Kind kind = Selected;
            bool remote = kind == Kind.FTP || kind == Kind.SFTP || kind == Kind.Server;
            var visible = new Dictionary<Control, bool>
            {
                { _host, remote || kind == Kind.Network || kind == Kind.Zip },
                { _port, remote },
                { _user, remote || kind == Kind.Network },
                { _password, remote || kind == Kind.Network || kind == Kind.Zip },
                { _extra, kind == Kind.SFTP || kind == Kind.Network },
                { _drive, kind == Kind.Removable },
                { _folder, kind != Kind.Network && kind != Kind.Zip && (kind != Kind.Local || !_multi) },
            };
            _labels[_host].Text = kind == Kind.Network ? "Share:" : kind == Kind.Zip ? "Zip file:" : "Host:";
            _labels[_extra].Text = kind == Kind.Network ? "Domain:" : "Key file:";
            int y = 42;
            foreach (var field in visible)
            {
                field.Key.Visible = _labels[field.Key].Visible = field.Value;
                if (!field.Value) continue;
                _labels[field.Key].Location = new Point(10, y + 3);
                field.Key.Location = new Point(110, y);
                y += 28;
            }
            if (kind == Kind.FTP || kind == Kind.Server) _port.Value = 21;
            if (kind == Kind.SFTP) _port.Value = 22;
            if (kind == Kind.Removable) ListDrives();
            _tree.Visible = kind == Kind.Local;
            _tree.Location = new Point(10, y + 4);
            _tree.Size = new Size(ClientSize.Width - 20, 425 - y);
        }

        private void ListDrives()
        {
            _drive.Items.Clear();
            var usb = new USBConnection("");
            // Mono on Unix calls no drive removable: there a mounted volume with a serial counts.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
                if (drive.IsReady && (drive.DriveType == DriveType.Removable || Path.DirectorySeparatorChar == '/' && usb.GetVolumeSerial(drive.RootDirectory.FullName) != "0"))
                    _drive.Items.Add(drive.RootDirectory.FullName);
            if (_drive.Items.Count > 0) _drive.SelectedIndex = 0;
        }

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var item = (ExplorerTree.ShellItem)e.Node.Tag;
            if (!_multi && item.IsFolder && item.Path != "") _folder.Text = item.Path;
        }

        /// <summary>
        /// Keeps the lists of checked and unchecked folders: a check or uncheck replaces what was
        /// set below that folder and is kept where it differs from the folder above.
        /// </summary>
        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var item = (ExplorerTree.ShellItem)e.Node.Tag;
            if (item.Path == "") { e.Node.Checked = false; return; }
            string path = Entry(item);
            _selected.RemoveAll(s => s.StartsWith(path));
            _removed.RemoveAll(s => s.StartsWith(path));
            if (IsChecked(path) != e.Node.Checked)
                (e.Node.Checked ? _selected : _removed).Add(path);
            _tree.RefreshSelections(ref _selected, ref _removed);
        }

        private static string Entry(ExplorerTree.ShellItem item)
        {
            return item.IsFolder && !item.Path.EndsWith("\\") ? item.Path + "\\" : item.Path;
        }

        /// <summary>The longest checked or unchecked entry above the path decides; unchecked wins a tie.</summary>
        private bool IsChecked(string path)
        {
            string best = "";
            bool check = false;
            foreach (string s in _selected)
                if (path.StartsWith(s) && (s.EndsWith("\\") || s == path) && s.Length >= best.Length) { best = s; check = true; }
            foreach (string s in _removed)
                if (path.StartsWith(s) && (s.EndsWith("\\") || s == path) && s.Length >= best.Length) { best = s; check = false; }
            return check;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Connections.Clear();
            Kind kind = Selected;
            string host = _host.Text.Trim(), folder = _folder.Text.Trim(), missing = null;
            switch (kind)
            {
                case Kind.Local:
                    if (_multi)
                    {
                        // A checked folder that no checked folder holds is a source; the
                        // unchecked folders under it are excluded and the checked ones under
                        // those included again.
                        foreach (string top in _selected.Where(s => !_selected.Any(o => o != s && s.StartsWith(o))))
                        {
                            string root = top.TrimEnd('\\');
                            var exclude = _removed.Where(r => r.StartsWith(top)).Select(r => r.Substring(root.Length)).ToList();
                            var include = new List<string> { "\\" };
                            include.AddRange(_selected.Where(s => s != top && s.StartsWith(top)).Select(s => s.Substring(root.Length)));
                            Connections.Add(new ConnectionInfo(root, "\\", "", "", "", IConnection.ConnectionType.Local, root, 0, null, include, exclude));
                        }
                        if (Connections.Count == 0) missing = "Please tick the folders to add.";
                    }
                    else if (folder == "") missing = "Please select a folder.";
                    else Connections.Add(new ConnectionInfo(folder.TrimEnd('\\'), "\\", "", "", "", IConnection.ConnectionType.Local, folder, 0, null, null, null));
                    break;
                case Kind.Network:
                    if (host == "") missing = "Please enter the share.";
                    else Connections.Add(new ConnectionInfo(host.TrimEnd('\\'), "\\", _user.Text, _password.Text, "", IConnection.ConnectionType.Network, host, 0, Extra, null, null));
                    break;
                case Kind.FTP:
                case Kind.SFTP:
                case Kind.Server:
                    if (host == "") missing = "Please enter the host.";
                    else if (_user.Text == "") missing = "Please enter the user name.";
                    else
                    {
                        var type = kind == Kind.FTP ? IConnection.ConnectionType.FTP : kind == Kind.SFTP ? IConnection.ConnectionType.SFTP : IConnection.ConnectionType.Server;
                        Connections.Add(new ConnectionInfo(host, "/", _user.Text, _password.Text, folder, type, host, (int)_port.Value, kind == Kind.SFTP ? Extra : null, null, null));
                    }
                    break;
                case Kind.Removable:
                    if (_drive.SelectedItem == null) missing = "Please insert a removable drive and select it.";
                    else
                    {
                        string drive = (string)_drive.SelectedItem;
                        var usb = new USBConnection("");
                        string serial = usb.GetVolumeSerial(drive);
                        Connections.Add(new ConnectionInfo(serial, "\\", "", "", folder, IConnection.ConnectionType.Removable, new DriveInfo(drive).VolumeLabel, 0, null, null, null));
                    }
                    break;
                case Kind.Mobile:
                    Connections.Add(new ConnectionInfo("Mobile", "\\", "", "", folder, IConnection.ConnectionType.Mobile, "Mobile device", 0, null, null, null));
                    break;
                case Kind.Zip:
                    if (host == "") missing = "Please enter the zip file.";
                    else Connections.Add(new ConnectionInfo(host, "/", "", _password.Text, "", IConnection.ConnectionType.Zip, host, 0, null, null, null));
                    break;
            }
            if (missing != null)
            {
                Interaction.MsgBox(missing, MsgBoxStyle.Exclamation, "Missing information");
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
