using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SynapticEffect.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace sync
{
    [DesignerGenerated()]
    public partial class AnalysePanel : UserControl, IProcessPanel
    {
        //UserControl overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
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

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var _ToggleColumnHeader1 = new ToggleColumnHeader();
            var _ToggleColumnHeader2 = new ToggleColumnHeader();
            var _ToggleColumnHeader3 = new ToggleColumnHeader();
            var _ToggleColumnHeader4 = new ToggleColumnHeader();
            var _ToggleColumnHeader5 = new ToggleColumnHeader();
            var _ToggleColumnHeader6 = new ToggleColumnHeader();
            this.FileProgressBar = new System.Windows.Forms.ProgressBar();
            this.TotalProgressLabel = new System.Windows.Forms.Label();
            this.RightProgressLabel = new System.Windows.Forms.Label();
            this.LeftProgressLabel = new System.Windows.Forms.Label();
            this.TotalProgressBar = new System.Windows.Forms.ProgressBar();
            this.TreeMenu = new System.Windows.Forms.ContextMenu();
            this.MenuItem1 = new System.Windows.Forms.MenuItem();
            this.MenuItem2 = new System.Windows.Forms.MenuItem();
            this.MenuItem3 = new System.Windows.Forms.MenuItem();
            this.MenuItem4 = new System.Windows.Forms.MenuItem();
            this.TimeLabel = new System.Windows.Forms.Label();
            this.RemainingLabel = new System.Windows.Forms.Label();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.treeListView1 = new SynapticEffect.Forms.TreeListView();
            this.MenuItemRemember = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            //
            //FileProgressBar
            //
            this.FileProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.FileProgressBar.Location = new Point(1, 364);
            this.FileProgressBar.Name = "FileProgressBar";
            this.FileProgressBar.Size = new Size(851, 10);
            this.FileProgressBar.TabIndex = 3;
            //
            //TotalProgressLabel
            //
            this.TotalProgressLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.TotalProgressLabel.AutoSize = true;
            this.TotalProgressLabel.Location = new Point(2, 376);
            this.TotalProgressLabel.Name = "TotalProgressLabel";
            this.TotalProgressLabel.Size = new Size(67, 13);
            this.TotalProgressLabel.TabIndex = 4;
            this.TotalProgressLabel.Text = "Total Status:";
            //
            //RightProgressLabel
            //
            this.RightProgressLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.RightProgressLabel.AutoEllipsis = true;
            this.RightProgressLabel.AutoSize = true;
            this.RightProgressLabel.Location = new Point(464, 347);
            this.RightProgressLabel.Name = "RightProgressLabel";
            this.RightProgressLabel.Size = new Size(68, 13);
            this.RightProgressLabel.TabIndex = 2;
            this.RightProgressLabel.Text = "Right Status:";
            //
            //LeftProgressLabel
            //
            this.LeftProgressLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.LeftProgressLabel.AutoEllipsis = true;
            this.LeftProgressLabel.AutoSize = true;
            this.LeftProgressLabel.Location = new Point(3, 347);
            this.LeftProgressLabel.MaximumSize = new Size(450, 20);
            this.LeftProgressLabel.Name = "LeftProgressLabel";
            this.LeftProgressLabel.Size = new Size(61, 13);
            this.LeftProgressLabel.TabIndex = 1;
            this.LeftProgressLabel.Text = "Left Status:";
            //
            //TotalProgressBar
            //
            this.TotalProgressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.TotalProgressBar.Location = new Point(1, 392);
            this.TotalProgressBar.Name = "TotalProgressBar";
            this.TotalProgressBar.Size = new Size(796, 18);
            this.TotalProgressBar.TabIndex = 5;
            //
            //TreeMenu
            //
            this.TreeMenu.MenuItems.AddRange(new MenuItem[] { this.MenuItem1, this.MenuItem2, this.MenuItem3, this.MenuItem4, this.MenuItemRemember });
            //
            //MenuItem1
            //
            this.MenuItem1.Index = 0;
            this.MenuItem1.Text = "Left to Right";
            //
            //MenuItem2
            //
            this.MenuItem2.Index = 1;
            this.MenuItem2.Text = "Right to Left";
            //
            //MenuItem3
            //
            this.MenuItem3.Index = 2;
            this.MenuItem3.Text = "Do Not Copy";
            //
            //MenuItem4
            //
            this.MenuItem4.Index = 3;
            this.MenuItem4.Text = "As Recommended";
            //
            //TimeLabel
            //
            this.TimeLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.TimeLabel.AutoSize = true;
            this.TimeLabel.Location = new Point(803, 394);
            this.TimeLabel.Name = "TimeLabel";
            this.TimeLabel.Size = new Size(49, 13);
            this.TimeLabel.TabIndex = 7;
            this.TimeLabel.Text = "00:00:00";
            //
            //RemainingLabel
            //
            this.RemainingLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.RemainingLabel.AutoSize = true;
            this.RemainingLabel.Location = new Point(672, 377);
            this.RemainingLabel.Name = "RemainingLabel";
            this.RemainingLabel.RightToLeft = RightToLeft.No;
            this.RemainingLabel.Size = new Size(180, 13);
            this.RemainingLabel.TabIndex = 6;
            this.RemainingLabel.Text = "Remaining: 00:00:00, Speed: 0MB/s";
            //
            //Timer1
            //
            this.Timer1.Interval = 1000;
            //
            //treeListView1
            //
            this.treeListView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeListView1.BackColor = SystemColors.Window;
            _ToggleColumnHeader1.Hovered = false;
            _ToggleColumnHeader1.Image = null;
            _ToggleColumnHeader1.Index = 0;
            _ToggleColumnHeader1.Pressed = false;
            _ToggleColumnHeader1.ScaleStyle = ColumnScaleStyle.Slide;
            _ToggleColumnHeader1.Selected = false;
            _ToggleColumnHeader1.Text = "Item";
            _ToggleColumnHeader1.TextAlign = HorizontalAlignment.Left;
            _ToggleColumnHeader1.Visible = true;
            _ToggleColumnHeader1.Width = 222;
            _ToggleColumnHeader2.Hovered = false;
            _ToggleColumnHeader2.Image = null;
            _ToggleColumnHeader2.Index = 0;
            _ToggleColumnHeader2.Pressed = false;
            _ToggleColumnHeader2.ScaleStyle = ColumnScaleStyle.Slide;
            _ToggleColumnHeader2.Selected = false;
            _ToggleColumnHeader2.Text = "Left Size";
            _ToggleColumnHeader2.TextAlign = HorizontalAlignment.Left;
            _ToggleColumnHeader2.Visible = true;
            _ToggleColumnHeader2.Width = 100;
            _ToggleColumnHeader3.Hovered = false;
            _ToggleColumnHeader3.Image = null;
            _ToggleColumnHeader3.Index = 0;
            _ToggleColumnHeader3.Pressed = false;
            _ToggleColumnHeader3.ScaleStyle = ColumnScaleStyle.Slide;
            _ToggleColumnHeader3.Selected = false;
            _ToggleColumnHeader3.Text = "Left Date";
            _ToggleColumnHeader3.TextAlign = HorizontalAlignment.Left;
            _ToggleColumnHeader3.Visible = true;
            _ToggleColumnHeader3.Width = 140;
            _ToggleColumnHeader4.Hovered = false;
            _ToggleColumnHeader4.Image = null;
            _ToggleColumnHeader4.Index = 0;
            _ToggleColumnHeader4.Pressed = false;
            _ToggleColumnHeader4.ScaleStyle = ColumnScaleStyle.Slide;
            _ToggleColumnHeader4.Selected = false;
            _ToggleColumnHeader4.Text = "Action";
            _ToggleColumnHeader4.TextAlign = HorizontalAlignment.Left;
            _ToggleColumnHeader4.Visible = true;
            _ToggleColumnHeader4.Width = 150;
            _ToggleColumnHeader5.Hovered = false;
            _ToggleColumnHeader5.Image = null;
            _ToggleColumnHeader5.Index = 0;
            _ToggleColumnHeader5.Pressed = false;
            _ToggleColumnHeader5.ScaleStyle = ColumnScaleStyle.Slide;
            _ToggleColumnHeader5.Selected = false;
            _ToggleColumnHeader5.Text = "Right Size";
            _ToggleColumnHeader5.TextAlign = HorizontalAlignment.Left;
            _ToggleColumnHeader5.Visible = true;
            _ToggleColumnHeader6.Hovered = false;
            _ToggleColumnHeader6.Image = null;
            _ToggleColumnHeader6.Index = 0;
            _ToggleColumnHeader6.Pressed = false;
            _ToggleColumnHeader6.ScaleStyle = ColumnScaleStyle.Slide;
            _ToggleColumnHeader6.Selected = false;
            _ToggleColumnHeader6.Text = "Right Date";
            _ToggleColumnHeader6.TextAlign = HorizontalAlignment.Left;
            _ToggleColumnHeader6.Visible = true;
            _ToggleColumnHeader6.Width = 140;
            this.treeListView1.Columns.AddRange(new ToggleColumnHeader[] { _ToggleColumnHeader1, _ToggleColumnHeader2, _ToggleColumnHeader3, _ToggleColumnHeader4, _ToggleColumnHeader5, _ToggleColumnHeader6 });
            this.treeListView1.ColumnSortColor = Color.Gainsboro;
            this.treeListView1.ColumnTrackColor = Color.WhiteSmoke;
            this.treeListView1.GridLineColor = Color.WhiteSmoke;
            this.treeListView1.GridLines = true;
            this.treeListView1.HeaderMenu = null;
            this.treeListView1.ItemHeight = 20;
            this.treeListView1.ItemMenu = this.TreeMenu;
            this.treeListView1.LabelEdit = false;
            this.treeListView1.Location = new Point(1, 1);
            this.treeListView1.Margin = new Padding(0);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.RowSelectColor = SystemColors.Highlight;
            this.treeListView1.RowTrackColor = Color.WhiteSmoke;
            this.treeListView1.RowTracking = false;
            this.treeListView1.ShowLines = true;
            this.treeListView1.Size = new Size(853, 339);
            this.treeListView1.SmallImageList = null;
            this.treeListView1.StateImageList = null;
            this.treeListView1.TabIndex = 0;
            this.treeListView1.Text = "treeListView";
            //
            //MenuItemRemember
            //
            this.MenuItemRemember.Index = 4;
            this.MenuItemRemember.RadioCheck = true;
            this.MenuItemRemember.Text = "Remember Setting";
            //
            //AnalysePanel
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.RemainingLabel);
            this.Controls.Add(this.TimeLabel);
            this.Controls.Add(this.FileProgressBar);
            this.Controls.Add(this.TotalProgressLabel);
            this.Controls.Add(this.RightProgressLabel);
            this.Controls.Add(this.LeftProgressLabel);
            this.Controls.Add(this.TotalProgressBar);
            this.Controls.Add(this.treeListView1);
            this.Margin = new Padding(0);
            this.Name = "AnalysePanel";
            this.Size = new Size(855, 412);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ProgressBar _FileProgressBar;

        internal virtual ProgressBar FileProgressBar
        {
            [DebuggerNonUserCode()]
            get
            {
                return _FileProgressBar;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _FileProgressBar = value;
            }
        }
        private Label _TotalProgressLabel;

        internal virtual Label TotalProgressLabel
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TotalProgressLabel;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _TotalProgressLabel = value;
            }
        }
        private Label _RightProgressLabel;

        internal virtual Label RightProgressLabel
        {
            [DebuggerNonUserCode()]
            get
            {
                return _RightProgressLabel;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _RightProgressLabel = value;
            }
        }
        private Label _LeftProgressLabel;

        internal virtual Label LeftProgressLabel
        {
            [DebuggerNonUserCode()]
            get
            {
                return _LeftProgressLabel;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _LeftProgressLabel = value;
            }
        }
        private ProgressBar _TotalProgressBar;

        internal virtual ProgressBar TotalProgressBar
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TotalProgressBar;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _TotalProgressBar = value;
            }
        }
        private TreeListView _treeListView1;

        private TreeListView treeListView1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _treeListView1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                ItemExpandEventHandler value_BeforeExpand = treeListView1_BeforeExpand;
                if (_treeListView1 != null)
                {
                    _treeListView1.BeforeExpand -= value_BeforeExpand;
                }
                _treeListView1 = value;
                if (_treeListView1 != null)
                {
                    _treeListView1.BeforeExpand += value_BeforeExpand;
                }
            }
        }
        private ContextMenu _TreeMenu;

        internal virtual ContextMenu TreeMenu
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TreeMenu;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Popup = TreeMenu_Popup;
                if (_TreeMenu != null)
                {
                    _TreeMenu.Popup -= value_Popup;
                }
                _TreeMenu = value;
                if (_TreeMenu != null)
                {
                    _TreeMenu.Popup += value_Popup;
                }
            }
        }
        private MenuItem _MenuItem1;

        internal virtual MenuItem MenuItem1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _MenuItem1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Click = MenuItem1_Click;
                if (_MenuItem1 != null)
                {
                    _MenuItem1.Click -= value_Click;
                }
                _MenuItem1 = value;
                if (_MenuItem1 != null)
                {
                    _MenuItem1.Click += value_Click;
                }
            }
        }
        private MenuItem _MenuItem2;

        internal virtual MenuItem MenuItem2
        {
            [DebuggerNonUserCode()]
            get
            {
                return _MenuItem2;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Click = MenuItem2_Click;
                if (_MenuItem2 != null)
                {
                    _MenuItem2.Click -= value_Click;
                }
                _MenuItem2 = value;
                if (_MenuItem2 != null)
                {
                    _MenuItem2.Click += value_Click;
                }
            }
        }
        private MenuItem _MenuItem3;

        internal virtual MenuItem MenuItem3
        {
            [DebuggerNonUserCode()]
            get
            {
                return _MenuItem3;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Click = MenuItem3_Click;
                if (_MenuItem3 != null)
                {
                    _MenuItem3.Click -= value_Click;
                }
                _MenuItem3 = value;
                if (_MenuItem3 != null)
                {
                    _MenuItem3.Click += value_Click;
                }
            }
        }
        private MenuItem _MenuItem4;

        internal virtual MenuItem MenuItem4
        {
            [DebuggerNonUserCode()]
            get
            {
                return _MenuItem4;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Click = MenuItem4_Click;
                if (_MenuItem4 != null)
                {
                    _MenuItem4.Click -= value_Click;
                }
                _MenuItem4 = value;
                if (_MenuItem4 != null)
                {
                    _MenuItem4.Click += value_Click;
                }
            }
        }
        private Label _TimeLabel;

        internal virtual Label TimeLabel
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TimeLabel;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _TimeLabel = value;
            }
        }
        private Label _RemainingLabel;

        internal virtual Label RemainingLabel
        {
            [DebuggerNonUserCode()]
            get
            {
                return _RemainingLabel;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Resize = RemainingLabel_Resize;
                if (_RemainingLabel != null)
                {
                    _RemainingLabel.Resize -= value_Resize;
                }
                _RemainingLabel = value;
                if (_RemainingLabel != null)
                {
                    _RemainingLabel.Resize += value_Resize;
                }
            }
        }
        private Timer _Timer1;

        internal virtual Timer Timer1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Timer1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Tick = Timer1_Tick;
                if (_Timer1 != null)
                {
                    _Timer1.Tick -= value_Tick;
                }
                _Timer1 = value;
                if (_Timer1 != null)
                {
                    _Timer1.Tick += value_Tick;
                }
            }
        }
        private MenuItem _MenuItemRemember;

        internal virtual MenuItem MenuItemRemember
        {
            [DebuggerNonUserCode()]
            get
            {
                return _MenuItemRemember;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler value_Click = MenuItemRemember_Click;
                if (_MenuItemRemember != null)
                {
                    _MenuItemRemember.Click -= value_Click;
                }
                _MenuItemRemember = value;
                if (_MenuItemRemember != null)
                {
                    _MenuItemRemember.Click += value_Click;
                }
            }
        }
    }
}
