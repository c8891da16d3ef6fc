/*
 * Handles the backup and source steps of the wizard, writing the user's choices into the shared
 * _Task. Choosing a backup radio button sets _Task.MethodType and the description text. Picking a
 * folder in the tree then builds _Task.Target from that method, so the method should be chosen
 * before the folder. The password handlers keep _ZipPassword and any existing target's password in
 * step. The source list handlers remove sources or show their include and exclude filters.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Register;

namespace sync
{
    public partial class Wizard : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// Task being built by the wizard; every handler here reads or changes it, and none checks
        /// it for null.
        /// </summary>
        private Task _Task;
        /// <summary>
        /// Description shown in InfoLabel when plain copy backup is chosen.
        /// </summary>
        private const string _bcopy = "Copies files from the source directory to the destination directory. \r\nOnly new and modified files will be moved.";
        private const string _bcompress = "Compresses the source files into a single Zip file. \r\nThis option is useful if you want to have a compressed copy of your source files. ";
        private const string _bincremental = "Compresses the source files into the compressed package\r\nFirst time all source files will be included into the package. \r\nNext time only new and modified files will be included. \r\nBackup files will have the same name combined with the current date.";
        /// <summary>
        /// Copy of the description last put in InfoLabel by a backup radio button.
        /// </summary>
        private string _selectedinfo;
        /// <summary>
        /// Password for new targets; empty when UsePassword is unchecked. It is passed to each
        /// connection built in ExplorerTreeView1_AfterSelect and copied onto an existing target by
        /// the password handlers.
        /// </summary>
        private string _ZipPassword;
        /// <summary>
        /// Cleared on every folder selection and set again only when CheckConnections reports a
        /// conflict, so it reflects the latest choice.
        /// </summary>
        private bool targetInvalid;

        private void RadioBackup_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking a radio button raises CheckedChanged too, so only the button that becomes
            // checked updates the task.
            if (RadioBackup.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.BackupCopy;
                InfoLabel.Text = _bcopy;
                _selectedinfo = InfoLabel.Text;
            }
        }

        private void RadioBackupZip_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioBackupZip.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.BackupZip;
                InfoLabel.Text = _bcompress;
                _selectedinfo = InfoLabel.Text;
            }
        }

        private void RadioBackupIncremental_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioBackupIncremental.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.BackupIncremental;
                InfoLabel.Text = _bincremental;
                _selectedinfo = InfoLabel.Text;
            }
        }

        /// <summary>
        /// Turns the selected tree node into _Task.Target and then checks it against the sources.
        /// Plain copy and incremental methods target the folder itself, while any other method
        /// targets a zip named after the task inside it. For example, folder D:\Backups with task
        /// name Docs gives D:\Backups\Docs.zip. A node that is not a folder, has an empty path, or
        /// lies in a tree not rooted at Computer leaves no target.
        /// </summary>
        private void ExplorerTreeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ExplorerTree.ShellItem item = (ExplorerTree.ShellItem)e.Node.Tag;
            // The non-short-circuit & evaluates both sides, so item.Path is compared even when the
            // item is not a folder.
            if (item.IsFolder & !(Operators.CompareString(item.Path, "", false) == 0))
            {
                string path = item.Path;
                if (ExplorerTreeView1.Root == ExplorerTree.ShellItem.RootView.Computer)
                {
                    if ((_Task.MethodType) == TaskInfo.TaskMethod.BackupCopy | (_Task.MethodType) == TaskInfo.TaskMethod.BackupIncremental)
                    {
                        _Task.Target = new LocalConnection (path, "", _ZipPassword).Info;
                    }
                    else
                    {
                        // Adds a separator only when missing, so a drive root such as C:\ does not
                        // end up with a doubled backslash.
                        if (!path.EndsWith("\\"))
                            path += "\\";
                        path += _Task.Name + ".zip";
                        _Task.Target = new ZipConnection(path, "", _ZipPassword).Info;
                    }

                }
                else
                {
                    _Task.Target = null;
                }
            }
            else
            {
                _Task.Target = null;
            }
            targetInvalid = false;
            // A non-negative result from CheckConnections is treated as a source and target clash.
            // The target is kept but marked invalid, and the user is warned.
            if (CheckConnections() >= 0)
            {
                targetInvalid = true;
                Interaction.MsgBox("The connections interfere with each other.\r\nPlease ensure you have not selected the same or sub directory for source and target.", MsgBoxStyle.Exclamation, "Connection Conflict");
            }
            // Runs after every selection, so the buttons reflect the new target and the invalid
            // flag.
            SetButtons();

        }

        private void SourceRemoveButton_Click(object sender, EventArgs e)
        {
            // Only one source can be removed at a time; no selection or several selected rows show
            // a message instead.
            if (SourceListView.SelectedIndices.Count == 1)
            {
                // Removes from the task first, while the row is still selected. SelectedIndices[0]
                // is then still valid for the view, and the two lists stay aligned by index.
                _Task.SourceList.RemoveAt(SourceListView.SelectedIndices[0]);
                SourceListView.Items.RemoveAt(SourceListView.SelectedIndices[0]);
                SetButtons();
            }
            else
            {
                Interaction.MsgBox("Please select a connection to remove.", MsgBoxStyle.Exclamation, "Select connection");
            }
        }

        /// <summary>
        /// Acts on the Checked values itself. For Lite, Trial and Commercial it unchecks the other
        /// seven method buttons and checks RadioBackup, whose CheckedChanged then sets the task
        /// method. For Standard, Professional and Realtime it calls Register.main.Upgrade with a
        /// note of what that version lacks and stores the returned version. Any other version value
        /// does nothing.
        /// </summary>
        private void RadioBackup_Click(object sender, EventArgs e)
        {
            switch (My.MySettingsProperty.Settings.version)
            {
                case (int)Register.main.versiontype.Lite:
                    {
                        RadioBackupIncremental.Checked = false;
                        RadioBackupZip.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackup.Checked = true;
                        break;
                    }
                case (int)Register.main.versiontype.Trial:
                    {
                        RadioBackupIncremental.Checked = false;
                        RadioBackupZip.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackup.Checked = true;
                        break;
                    }
                case (int)Register.main.versiontype.Standard:
                    {
                        // The second argument is the inverse of useappdata, and the returned
                        // version replaces the stored setting.
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Standard, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\nNo FTP, SFTP, Mobile, or Network support\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Professional:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Professional, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\nNo real-time synchronization\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Realtime:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Realtime, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Commercial:
                    {
                        RadioBackupIncremental.Checked = false;
                        RadioBackupZip.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackup.Checked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Same version handling as RadioBackup_Click, except that RadioBackupZip is the button
        /// checked, which selects the zip method.
        /// </summary>
        private void RadioBackupZip_Click(object sender, EventArgs e)
        {
            switch (My.MySettingsProperty.Settings.version)
            {
                case (int)Register.main.versiontype.Lite:
                    {
                        RadioBackup.Checked = false;
                        RadioBackupIncremental.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackupZip.Checked = true;
                        break;
                    }
                case (int)Register.main.versiontype.Trial:
                    {
                        RadioBackup.Checked = false;
                        RadioBackupIncremental.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackupZip.Checked = true;
                        break;
                    }
                case (int)Register.main.versiontype.Standard:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Standard, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\nNo FTP, SFTP, Mobile, or Network support\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Professional:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Professional, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\nNo real-time synchronization\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Realtime:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Realtime, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Commercial:
                    {
                        RadioBackup.Checked = false;
                        RadioBackupIncremental.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackupZip.Checked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Same version handling as RadioBackup_Click, except that RadioBackupIncremental is the
        /// button checked, which selects the incremental method.
        /// </summary>
        private void RadioBackupIncremental_Click(object sender, EventArgs e)
        {
            switch (My.MySettingsProperty.Settings.version)
            {
                case (int)Register.main.versiontype.Lite:
                    {
                        RadioBackup.Checked = false;
                        RadioBackupZip.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackupIncremental.Checked = true;
                        break;
                    }
                case (int)Register.main.versiontype.Trial:
                    {
                        RadioBackup.Checked = false;
                        RadioBackupZip.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackupIncremental.Checked = true;
                        break;
                    }
                case (int)Register.main.versiontype.Standard:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Standard, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\nNo FTP, SFTP, Mobile, or Network support\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Professional:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Professional, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\nNo real-time synchronization\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Realtime:
                    {
                        My.MySettingsProperty.Settings.version = (int)Register.main.Upgrade(Register.main.versiontype.Realtime, !My.MySettingsProperty.Settings.useappdata, Application.ProductVersion, true, "No backup and restore support\r\n\r\n");
                        break;
                    }
                case (int)Register.main.versiontype.Commercial:
                    {
                        RadioBackup.Checked = false;
                        RadioBackupZip.Checked = false;
                        RadioOWUpdate.Checked = false;
                        RadioOWUpdateAndDelete.Checked = false;
                        RadioOWMirror.Checked = false;
                        RadioTWUpdate.Checked = false;
                        RadioTWMerge.Checked = false;
                        RadioBackupIncremental.Checked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Blocks the nine characters Windows forbids in file names. This matters because the task
        /// name becomes part of a zip file path in ExplorerTreeView1_AfterSelect. Only typed keys
        /// are checked here.
        /// </summary>
        private void NameBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            bool valid = false;
            char chars = e.KeyChar;
            switch (chars)
            {
                case '\\':
                case '/':
                case ':':
                case '*':
                case '?':
                case '"':
                case '<':
                case '>':
                case '|':
                    {
                        break;
                    }
                default:
                    {
                        valid = true;
                        break;
                    }
            }
            if (!valid)
            {
                // Marking the key handled stops the character from being entered into the box.
                e.Handled = true;
                Interaction.MsgBox("A task name can't contain any of the following characters:\r\n\\ / : * ? \" < > |", MsgBoxStyle.Information, "Invalid Character");
            }
        }

        private void ButtonNewFolder_Click(object sender, EventArgs e)
        {
            // A non-null target is used as the sign that a usable folder is selected in the tree.
            if ( _Task.Target != null)
            {
                string foldername = Interaction.InputBox("Please enter the name of your new folder", "New Folder", "");
                // An empty answer, which InputBox also returns on Cancel, creates nothing.
                if (Operators.CompareString(foldername, "", false) != 0)
                {
                    bool result = false;
                    // AddFolder reports failure through its return value rather than an exception.
                    result = ExplorerTreeView1.AddFolder(foldername);
                    if (!result)
                    {
                        Interaction.MsgBox("There was an error creating your new folder", MsgBoxStyle.Exclamation, "Error");
                    }
                }
            }
            else
            {
                Interaction.MsgBox("Please select a valid location to create a new folder.", MsgBoxStyle.Information, "Select Location");
            }

        }

        /// <summary>
        /// Enables the password button only while passwords are on. Turning them off clears the
        /// stored password. The current value is then pushed to any existing target, so unchecking
        /// removes a password already set on it.
        /// </summary>
        private void UsePassword_CheckedChanged(object sender, EventArgs e)
        {
            PasswordButton.Enabled = UsePassword.Checked;
            if (!UsePassword.Checked)
            {
                _ZipPassword = "";
            }
            if (_Task.Target != null)
            {
                _Task.Target.Password = _ZipPassword;
            }
        }

        /// <summary>
        /// Cancelling the dialog keeps the previous password. The stored value is copied to the
        /// target either way.
        /// </summary>
        private void PasswordButton_Click(object sender, EventArgs e)
        {
            PasswordDialog PasswordForm = new PasswordDialog();
            if (PasswordForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _ZipPassword = PasswordForm.Password;
            }
            if (_Task.Target != null)
            {
                _Task.Target.Password = _ZipPassword;
            }
        }

        private void SourceListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The filter list is emptied first, then refilled from the selected source.
            SelectionsListView.Items.Clear();
            if ( SourceListView.SelectedIndices.Count != 0)
            {
                // Only the first selected source is shown, found by the same index in
                // _Task.SourceList.
                ConnectionInfo sourceItem = _Task.SourceList[SourceListView.SelectedIndices[0]];
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                foreach (var item in sourceItem.Include)
                {
                    list.Add(item);
                }
                foreach (var item in sourceItem.Exclude)
                {
                    list.Add(item);
                }
                // Both lists are merged and sorted together, so rows come out in one order rather
                // than grouped by kind. For example, Include {*.txt} and Exclude {*.tmp} give rows
                // Exclude *.tmp, then Include *.txt.
                list.Sort();
                foreach (var item in list)
                {
                    ListViewItem selItem = new ListViewItem();
                    // The kind is found by looking the pattern up in Include. A pattern in both
                    // lists appears twice, and both rows are labelled Include.
                    if (sourceItem.Include.Contains(item))
                    {
                        selItem.Text = "Include";
                    }
                    else
                    {
                        selItem.Text = "Exclude";
                    }
                    selItem.SubItems.Add(item);
                    SelectionsListView.Items.Add(selItem);
                }
            }
        }
    }
}
