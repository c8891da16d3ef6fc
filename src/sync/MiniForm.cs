/*
 * Shows a small status window that lists tasks, one row each, with a state icon and a text suffix
 * such as "Analysing" or "Complete". Each row is keyed by the task id held in its Tag. The main
 * form passed to the constructor supplies task names through GetTaskName. It is also shown in
 * place of this window when the user maximizes it, double-clicks its title bar or activates a row.
 * A placeholder row tagged "blank" stands in when no task row is left. Adding and removing rows
 * resize the window to 8 plus 20 pixels per row and pin it to the bottom-right corner of the
 * primary screen's working area, and closing only hides it unless Close is called with shutdown
 * set.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace sync
{
    [DesignerGenerated()]
    public class MiniForm : Form
    {
        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is not null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private IContainer components;

        /// <summary>
        /// Builds one full-size list with a single headerless column and an image list. The image
        /// list's key names are the ImageKey values that AddItem and EditItem assign, and its
        /// images come from the form's resources.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MiniForm));
            ListView1 = new ListView();
            TaskColumn = new ColumnHeader();
            ImageList1 = new ImageList(components);
            SuspendLayout();
            // 
            // ListView1
            // 
            ListView1.Activation = ItemActivation.TwoClick;
            ListView1.BorderStyle = BorderStyle.None;
            ListView1.Columns.AddRange(new ColumnHeader[] { TaskColumn });
            ListView1.Dock = DockStyle.Fill;
            ListView1.FullRowSelect = true;
            ListView1.HeaderStyle = ColumnHeaderStyle.None;
            ListView1.Location = new Point(0, 0);
            ListView1.MultiSelect = false;
            ListView1.Name = "ListView1";
            ListView1.Size = new Size(224, 64);
            ListView1.SmallImageList = ImageList1;
            ListView1.TabIndex = 0;
            ListView1.UseCompatibleStateImageBehavior = false;
            ListView1.View = View.Details;
            // 
            // TaskColumn
            // 
            TaskColumn.Text = "Task";
            TaskColumn.Width = 283;
            // 
            // ImageList1
            // 
            ImageList1.ImageStream = (ImageListStreamer)resources.GetObject("ImageList1.ImageStream");
            ImageList1.TransparentColor = Color.Transparent;
            ImageList1.Images.SetKeyName(0, "analyse");
            ImageList1.Images.SetKeyName(1, "done");
            ImageList1.Images.SetKeyName(2, "sync");
            ImageList1.Images.SetKeyName(3, "restore");
            ImageList1.Images.SetKeyName(4, "cancel");
            ImageList1.Images.SetKeyName(5, "errors");
            // 
            // MiniForm
            // 
            AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(224, 64);
            Controls.Add(ListView1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimizeBox = false;
            Name = "MiniForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "SyncBack4all";
            ResumeLayout(false);
        }

        private ListView _ListView1;

        /// <summary>
        /// Setting the list moves the ItemActivate subscription: the handler is detached from the
        /// previous list and attached to the new one. A fresh delegate still detaches the old
        /// subscription because delegates to the same method on the same instance compare equal.
        /// </summary>
        internal virtual ListView ListView1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _ListView1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                var value2 = new EventHandler(ListView1_ItemActivate);
                if (_ListView1 is not null)
                {
                    _ListView1.ItemActivate -= value2;
                }

                _ListView1 = value;
                if (_ListView1 is not null)
                {
                    _ListView1.ItemActivate += value2;
                }
            }
        }

        private ImageList _ImageList1;

        internal virtual ImageList ImageList1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _ImageList1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                _ImageList1 = value;
            }
        }

        private ColumnHeader _TaskColumn;

        internal virtual ColumnHeader TaskColumn
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TaskColumn;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                _TaskColumn = value;
            }
        }

        /// <summary>
        /// Blank marks the placeholder row, which has no icon and ignores the task name.
        /// </summary>
        public enum Process
        {
            Analyse = 0,
            Sync = 1,
            Restore = 2,
            Done = 3,
            Cancelled = 4,
            Errors = 5,
            Blank = 6,
            Realtime = 7
        }

        /// <summary>
        /// Main form that supplies task names and navigation, and is shown in place of this window.
        /// </summary>
        private MainForm _base;
        /// <summary>
        /// Set by Close; while false, a close request is turned into a hide.
        /// </summary>
        private bool _close;
        /// <summary>
        /// Fixed outer width that the Size setter locks the window to.
        /// </summary>
        private int _width;
        /// <summary>
        /// True while hidden through Hide; the resize and move handlers leave the layout alone
        /// while it is set.
        /// </summary>
        private bool _hidden;

        public MiniForm(ref MainForm @base)
        {
            FormClosing += MiniForm_FormClosing;
            Resize += MiniForm_Resize;
            Move += MiniForm_Move;
            _width = 240;
            _hidden = false;
            InitializeComponent();
            _base = @base;
            // Added last, after the main form is stored; this AddItem call sizes the window to one
            // row, a client height of 28.
            AddItem("blank", "", Process.Blank);
        }

        /// <summary>
        /// Hides Form.Size and takes the value as a client size. Both limits are first widened to
        /// any height from 10 to 500 at the fixed width, then the client size is applied. The
        /// height is then locked to the resulting outer height, with the maximum one pixel higher,
        /// so a drag can change it by at most that pixel. For example, with 2 rows AddItem passes a
        /// client height of 48.
        /// </summary>
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                MinimumSize = new Size(_width, 10);
                MaximumSize = new Size(_width, 500);
                ClientSize = value;
                MinimumSize = new Size(_width, base.Size.Height);
                MaximumSize = new Size(_width, base.Size.Height + 1);
                // The single column follows the client width so each row's text spans the window.
                ListView1.Columns[0].Width = ClientSize.Width;
                // Puts the window's bottom-right corner on the bottom-right of the primary working
                // area; Show and the resize and move handlers repeat this placement.
                Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width, Screen.PrimaryScreen.WorkingArea.Height - Height);
            }
        }

        /// <summary>
        /// Hides Form.Close. Without shutdown, MiniForm_FormClosing cancels the close and hides the
        /// window, so the form stays usable for later Show calls; Close(true) really closes it.
        /// </summary>
        public new void Close(bool shutdown = false)
        {
            _close = shutdown;
            base.Close();
        }

        private void MiniForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_close)
            {
                e.Cancel = true;
                Hide();
            }
        }

        public new void Show()
        {
            // A window hidden away from its corner (a maximize leaves it at the top left) shows
            // there again.
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width, Screen.PrimaryScreen.WorkingArea.Height - Height);
            // Cleared first so later resize and move events are handled again.
            _hidden = false;
            Visible = true;
            // Kept above other windows only while shown; Hide drops TopMost again.
            TopMost = true;
            base.Show();
        }

        /// <summary>
        /// Hides Form.Hide. Setting _hidden stops the resize and move handlers from placing the
        /// window or opening the main form while it is away.
        /// </summary>
        public new void Hide()
        {
            _hidden = true;
            Visible = false;
            TopMost = false;
            base.Hide();
        }

        private const int WM_SYSCOMMAND = 274;
        private const int SC_MINIMIZE = 61472;
        private const int SC_MAXIMIZE = 61488;
        private const int SC_RESTORE = 61728;
        private const int WM_NCLBUTTONDBLCLK = 163;
        private const int WM_MOVE = 3;

        /// <summary>
        /// A maximize command or a title-bar double-click opens the main form and hides this window
        /// instead. m.Result is set and the base handler is skipped, so this window is not
        /// maximized through those messages. Other messages are first offered to the main form's
        /// EndSession and reach the base handler only when that returns false.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SYSCOMMAND)
            {
                if (m.WParam == (IntPtr)SC_MAXIMIZE)
                {
                    _base.Show();
                    Hide();
                    m.Result = (IntPtr)1;
                    return;
                }
            }
            else if (m.Msg == WM_NCLBUTTONDBLCLK)
            {
                _base.Show();
                Hide();
                m.Result = (IntPtr)1;
                return;
            }

            if (_base is not null && _base.EndSession(ref m))
            {
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Enforces the row-based height and the corner placement only in the normal state and
        /// while not hidden through Hide.
        /// </summary>
        private void MiniForm_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Normal & !_hidden)
            {
                // The height is 8 plus 20 per row. For example, 3 rows give a client height of 68.
                // This assigns the Size property declared here, so the height lock is applied
                // again. A window of that height already is left as it is, as under X11 each
                // setting of the size is answered with another resize.
                if (ClientSize.Height != 8 + 20 * ListView1.Items.Count)
                    Size = new Size(ClientSize.Width, 8 + 20 * ListView1.Items.Count);
                // Runs even when the height was already right, so the column and the corner
                // placement stay in step with the form and the working area.
                ListView1.Columns[0].Width = ClientSize.Width;
                Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width, Screen.PrimaryScreen.WorkingArea.Height - Height);
            }
        }

        private void MiniForm_Move(object sender, EventArgs e)
        {
            // A window manager maximizes the window itself, without the messages WndProc takes,
            // and Mono on 64-bit systems reads its state as normal: a window that it has moved to
            // the working area's top left and grown to the one pixel of height the lock leaves was
            // maximized there (a drag keeps the height), and the main window opens as WndProc
            // opens it.
            if (Location == Screen.PrimaryScreen.WorkingArea.Location & Size.Height == MaximumSize.Height & !_hidden)
            {
                _base.Show();
                Hide();
            }
            else if (!_hidden)
            {
                // Any other move snaps the window back to its corner, so it can't be left
                // elsewhere by a drag.
                Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width, Screen.PrimaryScreen.WorkingArea.Height - Height);
            }
        }

        /// <summary>
        /// Adds a row for id, or updates the existing row through EditItem when one already has
        /// that Tag. EditItem calls back here only when no row has the id, so the two never loop.
        /// Tags are compared as strings with binary, case-sensitive comparison.
        /// </summary>
        public void AddItem(string id, string name, Process state)
        {
            foreach (ListViewItem item in ListView1.Items)
            {
                if (Operators.ConditionalCompareObjectEqual(item.Tag, id, false))
                {
                    EditItem(id, name, state);
                    return;
                }
            }

            ListViewItem _item = null;
            switch (state)
            {
                case Process.Analyse:
                    {
                        _item = new ListViewItem(name + " - Analysing", "analyse");
                        break;
                    }

                case Process.Sync:
                    {
                        _item = new ListViewItem(name + " - Synchronizing", "sync");
                        break;
                    }

                case Process.Restore:
                    {
                        _item = new ListViewItem(name + " - Restore", "restore");
                        break;
                    }

                case Process.Done:
                    {
                        _item = new ListViewItem(name + " - Complete", "done");
                        break;
                    }

                case Process.Cancelled:
                    {
                        _item = new ListViewItem(name + " - Cancelled", "cancel");
                        break;
                    }

                case Process.Errors:
                    {
                        _item = new ListViewItem(name + " - Error", "errors");
                        break;
                    }

                case Process.Blank:
                    {
                        _item = new ListViewItem("No active tasks");
                        break;
                    }

                case Process.Realtime:
                    {
                        _item = new ListViewItem(name + " - Real-Time", "analyse");
                        break;
                    }
            }

            // _item stays null only for a state outside the enum's named values, and then nothing
            // is added.
            if (_item is not null)
            {
                _item.Tag = id;
                // The placeholder is dropped only when it is the sole row, just before the first
                // real row is added.
                if (ListView1.Items.Count == 1 && Operators.ConditionalCompareObjectEqual(ListView1.Items[0].Tag, "blank", false))
                {
                    ListView1.Items[0].Remove();
                }

                ListView1.Items.Add(_item);
                // Goes through the Size property so the height lock follows the new count; a
                // fourth row, for example, gives a client height of 8 + 20 × 4 = 88.
                Size = new Size(ClientSize.Width, 8 + 20 * ListView1.Items.Count);
            }
        }

        /// <summary>
        /// Updates the text and icon of the row tagged id, with the text built as the name plus a
        /// state suffix; if several rows share the id, the last one is changed. A Blank state
        /// leaves the row as it is, and an id with no row is added through AddItem. The window is
        /// not resized, as the row count stays the same.
        /// </summary>
        public void EditItem(string id, string name, Process state)
        {
            ListViewItem _item = null;
            foreach (ListViewItem item in ListView1.Items)
            {
                if (Operators.ConditionalCompareObjectEqual(item.Tag, id, false))
                {
                    _item = item;
                }
            }

            if (_item is null)
            {
                AddItem(id, name, state);
                return;
            }

            switch (state)
            {
                case Process.Analyse:
                    {
                        _item.Text = name + " - Analysing";
                        _item.ImageKey = "analyse";
                        break;
                    }

                case Process.Sync:
                    {
                        _item.Text = name + " - Synchronizing";
                        _item.ImageKey = "sync";
                        break;
                    }

                case Process.Restore:
                    {
                        _item.Text = name + " - Restore";
                        _item.ImageKey = "restore";
                        break;
                    }

                case Process.Done:
                    {
                        _item.Text = name + " - Complete";
                        _item.ImageKey = "done";
                        break;
                    }

                case Process.Cancelled:
                    {
                        _item.Text = name + " - Cancelled";
                        _item.ImageKey = "cancel";
                        break;
                    }

                case Process.Errors:
                    {
                        _item.Text = name + " - Error";
                        _item.ImageKey = "errors";
                        break;
                    }

                case Process.Blank:
                    {
                        break;
                    }

                case Process.Realtime:
                    {
                        _item.Text = name + " - Real-Time";
                        _item.ImageKey = "restore";
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes the row tagged id. If none remain, the placeholder is restored and its AddItem
        /// call resizes the window; otherwise the window shrinks to the remaining rows, for example
        /// 2 rows give a client height of 48.
        /// </summary>
        public void RemoveItem(string id)
        {
            foreach (ListViewItem item in ListView1.Items)
            {
                if (Operators.ConditionalCompareObjectEqual(item.Tag, id, false))
                {
                    item.Remove();
                }
            }

            if (ListView1.Items.Count == 0)
            {
                AddItem("blank", "", Process.Blank);
            }
            else
            {
                Size = new Size(ClientSize.Width, 8 + 20 * ListView1.Items.Count);
            }
        }

        /// <summary>
        /// These start and finish methods map task events to states, and every finish shows Done.
        /// Each looks the name up again through the main form, and because EditItem adds missing
        /// ids, an event for an id with no row yet creates that row.
        /// </summary>
        public void AnalysisStart(string id)
        {
            EditItem(id, _base.GetTaskName(id), Process.Analyse);
        }

        public void AnalysisFinished(string id)
        {
            EditItem(id, _base.GetTaskName(id), Process.Done);
        }

        public void SyncStart(string id)
        {
            EditItem(id, _base.GetTaskName(id), Process.Sync);
        }

        public void SyncFinished(string id)
        {
            EditItem(id, _base.GetTaskName(id), Process.Done);
        }

        public void RestoreStart(string id)
        {
            EditItem(id, _base.GetTaskName(id), Process.Restore);
        }

        public void RestoreFinished(string id)
        {
            EditItem(id, _base.GetTaskName(id), Process.Done);
        }

        /// <summary>
        /// A cancellation by the user shows Cancelled; any other cancellation is shown as an error.
        /// </summary>
        public void Cancelled(string id, bool byuser)
        {
            if (byuser)
                EditItem(id, _base.GetTaskName(id), Process.Cancelled);
            else
                EditItem(id, _base.GetTaskName(id), Process.Errors);
        }

        /// <summary>
        /// Rows activate on two clicks, as set in InitializeComponent. A task row asks the main
        /// form to go to that task's tab, and the placeholder calls GoToHome. Only when the main
        /// form reports success is this window hidden and the main form shown.
        /// </summary>
        private void ListView1_ItemActivate(object sender, EventArgs e)
        {
            if (ListView1.SelectedIndices.Count == 1)
            {
                string i = Conversions.ToString(ListView1.SelectedItems[0].Tag);
                if (i != "blank")
                {
                    if (_base.GoToTab(i))
                    {
                        Hide();
                        _base.Show();
                    }
                }
                else if (_base.GoToHome())
                {
                    Hide();
                    _base.Show();
                }
            }
        }
    }
}
