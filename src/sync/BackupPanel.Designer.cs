#pragma warning disable 1591

namespace sync
{
    public partial class BackupPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TotalProgressLabel = new System.Windows.Forms.Label();
            this.TotalProgressBar = new System.Windows.Forms.ProgressBar();
            this.treeListView1 = new SynapticEffect.Forms.TreeListView();
            this.TreeMenu = new System.Windows.Forms.ContextMenu();
            this.MenuItem1 = new System.Windows.Forms.MenuItem();
            this.MenuItem3 = new System.Windows.Forms.MenuItem();
            this.MenuItem4 = new System.Windows.Forms.MenuItem();
            this.FileProgressBar = new System.Windows.Forms.ProgressBar();
            this.LeftProgressLabel = new System.Windows.Forms.Label();
            this.RemainingLabel = new System.Windows.Forms.Label();
            this.TimeLabel = new System.Windows.Forms.Label();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.MenuItemRemember = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            //
            //TotalProgressLabel
            //
            this.TotalProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.TotalProgressLabel.AutoSize = true;
            this.TotalProgressLabel.Location = new System.Drawing.Point(2, 397);
            this.TotalProgressLabel.Name = "TotalProgressLabel";
            this.TotalProgressLabel.Size = new System.Drawing.Size(67, 13);
            this.TotalProgressLabel.TabIndex = 3;
            this.TotalProgressLabel.Text = "Total Status:";
            //
            //TotalProgressBar
            //
            this.TotalProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.TotalProgressBar.Location = new System.Drawing.Point(1, 413);
            this.TotalProgressBar.Name = "TotalProgressBar";
            this.TotalProgressBar.Size = new System.Drawing.Size(795, 18);
            this.TotalProgressBar.TabIndex = 4;
            //
            //treeListView1
            //
            this.treeListView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListView1.BackColor = System.Drawing.SystemColors.Window;
            SynapticEffect.Forms.ToggleColumnHeader withBlock = new SynapticEffect.Forms.ToggleColumnHeader();
            withBlock.Hovered = false;
            withBlock.Image = null;
            withBlock.Index = 0;
            withBlock.Pressed = false;
            withBlock.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            withBlock.Selected = false;
            withBlock.Text = "Item";
            withBlock.TextAlign =System.Windows.Forms.HorizontalAlignment.Left;
            withBlock.Visible = true;
            withBlock.Width = 400;
            SynapticEffect.Forms.ToggleColumnHeader withBlock2 = new SynapticEffect.Forms.ToggleColumnHeader();
            withBlock2.Hovered = false;
            withBlock2.Image = null;
            withBlock2.Index = 0;
            withBlock2.Pressed = false;
            withBlock2.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            withBlock2.Selected = false;
            withBlock2.Text = "Size";
            withBlock2.TextAlign =System.Windows.Forms.HorizontalAlignment.Left;
            withBlock2.Visible = true;
            withBlock2.Width = 100;
            SynapticEffect.Forms.ToggleColumnHeader withBlock3 = new SynapticEffect.Forms.ToggleColumnHeader();
            withBlock3.Hovered = false;
            withBlock3.Image = null;
            withBlock3.Index = 0;
            withBlock3.Pressed = false;
            withBlock3.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            withBlock3.Selected = false;
            withBlock3.Text = "Date";
            withBlock3.TextAlign =System.Windows.Forms.HorizontalAlignment.Left;
            withBlock3.Visible = true;
            withBlock3.Width = 140;
            SynapticEffect.Forms.ToggleColumnHeader withBlock4 = new SynapticEffect.Forms.ToggleColumnHeader();
            withBlock4.Hovered = false;
            withBlock4.Image = null;
            withBlock4.Index = 0;
            withBlock4.Pressed = false;
            withBlock4.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            withBlock4.Selected = false;
            withBlock4.Text = "Action";
            withBlock4.TextAlign =System.Windows.Forms.HorizontalAlignment.Left;
            withBlock4.Visible = true;
            withBlock4.Width = 150;
            this.treeListView1.Columns.AddRange(new SynapticEffect.Forms.ToggleColumnHeader[] {
            withBlock,
            withBlock2,
            withBlock3,
            withBlock4});
            this.treeListView1.ColumnSortColor = System.Drawing.Color.Gainsboro;
            this.treeListView1.ColumnTrackColor = System.Drawing.Color.WhiteSmoke;
            this.treeListView1.GridLineColor = System.Drawing.Color.WhiteSmoke;
            this.treeListView1.GridLines = true;
            this.treeListView1.HeaderMenu = null;
            this.treeListView1.ItemHeight = 20;
            this.treeListView1.ItemMenu = this.TreeMenu;
            this.treeListView1.LabelEdit = false;
            this.treeListView1.Location = new System.Drawing.Point(1, 1);
            this.treeListView1.Margin = new System.Windows.Forms.Padding(0);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.RowSelectColor = System.Drawing.SystemColors.Highlight;
            this.treeListView1.RowTrackColor = System.Drawing.Color.WhiteSmoke;
            this.treeListView1.RowTracking = false;
            this.treeListView1.ShowLines = true;
            this.treeListView1.Size = new System.Drawing.Size(853, 360);
            this.treeListView1.SmallImageList = null;
            this.treeListView1.StateImageList = null;
            this.treeListView1.TabIndex = 0;
            this.treeListView1.Text = "treeListView";
            //
            //TreeMenu
            //
            this.TreeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuItem1,
            this.MenuItem3,
            this.MenuItem4,
            this.MenuItemRemember});
            //
            //MenuItem1
            //
            this.MenuItem1.Index = 0;
            this.MenuItem1.Text = "Backup";
            //
            //MenuItem3
            //
            this.MenuItem3.Index = 1;
            this.MenuItem3.Text = "Do Not Backup";
            //
            //MenuItem4
            //
            this.MenuItem4.Index = 2;
            this.MenuItem4.Text = "As Recommended";
            //
            //FileProgressBar
            //
            this.FileProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.FileProgressBar.Location = new System.Drawing.Point(0, 384);
            this.FileProgressBar.Name = "FileProgressBar";
            this.FileProgressBar.Size = new System.Drawing.Size(851, 10);
            this.FileProgressBar.TabIndex = 2;
            //
            //LeftProgressLabel
            //
            this.LeftProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.LeftProgressLabel.AutoEllipsis = true;
            this.LeftProgressLabel.AutoSize = true;
            this.LeftProgressLabel.Location = new System.Drawing.Point(2, 367);
            this.LeftProgressLabel.MaximumSize = new System.Drawing.Size(450, 20);
            this.LeftProgressLabel.Name = "LeftProgressLabel";
            this.LeftProgressLabel.Size = new System.Drawing.Size(59, 13);
            this.LeftProgressLabel.TabIndex = 1;
            this.LeftProgressLabel.Text = "File Status:";
            //
            //RemainingLabel
            //
            this.RemainingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.RemainingLabel.AutoSize = true;
            this.RemainingLabel.Location = new System.Drawing.Point(671, 397);
            this.RemainingLabel.Name = "RemainingLabel";
            this.RemainingLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RemainingLabel.Size = new System.Drawing.Size(180, 13);
            this.RemainingLabel.TabIndex = 5;
            this.RemainingLabel.Text = "Remaining: 00:00:00, Speed: 0MB/s";
            //
            //TimeLabel
            //
            this.TimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.TimeLabel.AutoSize = true;
            this.TimeLabel.Location = new System.Drawing.Point(802, 415);
            this.TimeLabel.Name = "TimeLabel";
            this.TimeLabel.Size = new System.Drawing.Size(49, 13);
            this.TimeLabel.TabIndex = 6;
            this.TimeLabel.Text = "00:00:00";
            //
            //Timer1
            //
            this.Timer1.Interval = 1000;
            //
            //MenuItemRemember
            //
            this.MenuItemRemember.Index = 3;
            this.MenuItemRemember.RadioCheck = true;
            this.MenuItemRemember.Text = "Remember Setting";
            //
            //BackupPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.RemainingLabel);
            this.Controls.Add(this.TimeLabel);
            this.Controls.Add(this.FileProgressBar);
            this.Controls.Add(this.LeftProgressLabel);
            this.Controls.Add(this.TotalProgressLabel);
            this.Controls.Add(this.TotalProgressBar);
            this.Controls.Add(this.treeListView1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BackupPanel";
            this.Size = new System.Drawing.Size(855, 433);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _TotalProgressLabel;

        internal virtual System.Windows.Forms.Label TotalProgressLabel
        {
            get { return _TotalProgressLabel; }
            set { _TotalProgressLabel = value; }
        }

        private System.Windows.Forms.ProgressBar _TotalProgressBar;

        internal virtual System.Windows.Forms.ProgressBar TotalProgressBar
        {
            get { return _TotalProgressBar; }
            set { _TotalProgressBar = value; }
        }

        private SynapticEffect.Forms.TreeListView _treeListView1;

        private SynapticEffect.Forms.TreeListView treeListView1
        {
            get { return _treeListView1; }
            set
            {
                if (_treeListView1 != null)
                {
                    _treeListView1.BeforeExpand -= treeListView1_BeforeExpand;
                }
                _treeListView1 = value;
                if (_treeListView1 != null)
                {
                    _treeListView1.BeforeExpand += treeListView1_BeforeExpand;
                }
            }
        }
        private System.Windows.Forms.ProgressBar _FileProgressBar;

        internal virtual System.Windows.Forms.ProgressBar FileProgressBar
        {
            get { return _FileProgressBar; }
            set { _FileProgressBar = value; }
        }

        private System.Windows.Forms.Label _LeftProgressLabel;

        internal virtual System.Windows.Forms.Label LeftProgressLabel
        {
            get { return _LeftProgressLabel; }
            set { _LeftProgressLabel = value; }
        }

        private System.Windows.Forms.ContextMenu _TreeMenu;

        internal virtual System.Windows.Forms.ContextMenu TreeMenu
        {
            get { return _TreeMenu; }
            set
            {
                if (_TreeMenu != null)
                {
                    _TreeMenu.Popup -= TreeMenu_Popup;
                }
                _TreeMenu = value;
                if (_TreeMenu != null)
                {
                    _TreeMenu.Popup += TreeMenu_Popup;
                }
            }
        }

        private System.Windows.Forms.MenuItem _MenuItem1;

        internal virtual System.Windows.Forms.MenuItem MenuItem1
        {
            get { return _MenuItem1; }
            set
            {
                if (_MenuItem1 != null)
                {
                    _MenuItem1.Click -= MenuItem1_Click;
                }
                _MenuItem1 = value;
                if (_MenuItem1 != null)
                {
                    _MenuItem1.Click += MenuItem1_Click;
                }
            }
        }

        private System.Windows.Forms.MenuItem _MenuItem3;

        internal virtual System.Windows.Forms.MenuItem MenuItem3
        {
            get { return _MenuItem3; }
            set
            {
                if (_MenuItem3 != null)
                {
                    _MenuItem3.Click -= MenuItem3_Click;
                }
                _MenuItem3 = value;
                if (_MenuItem3 != null)
                {
                    _MenuItem3.Click += MenuItem3_Click;
                }
            }
        }

        private System.Windows.Forms.MenuItem _MenuItem4;

        internal virtual System.Windows.Forms.MenuItem MenuItem4
        {
            get { return _MenuItem4; }
            set
            {
                if (_MenuItem4 != null)
                {
                    _MenuItem4.Click -= MenuItem4_Click;
                }
                _MenuItem4 = value;
                if (_MenuItem4 != null)
                {
                    _MenuItem4.Click += MenuItem4_Click;
                }
            }
        }

        private System.Windows.Forms.Label _RemainingLabel;

        internal virtual System.Windows.Forms.Label RemainingLabel
        {
            get { return _RemainingLabel; }
            set
            {
                if (_RemainingLabel != null)
                {
                    _RemainingLabel.Resize -= RemainingLabel_Resize;
                }
                _RemainingLabel = value;
                if (_RemainingLabel != null)
                {
                    _RemainingLabel.Resize += RemainingLabel_Resize;
                }
            }
        }

        private System.Windows.Forms.Label _TimeLabel;

        internal virtual System.Windows.Forms.Label TimeLabel
        {
            get { return _TimeLabel; }
            set { _TimeLabel = value; }
        }

        private System.Windows.Forms.Timer _Timer1;

        internal virtual System.Windows.Forms.Timer Timer1
        {
            get { return _Timer1; }
            set
            {
                if (_Timer1 != null)
                {
                    _Timer1.Tick -= Timer1_Tick;
                }
                _Timer1 = value;
                if (_Timer1 != null)
                {
                    _Timer1.Tick += Timer1_Tick;
                }
            }
        }

        private System.Windows.Forms.MenuItem _MenuItemRemember;

        internal virtual System.Windows.Forms.MenuItem MenuItemRemember
        {
            get { return _MenuItemRemember; }
            set
            {
                if (_MenuItemRemember != null)
                {
                    _MenuItemRemember.Click -= MenuItemRemember_Click;
                }
                _MenuItemRemember = value;
                if (_MenuItemRemember != null)
                {
                    _MenuItemRemember.Click += MenuItemRemember_Click;
                }
            }
        }
    }
}
