/*
 * Stands in for a control inside a tree list row: it has no window, only a size, colours, and the
 * icon names and words for its node, and the list calls Paint, MouseDown and ToolTip with
 * coordinates inside the cell. The constructor registers Update as the node's callback, so changes
 * made through the node's state indexer, its action or a roll-up from a child repaint the row and
 * report the node's NeedLeft and NeedRight to the callback given to the longer constructor. The
 * image list is static and comes from the latest control built with one.
 */
namespace sync
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using SynapticEffect.Forms;

	/// <summary>
	/// Draws the action cell of a row in the analysis tree: an icon for each side and the action
	/// in words. Clicking the left icon copies right to left, the right icon left to right, and
	/// clicking again on the chosen side leaves the item alone; folders pass the choice on to
	/// their children. The root relays the space both sides need.
	/// </summary>
	public class SyncControl : IListViewControl, IActionControl
	{
		private SyncNode _node;
		private Control _parent;
		private Size _size;
		private static ImageList _images;
		private static readonly Font Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);

		public delegate void NeedCallback(long left, long right);
		private NeedCallback _needcallback;

		public enum StateChanger {
			LeftToRight,
			RightToLeft,
			DoNotCopy,
			AsRecommended,
		}

		private const int imagesize = 16;
		private const int leftimageleft = 2;
		private const int rightimageleft = 20;
		private const int textleft = 40;
		/// <summary>
		/// Offset that centres a 16-pixel icon in the row; it is set with Size, e.g. 2 for the
		/// 20-pixel height the constructor gives.
		/// </summary>
		private int imagetop;
		private string leftimage = "";
		private string rightimage = "";
		private string tip = "";

		public SyncControl(ref SyncNode node, ref TreeListNode row, ref Control parent, ImageList images, ref NeedCallback needcallback)
			: this(ref node, ref row, ref parent)
		{
			// Shared by every row, as in BackupControl.
			_images = images;
			_needcallback = needcallback;
		}

		public SyncControl(ref SyncNode node, ref TreeListNode row, ref Control parent)
		{
			_node = node;
			_parent = parent;
			Visible = true;
			Size = new Size(150, 20);
			SyncNode.UpdateCallback callback = new SyncNode.UpdateCallback(Update);
			// The node keeps one callback, so a later control made for the same node takes its
			// updates away from this one.
			_node.SetUpdateCallBack(ref callback);
		}

		public SyncNode Node {
			get { return _node; }
		}

		public bool Remember {
			get { return _node.remember; }
			set { _node.remember = value; }
		}

		/// <summary>
		/// Sets the node's state. Left to right removes the right item when there is no left one,
		/// and right to left the left item when there is no right one.
		/// </summary>
		public void ChangeState(StateChanger changer, bool updatechildren = true)
		{
			switch (changer) {
				case StateChanger.LeftToRight:
					// The true argument rolls the folders above up again; a folder passes the
					// choice to its children unless updatechildren is false.
					_node[updatechildren, true, false] = _node.leftexists ? ISyncNode.SyncState.MoveRight : ISyncNode.SyncState.DeleteRight;
					break;
				case StateChanger.RightToLeft:
					_node[updatechildren, true, false] = _node.rightexists ? ISyncNode.SyncState.MoveLeft : ISyncNode.SyncState.DeleteLeft;
					break;
				case StateChanger.DoNotCopy:
					// An item the comparer found equal stays Equal instead of showing as skipped.
					_node[updatechildren, true, false] = _node.DefaultState == ISyncNode.SyncState.Equal ? ISyncNode.SyncState.Equal : ISyncNode.SyncState.Skip;
					break;
				case StateChanger.AsRecommended:
					// The node's setter turns Recommended into its DefaultState.
					_node[updatechildren, true, false] = ISyncNode.SyncState.Recommended;
					break;
			}
		}

		/// <summary>Picks the icons and words for the node's state, redraws and reports the need.</summary>
		public void Update()
		{
			// Prefix of the arrow icons, e.g. a folder moving right shows folderright_green on the
			// right.
			string kind = _node.IsFolder ? "folder" : "file";
			// Both icons are cleared first, so a state with no case here draws none.
			leftimage = "";
			rightimage = "";
			switch (_node[false, false, false]) {
				case ISyncNode.SyncState.MoveRight: rightimage = kind + "right_green"; tip = "Left to Right"; break;
				case ISyncNode.SyncState.MoveLeft: leftimage = kind + "left_green"; tip = "Right to Left"; break;
				case ISyncNode.SyncState.DeleteRight: rightimage = "conflict_green"; tip = "Delete Right"; break;
				case ISyncNode.SyncState.DeleteLeft: leftimage = "conflict_green"; tip = "Delete Left"; break;
				case ISyncNode.SyncState.Skip: leftimage = rightimage = "skip_green"; tip = "Do Not Copy"; break;
				case ISyncNode.SyncState.Equal: leftimage = rightimage = "equal_green"; tip = "Files Equal"; break;
				case ISyncNode.SyncState.Conflict: leftimage = rightimage = "conflict_green"; tip = "Conflict"; break;
				case ISyncNode.SyncState.Done:
				case ISyncNode.SyncState.MarkDone: leftimage = rightimage = "tick_green"; tip = "Processed"; break;
				case ISyncNode.SyncState.MovingRight:
				case ISyncNode.SyncState.Working: rightimage = "processright_green"; tip = "Copying Right"; break;
				case ISyncNode.SyncState.MovingLeft: leftimage = "processleft_green"; tip = "Copying Left"; break;
				case ISyncNode.SyncState.Deleting: leftimage = rightimage = "processright_green"; tip = "Deleting"; break;
			}
			Invalidate();
			if (_parent != null) _parent.Invalidate();
			// Reports the need of this node; for a folder that is the sum its Recount took from
			// the children.
			if (_needcallback != null)
				_needcallback(_node.NeedLeft, _node.NeedRight);
		}

		public void Paint(Graphics g, int x, int y)
		{
			using (var brush = new SolidBrush(BackColor))
				g.FillRectangle(brush, x, y, Width, Height);
			if (_images != null) {
				// An icon name missing from the image list is left out instead of failing.
				if (leftimage != "" && _images.Images.ContainsKey(leftimage))
					g.DrawImage(_images.Images[leftimage], x + leftimageleft, y + imagetop);
				if (rightimage != "" && _images.Images.ContainsKey(rightimage))
					g.DrawImage(_images.Images[rightimage], x + rightimageleft, y + imagetop);
			}
			var textsize = g.MeasureString(tip, Font);
			using (var brush = new SolidBrush(ForeColor))
				g.DrawString(tip, Font, brush, x + textleft, y + (int)Math.Round((Height - textsize.Height) / 2f));
		}

		private bool Over(Point p, int left)
		{
			// The point is relative to the cell; with imagetop 2, the left icon answers at x 2 to
			// 18 and the right at x 20 to 36, y 2 to 18, edges included.
			return p.Y >= imagetop && p.Y <= imagetop + imagesize && p.X >= left && p.X <= left + imagesize;
		}

		void IListViewControl.MouseDown(object sender, MouseEventArgs e)
		{
			ISyncNode.SyncState state = _node[false, false, false];
			// A click on the side already chosen (moving or deleting there) turns the copy off;
			// any other click sends the item toward that side, and its children too.
			if (Over(e.Location, leftimageleft))
				ChangeState(state == ISyncNode.SyncState.MoveLeft || state == ISyncNode.SyncState.DeleteLeft ? StateChanger.DoNotCopy : StateChanger.RightToLeft);
			else if (Over(e.Location, rightimageleft))
				ChangeState(state == ISyncNode.SyncState.MoveRight || state == ISyncNode.SyncState.DeleteRight ? StateChanger.DoNotCopy : StateChanger.LeftToRight);
		}

		void IListViewControl.ToolTip(Point e, ref string text)
		{
			// The text stays as the list passed it when the pointer is not over an icon.
			if (Over(e, leftimageleft) || Over(e, rightimageleft))
				text = tip;
		}

		public Size Size {
			get { return _size; }
			set {
				_size = value;
				imagetop = (int)Math.Round((_size.Height - imagesize) / 2d);
			}
		}
		public int Height { get { return _size.Height; } }
		public int Width { get { return _size.Width; } }
		public Size ClientSize { get { return Size; } set { Size = value; } }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Point Location { get; set; }
		public Control Parent { get { return _parent; } set { _parent = value; } }
		public bool Visible { get; set; }
		public void AddMouseDown(MouseEventHandler e) { }
		public void Dispose() { }
		/// <summary>
		/// There is no window of its own to redraw; Update repaints through the parent instead.
		/// </summary>
		public void Invalidate() { }
	}
}
