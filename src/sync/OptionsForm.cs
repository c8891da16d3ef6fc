/*
 * Builds in code a fixed dialog for the run, schedule, log, reconnect, start-up and file server
 * settings of a Config. The constructor lays out one row per setting through Row, then fills each
 * control from the Config, clamped to the control's range. The start-up and file server values are
 * read through Try, which turns any failed read into false or an empty password. On OK those
 * values are written only when they differ from a fresh read, while the other settings are always
 * assigned.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// Edits the program settings kept in Config that no other dialog edits. OK writes them back
    /// into the Config it was given.
    /// </summary>
    public class OptionsForm : Form
    {
        /// <summary>
        /// Kept so OK can write into it; the form edits this object in place.
        /// </summary>
        private readonly Config _config;
        private readonly NumericUpDown _maxtasks = new NumericUpDown { Minimum = 0, Maximum = 20 };
        private readonly CheckBox _missed = new CheckBox { Text = "Run tasks whose scheduled time was missed", AutoSize = true };
        private readonly ComboBox _priority = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _minimized = new CheckBox { Text = "Start minimised", AutoSize = true };
        private readonly CheckBox _launch = new CheckBox { Text = "Launch when I log on", AutoSize = true };
        private readonly NumericUpDown _logsize = new NumericUpDown { Minimum = 0, Maximum = 1000000 };
        private readonly NumericUpDown _reconnects = new NumericUpDown { Minimum = 0, Maximum = 1000 };
        private readonly NumericUpDown _wait = new NumericUpDown { Minimum = 0, Maximum = 3600 };
        private readonly CheckBox _fileserver = new CheckBox { Text = "Run the file server", AutoSize = true };
        private readonly TextBox _password = new TextBox { PasswordChar = '*' };

        /// <summary>
        /// A position in this array is the combo box index, so the order of the added items, the
        /// lookup in the constructor and the read in OK_Click all depend on it.
        /// </summary>
        private static readonly ProcessPriorityClass[] Priorities = { ProcessPriorityClass.Idle, ProcessPriorityClass.BelowNormal, ProcessPriorityClass.Normal, ProcessPriorityClass.AboveNormal, ProcessPriorityClass.High };

        public OptionsForm(Config config)
        {
            _config = config;
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 360);
            foreach (ProcessPriorityClass p in Priorities)
                _priority.Items.Add(p.ToString());
            // Each Row call moves y down 30, so ten rows start at 12 and end at 282, leaving room
            // for the buttons at 324 in the 360-high client area.
            int y = 12;
            Row("Running tasks at once (0 = 20):", _maxtasks, ref y);
            Row(null, _missed, ref y);
            Row("Priority:", _priority, ref y);
            Row(null, _minimized, ref y);
            Row(null, _launch, ref y);
            Row("Log size (lines):", _logsize, ref y);
            Row("Reconnect attempts:", _reconnects, ref y);
            Row("Seconds between attempts:", _wait, ref y);
            Row(null, _fileserver, ref y);
            Row("File server password:", _password, ref y);
            // Because DialogResult is set, the dialog still closes with OK after OK_Click runs,
            // even when saving the start-up settings fails.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(230, 324) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(315, 324) };
            ok.Click += OK_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            // NumericUpDown.Value throws outside Minimum..Maximum, so config values are clamped
            // first: a MaxRunningTasks of 50 shows as 20, and -3 shows as 0.
            _maxtasks.Value = Math.Min(_maxtasks.Maximum, Math.Max(0, config.MaxRunningTasks));
            _missed.Checked = config.RunMissedTaskes;
            // A priority missing from Priorities gives an IndexOf of -1, so the list falls back to
            // the first entry, Idle, which OK then saves.
            _priority.SelectedIndex = Math.Max(0, Array.IndexOf(Priorities, config.Priority));
            _minimized.Checked = config.StartMinimized;
            _logsize.Value = Math.Min(_logsize.Maximum, Math.Max(0, config.LogSize));
            _reconnects.Value = Math.Min(_reconnects.Maximum, Math.Max(0, config.MaxReconnects));
            _wait.Value = Math.Min(_wait.Maximum, Math.Max(0, config.ReconnectWait));
            // These live in the registry or beside the program; where they can't be read (an
            // absent key under Mono) they show as off.
            _launch.Checked = Try(() => config.LaunchAtStartup);
            _fileserver.Checked = Try(() => config.UseFileServer);
            // Try returns null for a failed read, so the box shows empty.
            _password.Text = Try(() => config.FileServerPassword) ?? "";
        }

        /// <summary>
        /// A labelled row puts the label at x 12 and the control at x 220, 160 wide; with a null
        /// label the check box starts at x 12 and keeps its own size.
        /// </summary>
        private void Row(string label, Control control, ref int y)
        {
            if (label != null)
            {
                Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), AutoSize = true });
                control.Location = new Point(220, y);
                control.Width = 160;
            }
            else
            {
                control.Location = new Point(12, y);
            }
            Controls.Add(control);
            y += 30;
        }

        /// <summary>
        /// Any exception becomes default(T), which is false for the check boxes and null for the
        /// password.
        /// </summary>
        private static T Try<T>(Func<T> read)
        {
            try { return read(); }
            catch (Exception) { return default(T); }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            _config.MaxRunningTasks = (int)_maxtasks.Value;
            _config.RunMissedTaskes = _missed.Checked;
            // SelectedIndex is at least 0 here, because the constructor always selects an entry
            // and a DropDownList can't be cleared by typing.
            _config.Priority = Priorities[_priority.SelectedIndex];
            _config.StartMinimized = _minimized.Checked;
            _config.LogSize = (int)_logsize.Value;
            _config.MaxReconnects = (int)_reconnects.Value;
            _config.ReconnectWait = (int)_wait.Value;
            try
            {
                // Each of these is written only when it differs from what Try reads now, so
                // unchanged values are never written; the first write that throws skips the rest
                // and shows the message.
                if (_launch.Checked != Try(() => _config.LaunchAtStartup)) _config.LaunchAtStartup = _launch.Checked;
                if (_fileserver.Checked != Try(() => _config.UseFileServer)) _config.UseFileServer = _fileserver.Checked;
                if (_password.Text != (Try(() => _config.FileServerPassword) ?? "")) _config.FileServerPassword = _password.Text;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(ex, "");
                Microsoft.VisualBasic.Interaction.MsgBox("The start-up and file server settings could not be saved: " + ex.Message, Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Options");
            }
        }
    }
}
