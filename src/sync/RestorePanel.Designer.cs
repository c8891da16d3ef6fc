namespace sync {
    partial class RestorePanel {

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if ((disposing && (this.components != null))) {
                    this.components.Dispose();
                }
            } finally {
                base.Dispose(disposing);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            SynapticEffect.Forms.ToggleColumnHeader toggleColumnHeader1;
            SynapticEffect.Forms.ToggleColumnHeader toggleColumnHeader2;
            SynapticEffect.Forms.ToggleColumnHeader toggleColumnHeader3;
            SynapticEffect.Forms.ToggleColumnHeader toggleColumnHeader4;
            this.TreeMenu = new System.Windows.Forms.ContextMenu();
            this.MenuItem1 = new System.Windows.Forms.MenuItem();
            this.MenuItem3 = new System.Windows.Forms.MenuItem();
            this.MenuItem4 = new System.Windows.Forms.MenuItem();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.TabControl1 = new sync.MyTabControl();
            this.TabPageTarget = new sync.MyTabPage();
            this.TargetGroupBox = new System.Windows.Forms.GroupBox();
            this.SourceListView = new System.Windows.Forms.ListView();
            this.ItemColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TypeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.HostColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.DirectoryColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.UserColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TargetButton = new System.Windows.Forms.Button();
            this.Label3 = new System.Windows.Forms.Label();
            this.TabPageBackup = new sync.MyTabPage();
            this.RemainingLabel = new System.Windows.Forms.Label();
            this.TimeLabel = new System.Windows.Forms.Label();
            this.FileProgressBar = new System.Windows.Forms.ProgressBar();
            this.LeftProgressLabel = new System.Windows.Forms.Label();
            this.TotalProgressLabel = new System.Windows.Forms.Label();
            this.TotalProgressBar = new System.Windows.Forms.ProgressBar();
            this.treeListView1 = new SynapticEffect.Forms.TreeListView();
            toggleColumnHeader1 = new SynapticEffect.Forms.ToggleColumnHeader();
            toggleColumnHeader2 = new SynapticEffect.Forms.ToggleColumnHeader();
            toggleColumnHeader3 = new SynapticEffect.Forms.ToggleColumnHeader();
            toggleColumnHeader4 = new SynapticEffect.Forms.ToggleColumnHeader();
            this.TabControl1.SuspendLayout();
            this.TabPageTarget.SuspendLayout();
            this.TargetGroupBox.SuspendLayout();
            this.TabPageBackup.SuspendLayout();
            this.SuspendLayout();
            // 
            // TreeMenu
            // 
            this.TreeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuItem1,
            this.MenuItem3,
            this.MenuItem4});
            // 
            // MenuItem1
            // 
            this.MenuItem1.Index = 0;
            this.MenuItem1.Text = "Restore";
            this.MenuItem1.Click += new System.EventHandler(this.MenuItem1_Click);
            // 
            // MenuItem3
            // 
            this.MenuItem3.Index = 1;
            this.MenuItem3.Text = "Do Not Restore";
            this.MenuItem3.Click += new System.EventHandler(this.MenuItem3_Click);
            // 
            // MenuItem4
            // 
            this.MenuItem4.Index = 2;
            this.MenuItem4.Text = "As Recommended";
            this.MenuItem4.Click += new System.EventHandler(this.MenuItem4_Click);
            // 
            // Timer1
            // 
            this.Timer1.Interval = 1000;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // TabControl1
            // 
            this.TabControl1.Controls.Add(this.TabPageTarget);
            this.TabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl1.IgnoreCmdKeys = false;
            this.TabControl1.Location = new System.Drawing.Point(0, 0);
            this.TabControl1.Margin = new System.Windows.Forms.Padding(0);
            this.TabControl1.Name = "TabControl1";
            this.TabControl1.SelectedTab = this.TabPageTarget;
            this.TabControl1.Size = new System.Drawing.Size(855, 433);
            this.TabControl1.TabIndex = 19;
            this.TabControl1.TabPages.Add(this.TabPageTarget);
            this.TabControl1.TabPages.Add(this.TabPageBackup);
            // 
            // TabPageTarget
            // 
            this.TabPageTarget.Controls.Add(this.TargetGroupBox);
            this.TabPageTarget.Controls.Add(this.Label3);
            this.TabPageTarget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabPageTarget.Location = new System.Drawing.Point(0, 0);
            this.TabPageTarget.Margin = new System.Windows.Forms.Padding(0);
            this.TabPageTarget.Name = "TabPageTarget";
            this.TabPageTarget.Size = new System.Drawing.Size(855, 433);
            this.TabPageTarget.TabIndex = 0;
            this.TabPageTarget.Text = "Target";
            // 
            // TargetGroupBox
            // 
            this.TargetGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.TargetGroupBox.Controls.Add(this.SourceListView);
            this.TargetGroupBox.Controls.Add(this.TargetButton);
            this.TargetGroupBox.Location = new System.Drawing.Point(28, 28);
            this.TargetGroupBox.Name = "TargetGroupBox";
            this.TargetGroupBox.Size = new System.Drawing.Size(799, 314);
            this.TargetGroupBox.TabIndex = 45;
            this.TargetGroupBox.TabStop = false;
            this.TargetGroupBox.Text = "Target Connection";
            // 
            // SourceListView
            // 
            this.SourceListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SourceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ItemColumnHeader,
            this.TypeColumnHeader,
            this.HostColumnHeader,
            this.DirectoryColumnHeader,
            this.UserColumnHeader});
            this.SourceListView.FullRowSelect = true;
            this.SourceListView.Location = new System.Drawing.Point(6, 17);
            this.SourceListView.Name = "SourceListView";
            this.SourceListView.Size = new System.Drawing.Size(787, 255);
            this.SourceListView.TabIndex = 44;
            this.SourceListView.UseCompatibleStateImageBehavior = false;
            this.SourceListView.View = System.Windows.Forms.View.Details;
            // 
            // ItemColumnHeader
            // 
            this.ItemColumnHeader.Text = "Origin";
            this.ItemColumnHeader.Width = 150;
            // 
            // TypeColumnHeader
            // 
            this.TypeColumnHeader.Text = "Type";
            this.TypeColumnHeader.Width = 100;
            // 
            // HostColumnHeader
            // 
            this.HostColumnHeader.Text = "Host";
            this.HostColumnHeader.Width = 150;
            // 
            // DirectoryColumnHeader
            // 
            this.DirectoryColumnHeader.Text = "Directory";
            this.DirectoryColumnHeader.Width = 150;
            // 
            // UserColumnHeader
            // 
            this.UserColumnHeader.Text = "Username";
            this.UserColumnHeader.Width = 100;
            // 
            // TargetButton
            // 
            this.TargetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TargetButton.Location = new System.Drawing.Point(693, 278);
            this.TargetButton.Name = "TargetButton";
            this.TargetButton.Size = new System.Drawing.Size(100, 30);
            this.TargetButton.TabIndex = 45;
            this.TargetButton.Text = "Change Target";
            this.TargetButton.UseVisualStyleBackColor = true;
            this.TargetButton.Click += new System.EventHandler(this.TargetButton_Click);
            // 
            // Label3
            // 
            this.Label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Label3.BackColor = System.Drawing.SystemColors.Info;
            this.Label3.Location = new System.Drawing.Point(77, 368);
            this.Label3.Name = "Label3";
            this.Label3.Padding = new System.Windows.Forms.Padding(4);
            this.Label3.Size = new System.Drawing.Size(686, 38);
            this.Label3.TabIndex = 44;
            this.Label3.Text = "Select where you would like to restore your backup to. ";
            // 
            // TabPageBackup
            // 
            this.TabPageBackup.Controls.Add(this.RemainingLabel);
            this.TabPageBackup.Controls.Add(this.TimeLabel);
            this.TabPageBackup.Controls.Add(this.FileProgressBar);
            this.TabPageBackup.Controls.Add(this.LeftProgressLabel);
            this.TabPageBackup.Controls.Add(this.TotalProgressLabel);
            this.TabPageBackup.Controls.Add(this.TotalProgressBar);
            this.TabPageBackup.Controls.Add(this.treeListView1);
            this.TabPageBackup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabPageBackup.Location = new System.Drawing.Point(0, 0);
            this.TabPageBackup.Margin = new System.Windows.Forms.Padding(0);
            this.TabPageBackup.Name = "TabPageBackup";
            this.TabPageBackup.Size = new System.Drawing.Size(855, 433);
            this.TabPageBackup.TabIndex = 1;
            this.TabPageBackup.Text = "Backup";
            // 
            // RemainingLabel
            // 
            this.RemainingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RemainingLabel.AutoSize = true;
            this.RemainingLabel.Location = new System.Drawing.Point(672, 397);
            this.RemainingLabel.Name = "RemainingLabel";
            this.RemainingLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RemainingLabel.Size = new System.Drawing.Size(180, 13);
            this.RemainingLabel.TabIndex = 25;
            this.RemainingLabel.Text = "Remaining: 00:00:00, Speed: 0MB/s";
            this.RemainingLabel.Resize += new System.EventHandler(this.RemainingLabel_Resize);
            // 
            // TimeLabel
            // 
            this.TimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TimeLabel.AutoSize = true;
            this.TimeLabel.Location = new System.Drawing.Point(803, 415);
            this.TimeLabel.Name = "TimeLabel";
            this.TimeLabel.Size = new System.Drawing.Size(49, 13);
            this.TimeLabel.TabIndex = 24;
            this.TimeLabel.Text = "00:00:00";
            // 
            // FileProgressBar
            // 
            this.FileProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.FileProgressBar.Location = new System.Drawing.Point(-1, 384);
            this.FileProgressBar.Name = "FileProgressBar";
            this.FileProgressBar.Size = new System.Drawing.Size(853, 10);
            this.FileProgressBar.TabIndex = 23;
            // 
            // LeftProgressLabel
            // 
            this.LeftProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LeftProgressLabel.AutoEllipsis = true;
            this.LeftProgressLabel.AutoSize = true;
            this.LeftProgressLabel.Location = new System.Drawing.Point(1, 367);
            this.LeftProgressLabel.MaximumSize = new System.Drawing.Size(450, 20);
            this.LeftProgressLabel.Name = "LeftProgressLabel";
            this.LeftProgressLabel.Size = new System.Drawing.Size(59, 13);
            this.LeftProgressLabel.TabIndex = 22;
            this.LeftProgressLabel.Text = "File Status:";
            // 
            // TotalProgressLabel
            // 
            this.TotalProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.TotalProgressLabel.AutoSize = true;
            this.TotalProgressLabel.Location = new System.Drawing.Point(1, 397);
            this.TotalProgressLabel.Name = "TotalProgressLabel";
            this.TotalProgressLabel.Size = new System.Drawing.Size(67, 13);
            this.TotalProgressLabel.TabIndex = 21;
            this.TotalProgressLabel.Text = "Total Status:";
            // 
            // TotalProgressBar
            // 
            this.TotalProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TotalProgressBar.Location = new System.Drawing.Point(0, 413);
            this.TotalProgressBar.Name = "TotalProgressBar";
            this.TotalProgressBar.Size = new System.Drawing.Size(797, 18);
            this.TotalProgressBar.TabIndex = 20;
            // 
            // treeListView1
            // 
            this.treeListView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListView1.BackColor = System.Drawing.SystemColors.Window;
            this.treeListView1.Columns.AddRange(new SynapticEffect.Forms.ToggleColumnHeader[] {
            toggleColumnHeader1,
            toggleColumnHeader2,
            toggleColumnHeader3,
            toggleColumnHeader4});
            this.treeListView1.ColumnSortColor = System.Drawing.Color.Gainsboro;
            this.treeListView1.ColumnTrackColor = System.Drawing.Color.WhiteSmoke;
            this.treeListView1.GridLineColor = System.Drawing.Color.WhiteSmoke;
            this.treeListView1.GridLines = true;
            this.treeListView1.HeaderMenu = null;
            this.treeListView1.ItemHeight = 20;
            this.treeListView1.ItemMenu = this.TreeMenu;
            this.treeListView1.LabelEdit = false;
            this.treeListView1.Location = new System.Drawing.Point(0, 0);
            this.treeListView1.Margin = new System.Windows.Forms.Padding(0);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.RowSelectColor = System.Drawing.SystemColors.Highlight;
            this.treeListView1.RowTrackColor = System.Drawing.Color.WhiteSmoke;
            this.treeListView1.RowTracking = false;
            this.treeListView1.ShowLines = true;
            this.treeListView1.Size = new System.Drawing.Size(855, 361);
            this.treeListView1.SmallImageList = null;
            this.treeListView1.StateImageList = null;
            this.treeListView1.TabIndex = 19;
            this.treeListView1.Text = "treeListView";
            this.treeListView1.BeforeExpand += new SynapticEffect.Forms.ItemExpandEventHandler(this.treeListView1_BeforeExpand);
            // 
            // toggleColumnHeader1
            // 
            toggleColumnHeader1.Hovered = false;
            toggleColumnHeader1.Image = null;
            toggleColumnHeader1.Index = 0;
            toggleColumnHeader1.Pressed = false;
            toggleColumnHeader1.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            toggleColumnHeader1.Selected = false;
            toggleColumnHeader1.Text = "Item";
            toggleColumnHeader1.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader1.Visible = true;
            toggleColumnHeader1.Width = 400;
            // 
            // toggleColumnHeader2
            // 
            toggleColumnHeader2.Hovered = false;
            toggleColumnHeader2.Image = null;
            toggleColumnHeader2.Index = 0;
            toggleColumnHeader2.Pressed = false;
            toggleColumnHeader2.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            toggleColumnHeader2.Selected = false;
            toggleColumnHeader2.Text = "Size";
            toggleColumnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader2.Visible = true;
            toggleColumnHeader2.Width = 100;
            // 
            // toggleColumnHeader3
            // 
            toggleColumnHeader3.Hovered = false;
            toggleColumnHeader3.Image = null;
            toggleColumnHeader3.Index = 0;
            toggleColumnHeader3.Pressed = false;
            toggleColumnHeader3.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            toggleColumnHeader3.Selected = false;
            toggleColumnHeader3.Text = "Date";
            toggleColumnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader3.Visible = true;
            toggleColumnHeader3.Width = 140;
            // 
            // toggleColumnHeader4
            // 
            toggleColumnHeader4.Hovered = false;
            toggleColumnHeader4.Image = null;
            toggleColumnHeader4.Index = 0;
            toggleColumnHeader4.Pressed = false;
            toggleColumnHeader4.ScaleStyle = SynapticEffect.Forms.ColumnScaleStyle.Slide;
            toggleColumnHeader4.Selected = false;
            toggleColumnHeader4.Text = "Action";
            toggleColumnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            toggleColumnHeader4.Visible = true;
            toggleColumnHeader4.Width = 150;
            // 
            // RestorePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TabControl1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "RestorePanel";
            this.Size = new System.Drawing.Size(855, 433);
            this.TabControl1.ResumeLayout(false);
            this.TabPageTarget.ResumeLayout(false);
            this.TargetGroupBox.ResumeLayout(false);
            this.TabPageBackup.ResumeLayout(false);
            this.TabPageBackup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal MyTabControl TabControl1;
        internal MyTabPage TabPageTarget;
        internal MyTabPage TabPageBackup;
        internal System.Windows.Forms.ProgressBar FileProgressBar;
        internal System.Windows.Forms.Label LeftProgressLabel;
        internal System.Windows.Forms.Label TotalProgressLabel;
        internal System.Windows.Forms.ProgressBar TotalProgressBar;
        private SynapticEffect.Forms.TreeListView treeListView1;
        internal System.Windows.Forms.ContextMenu TreeMenu;
        internal System.Windows.Forms.MenuItem MenuItem1;
        internal System.Windows.Forms.MenuItem MenuItem3;
        internal System.Windows.Forms.MenuItem MenuItem4;
        internal System.Windows.Forms.Label RemainingLabel;
        internal System.Windows.Forms.Label TimeLabel;
        internal System.Windows.Forms.Timer Timer1;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.GroupBox TargetGroupBox;
        internal System.Windows.Forms.ListView SourceListView;
        internal System.Windows.Forms.ColumnHeader TypeColumnHeader;
        internal System.Windows.Forms.ColumnHeader HostColumnHeader;
        internal System.Windows.Forms.ColumnHeader DirectoryColumnHeader;
        internal System.Windows.Forms.ColumnHeader UserColumnHeader;
        internal System.Windows.Forms.Button TargetButton;
        internal System.Windows.Forms.ColumnHeader ItemColumnHeader;
    }
}
