/*
 * A panel that works as a tab control without headers: it keeps its pages in a list and shows at
 * most one, the selected page being its only child control, docked to fill. The page list and the
 * child controls are separate, so adding a page does not show it, and SelectedIndex is found by
 * looking up the current child in the list. Disposing the control disposes every listed page,
 * shown or not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace sync
{
    public class MyTabControl : System.Windows.Forms.Panel
    {
        /// <summary>
        /// When set, command keys are swallowed while the panel itself has focus.
        /// </summary>
        private bool m_IgnoreCmdKeys;

        public MyTabControl()
        {
            _tabpages = new List<MyTabPage>();
        }

        /// <summary>
        /// Listed pages are disposed here because pages that are not selected are not child
        /// controls, so the base Dispose would not reach them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    foreach (MyTabPage t in _tabpages)
                        t.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Gives child layout a rectangle from the origin with the control's full Width and Height.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                var r = new Rectangle(0, 0, Width, Height);
                return r;
            }
        }

        public int TabCount
        {
            get
            {
                return _tabpages.Count;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get
            {
                // Returns -1 when no page is shown or when the shown child is not in the page
                // list.
                if (Controls.Count == 0)
                {
                    return -1;
                }

                {
                    var withBlock = _tabpages;
                    int loopTo = withBlock.Count - 1;
                    for (int i = 0; i <= loopTo; i++)
                    {
                        if (withBlock[i].Equals(Controls[0]))
                        {
                            return i;
                        }
                    }
                }

                return -1;
            }
            set
            {
                // Any value outside the list, including -1, clears the selection.
                if (value >= 0 & value < _tabpages.Count)
                {
                    SelectedTab = _tabpages[value];
                }
                else
                {
                    SelectedTab = null;
                }
            }
        }

        public MyTabPage SelectedTab
        {
            get
            {
                if (Controls.Count > 0)
                {
                    return (MyTabPage)Controls[0];
                }

                return null;
            }

            set
            {
                // All children are cleared before the new page is added, so at most one page is
                // ever a child; null leaves the panel empty.
                Controls.Clear();
                if (value is not null)
                {
                    Controls.Add(value);
                    value.Dock = System.Windows.Forms.DockStyle.Fill;
                }
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                // Pages take the colour when it is set; a page added later keeps its own colour.
                foreach (MyTabPage tp in _tabpages)
                    tp.BackColor = value;
            }
        }

        public bool IgnoreCmdKeys
        {
            get
            {
                return m_IgnoreCmdKeys;
            }
            set
            {
                m_IgnoreCmdKeys = value;
            }
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (Focused & m_IgnoreCmdKeys)
            {
                // Returning true marks the key as handled so it goes no further.
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private List<MyTabPage> _tabpages;

        /// <summary>
        /// The live list is returned, so changes made through it bypass AddTab and RemoveTabAt.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<MyTabPage> TabPages
        {
            get
            {
                return _tabpages;
            }
        }

        /// <summary>
        /// Appends without selecting; set SelectedIndex or SelectedTab to show the page.
        /// </summary>
        public void AddTab(MyTabPage t)
        {
            _tabpages.Add(t);
        }

        /// <summary>
        /// Clears the selection first if this page is shown, then disposes the page and drops it
        /// from the list, so later pages move down one index. An index outside the list throws from
        /// the list indexer.
        /// </summary>
        public void RemoveTabAt(int index)
        {
            if (SelectedIndex == index)
            {
                SelectedTab = null;
            }

            _tabpages[index].Dispose();
            _tabpages.RemoveAt(index);
        }
    }

    /// <summary>
    /// Plain panel used as a page; its controls are added to it directly.
    /// </summary>
    public class MyTabPage : System.Windows.Forms.Panel
    {
        public MyTabPage()
        {
        }
    }
}
