using Microsoft.VisualBasic;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace sync
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class TaskPanel : UserControl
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
		private IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.
		//Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.TaskList = new System.Windows.Forms.ListView();
			this.ColumnHeader1 = (System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader());
			this.ColumnHeader2 = (System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader());
			this.ColumnHeader3 = (System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader());
			this.SyncInfoGroupBox = (System.Windows.Forms.GroupBox)(new System.Windows.Forms.GroupBox());
			this.SyncInfoBox = (System.Windows.Forms.TextBox)(new System.Windows.Forms.TextBox());
			this.TaskInfoGroupBox = (System.Windows.Forms.GroupBox)(new System.Windows.Forms.GroupBox());
			this.TaskInfoBox = (System.Windows.Forms.TextBox)(new System.Windows.Forms.TextBox());
			this.SyncInfoGroupBox.SuspendLayout();
			this.TaskInfoGroupBox.SuspendLayout();
			this.SuspendLayout();
			//
			//TaskList
			//
			this.TaskList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.TaskList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.ColumnHeader1, this.ColumnHeader2, this.ColumnHeader3});
			this.TaskList.FullRowSelect = true;
			this.TaskList.Location = new System.Drawing.Point(0, 0);
			this.TaskList.MultiSelect = false;
			this.TaskList.Name = "TaskList";
			this.TaskList.Size = new System.Drawing.Size(614, 208);
			this.TaskList.TabIndex = 0;
			this.TaskList.TileSize = new System.Drawing.Size(40, 40);
			this.TaskList.UseCompatibleStateImageBehavior = false;
			this.TaskList.View = System.Windows.Forms.View.Details;
			//
			//ColumnHeader1
			//
			this.ColumnHeader1.Text = "Task Name";
			this.ColumnHeader1.Width = 273;
			//
			//ColumnHeader2
			//
			this.ColumnHeader2.Text = "Last Sync";
			this.ColumnHeader2.Width = 173;
			//
			//ColumnHeader3
			//
			this.ColumnHeader3.Text = "Result";
			this.ColumnHeader3.Width = 141;
			//
			//SyncInfoGroupBox
			//
			this.SyncInfoGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.SyncInfoGroupBox.Controls.Add(this.SyncInfoBox);
			this.SyncInfoGroupBox.Location = new System.Drawing.Point(347, 214);
			this.SyncInfoGroupBox.Name = "SyncInfoGroupBox";
			this.SyncInfoGroupBox.Size = new System.Drawing.Size(264, 188);
			this.SyncInfoGroupBox.TabIndex = 2;
			this.SyncInfoGroupBox.TabStop = false;
			this.SyncInfoGroupBox.Text = "Last Sync";
			//
			//SyncInfoBox
			//
			this.SyncInfoBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.SyncInfoBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SyncInfoBox.Location = new System.Drawing.Point(3, 16);
			this.SyncInfoBox.Multiline = true;
			this.SyncInfoBox.Name = "SyncInfoBox";
			this.SyncInfoBox.ReadOnly = true;
			this.SyncInfoBox.Size = new System.Drawing.Size(258, 169);
			this.SyncInfoBox.TabIndex = 0;
			this.SyncInfoBox.TabStop = false;
			//
			//TaskInfoGroupBox
			//
			this.TaskInfoGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.TaskInfoGroupBox.Controls.Add(this.TaskInfoBox);
			this.TaskInfoGroupBox.Location = new System.Drawing.Point(3, 214);
			this.TaskInfoGroupBox.Name = "TaskInfoGroupBox";
			this.TaskInfoGroupBox.Size = new System.Drawing.Size(338, 188);
			this.TaskInfoGroupBox.TabIndex = 1;
			this.TaskInfoGroupBox.TabStop = false;
			this.TaskInfoGroupBox.Text = "Task Info";
			//
			//TaskInfoBox
			//
			this.TaskInfoBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TaskInfoBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TaskInfoBox.Location = new System.Drawing.Point(3, 16);
			this.TaskInfoBox.Multiline = true;
			this.TaskInfoBox.Name = "TaskInfoBox";
			this.TaskInfoBox.ReadOnly = true;
			this.TaskInfoBox.Size = new System.Drawing.Size(332, 169);
			this.TaskInfoBox.TabIndex = 0;
			this.TaskInfoBox.TabStop = false;
			this.TaskInfoBox.WordWrap = false;
			//
			//TaskPanel
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.SyncInfoGroupBox);
			this.Controls.Add(this.TaskInfoGroupBox);
			this.Controls.Add(this.TaskList);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "TaskPanel";
			this.Size = new System.Drawing.Size(614, 405);
			this.SyncInfoGroupBox.ResumeLayout(false);
			this.SyncInfoGroupBox.PerformLayout();
			this.TaskInfoGroupBox.ResumeLayout(false);
			this.TaskInfoGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}
		internal virtual ListView TaskList
		{
			[DebuggerNonUserCode()]
			get
			{
				return withEventsField_TaskList;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				ListViewItemSelectionChangedEventHandler handler = this.TaskList_ItemSelectionChanged;
				if (withEventsField_TaskList != null)
				{
					withEventsField_TaskList.ItemSelectionChanged -= handler;
				}
				withEventsField_TaskList = value;
				if (withEventsField_TaskList != null)
				{
					withEventsField_TaskList.ItemSelectionChanged += handler;
				}
			}
		}
		private ListView withEventsField_TaskList;
		internal virtual ColumnHeader ColumnHeader1
		{
			[DebuggerNonUserCode()]
			get
			{
				return _ColumnHeader1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ColumnHeader1 = value;
			}
		}
		private ColumnHeader _ColumnHeader1;
		internal virtual ColumnHeader ColumnHeader2
		{
			[DebuggerNonUserCode()]
			get
			{
				return _ColumnHeader2;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ColumnHeader2 = value;
			}
		}
		private ColumnHeader _ColumnHeader2;
		internal virtual ColumnHeader ColumnHeader3
		{
			[DebuggerNonUserCode()]
			get
			{
				return _ColumnHeader3;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_ColumnHeader3 = value;
			}
		}
		private ColumnHeader _ColumnHeader3;
		internal virtual GroupBox TaskInfoGroupBox
		{
			[DebuggerNonUserCode()]
			get
			{
				return _TaskInfoGroupBox;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_TaskInfoGroupBox = value;
			}
		}
		private GroupBox _TaskInfoGroupBox;
		internal virtual GroupBox SyncInfoGroupBox
		{
			[DebuggerNonUserCode()]
			get
			{
				return _SyncInfoGroupBox;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_SyncInfoGroupBox = value;
			}
		}
		private GroupBox _SyncInfoGroupBox;
		internal virtual TextBox TaskInfoBox
		{
			[DebuggerNonUserCode()]
			get
			{
				return _TaskInfoBox;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_TaskInfoBox = value;
			}
		}
		private TextBox _TaskInfoBox;
		internal virtual TextBox SyncInfoBox
		{
			[DebuggerNonUserCode()]
			get
			{
				return _SyncInfoBox;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode()]
			set
			{
				_SyncInfoBox = value;
			}
		}
		private TextBox _SyncInfoBox;
	}
}
