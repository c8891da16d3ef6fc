/*
 * Shows, inside one tree-list row, the backup direction icon for a sync node and, for folders, how
 * many files will go right. Both constructors register Update as the node's update callback. When
 * the node fires it, Update picks an icon and tooltip from the node's state, repaints the parent
 * and reports NeedRight upward. Setting Size runs DoLayout, which places the icon and text that
 * Paint, MouseDown and ToolTip rely on. A click on the icon changes the node's state through
 * ChangeState, which can fire Update again.
 */
namespace sync
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using SynapticEffect.Forms;
	
	/// <summary>
	/// Keeps its own size, colours, location and visibility in fields, and is drawn by the owner
	/// through Paint at the offset it is given.
	/// </summary>
	public class BackupControl : IListViewControl, IActionControl
	{
		#region class variables
		
		private System.ComponentModel.IContainer components;
	
		/// <summary>
		/// Holds all state, counts and file details; every property below reads through to it.
		/// </summary>
		private SyncNode _node;
		private TreeListNode _row;
		/// <summary>
		/// May be null; ParentRefresh checks this before invalidating.
		/// </summary>
		private Control _parent;
		
		private bool _isroot;
		private System.Drawing.Size _size;
		
		// image list
		private static ImageList _images;
		// texts for the images
		private static readonly string[] _tiptext;
		// deligate callbacks
		public delegate void RefreshCallback();
		/// <summary>
		/// Called at the end of each Update with the node's NeedRight, so space needs travel up the
		/// tree.
		/// </summary>
		public delegate void NeedCallback(long right);
		// tooltip index
		private enum ToolTipIndex {
			/// <summary>
			/// Each value indexes _tiptext, so this order must match the array built in the static
			/// constructor (twelve entries each).
			/// </summary>
			Right_to_Left = 0,
			Left_to_Right,
			Copying_Left,
			Copying_Right,
			Delete_Right,
			Delete_Left,
			Do_Not_Copy,
			Conflict,
			Files_Equal,
			File_Processed,
			Deleting_Left,
			Deleting_Right,
		}
		
		// state changer
		public enum StateChanger {
			LeftToRight,
			DoNotCopy,
			AsRecommended,
		}
		// triggers display of images
		private int rightimageindex = 0;
		/// <summary>
		/// This and rightimageindex stay 0 until the node first calls Update.
		/// </summary>
		private int righttipindex = 0;

		// will be checking on size
		private const int imagesize = 16;
		/// <summary>
		/// Set only by DoLayout, from the current Height.
		/// </summary>
		private int imagetop;
		private int rightimageleft;
		private int righttextleft;

		// font for drawing
		private static readonly Font Font;
		
		// need more space 
		private NeedCallback _needcallback;

		#endregion
		
		// static constructor
		static BackupControl()
		{
			// Position in this array must match the ToolTipIndex value that selects it.
			string[] text =
				{
					@"Right to Left",
					@"Backup",
					@"Copying Left",
					@"Backing up",
					@"Remove old file",
					@"Delete Left",
					@"Do Not Backup",
					@"Conflict",
					@"File Unchanged",
					@"File Processed",
					@"Deleting Left",
						"Removing old file"
				};
			_tiptext = text;
			// Shared by all instances and used only for the file count text.
			Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
		}

		// default constructor
		public BackupControl(ref SyncNode node, ref TreeListNode row, ref Control parent, ImageList images, ref NeedCallback needcallback)
		{
			// initialise
			_isroot = false;
			_visible = true;
			// Sets Size to 110x24, and through the Size setter runs DoLayout, so hit-testing and
			// painting work before any resize.
			InitializeComponent();
			// _images is static, so this replaces the list for every instance; the other
			// constructor relies on it already being set.
			_images = images;
			_node = node;
			_row = row;
			_parent = parent;
			_isroot = true;
			_needcallback = needcallback;
			SyncNode.UpdateCallback callback = new SyncNode.UpdateCallback(Update);
			// Update is not called here; the icon only changes once the node invokes this
			// callback.
			_node.SetUpdateCallBack(ref callback);
		}
		/// <summary>
		/// Has no need callback, so Update reports nothing upward, and _isroot stays false.
		/// </summary>
		public BackupControl(ref SyncNode node, ref TreeListNode row, ref Control parent)
		{
			// initialise
			_isroot = false;
			_visible = true;
			InitializeComponent();
			_node = node;
			_row = row;
			_parent = parent;
			SyncNode.UpdateCallback callback = new SyncNode.UpdateCallback(Update);
			_node.SetUpdateCallBack(ref callback);
		}

		private void InitializeComponent()
		{
			this.Size = new System.Drawing.Size(110, 24);
		}
		/// <summary>
		/// Sub-item 0 is the size column; SetDate writes sub-item 1.
		/// </summary>
		private void SetSize(ref string txt)
		{
			_row.SubItems[0].Text = txt;
		}
		private void SetDate(ref string txt)
		{
			_row.SubItems[1].Text = txt;
		}

		void DoLayout()
		{
			var margin = 2;
			// With Height 24 and a 16-pixel icon, imagetop = round(8 / 2) = 4, rightimageleft = 2
			// and righttextleft = 20.
			imagetop = (int)Math.Round((Height - imagesize)/2d);
			rightimageleft = margin;
			righttextleft = imagesize + margin + margin;
		}
		
		#region properties
		
		// result from nodes
		private int RightFiles {
			get {
				return _node.RightFiles;
			}
		}
		private int EqualFiles {
			get {
				return _node.EqualFiles;
			}
		}
		private int SkipFiles {
			get {
				return _node.SkipFiles;
			}
		}
		public long NeedRight {
			get {
				return _node.NeedRight;
			}
		}
		public bool Remember {
			get{
				return _node.remember;
			}
			set {
				_node.remember = value;
			}
		}
		
		#endregion
		
		#region Methods and Procs
		
		// attempt to change state
		public void ChangeState(StateChanger changer, bool updatechildren = true)
		{
			// Every branch writes through the node's three-flag indexer with (true, true, false).
			switch (changer) {
				case StateChanger.LeftToRight:
					// With no left file there is nothing to copy, so the right-hand copy is marked
					// for deletion instead.
					if (_node.leftexists) {
						_node[true, true, false] = ISyncNode.SyncState.MoveRight;
					} else {
						_node[true, true, false] = ISyncNode.SyncState.DeleteRight;
					}
					break;
				case StateChanger.DoNotCopy:
					// Files already equal keep the Equal state rather than showing as skipped.
					if (_node.DefaultState == ISyncNode.SyncState.Equal) {
						_node[true, true, false] = ISyncNode.SyncState.Equal;
					} else {
						_node[true, true, false] = ISyncNode.SyncState.Skip;
					}
					break;
				case StateChanger.AsRecommended:
					_node[true, true, false] = ISyncNode.SyncState.Recommended;
					break;
			}
		}
		// get
		[System.Runtime.CompilerServices.IndexerName("State")]
		protected ISyncNode.SyncState this[bool updatechildren = true, bool fromui = false] {
		get {
				// Reads the node's current state.
				return _node[false, false, false];
		}
		}

		// on mouse down
		void IListViewControl.MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Hits only the icon square; with the default layout that is x 2..18 and y 4..20.
			// Clicks elsewhere do nothing.
			if (checked(e.Y >= imagetop & e.Y <= imagetop + imagesize && e.X >= rightimageleft & e.X <= rightimageleft + imagesize)) {
				if (_node[false, false, false] == ISyncNode.SyncState.MoveRight) {
					// dont backup if all files are moving
					if (_node.IsFolder & _node.RightFiles == _node.TotalFiles | !_node.IsFolder) {
						ChangeState(StateChanger.DoNotCopy);
					} else {
						ChangeState(StateChanger.LeftToRight);
					}
				} else {
					ChangeState(StateChanger.LeftToRight);
				}
			}
		}

		// call me when mouse is over
		void IListViewControl.ToolTip(Point e, ref string tip)
		{
			// over the correct area
			if (checked(e.Y >= imagetop & e.Y <= imagetop + imagesize && e.X >= rightimageleft & e.X <= rightimageleft + imagesize)) {
				// display tip
				tip = _tiptext[righttipindex];
			}
		}

		// paint
		public void Paint(Graphics g, int x, int y)
		{
			// background
			Rectangle bgrect = new Rectangle(x, y, this.Width, this.Height);
			// paint it
			using (var brush = new SolidBrush(this.BackColor)) {
				// Clears the cell first so the previous icon and count don't show through.
				g.FillRectangle(brush, bgrect);
			}
			
			checked {
				g.DrawImage(_images.Images[rightimageindex], x + rightimageleft, y + imagetop);
				// A single space still gives MeasureString a line height, keeping the layout
				// steady when no count is shown.
				string txt = " ";
				// if the right need is not zero
				if (RightFiles > 0 & _node.IsFolder) {
					txt = RightFiles.ToString();
				}
				// measure size of string
				var textsize = g.MeasureString(txt, Font);
				// Centres the text vertically; a measured height of 13 in a 24-pixel row gives
				// round(5.5) = 6.
				int texttop = (int) Math.Round((float)((Height - textsize.Height)/2f));
				// draw it
				using (var brush = new SolidBrush(this.ForeColor)) {
					g.DrawString(txt, Font, brush, x + this.righttextleft, y + texttop);
				}
			}
		}
		
		// the file info
		public string leftfilename {
			get {
				return _node.leftfilename;
			}
		}
		public string leftfullname {
			get {
				return _node.leftfullname;
			}
		}
		public string rightfilename {
			get {
				return _node.rightfilename;
			}
		}
		public string rightfullname {
			get {
				return _node.rightfullname;
			}
		}
		public string displayname {
			get {
				return _node.displayname;
			}
		}

		// refresh parent
		private void ParentRefresh()
		{
			// Invalidating the parent is what makes the owner call Paint again.
			if (_parent != null) _parent.Invalidate();
		}

		public bool leftexists {
			get {
				return _node.leftexists;
			}
			set {
				// Only false changes the display, showing "-" for size and a blank date; true does
				// nothing and the node is never changed.
				if (value == false) {
					string str = "-";
					SetSize(ref str);
					str = "";
					SetDate(ref str);
				}
			}
		}
		public bool rightexists {
			get {
				return _node.rightexists;
			}
		}
		public long leftfilesize {
			get {
				return _node[false];
			}
			set {
				// The "0,0" format groups thousands: 1234567 becomes "1,234,567", while 0 becomes
				// "00" and 5 "05".
				_row.SubItems[0].Text = FormatSize(value);
			}
		}
		public long rightfilesize {
			get {
				return _node.get_rightfilesize(false);
			}
		}
		public DateTime leftfiledate {
			get {
				return _node.leftdate;
			}
			set {
				// Uses DateTime's default ToString, which follows the current culture.
				string str = value.ToString();
				SetDate(ref str);
			}
		}
		public DateTime rightfiledate {
			get {
				return _node.rightdate;
			}
		}
		public bool IsFolder {
			get {
				return _node.IsFolder;
			}
		}
		private string FormatSize(long size)
		{
			return string.Format("{0:0,0}", size);
		}
		
		// skip files
		public bool leftskip {
			get {
				return _node.leftskip;
			}
		}
		public bool rightskip {
			get {
				return _node.rightskip;
			}
		}
		#endregion

		#region Implementation
		// active area max
		public Size Size {
			get {
				return _size;
			}
			set {
				// Every size change, including through ClientSize, recomputes the icon and text
				// positions.
				_size = value;
				DoLayout();
			}
		}
		public int Height {
			get {
				return _size.Height;
			}
		}
		public int Width {
			get {
				return _size.Width;
			}
		}
		public void AddMouseDown(MouseEventHandler e)
		{
		}
		Color _backcolor;
		public Color BackColor {
			get {
				return _backcolor;
			}
			set {
				_backcolor = value;
			}
		}
		public Size ClientSize {
			get {
				return Size;
			}
			set {
				Size = value;
			}
		}
		public void Dispose()
		{
		} 
		
		Color _forecolor;
		public Color ForeColor {
			get {
				return _forecolor;
			}
			set {
				_forecolor = value;
			}
		}
		
		// size invalid
		private bool _valid;

		// has to be implemented
		public void Invalidate()
		{
			// Only clears the flag; the visible repaint comes from ParentRefresh.
			_valid = false;
		}
		

		Point _location;
		public Point Location {
			get { return _location; }
			set { _location = value; }
		}

		public Control Parent {
			get {
				return _parent;
			}
			set {
				_parent = value;
			}
		}
		
		private bool _visible;
		public bool Visible {
			get { return _visible; }
			set { _visible = value; }
		}
		
		/// <summary>
		/// Maps the node's state to an icon key and a tooltip. A state with no case keeps the
		/// previous icon and tip. Folders and files differ only in the MoveRight icon,
		/// "folderright_green" versus "fileright_green".
		/// </summary>
		public void Update()
		{
			// right and left not scans
			if (_node.IsFolder) {
				switch (_node[false, false, false]) {
					case ISyncNode.SyncState.MoveRight:
						rightimageindex = _images.Images.IndexOfKey("folderright_green");
						righttipindex = (int)ToolTipIndex.Left_to_Right;
						break;
					case ISyncNode.SyncState.DeleteRight:
						rightimageindex = _images.Images.IndexOfKey("conflict_green");
						righttipindex = (int)ToolTipIndex.Delete_Right;
						break;

					case ISyncNode.SyncState.Skip:
						rightimageindex = _images.Images.IndexOfKey("skip_green");
						righttipindex = (int)ToolTipIndex.Do_Not_Copy;
						break;

					case ISyncNode.SyncState.Equal:
						rightimageindex = _images.Images.IndexOfKey("equal_green");
						righttipindex = (int)ToolTipIndex.Files_Equal;
						break;

					case ISyncNode.SyncState.MarkDone:
						rightimageindex = _images.Images.IndexOfKey("tick_green");
						righttipindex = (int)ToolTipIndex.File_Processed;
						break;

					case ISyncNode.SyncState.Working:
						rightimageindex = _images.Images.IndexOfKey("processright_green");
						righttipindex = (int)ToolTipIndex.Copying_Right;
						break;
				}
			} else {
				switch (_node[false, false, false]) {
					case ISyncNode.SyncState.MoveRight:
						rightimageindex = _images.Images.IndexOfKey("fileright_green");
						righttipindex = (int)ToolTipIndex.Left_to_Right;
						break;
					case ISyncNode.SyncState.DeleteRight:
						rightimageindex = _images.Images.IndexOfKey("conflict_green");
						righttipindex = (int)ToolTipIndex.Delete_Right;
						break;

					case ISyncNode.SyncState.Skip:
						rightimageindex = _images.Images.IndexOfKey("skip_green");
						righttipindex = (int)ToolTipIndex.Do_Not_Copy;
						break;

					case ISyncNode.SyncState.Equal:
						rightimageindex = _images.Images.IndexOfKey("equal_green");
						righttipindex = (int)ToolTipIndex.Files_Equal;
						break;

					case ISyncNode.SyncState.MarkDone:
						rightimageindex = _images.Images.IndexOfKey("tick_green");
						righttipindex = (int)ToolTipIndex.File_Processed;
						break;

					case ISyncNode.SyncState.Working:
						rightimageindex = _images.Images.IndexOfKey("processright_green");
						righttipindex = (int)ToolTipIndex.Copying_Right;
						break;
				}
			}
			// The indexes are set before the parent is invalidated, so the repaint shows the new
			// icon; the need is reported afterwards.
			Invalidate();
			ParentRefresh();
			// send data up the tree
			// right need
			if (_needcallback != null)
				_needcallback(_node.NeedRight);

		}

		/// <summary>
		/// Gives the owner the node this row displays.
		/// </summary>
		public SyncNode Node {
			get {
				return _node;
			}
		}
		#endregion
		
	}
}
