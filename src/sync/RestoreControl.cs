/*
 * Shows and changes the restore action of one sync node as a small cell drawn inside a tree list,
 * not as a real Control. Each constructor registers Update as the node's update callback. Update
 * turns the node's current state into an image and tooltip index, marks the cell invalid, asks the
 * parent to repaint and reports NeedRight to the optional callback. Paint, MouseDown and ToolTip
 * all use the icon offsets that DoLayout computes whenever Size is set. A click on the icon goes
 * to ChangeState, which writes a new state into the node.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace sync {
    public class RestoreControl : SynapticEffect.Forms.IListViewControl {
        /// <summary>
        /// Receives the node's NeedRight value at the end of every Update; only the root
        /// constructor stores one, so other instances skip the call.
        /// </summary>
        public delegate void NeedCallback(long right);

        public delegate void RefreshCallback();

        private SyncNode _node;
        private SynapticEffect.Forms.TreeListNode _row;
        private Control _parent;
        private bool _isroot = false;
        /// <summary>
        /// Static, so all instances share the list from the most recent root constructor; instances
        /// built with the shorter constructor draw from it and need a root control to have been
        /// created first.
        /// </summary>
        private static ImageList _images;
        /// <summary>
        /// Positions line up with ToolTipIndex values, so the enum value picks the text; for
        /// example Left_to_Right is 1 and shows "Restore".
        /// </summary>
        private static readonly string[] _tiptext = {"Right to Left", "Restore", "Copying Left", "Restoring", "Remove old file", "Delete Left", "Do Not Restore", "Conflict", "File Unchanged", "File Processed", "Deleting Left", "Removing old file" };
        private static readonly Font Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        /// <summary>
        /// Chosen by Update and read by Paint and ToolTip; they stay at their defaults of zero
        /// until Update first runs.
        /// </summary>
        private int rightimageindex;
        private int righttipindex;
        private const int imagesize = 16;
        /// <summary>
        /// Offsets relative to the cell's own origin; Paint adds the x and y it is given, while
        /// MouseDown and ToolTip compare them with event coordinates directly.
        /// </summary>
        private int imagetop;
        private int rightimageleft;
        private int righttextleft;
        private IContainer components;
        private NeedCallback _needcallback = null;
        private Size _size;
        private Color _backcolor;
        private Color _forecolor;
        private bool _valid;
        private Point _location;
        private bool _visible = true;

        public enum StateChanger {
            LeftToRight,
            DoNotCopy,
            AsRecommended
        }

        private enum ToolTipIndex {
            Right_to_Left,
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
            Deleting_Right
        }

        /// <summary>
        /// Root variant: besides wiring the node's update callback, it stores the shared image list
        /// and the callback that reports NeedRight.
        /// </summary>
        public RestoreControl(ref SyncNode node, ref SynapticEffect.Forms.TreeListNode row, ref Control parent, ImageList images, ref NeedCallback needcallback) {
            InitializeComponent();
            _images = images;
            _node = node;
            _row = row;
            _parent = parent;
            _isroot = true;
            _needcallback = needcallback;
            SyncNode.UpdateCallback updatecallback = Update;
            _node.SetUpdateCallBack(ref updatecallback);
        }

        public RestoreControl(ref SyncNode node, ref SynapticEffect.Forms.TreeListNode row, ref Control parent) {
            InitializeComponent();
            _node = node;
            _row = row;
            _parent = parent;
            SyncNode.UpdateCallback updatecallback = Update;
            _node.SetUpdateCallBack(ref updatecallback);
        }

        /// <summary>
        /// Assigning Size goes through the Size property, so the icon and text offsets exist before
        /// any paint or hit test.
        /// </summary>
        private void InitializeComponent() {
            Size = new Size(110, 24);
        }

        private void DoLayout() {
            var padding = 2;
            var y = Height;
            // Centres the icon vertically; height 24 gives round(8 / 2) = 4, and height 25 gives
            // round(4.5) = 4 because Math.Round rounds halves to even.
            imagetop = checked((int)(Math.Round((double)(y - imagesize) / 2)));
            rightimageleft = padding;
            righttextleft = checked(imagesize + padding + padding);
        }

        private int RightFiles => _node.RightFiles;
        private int EqualFiles => _node.EqualFiles;
        private int SkipFiles => _node.SkipFiles;

        public long NeedRight => _node.NeedRight;


        /// <summary>
        /// Maps a user choice onto a node state, which is written through the node's three-flag
        /// indexer.
        /// </summary>
        public void ChangeState(StateChanger changer, bool updatechildren = true) {
            switch(changer) {
                case StateChanger.LeftToRight:
                    // With no left file there is nothing to copy, so the choice becomes deleting
                    // the right side instead.
                    if(_node.leftexists)
                        _node[true, true, false] = ISyncNode.SyncState.MoveRight;
                    else
                        _node[true, true, false] = ISyncNode.SyncState.DeleteRight;
                    break;

                case StateChanger.DoNotCopy:
                    // Items whose default is Equal go back to Equal rather than Skip, so unchanged
                    // files keep showing the equal icon.
                    if(_node.DefaultState == ISyncNode.SyncState.Equal)
                        _node[true, true, false] = ISyncNode.SyncState.Equal;
                    else
                        _node[true, true, false] = ISyncNode.SyncState.Skip;
                    break;

                case StateChanger.AsRecommended:
                    _node[true, true, false] = ISyncNode.SyncState.Recommended;
                    break;
            }
        }

        [IndexerName("State")]
        protected ISyncNode.SyncState this[bool updatechildren = true, bool fromui = false] {
            get => _node[false, false, false];
        }

        void SynapticEffect.Forms.IListViewControl.MouseDown(object sender, MouseEventArgs e) {
            // Bounds are inclusive, so the clickable square is 17 by 17 pixels starting at the
            // icon offsets.
            if((e.Y >= imagetop) && (e.Y <= imagetop + imagesize) && (e.X >= rightimageleft) && (e.X <= rightimageleft + imagesize)) {
                if(_node[false, false, false] == ISyncNode.SyncState.MoveRight) {
                    // Because && binds tighter than ||, this turns the copy off for a file, or for
                    // a folder whose RightFiles equals TotalFiles. A folder with only some
                    // children moving is set to LeftToRight again.
                    if(_node.IsFolder && _node.RightFiles == _node.TotalFiles || !_node.IsFolder)
                        ChangeState(StateChanger.DoNotCopy);
                    else
                        ChangeState(StateChanger.LeftToRight);
                }
                else
                    ChangeState(StateChanger.LeftToRight);
            }
        }

        void SynapticEffect.Forms.IListViewControl.ToolTip(Point e, ref string tip) {
            if((e.Y >= imagetop) && (e.Y <= imagetop + imagesize) && (e.X >= rightimageleft) && (e.X <= rightimageleft + imagesize)) tip = _tiptext[righttipindex];
        }

        /// <summary>
        /// Fills the cell rectangle with BackColor, draws the icon chosen by Update, then writes
        /// the text in ForeColor beside it.
        /// </summary>
        public void Paint(Graphics g, int x, int y) {
            var rc = new Rectangle(x, y, Width, Height);
            using(Brush brush = new SolidBrush(BackColor)) g.FillRectangle(brush, rc);

            g.DrawImage(_images.Images[rightimageindex], x + rightimageleft, y + imagetop);

            var userightfiles = " ";
            // Files, and folders with no right files, get a single space, so the text width is
            // measured and drawn without a visible count.
            if(RightFiles > 0 & _node.IsFolder) userightfiles = RightFiles.ToString();

            var sizeuserightfiles = g.MeasureString(userightfiles, Font);

            // Centres the text vertically; if the measured text height were 13 in a 24-pixel cell,
            // the offset is round(5.5) = 6.
            var yuserightfiles = checked((int)Math.Round((double)(Height - sizeuserightfiles.Height) / 2));
            using(Brush b = new SolidBrush(ForeColor)) g.DrawString(userightfiles, Font, b, x + righttextleft, y + yuserightfiles);
        }

        public string leftfilename => _node.leftfilename;

        public string leftfullname => _node.leftfullname;

        public string rightfilename => _node.rightfilename;

        public string rightfullname => _node.rightfullname;

        public string displayname => _node.displayname;

        private void ParentRefresh() {
            if(_parent != null) _parent.Invalidate();
        }

        public bool leftexists {
            get => _node.leftexists;
            // Only false has an effect: the row's first two columns become "-" and blank, and the
            // node itself is not changed.
            set {
                if(!value) {
                    _row.SubItems[0].Text = "-";
                    _row.SubItems[1].Text = "";
                }
            }
        }

        public bool rightexists => _node.rightexists;

        public long leftfilesize {
            get => _node[false];
            // Writes the formatted size into the row's first column; the getter reads the node
            // instead, so reading back does not return this value.
            set => _row.SubItems[0].Text = FormatSize(value);
        }

        public long rightfilesize => _node.get_rightfilesize(false);

        public DateTime leftfiledate {
            get => _node.leftdate;
            set => _row.SubItems[1].Text = value.ToString();
        }

        public DateTime rightfiledate => _node.rightdate;

        public bool IsFolder => _node.IsFolder;

        /// <summary>
        /// The custom format groups digits with the current culture's separator and shows at least
        /// two digits, so 1234567 gives "1,234,567" and 5 gives "05" under an English culture.
        /// </summary>
        private string FormatSize(long size) => string.Format("{0:0,0}", size);

        public bool leftskip => _node.leftskip;

        public bool rightskip => _node.rightskip;

        public Size Size {
            get => _size;
            // Every size change recomputes the layout, so the hit tests and painting follow the
            // new height at once.
            set {
                _size = value;
                DoLayout();
            }
        }

        public int Height => _size.Height;

        public int Width => _size.Width;

        public void AddMouseDown(MouseEventHandler e) {}

        public Color BackColor {
            get => _backcolor;
            set => _backcolor = value;
        }

        public Size ClientSize {
            get => Size;
            set => Size = value;
        }

        public void Dispose() {}

        public Color ForeColor {
            get => _forecolor;
            set => _forecolor = value;
        }

        /// <summary>
        /// Clears only a flag; the visible repaint comes from ParentRefresh invalidating the
        /// hosting control.
        /// </summary>
        public void Invalidate() {
            _valid = false;
        }

        public Point Location {
            get => _location;
            set => _location = value;
        }

        public Control Parent {
            get => _parent;
            set => _parent = value;
        }

        public bool Visible {
            get => _visible;
            set => _visible = value;
        }

        /// <summary>
        /// Called by the node through the registered callback; states not listed in the switch
        /// leave the previous image and tooltip index in place.
        /// </summary>
        public void Update() {
            if(_node.IsFolder) {
                switch(_node[false, false, false]) {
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
                    case ISyncNode.SyncState.Done:
                        rightimageindex = _images.Images.IndexOfKey("tick_green");
                        righttipindex = (int)ToolTipIndex.File_Processed;
                        break;
                    case ISyncNode.SyncState.Deleting:
                        rightimageindex = _images.Images.IndexOfKey("processright_green");
                        righttipindex = (int)ToolTipIndex.Copying_Right;
                        break;
                }
            }
            else {
                // Same mapping as for folders except MoveRight, which shows the file arrow image
                // instead of the folder one.
                switch(_node[false, false, false]) {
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
                    case ISyncNode.SyncState.Done:
                        rightimageindex = _images.Images.IndexOfKey("tick_green");
                        righttipindex = (int)ToolTipIndex.File_Processed;
                        break;
                    case ISyncNode.SyncState.Deleting:
                        rightimageindex = _images.Images.IndexOfKey("processright_green");
                        righttipindex = (int)ToolTipIndex.Copying_Right;
                        break;
                }
            }
            // Refreshes the cell first and then the parent, and reports NeedRight last so the
            // callback sees the node's current total.
            Invalidate();
            ParentRefresh();
            _needcallback?.Invoke(_node.NeedRight);
        }

        public SyncNode Node => _node;
    }
}
