using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace sync
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        // Form overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            // The browser dialog, the task and the component list are released first, then every
            // child control. base.Dispose sits in the outer finally, so it still runs if one of
            // these throws.
            System.Collections.IEnumerator enumerator = default;
            try
            {
                if (disposing)
                {
                    if (browser is not null)
                    {
                        browser.Dispose();
                    }
                    // There is no null check here, so _Task must be set whenever disposing is
                    // true.
                    _Task.Dispose();
                }
                if (disposing && components is not null)
                {
                    components.Dispose();
                }
                try
                {
                    enumerator = Controls.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var control = (System.Windows.Forms.Control)enumerator.Current;
                        control.Dispose();
                    }
                }
                finally
                {
                    // The non-generic enumerator is disposed only if it implements IDisposable.
                    if (enumerator is System.IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Returns the _Task field itself, so values stored by the wizard pages are read through
        /// this property.
        /// </summary>
        public Task Task
        {
            get
            {
                return _Task;
            }
        }

        /// <summary>
        /// Builds one source row as type text, host, directory and username, in that order. An
        /// unlisted connection type leaves the first column empty.
        /// </summary>
        private System.Windows.Forms.ListViewItem GetListViewItem(ref ConnectionInfo info)
        {
            var item = new System.Windows.Forms.ListViewItem();

            switch (info.Type)
            {
                case IConnection.ConnectionType.FTP:
                    {
                        item.Text = "FTP";
                        break;
                    }

                case IConnection.ConnectionType.Local:
                    {
                        item.Text = "Local";
                        break;
                    }

                case IConnection.ConnectionType.Mobile:
                    {
                        item.Text = "Mobile";
                        break;
                    }

                case IConnection.ConnectionType.Network:
                    {
                        item.Text = "Network";
                        break;
                    }

                case IConnection.ConnectionType.SFTP:
                    {
                        item.Text = "SFTP";
                        break;
                    }

                case IConnection.ConnectionType.Removable:
                    {
                        item.Text = "Removable";
                        break;
                    }

                case IConnection.ConnectionType.Zip:
                    {
                        item.Text = "Zip";
                        break;
                    }

                case IConnection.ConnectionType.Server:
                    {
                        item.Text = "SyncBack4all File Server";
                        break;
                    }
            }

            // A Local connection shows this machine's name as host and its display name as
            // directory. Other connections show the display name as host and Root as directory.
            if (info.Type == IConnection.ConnectionType.Local)
            {
                item.SubItems.Add(System.Environment.MachineName);
                item.SubItems.Add(info.Displayname);
            }
            else
            {
                item.SubItems.Add(info.Displayname);
                item.SubItems.Add(info.Root);
            }

            item.SubItems.Add(info.Username);

            return item;
        }

        /// <summary>
        /// Rejects a new source when it is the same as, or below, an existing source and their
        /// includes overlap in either direction. Returns true when no existing source clashes.
        /// </summary>
        private bool CheckSourceConnection(ref ConnectionInfo connection)
        {
            foreach (var existing in _Task.SourceList)
            {
                var info = existing;
                // '|' binds tighter than '&&', so this reads IsChild && (IsConflict | IsConflict).
                // Both IsConflict calls run whenever IsChild is true.
                if (IsChild(ref connection, ref info) && IsConflict(ref connection, ref info) | IsConflict(ref info, ref connection))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when some include of x lies inside a directory include of y and no exclude
        /// of y covers it. For Local connections the base path is Hostname instead of Root.
        /// </summary>
        private bool IsConflict(ref ConnectionInfo x, ref ConnectionInfo y)
        {
            foreach (string inc1 in x.Include)
            {
                foreach (string inc2 in y.Include)
                {
                    // Only includes of y ending in a separator are treated as directories. File
                    // includes of y never cause a conflict.
                    if (inc2.EndsWith("\\") | inc2.EndsWith("/"))
                    {
                        // Build active source including files
                        string source = y.Root;
                        if (y.Type == IConnection.ConnectionType.Local)
                        {
                            source = y.Hostname;
                        }

                        // Joins base and include with exactly one separator. "C:\Data" + "\Docs\"
                        // and "C:\Data\" + "\Docs\" both give "C:\Data\Docs\", and "C:\Data" +
                        // "Docs\" gives the same. TrimEnd removes every trailing separator, not
                        // just one.
                        if (source.EndsWith(y.DirectorySeperator) & inc2.StartsWith(y.DirectorySeperator))
                        {
                            source = source.TrimEnd(Conversions.ToChar(y.DirectorySeperator));
                        }
                        else if (!source.EndsWith(y.DirectorySeperator) & !inc2.StartsWith(y.DirectorySeperator))
                        {
                            source = source + y.DirectorySeperator;
                        }

                        source = source + inc2;

                        // Build inactive source including file
                        string inactive = x.Root;
                        if (x.Type == IConnection.ConnectionType.Local)
                        {
                            inactive = x.Hostname;
                        }

                        if (inactive.EndsWith(x.DirectorySeperator) & inc1.StartsWith(x.DirectorySeperator))
                        {
                            inactive = inactive.TrimEnd(Conversions.ToChar(x.DirectorySeperator));
                        }
                        else if (!inactive.EndsWith(x.DirectorySeperator) & !inc1.StartsWith(x.DirectorySeperator))
                        {
                            inactive = inactive + x.DirectorySeperator;
                        }

                        inactive = inactive + inc1;


                        // compare
                        if (inactive.StartsWith(source))
                        {
                            bool act = true;

                            foreach (string exclude in y.Exclude)
                            {
                                string check = y.Root;
                                if (y.Type == IConnection.ConnectionType.Local)
                                {
                                    check = y.Hostname;
                                }

                                if (check.EndsWith(y.DirectorySeperator) & exclude.StartsWith(y.DirectorySeperator))
                                {
                                    check = check.TrimEnd(Conversions.ToChar(y.DirectorySeperator));
                                }
                                else if (!check.EndsWith(y.DirectorySeperator) & !exclude.StartsWith(y.DirectorySeperator))
                                {
                                    check = check + y.DirectorySeperator;
                                }

                                check = check + exclude;

                                // An exclude masks the overlap only when it lies under the
                                // directory include and contains x's path. With source "C:\Data\"
                                // and exclude "Old\", the path "C:\Data\Old\a.txt" is masked.
                                if (check.StartsWith(source) & inactive.StartsWith(check))
                                {
                                    act = false;
                                }
                            }

                            if (act)
                            {
                                return true;
                            }

                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when x and y share a type and x's Root equals y's Root or lies under it on the same
        /// host. For Local connections it is also true when x's Hostname lies under y's.
        /// </summary>
        private bool IsChild(ref ConnectionInfo x, ref ConnectionInfo y)
        {
            if (x is not null & y is not null && x.Type == y.Type)
            {
                // CompareString with false compares binary and case-sensitively. The separator
                // appended before StartsWith keeps "C:\Data2" from counting as under "C:\Data".
                if (Operators.CompareString(x.Hostname, y.Hostname, false) == 0)
                {
                    if (Operators.CompareString(x.Root, y.Root, false) == 0)
                    {
                        // same connection
                        return true;
                    }
                    else if (x.Root.StartsWith(y.Root + y.DirectorySeperator))
                    {
                        // X is a child of Y
                        return true;
                    }
                }
                else if (x.Type == IConnection.ConnectionType.Local && x.Hostname.StartsWith(y.Hostname + y.DirectorySeperator))
                {
                    // X is a child of Y
                    return true;
                }
            }

            return false;
        }

        private void SourceAddButton_Click(object sender, System.EventArgs e)
        {
            // The previous dialog is disposed before a new one is made, so only one BrowserForm is
            // held at a time. Source browsing passes true and target browsing passes false.
            if (browser is not null)
            {
                browser.Dispose();
            }

            browser = new BrowserForm(true);

            if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // add browser.Connections to the source box
                bool err = false;
                // Each selected connection is checked against the sources added so far, including
                // those added earlier in this loop. All rejections share one message.
                foreach (ConnectionInfo selected in browser.Connections)
                {
                    var info = selected;
                    if (CheckSourceConnection(ref info))
                    {
                        _Task.SourceList.Add(info);
                        SourceListView.Items.Add(GetListViewItem(ref info));
                    }
                    else
                    {
                        err = true;
                    }
                }

                if (err)
                {
                    Interaction.MsgBox("Some of the selected folders were not added as they have already been added to the task list, or its parent has already been added.", MsgBoxStyle.Information, "Some folders not added");
                }
            }

            // This runs even when the dialog is cancelled, and it removes every source that
            // clashes with the target. CheckConnections is called again after each removal because
            // the indexes after the removed one shift down.
            bool warning = false;
            int con = CheckConnections();
            while (con >= 0)
            {
                _Task.SourceList.RemoveAt(con);
                SourceListView.Items.RemoveAt(con);
                con = CheckConnections();
                warning = true;
            }

            if (warning)
            {
                Interaction.MsgBox("The connections interfere with each other." + '\r' + '\n' + "Please ensure you have not selected the same or sub directory for source and target.", MsgBoxStyle.Exclamation, "Connection Conflict");
            }

            SetButtons();
        }

        private void TargetButton_Click(object sender, System.EventArgs e)
        {
            if (browser is not null)
            {
                browser.Dispose();
            }

            browser = new BrowserForm(false);

            if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // add browser.Connections[0] to the target info

                _Task.Target = browser.Connections[0];
                // Only the first selected connection becomes the target.
                switch (_Task.Target.Type)
                {
                    case IConnection.ConnectionType.FTP:
                        {
                            TargetTypeLabel.Text = "Connection Type: FTP";
                            break;
                        }

                    case IConnection.ConnectionType.Local:
                        {
                            TargetTypeLabel.Text = "Connection Type: Local";
                            break;
                        }

                    case IConnection.ConnectionType.Mobile:
                        {
                            TargetTypeLabel.Text = "Connection Type: Mobile";
                            break;
                        }

                    case IConnection.ConnectionType.Network:
                        {
                            TargetTypeLabel.Text = "Connection Type: Network";
                            break;
                        }

                    case IConnection.ConnectionType.SFTP:
                        {
                            TargetTypeLabel.Text = "Connection Type: SFTP";
                            break;
                        }

                    case IConnection.ConnectionType.Removable:
                        {
                            TargetTypeLabel.Text = "Connection Type: Removable";
                            break;
                        }

                    case IConnection.ConnectionType.Zip:
                        {
                            TargetTypeLabel.Text = "Connection Type: Zip";
                            break;
                        }

                    case IConnection.ConnectionType.Server:
                        {
                            TargetTypeLabel.Text = "Connection Type: SyncBack4all File Server";
                            break;
                        }
                }

                if (_Task.Target.Type == IConnection.ConnectionType.Local)
                {
                    TargetHostLabel.Text = "Host: " + System.Environment.MachineName;
                    TargetFolderLabel.Text = "Directory: " + _Task.Target.Displayname;
                }
                else
                {
                    TargetHostLabel.Text = "Host: " + _Task.Target.Displayname;
                    TargetFolderLabel.Text = "Directory: " + _Task.Target.Root;
                }

                TargetUserLabel.Text = "Username: " + _Task.Target.Username;
            }

            // Cleared before the check so that a valid target re-enables Next on the backup target
            // page.
            targetInvalid = false;

            // Also runs when the dialog is cancelled, so an existing target that now clashes with
            // a source is dropped and its labels are reset.
            if (CheckConnections() >= 0)
            {
                // target switch caused compare error
                _Task.Target = null;

                targetInvalid = true;

                TargetTypeLabel.Text = "Connection Type:";
                TargetHostLabel.Text = "Host: ";
                TargetFolderLabel.Text = "Directory: ";
                TargetUserLabel.Text = "Username: ";

                Interaction.MsgBox("The connections interfere with each other." + '\r' + '\n' + "Please ensure you have not selected the same or sub directory for source and target.", MsgBoxStyle.Exclamation, "Connection Conflict");
            }

            SetButtons();
        }

        private void RadioOWUpdate_CheckedChanged(object sender, System.EventArgs e)
        {
            if (RadioOWUpdate.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.OnewayUpdate;
                InfoLabel.Text = _owupdate;
                // The chosen text is saved as the resting text. The click happens while the
                // pointer is over the radio, so without this MouseLeave would bring back the text
                // saved on MouseEnter.
                _selectedinfo = InfoLabel.Text;

                // The backup radios are cleared here so a backup choice does not stay checked
                // beside a sync method.
                RadioBackup.Checked = false;
                RadioBackupIncremental.Checked = false;
                RadioBackupZip.Checked = false;
            }
        }

        private void RadioOWUpdateAndDelete_CheckedChanged(object sender, System.EventArgs e)
        {
            if (RadioOWUpdateAndDelete.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.OnewayUpdateAndDelete;
                InfoLabel.Text = _owupdateanddelete;
                _selectedinfo = InfoLabel.Text;

                RadioBackup.Checked = false;
                RadioBackupIncremental.Checked = false;
                RadioBackupZip.Checked = false;
            }
        }

        private void RadioOWMirror_CheckedChanged(object sender, System.EventArgs e)
        {
            if (RadioOWMirror.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.OnewayMirror;
                InfoLabel.Text = _owmirror;
                _selectedinfo = InfoLabel.Text;

                RadioBackup.Checked = false;
                RadioBackupIncremental.Checked = false;
                RadioBackupZip.Checked = false;
            }
        }

        private void RadioTWUpdate_CheckedChanged(object sender, System.EventArgs e)
        {
            if (RadioTWUpdate.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.TwowayUpdate;
                InfoLabel.Text = _twupdate;
                _selectedinfo = InfoLabel.Text;

                RadioBackup.Checked = false;
                RadioBackupIncremental.Checked = false;
                RadioBackupZip.Checked = false;
            }
        }

        private void RadioTWMerge_CheckedChanged(object sender, System.EventArgs e)
        {
            if (RadioTWMerge.Checked)
            {
                _Task.MethodType = TaskInfo.TaskMethod.TwowayMerge;
                InfoLabel.Text = _twmerge;
                _selectedinfo = InfoLabel.Text;

                RadioBackup.Checked = false;
                RadioBackupIncremental.Checked = false;
                RadioBackupZip.Checked = false;
            }
        }

        /// <summary>
        /// Saves the current text so Radio_MouseLeave can restore it, then previews the hovered
        /// method.
        /// </summary>
        private void RadioOWUpdate_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _owupdate;
        }

        private void RadioOWUpdateAndDelete_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _owupdateanddelete;
        }

        private void RadioOWMirror_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _owmirror;
        }

        private void RadioTWUpdate_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _twupdate;
        }

        private void RadioTWMerge_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _twmerge;
        }

        /// <summary>
        /// Shared leave handler for the method radios. It restores whatever the last enter or
        /// checked handler saved.
        /// </summary>
        private void Radio_MouseLeave(object sender, System.EventArgs e)
        {
            InfoLabel.Text = _selectedinfo;
        }

        /// <summary>
        /// Returns the index of the first source that interferes with the target, or -1 when none
        /// does or no target is set.
        /// </summary>
        private int CheckConnections()
        {
            for (int source = 0, loopTo = _Task.SourceCount; source <= loopTo; source++)
            {
                if (_Task[source] is not null & _Task.Target is not null && _Task[source].Type == _Task.Target.Type)
                {
                    if (Operators.CompareString(_Task[source].Hostname, _Task.Target.Hostname, false) == 0)
                    {
                        // Same type, host and root means both sides point at the same folder.
                        if (Operators.CompareString(_Task[source].Root, _Task.Target.Root, false) == 0)
                        {
                            // root collision
                            return source;
                        }
                        else if (_Task[source].Root.StartsWith(_Task.Target.Root + _Task.Target.DirectorySeperator))
                        {
                            // target is in source
                            return source;
                        }
                        else if (_Task.Target.Root.StartsWith(_Task[source].Root + _Task[source].DirectorySeperator))
                        {
                            // target is child of source/...root
                            string sub = _Task.Target.Root.Substring(_Task[source].Root.Length);
                            // Builds the target's path relative to the source, wrapped in
                            // separators. For source Root "/data", target Root "/data/backup" and
                            // separator "/", this gives "/backup/".
                            if (!sub.EndsWith(_Task.Target.DirectorySeperator))
                            {
                                sub = sub + _Task.Target.DirectorySeperator;
                            }

                            if (!sub.StartsWith(_Task.Target.DirectorySeperator))
                            {
                                sub = _Task.Target.DirectorySeperator + sub;
                            }

                            // The include match and the fall-through both return this source, so
                            // any target under a same-host source root is reported.
                            foreach (string inc in _Task[source].Include)
                            {
                                if (inc.StartsWith(sub))
                                {
                                    return source;
                                }
                            }

                            return source;
                        }
                    }
                    else if (_Task[source].Type == IConnection.ConnectionType.Local)
                    {
                        // For Local connections the folder path is in Hostname. A source inside
                        // the target is always reported.
                        if (_Task[source].Hostname.StartsWith(_Task.Target.Hostname + _Task.Target.DirectorySeperator))
                        {
                            return source;
                        }
                        else if (_Task.Target.Hostname.StartsWith(_Task[source].Hostname + _Task[source].DirectorySeperator))
                        {
                            // target is child of source/...root
                            string sub = _Task.Target.Hostname.Substring(_Task[source].Hostname.Length);
                            if (!sub.EndsWith(_Task.Target.DirectorySeperator))
                            {
                                sub = sub + _Task.Target.DirectorySeperator;
                            }

                            if (!sub.StartsWith(_Task.Target.DirectorySeperator))
                            {
                                sub = _Task.Target.DirectorySeperator + sub;
                            }

                            // The target interferes when it lies in an included folder or holds one.
                            foreach (string inc in _Task[source].Include)
                            {
                                // With source "C:\Data" and target "C:\Data\Backup", sub is
                                // "\Backup\". An include "\Backup\Old\" lies in it and an include
                                // "\" holds it, so both are reported.
                                if (inc.StartsWith(sub) || sub.StartsWith(inc))
                                {
                                    return source;
                                }
                            }
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Keeps the task name in step with the box, and refreshes Next, which stays disabled while
        /// the name is empty.
        /// </summary>
        private void NameBox_TextChanged(object sender, System.EventArgs e)
        {
            Task.Name = NameBox.Text;
            SetButtons();
        }

        private void ButtonNext_Click(object sender, System.EventArgs e)
        {
            if (TabControler.SelectedTab.Equals(TabPageName))
            {
                TabControler.SelectedTab = TabPageSourceKnown;
            }
            else if (TabControler.SelectedTab.Equals(TabPageSourceKnown))
            {
                if (RadioManual.Checked)
                {
                    TabControler.SelectedTab = TabPageSource;
                }
                else if (RadioDesktop.Checked)
                {
                    // A known folder replaces any sources chosen before, so the task holds exactly
                    // this one Local source.
                    _Task.SourceList.Clear();

                    string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    // Trailing backslashes are trimmed because the path checks append
                    // DirectorySeperator themselves and would otherwise match against a doubled
                    // separator.
                    _Task.SourceList.Add(new ConnectionInfo(desktop.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "Desktop", 0, null, null, null));
                    ToTarget();
                }
                else if (RadioDocs.Checked)
                {
                    _Task.SourceList.Clear();

                    string docs = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    _Task.SourceList.Add(new ConnectionInfo(docs.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "My Documents", 0, null, null, null));
                    ToTarget();
                }
                else if (RadioFavorites.Checked)
                {
                    _Task.SourceList.Clear();

                    string favorites = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites);
                    _Task.SourceList.Add(new ConnectionInfo(favorites.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "Favorites", 0, null, null, null));
                    ToTarget();
                }
                else if (RadioMusic.Checked)
                {
                    _Task.SourceList.Clear();

                    string music = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
                    _Task.SourceList.Add(new ConnectionInfo(music.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "My Music", 0, null, null, null));
                    ToTarget();
                }
                else if (RadioPicture.Checked)
                {
                    _Task.SourceList.Clear();

                    string picture = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                    _Task.SourceList.Add(new ConnectionInfo(picture.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "My Pictures", 0, null, null, null));
                    ToTarget();
                }
                else if (RadioLiveMail.Checked)
                {
                    _Task.SourceList.Clear();

                    var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Live Mail", false);
                    string livemail = key.GetValue("Store Root").ToString();
                    key.Close();
                    _Task.SourceList.Add(new ConnectionInfo(livemail.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "Windows Live Mail", 0, null, null, null));
                    ToTarget();
                }
                else if (RadioMail.Checked)
                {
                    _Task.SourceList.Clear();

                    var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows Mail", false);
                    string mail = key.GetValue("Store Root").ToString();
                    key.Close();
                    _Task.SourceList.Add(new ConnectionInfo(mail.TrimEnd('\\'), @"\", "", "", "", IConnection.ConnectionType.Local, "Windows Mail", 0, null, null, null));
                    ToTarget();
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageSource))
            {
                ToTarget();
            }
            else if (TabControler.SelectedTab.Equals(TabPageTargetBackup))
            {
                TabControler.SelectedTab = TabPageFilter;
            }
            else if (TabControler.SelectedTab.Equals(TabPageTarget))
            {
                TabControler.SelectedTab = TabPageFilter;
            }
            else if (TabControler.SelectedTab.Equals(TabPageFilter))
            {
                // A new filter is built each time, so moving back and forth between pages never
                // adds the same entries twice.
                var exclude = new ExcludeFilter();
                exclude.SkipReadOnly = CheckBoxReadOnly.Checked;
                exclude.SkipHidden = CheckBoxHidden.Checked;
                exclude.SkipSystem = CheckBoxSystem.Checked;
                for (int item = 0, loopTo = FileFilters.Items.Count - 1; item <= loopTo; item++)
                    exclude.AddFileFilter(FileFilters.Items[item].Text);
                for (int item = 0, loopTo1 = FolderFilters.Items.Count - 1; item <= loopTo1; item++)
                    exclude.AddFolderFilter(FolderFilters.Items[item].Text);
                _Task.ExcludeFilter = exclude;
                TabControler.SelectedTab = TabPageSchedule;
            }
            else if (TabControler.SelectedTab.Equals(TabPageSchedule))
            {
                // The schedule is captured only when moving forward off the schedule page.
                _Task.Info.ScheduleInfo = this.SchedulePanel1.GetScheduleInfo();
                TabControler.SelectedTab = TabPageAdvanced;
            }
            else if (TabControler.SelectedTab.Equals(TabPageAdvanced))
            {
                // Skip is also the result when no conflict radio is checked.
                var conflicts = AdvancedOptions.ConflictAction.Skip;
                if (this.RadioButtonConflictSkip.Checked)
                {
                    conflicts = AdvancedOptions.ConflictAction.Skip;
                }
                else if (this.RadioButtonConflictSource.Checked)
                {
                    conflicts = AdvancedOptions.ConflictAction.CopyToSource;
                }
                else if (this.RadioButtonConflictTarget.Checked)
                {
                    conflicts = AdvancedOptions.ConflictAction.CopyToTarget;
                }
                else if (this.RadioButtonConflictOldest.Checked)
                {
                    conflicts = AdvancedOptions.ConflictAction.OverwriteOldest;
                }

                // This runs on the Finish click. The button carries DialogResult.OK, so the dialog
                // closes after the options are stored.
                var options = new AdvancedOptions(this.CheckBoxSavePrevious.Checked, this.CheckBoxSafeCopy.Checked, this.CheckBoxEstimate.Checked, this.CheckBoxLock.Checked, this.CheckBoxReconnect.Checked, this.CheckBoxCaseSensitive.Checked, false, Conversions.ToInteger(this.Buffer.Value), conflicts);
                _Task.AdvancedOptions = options;
                _Task.Email = email.Text;
                _Task.Info.Email = email.Text;
                _Task.Info.EnableStartNotification = emailStart.Checked;
                _Task.Info.EnableEndNotification = emailEnd.Checked;
                _Task.Info.EnableErrorNotification = emailError.Checked;
                _Task.Info.EnableSummaryNotification = emailSummary.Checked;
            }

            SetButtons();
        }

        /// <summary>
        /// Incremental and zip backups use the backup target page. Every other method, plain Backup
        /// included, uses the normal target page.
        /// </summary>
        private void ToTarget()
        {
            if (_Task.MethodType == TaskInfo.TaskMethod.BackupIncremental | _Task.MethodType == TaskInfo.TaskMethod.BackupZip)
            {
                TabControler.SelectedTab = TabPageTargetBackup;
            }
            else
            {
                TabControler.SelectedTab = TabPageTarget;
            }
        }

        /// <summary>
        /// Sets Previous, Next and the Next caption for the current page, then writes the step into
        /// the title.
        /// </summary>
        private void SetButtons()
        {
            if (TabControler.SelectedTab.Equals(TabPageName))
            {
                ButtonPrevious.Enabled = false;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                // CompareString treats null and "" as equal, so an empty name disables Next.
                if (Operators.CompareString(NameBox.Text, null, false) == 0)
                {
                    ButtonNext.Enabled = false;
                }
                else
                {
                    ButtonNext.Enabled = true;
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageSourceKnown))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                ButtonNext.Enabled = true;
            }
            else if (TabControler.SelectedTab.Equals(TabPageSource))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                if (_Task.SourceCount == 0)
                {
                    ButtonNext.Enabled = false;
                }
                else
                {
                    ButtonNext.Enabled = true;
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageTarget))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                if (_Task.Target is null)
                {
                    ButtonNext.Enabled = false;
                }
                else
                {
                    ButtonNext.Enabled = true;
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageTargetBackup))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                if (_Task.Target is null)
                {
                    ButtonNext.Enabled = false;
                    ButtonNewFolder.Enabled = false;
                }
                else
                {
                    // A target rejected by the last target browse keeps Next disabled here while
                    // New Folder stays enabled.
                    ButtonNext.Enabled = !targetInvalid;
                    ButtonNewFolder.Enabled = true;
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageFilter))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                ButtonNext.Enabled = true;
            }
            else if (TabControler.SelectedTab.Equals(TabPageSchedule))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Next";
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.None;
                ButtonNext.Enabled = true;
            }
            else if (TabControler.SelectedTab.Equals(TabPageAdvanced))
            {
                ButtonPrevious.Enabled = true;
                ButtonNext.Text = "Finish";
                // Only the last page turns Next into Finish with DialogResult.OK. Every other page
                // resets it to None so the dialog stays open.
                ButtonNext.DialogResult = System.Windows.Forms.DialogResult.OK;
                ButtonNext.Enabled = true;
            }

            if (_edit)
            {
                // The step is one-based. SelectedIndex 2 with eight tabs gives "(3 of 8)".
                Text = "Edit Task Wizard (" + Conversions.ToString(TabControler.SelectedIndex + 1) + " of " + Conversions.ToString(TabControler.TabCount) + ")";
            }
            else
            {
                Text = "New Task Wizard (" + Conversions.ToString(TabControler.SelectedIndex + 1) + " of " + Conversions.ToString(TabControler.TabCount) + ")";
            }
        }

        private void ButtonPrevious_Click(object sender, System.EventArgs e)
        {
            if (TabControler.SelectedTab.Equals(TabPageSourceKnown))
            {
                TabControler.SelectedTab = TabPageName;
            }
            else if (TabControler.SelectedTab.Equals(TabPageSource))
            {
                TabControler.SelectedTab = TabPageSourceKnown;
            }
            else if (TabControler.SelectedTab.Equals(TabPageTarget))
            {
                // Returns to whichever source page was used, based on RadioManual.
                if (RadioManual.Checked)
                {
                    TabControler.SelectedTab = TabPageSource;
                }
                else
                {
                    TabControler.SelectedTab = TabPageSourceKnown;
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageTargetBackup))
            {
                if (RadioManual.Checked)
                {
                    TabControler.SelectedTab = TabPageSource;
                }
                else
                {
                    TabControler.SelectedTab = TabPageSourceKnown;
                }
            }
            else if (TabControler.SelectedTab.Equals(TabPageFilter))
            {
                ToTarget();
            }
            else if (TabControler.SelectedTab.Equals(TabPageSchedule))
            {
                TabControler.SelectedTab = TabPageFilter;
            }
            else if (TabControler.SelectedTab.Equals(TabPageAdvanced))
            {
                TabControler.SelectedTab = TabPageSchedule;
            }

            SetButtons();
        }

        private void ButtonAddFile_Click(object sender, System.EventArgs e)
        {
            // InputBox returns "" when cancelled, so cancelling adds nothing.
            string filter = Interaction.InputBox("Specify a file name to exclude", "File filter");
            if (Operators.CompareString(filter, "", false) != 0)
            {
                FileFilters.Items.Add(filter);
            }
        }

        private void ButtonFolder_Click(object sender, System.EventArgs e)
        {
            string filter = Interaction.InputBox("Specify a folder name to exclude", "Folder filter");
            if (Operators.CompareString(filter, "", false) != 0)
            {
                FolderFilters.Items.Add(filter);
            }
        }

        private void ButtonDeleteFile_Click(object sender, System.EventArgs e)
        {
            // Only a single selected filter is removed. With none or several selected, nothing
            // happens.
            if (FileFilters.SelectedItems.Count == 1)
            {
                FileFilters.Items.RemoveAt(FileFilters.SelectedIndices[0]);
            }
        }

        private void ButtonDeleteFolder_Click(object sender, System.EventArgs e)
        {
            if (FolderFilters.SelectedItems.Count == 1)
            {
                FolderFilters.Items.RemoveAt(FolderFilters.SelectedIndices[0]);
            }
        }

        private void ButtonAddType_Click(object sender, System.EventArgs e)
        {
            string filter = Interaction.InputBox("Specify a file type to exclude", "File filter");
            if (Operators.CompareString(filter, "", false) != 0)
            {
                // Normalises the type to a wildcard. "txt" and ".txt" both become "*.txt", and
                // "*.txt" is kept as entered.
                if (filter.StartsWith("*."))
                {
                    FileFilters.Items.Add(filter);
                }
                else if (filter.StartsWith("."))
                {
                    FileFilters.Items.Add("*" + filter);
                }
                else
                {
                    FileFilters.Items.Add("*." + filter);
                }
            }
        }

        /// <summary>
        /// The backup radios share the enter and save scheme of the sync radios, so
        /// Radio_MouseLeave can restore the previous text.
        /// </summary>
        private void RadioBackup_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _bcopy;
        }

        private void RadioBackupZip_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _bcompress;
        }

        private void RadioBackupIncremental_MouseEnter(object sender, System.EventArgs e)
        {
            _selectedinfo = InfoLabel.Text;
            InfoLabel.Text = _bincremental;
        }
    }
}
