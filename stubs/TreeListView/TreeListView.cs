// Working stand-in for the tree-list control library that the process panels are written
// against: a tree whose rows carry texts, or cells drawn by the program's own controls
// (IListViewControl), in columns under a header. Only the members that the program uses are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace SynapticEffect.Forms
{
    public enum ColumnScaleStyle { Slide }

    /// <summary>A cell drawn and clicked by the program's own code.</summary>
    public interface IListViewControl
    {
        Size Size { get; set; }
        int Height { get; }
        int Width { get; }
        Color BackColor { get; set; }
        Color ForeColor { get; set; }
        Size ClientSize { get; set; }
        Point Location { get; set; }
        Control Parent { get; set; }
        bool Visible { get; set; }
        void AddMouseDown(MouseEventHandler e);
        void Dispose();
        void Invalidate();
        void Paint(Graphics g, int x, int y);
        void MouseDown(object sender, MouseEventArgs e);
        void ToolTip(Point e, ref string tip);
    }

    public class ToggleColumnHeader
    {
        /// <summary>
        /// The drawing and hit testing here use only Text and Width. A column with Visible false is
        /// still drawn, and Image and TextAlign are ignored, where the library shows the header
        /// image and aligns the text.
        /// </summary>
        public bool Hovered, Pressed, Selected, Visible = true;
        public Image Image;
        public int Index;
        public ColumnScaleStyle ScaleStyle;
        public string Text;
        public HorizontalAlignment TextAlign;
        public int Width = 100;
    }

    public class ToggleColumnHeaderCollection : Collection<ToggleColumnHeader>
    {
        public void AddRange(ToggleColumnHeader[] columns) { foreach (var column in columns) Add(column); }
    }

    public class TreeListSubItem
    {
        public string Text = "";
        public IListViewControl ItemControl;
    }

    public class TreeListSubItemCollection : Collection<TreeListSubItem>
    {
        public void Add(string text) { Add(new TreeListSubItem { Text = text }); }
        public void Add(IListViewControl control) { Add(new TreeListSubItem { ItemControl = control }); }
    }

    public class TreeListNodeCollection : Collection<TreeListNode>
    {
        private readonly TreeListNode _owner;
        internal TreeListNodeCollection(TreeListNode owner) { _owner = owner; }
        protected override void InsertItem(int index, TreeListNode item) { item.Parent = _owner; base.InsertItem(index, item); _owner.View?.Changed(); }
        protected override void ClearItems() { base.ClearItems(); _owner.View?.Changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner.View?.Changed(); }
    }

    public class TreeListNode
    {
        internal TreeListView Root;
        public TreeListNode() { Nodes = new TreeListNodeCollection(this); SubItems = new TreeListSubItemCollection(); }
        public string Text = "";
        public int ImageIndex = -1;
        public TreeListNode Parent { get; internal set; }
        public TreeListNodeCollection Nodes { get; }
        public TreeListSubItemCollection SubItems { get; }
        public bool IsExpanded { get; private set; }
        internal TreeListView View { get { return Parent != null ? Parent.View : Root; } }

        /// <summary>Raises the view's BeforeExpand first, so its handler may fill the children.</summary>
        public void Expand()
        {
            if (IsExpanded) return;
            View?.OnBeforeExpand(this);
            IsExpanded = true;
            View?.Changed();
        }

        public void Collapse() { IsExpanded = false; View?.Changed(); }
    }

    public class ItemExpandEventArgs : EventArgs
    {
        public TreeListNode Item;
        public ItemExpandEventArgs(TreeListNode item) { Item = item; }
    }

    public delegate void ItemExpandEventHandler(ItemExpandEventArgs e);

    public class TreeListView : Control
    {
        private const int Indent = 16;
        private readonly TreeListNode _root = new TreeListNode();
        private readonly VScrollBar _scroll = new VScrollBar { Dock = DockStyle.Right, SmallChange = 1 };
        private readonly ToolTip _tooltip = new ToolTip();
        private readonly List<KeyValuePair<TreeListNode, int>> _rows = new List<KeyValuePair<TreeListNode, int>>();
        private TreeListNode _selected, _tracked;
        private string _tip;

        public event ItemExpandEventHandler BeforeExpand;

        public TreeListView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            _root.Root = this;
            _scroll.ValueChanged += (s, e) => Invalidate();
            Controls.Add(_scroll);
        }

        public ToggleColumnHeaderCollection Columns { get; } = new ToggleColumnHeaderCollection();
        public TreeListNodeCollection Nodes { get { return _root.Nodes; } }
        /// <summary>
        /// ColumnSortColor, ColumnTrackColor, LabelEdit, ShowLines, HeaderMenu and StateImageList
        /// are only stored. No tree lines, label editing or header menu happen here, though the
        /// library offers each when set.
        /// </summary>
        public Color ColumnSortColor { get; set; }
        public Color ColumnTrackColor { get; set; }
        public Color GridLineColor { get; set; } = Color.WhiteSmoke;
        public Color RowTrackColor { get; set; } = Color.WhiteSmoke;
        public Color RowSelectColor { get; set; } = SystemColors.Highlight;
        public bool GridLines { get; set; }
        public bool LabelEdit { get; set; }
        public bool RowTracking { get; set; }
        public bool ShowLines { get; set; }
        public ContextMenu HeaderMenu { get; set; }
        public ContextMenu ItemMenu { get; set; }
        public int ItemHeight { get; set; } = 20;
        public ImageList SmallImageList { get; set; }
        public ImageList StateImageList { get; set; }

        public TreeListNode SelectedNode
        {
            get { return _selected; }
            set { _selected = value; Changed(); }
        }

        internal void OnBeforeExpand(TreeListNode node) { BeforeExpand?.Invoke(new ItemExpandEventArgs(node)); }

        /// <summary>Redraws; may be called from any thread.</summary>
        internal void Changed()
        {
            if (IsDisposed) return;
            if (InvokeRequired) { if (IsHandleCreated) BeginInvoke((MethodInvoker)Changed); return; }
            AdjustScrollbars();
            base.Invalidate();
        }

        public new void Invalidate() { Changed(); }
        public override void Refresh() { Changed(); }

        /// <summary>Fits the scroll bar to the rows that are open.</summary>
        public void AdjustScrollbars()
        {
            Flatten();
            int visible = Math.Max(1, ClientSize.Height / ItemHeight - 1);
            _scroll.LargeChange = visible;
            _scroll.Maximum = Math.Max(0, _rows.Count - 1);
            _scroll.Enabled = _rows.Count > visible;
            if (_scroll.Value > Math.Max(0, _rows.Count - visible)) _scroll.Value = Math.Max(0, _rows.Count - visible);
        }

        private void Flatten()
        {
            _rows.Clear();
            Add(_root, -1);
        }

        private void Add(TreeListNode node, int level)
        {
            if (level >= 0) _rows.Add(new KeyValuePair<TreeListNode, int>(node, level));
            if (level < 0 || node.IsExpanded)
                foreach (TreeListNode child in node.Nodes) Add(child, level + 1);
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); AdjustScrollbars(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Flatten();
            int right = ClientSize.Width - _scroll.Width, x = 0;
            using (var header = new SolidBrush(SystemColors.Control))
            using (var grid = new Pen(GridLineColor))
            using (var fore = new SolidBrush(ForeColor))
            using (var selected = new SolidBrush(RowSelectColor))
            using (var tracked = new SolidBrush(RowTrackColor))
            {
                g.FillRectangle(header, 0, 0, right, ItemHeight);
                foreach (ToggleColumnHeader column in Columns)
                {
                    g.DrawString(column.Text, Font, fore, new RectangleF(x + 3, 3, column.Width - 3, ItemHeight - 3));
                    g.DrawLine(SystemPens.ControlDark, x + column.Width - 1, 2, x + column.Width - 1, ItemHeight - 3);
                    x += column.Width;
                }
                g.DrawLine(SystemPens.ControlDark, 0, ItemHeight - 1, right, ItemHeight - 1);
                for (int r = _scroll.Value, y = ItemHeight; r < _rows.Count && y < ClientSize.Height; r++, y += ItemHeight)
                {
                    TreeListNode node = _rows[r].Key;
                    int level = _rows[r].Value;
                    bool isselected = node == _selected;
                    Color rowback = isselected ? RowSelectColor : (RowTracking && node == _tracked ? RowTrackColor : BackColor);
                    if (isselected) g.FillRectangle(selected, 0, y, right, ItemHeight);
                    else if (RowTracking && node == _tracked) g.FillRectangle(tracked, 0, y, right, ItemHeight);
                    Brush text = isselected ? SystemBrushes.HighlightText : fore;
                    x = 0;
                    for (int c = 0; c < Columns.Count; c++)
                    {
                        int width = Columns[c].Width;
                        var cell = new Rectangle(x, y, width, ItemHeight);
                        if (c == 0) PaintNode(g, node, level, cell, text);
                        else if (c - 1 < node.SubItems.Count)
                        {
                            TreeListSubItem item = node.SubItems[c - 1];
                            if (item.ItemControl != null)
                            {
                                IListViewControl control = item.ItemControl;
                                control.Location = cell.Location;
                                control.BackColor = rowback;
                                control.ForeColor = isselected ? SystemColors.HighlightText : ForeColor;
                                g.SetClip(cell);
                                control.Paint(g, x, y + (ItemHeight - control.Height) / 2);
                                g.ResetClip();
                            }
                            else g.DrawString(item.Text, Font, text, new RectangleF(x + 3, y + 3, width - 3, ItemHeight - 3), new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter });
                        }
                        if (GridLines) g.DrawLine(grid, x + width - 1, y, x + width - 1, y + ItemHeight);
                        x += width;
                    }
                    if (GridLines) g.DrawLine(grid, 0, y + ItemHeight - 1, right, y + ItemHeight - 1);
                }
            }
        }

        private void PaintNode(Graphics g, TreeListNode node, int level, Rectangle cell, Brush text)
        {
            int x = cell.X + level * Indent;
            if (node.Nodes.Count > 0)
            {
                var box = new Rectangle(x + 4, cell.Y + (cell.Height - 9) / 2, 8, 8);
                g.FillRectangle(Brushes.White, box);
                g.DrawRectangle(Pens.Gray, box);
                g.DrawLine(Pens.Black, box.X + 2, box.Y + 4, box.X + 6, box.Y + 4);
                if (!node.IsExpanded) g.DrawLine(Pens.Black, box.X + 4, box.Y + 2, box.X + 4, box.Y + 6);
            }
            x += Indent;
            if (SmallImageList != null && node.ImageIndex >= 0 && node.ImageIndex < SmallImageList.Images.Count)
            {
                g.DrawImage(SmallImageList.Images[node.ImageIndex], x, cell.Y + (cell.Height - 16) / 2, 16, 16);
                x += 18;
            }
            g.SetClip(cell);
            g.DrawString(node.Text, Font, text, x, cell.Y + 3);
            g.ResetClip();
        }

        /// <summary>The row and column under a point, with the cell's rectangle.</summary>
        private bool HitTest(Point p, out TreeListNode node, out int level, out int column, out Rectangle cell)
        {
            node = null; level = 0; column = -1; cell = Rectangle.Empty;
            int r = p.Y / ItemHeight - 1 + _scroll.Value;
            if (p.Y < ItemHeight || r >= _rows.Count) return false;
            node = _rows[r].Key;
            level = _rows[r].Value;
            int x = 0;
            for (int c = 0; c < Columns.Count; x += Columns[c].Width, c++)
            {
                if (p.X >= x && p.X < x + Columns[c].Width)
                {
                    column = c;
                    cell = new Rectangle(x, (r - _scroll.Value + 1) * ItemHeight, Columns[c].Width, ItemHeight);
                }
            }
            return true;
        }

        private IListViewControl ControlAt(TreeListNode node, int column)
        {
            return column > 0 && column - 1 < node.SubItems.Count ? node.SubItems[column - 1].ItemControl : null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (!HitTest(e.Location, out TreeListNode node, out int level, out int column, out Rectangle cell)) return;
            _selected = node;
            if (column == 0 && node.Nodes.Count > 0 && e.X < cell.X + (level + 1) * Indent && e.X >= cell.X + level * Indent)
            {
                if (node.IsExpanded) node.Collapse(); else node.Expand();
            }
            IListViewControl control = ControlAt(node, column);
            if (control != null && e.Button == MouseButtons.Left)
                control.MouseDown(this, new MouseEventArgs(e.Button, e.Clicks, e.X - cell.X, e.Y - cell.Y - (ItemHeight - control.Height) / 2, e.Delta));
            Changed();
            if (e.Button == MouseButtons.Right && ItemMenu != null) ItemMenu.Show(this, e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (HitTest(e.Location, out TreeListNode node, out int level, out int column, out Rectangle cell) && column == 0 && node.Nodes.Count > 0 && e.X >= cell.X + (level + 1) * Indent)
            {
                if (node.IsExpanded) node.Collapse(); else node.Expand();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            string tip = null;
            TreeListNode tracked = null;
            if (HitTest(e.Location, out TreeListNode node, out int level, out int column, out Rectangle cell))
            {
                tracked = node;
                IListViewControl control = ControlAt(node, column);
                control?.ToolTip(new Point(e.X - cell.X, e.Y - cell.Y - (ItemHeight - control.Height) / 2), ref tip);
            }
            if (tip != _tip) { _tip = tip; _tooltip.SetToolTip(this, tip); }
            if (RowTracking && tracked != _tracked) { _tracked = tracked; base.Invalidate(); }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int value = _scroll.Value - Math.Sign(e.Delta) * 3;
            _scroll.Value = Math.Max(0, Math.Min(value, Math.Max(0, _scroll.Maximum - _scroll.LargeChange + 1)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tooltip.Dispose();
            base.Dispose(disposing);
        }
    }
}
