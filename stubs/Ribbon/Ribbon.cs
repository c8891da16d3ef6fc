// Working stand-in for the ribbon control library that the window code is written against: tabs
// of captioned panels of large buttons, drawn by one host control (Ribbon) docked at the window's
// top. Only the members that the program uses are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum RibbonArrowDirection { Down }
    public enum RibbonElementSizeMode { Large }
    public enum RibbonButtonStyle { Normal, DropDown }
    public enum RibbonPanelFlowDirection { Right }

    public class RibbonProfesionalRendererColorTable
    {
        public Color PanelOverflowBackground = Color.FromArgb(221, 232, 245);
        public Color PanelText = Color.FromArgb(21, 66, 139);
    }

    public class RibbonProfessionalRenderer
    {
        public RibbonProfesionalRendererColorTable ColorTable = new RibbonProfesionalRendererColorTable();
    }

    /// <summary>A collection that tells its owner of each change.</summary>
    public class RibbonCollection<T> : Collection<T>
    {
        private readonly Action<T, bool> _changed;
        internal RibbonCollection(Action<T, bool> changed) { _changed = changed; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _changed(item, true); }
        protected override void RemoveItem(int index) { T item = this[index]; base.RemoveItem(index); _changed(item, false); }
    }

    public class RibbonButton : Component
    {
        private string _text, _tooltip;
        private Image _image;
        private bool _enabled = true;
        internal RibbonPanel Panel;
        internal RibbonButton DropDownOwner;

        public RibbonButton()
        {
            DropDownItems = new RibbonCollection<RibbonButton>((b, added) => b.DropDownOwner = added ? this : null);
        }

        public event EventHandler Click;
        /// <summary>
        /// In this stub, AltKey, the arrow settings, the size modes, ToolTipTitle and ToolTipImage
        /// are only stored. Every button is drawn large, and its tooltip shows ToolTip alone. The
        /// ribbon library uses these members for key tips, arrows, sizing and a titled tooltip with
        /// an image.
        /// </summary>
        public string AltKey { get; set; }
        public RibbonArrowDirection DropDownArrowDirection { get; set; }
        public Size DropDownArrowSize { get; set; }
        public Image SmallImage { get; set; }
        public RibbonElementSizeMode MinSizeMode { get; set; }
        public RibbonElementSizeMode MaxSizeMode { get; set; }
        public RibbonButtonStyle Style { get; set; }
        public object Tag { get; set; }
        public Image ToolTipImage { get; set; }
        public string ToolTipTitle { get; set; }
        public RibbonCollection<RibbonButton> DropDownItems { get; }
        public string Text { get { return _text; } set { _text = value; Changed(); } }
        public Image Image { get { return _image; } set { _image = value; Changed(); } }
        public string ToolTip { get { return _tooltip; } set { _tooltip = value; Changed(); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; Changed(); } }

        internal Ribbon Owner { get { return DropDownOwner != null ? DropDownOwner.Owner : Panel?.Tab?.Owner; } }
        private void Changed() { Owner?.Changed(); }
        internal void PerformClick() { if (Enabled) Click?.Invoke(this, EventArgs.Empty); }
    }

    public class RibbonPanel : Component
    {
        private string _text;
        internal RibbonTab Tab;

        public RibbonPanel()
        {
            Items = new RibbonCollection<RibbonButton>((b, added) => { b.Panel = added ? this : null; Tab?.Owner?.Changed(); });
        }

        /// <summary>
        /// ButtonMoreVisible and FlowsTo are only stored here, and no panel gets the small button
        /// in its caption that the ribbon library draws when ButtonMoreVisible is set.
        /// </summary>
        public bool ButtonMoreVisible { get; set; }
        public RibbonPanelFlowDirection FlowsTo { get; set; }
        public object Tag { get; set; }
        public RibbonCollection<RibbonButton> Items { get; }
        public string Text { get { return _text; } set { _text = value; Tab?.Owner?.Changed(); } }
    }

    public class RibbonTab : Component
    {
        private string _text;
        internal Ribbon Owner;

        public RibbonTab()
        {
            Panels = new RibbonCollection<RibbonPanel>((p, added) => { p.Tab = added ? this : null; Owner?.Changed(); });
        }

        public RibbonCollection<RibbonPanel> Panels { get; }
        public object Tag { get; set; }
        public string Text { get { return _text; } set { _text = value; Owner?.Changed(); } }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Owner != null)
                Owner.Tabs.Remove(this);
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The host: a row of tab captions and, under it, the active tab's panels, each a captioned
    /// group of its buttons.
    /// </summary>
    public class Ribbon : Control
    {
        private const int CaptionHeight = 24, PanelHeight = 86, ButtonMinWidth = 46;
        private readonly List<KeyValuePair<Rectangle, object>> _hits = new List<KeyValuePair<Rectangle, object>>();
        private readonly ToolTip _tooltip = new ToolTip();
        /// <summary>
        /// The colors come from a renderer that the control makes for itself, and only two of them
        /// are used; the border and grey text are fixed. The ribbon library instead draws through a
        /// renderer that the program can set.
        /// </summary>
        private readonly RibbonProfesionalRendererColorTable _colors = new RibbonProfessionalRenderer().ColorTable;
        private RibbonTab _active;
        private object _hover;

        public event EventHandler ActiveTabChanged;

        public Ribbon()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Dock = DockStyle.Top;
            Height = CaptionHeight + PanelHeight + 4;
            Tabs = new RibbonCollection<RibbonTab>(TabsChanged);
        }

        public RibbonCollection<RibbonTab> Tabs { get; }

        public RibbonTab ActiveTab
        {
            get { return _active; }
            set
            {
                if (_active == value) return;
                _active = value;
                Changed();
                ActiveTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void TabsChanged(RibbonTab tab, bool added)
        {
            tab.Owner = added ? this : null;
            if (!added && _active == tab) ActiveTab = Tabs.Count > 0 ? Tabs[0] : null;
            else if (added && _active == null) ActiveTab = tab;
            else Changed();
        }

        /// <summary>Redraws; may be called from any thread.</summary>
        internal void Changed()
        {
            if (IsDisposed) return;
            if (InvokeRequired) { if (IsHandleCreated) BeginInvoke((MethodInvoker)Invalidate); }
            else Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            _hits.Clear();
            g.Clear(SystemColors.Control);
            using (var panelback = new SolidBrush(_colors.PanelOverflowBackground))
            using (var text = new SolidBrush(_colors.PanelText))
            using (var grey = new SolidBrush(SystemColors.GrayText))
            using (var border = new Pen(Color.FromArgb(141, 178, 227)))
            {
                g.FillRectangle(panelback, 0, CaptionHeight, Width, Height - CaptionHeight);
                g.DrawLine(border, 0, CaptionHeight, Width, CaptionHeight);
                int x = 4;
                foreach (RibbonTab tab in Tabs)
                {
                    int w = (int)g.MeasureString(tab.Text ?? "", Font).Width + 16;
                    var rect = new Rectangle(x, 3, w, CaptionHeight - 3);
                    if (tab == _active)
                    {
                        g.FillRectangle(panelback, rect.X, rect.Y, rect.Width, rect.Height + 1);
                        g.DrawLines(border, new[] { new Point(rect.Left, rect.Bottom), new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom) });
                    }
                    g.DrawString(tab.Text ?? "", Font, text, rect.X + 8, rect.Y + 4);
                    _hits.Add(new KeyValuePair<Rectangle, object>(rect, tab));
                    x += w + 2;
                }
                if (_active == null) return;
                x = 4;
                // Panels are laid out left to right at full width and are cut off at the control's
                // right edge, whereas the ribbon library shrinks or collapses panels that don't
                // fit.
                foreach (RibbonPanel panel in _active.Panels)
                {
                    int start = x;
                    foreach (RibbonButton button in panel.Items)
                    {
                        int w = Math.Max(ButtonMinWidth, (int)g.MeasureString(button.Text ?? "", Font).Width + 8);
                        var rect = new Rectangle(x + 2, CaptionHeight + 4, w, PanelHeight - 22);
                        if (button == _hover && button.Enabled) g.FillRectangle(Brushes.White, rect);
                        Image image = button.Image ?? button.SmallImage;
                        if (image != null)
                        {
                            var place = new Rectangle(rect.X + (w - 32) / 2, rect.Y + 4, 32, 32);
                            if (button.Enabled) g.DrawImage(image, place);
                            else ControlPaint.DrawImageDisabled(g, image, place.X, place.Y, _colors.PanelOverflowBackground);
                        }
                        var format = new StringFormat { Alignment = StringAlignment.Center };
                        g.DrawString((button.Text ?? "") + (button.Style == RibbonButtonStyle.DropDown ? " \u25BE" : ""), Font,
                            button.Enabled ? text : grey, new RectangleF(rect.X, rect.Y + 40, rect.Width, rect.Height - 40), format);
                        _hits.Add(new KeyValuePair<Rectangle, object>(rect, button));
                        x += w + 2;
                    }
                    int panelwidth = Math.Max(x - start, (int)g.MeasureString(panel.Text ?? "", Font).Width + 8) + 4;
                    var caption = new StringFormat { Alignment = StringAlignment.Center };
                    g.DrawString(panel.Text ?? "", Font, text, new RectangleF(start, CaptionHeight + PanelHeight - 16, panelwidth, 16), caption);
                    g.DrawLine(border, start + panelwidth, CaptionHeight + 4, start + panelwidth, CaptionHeight + PanelHeight - 2);
                    x = start + panelwidth + 4;
                }
            }
        }

        private object HitTest(Point p)
        {
            foreach (var hit in _hits)
                if (hit.Key.Contains(p)) return hit.Value;
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            object hover = HitTest(e.Location);
            if (hover == _hover) return;
            _hover = hover;
            _tooltip.SetToolTip(this, (hover as RibbonButton)?.ToolTip);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hover = null;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            object hit = HitTest(e.Location);
            if (hit is RibbonTab tab) ActiveTab = tab;
            var button = hit as RibbonButton;
            if (button == null || !button.Enabled) return;
            if (button.Style == RibbonButtonStyle.DropDown)
            {
                // A drop-down button opens a standard ContextMenuStrip, built anew on each click
                // from its items' Text and SmallImage, and the button's own Click is not raised.
                // The ribbon library shows its own drawn drop-down instead.
                var menu = new ContextMenuStrip();
                foreach (RibbonButton row in button.DropDownItems)
                {
                    RibbonButton item = row;
                    menu.Items.Add(item.Text, item.SmallImage, (s, a) => item.PerformClick());
                }
                Rectangle rect = _hits.Find(h => h.Value == button).Key;
                menu.Show(this, new Point(rect.Left, rect.Bottom));
            }
            else
            {
                button.PerformClick();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tooltip.Dispose();
            base.Dispose(disposing);
        }
    }
}
