/*
 * ExplorerTreeView wraps an inner tree window, treeWnd, and re-raises that window's events through
 * its own events. It forwards an event only when the node's Tag holds a ShellItem, so message
 * nodes and "PH" expander nodes stay hidden from subscribers. Setting Root or the indexer stores
 * credentials on treeWnd and calls LoadRootNodes, which rebuilds the tree as one root node plus
 * its direct children. RefreshSelections needs that load to have finished. It walks from rootNode
 * and sets each node's check state from lists of selected and removed paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ExplorerTree {
public partial class ExplorerTreeView:UserControl

{
	/// <summary>
	/// Current root view. The indexer compares against it to skip a reload, and RefreshSelections
	/// reads it to handle network machines.
	/// </summary>
	private ShellItem.RootView m_viewtype;
	/// <summary>
	/// Null from the start of LoadRootNodes until it finishes. The public RefreshSelections
	/// overload does nothing while it is null.
	/// </summary>
	private TreeNode rootNode;
	/// <summary>
	/// Passed to GetSubFolders when the root's children are listed. Only the CheckBoxes setter
	/// changes it, so a new value takes effect on the next LoadRootNodes.
	/// </summary>
	private bool _showFiles;
	
	// exposed events
	public delegate void AfterSelectEventHandler (object sender, TreeViewEventArgs e);
	/// <summary>
	/// Each event keeps its subscribers in a private delegate field through Delegate.Combine and
	/// Delegate.Remove. The field is null when nobody is subscribed, which is why each handler
	/// checks it before invoking.
	/// </summary>
	private AfterSelectEventHandler AfterSelectEvent;
	public event AfterSelectEventHandler AfterSelect	{
		add {
		    AfterSelectEvent = (AfterSelectEventHandler) System.Delegate.Combine(AfterSelectEvent, value);
		} remove {
			AfterSelectEvent = (AfterSelectEventHandler) System.Delegate.Remove(AfterSelectEvent, value);
		}
	}
	
	/// <summary>
	/// The forwarded TreeViewCancelEventArgs is the same object treeWnd raised, so a subscriber
	/// that sets Cancel affects treeWnd's own operation.
	/// </summary>
	public delegate void BeforeSelectEventHandler (object sender, TreeViewCancelEventArgs e);
	private BeforeSelectEventHandler BeforeSelectEvent;
	public event BeforeSelectEventHandler BeforeSelect	{
		add {
			BeforeSelectEvent = (BeforeSelectEventHandler)System.Delegate.Combine(BeforeSelectEvent, value) ;
		} remove {
			BeforeSelectEvent = (BeforeSelectEventHandler)System.Delegate.Remove(BeforeSelectEvent, value) ;
		}
	}
	
	public delegate void AfterCollapseEventHandler (object sender, TreeViewEventArgs e);
	private AfterCollapseEventHandler AfterCollapseEvent;
	public event AfterCollapseEventHandler AfterCollapse	{
		add {
			AfterCollapseEvent = (AfterCollapseEventHandler)System.Delegate.Combine(AfterCollapseEvent, value);
		} remove {
			AfterCollapseEvent = (AfterCollapseEventHandler)System.Delegate.Remove(AfterCollapseEvent, value) ;
		}
	}
	
	public delegate void AfterExpandEventHandler (object sender, TreeViewEventArgs e);
	private AfterExpandEventHandler AfterExpandEvent;
	public event AfterExpandEventHandler AfterExpand	{
		add {
		    AfterExpandEvent = (AfterExpandEventHandler)System.Delegate.Combine(AfterExpandEvent, value);
		} remove {
			AfterExpandEvent = (AfterExpandEventHandler)System.Delegate.Remove(AfterExpandEvent, value) ;
		}
	}
	
	public delegate void BeforeCollapseEventHandler (object sender, TreeViewCancelEventArgs e);
	private BeforeCollapseEventHandler BeforeCollapseEvent ;
	public event BeforeCollapseEventHandler BeforeCollapse	{
		add {

			BeforeCollapseEvent = (BeforeCollapseEventHandler)System.Delegate.Combine (BeforeCollapseEvent, value) ;
		} remove {
			BeforeCollapseEvent = (BeforeCollapseEventHandler)System.Delegate.Remove (BeforeCollapseEvent, value);
		}
	}
	
	public delegate void BeforeExpandEventHandler (object sender, TreeViewCancelEventArgs e);
	private BeforeExpandEventHandler BeforeExpandEvent;
	public event BeforeExpandEventHandler BeforeExpand	{
		add {
			BeforeExpandEvent = (BeforeExpandEventHandler)System.Delegate.Combine (BeforeExpandEvent, value);
		} remove {
			BeforeExpandEvent = (BeforeExpandEventHandler)System.Delegate.Remove (BeforeExpandEvent, value);
		}
	}
	
	public delegate void NodeMouseClickEventHandler (object sender, TreeNodeMouseClickEventArgs e);
	private NodeMouseClickEventHandler NodeMouseClickEvent;
	public event NodeMouseClickEventHandler NodeMouseClick	{
		add {
			NodeMouseClickEvent = (NodeMouseClickEventHandler)System.Delegate.Combine (NodeMouseClickEvent, value) ;
		} remove {
			NodeMouseClickEvent = (NodeMouseClickEventHandler)System.Delegate.Remove (NodeMouseClickEvent, value) ;
		}
	}
	
	public delegate void NodeMouseDoubleClickEventHandler (object sender, TreeNodeMouseClickEventArgs e);
	private NodeMouseDoubleClickEventHandler NodeMouseDoubleClickEvent;
	public event NodeMouseDoubleClickEventHandler NodeMouseDoubleClick	{
		add {
			NodeMouseDoubleClickEvent = (NodeMouseDoubleClickEventHandler)System.Delegate.Combine(NodeMouseDoubleClickEvent, value);
		} remove {
			NodeMouseDoubleClickEvent = (NodeMouseDoubleClickEventHandler)System.Delegate.Remove(NodeMouseDoubleClickEvent, value) ;
		}
	}
	
	public delegate void NodeMouseHoverEventHandler (object sender, TreeNodeMouseHoverEventArgs e);
	private NodeMouseHoverEventHandler NodeMouseHoverEvent;
	public event NodeMouseHoverEventHandler NodeMouseHover	{
		add {
			NodeMouseHoverEvent = (NodeMouseHoverEventHandler)System.Delegate.Combine(NodeMouseHoverEvent, value) ;
		} remove {
			NodeMouseHoverEvent = (NodeMouseHoverEventHandler)System.Delegate.Remove(NodeMouseHoverEvent, value) ;
		}
	}
	
	public delegate void AfterCheckEventHandler(object sender,TreeViewEventArgs e);
	private AfterCheckEventHandler AfterCheckEvent;
	public event AfterCheckEventHandler AfterCheck{
		add {
			AfterCheckEvent = (AfterCheckEventHandler)System.Delegate.Combine(AfterCheckEvent, value) ;
		} remove {
			AfterCheckEvent = (AfterCheckEventHandler)System.Delegate.Remove(AfterCheckEvent, value) ;
		}
	}
	
	public delegate void BeforeCheckEventHandler(object sender,TreeViewCancelEventArgs e);
	private BeforeCheckEventHandler BeforeCheckEvent;
	public event BeforeCheckEventHandler BeforeCheck{
		add {
			BeforeCheckEvent = (BeforeCheckEventHandler)System.Delegate.Combine(BeforeCheckEvent, value) ;
		} remove {
			BeforeCheckEvent = (BeforeCheckEventHandler)System.Delegate.Remove(BeforeCheckEvent, value) ;
		}
	}
	
	#region Public Properties
	/// <summary>
	/// The setter clears UserName and Password to empty strings. It reloads the tree every time,
	/// even when the view is unchanged, and shows a wait cursor during the load.
	/// </summary>
	public ShellItem.RootView Root {
		//Set the root element of the tree view usercontrol
		//should be called before the control is added to a containing form	
		
		get {
			return m_viewtype;
		} set {
			this.treeWnd.UserName = "";
            this.treeWnd.Password = "";
            m_viewtype = value;
			this.Cursor = Cursors.WaitCursor;
			LoadRootNodes();
            this.Cursor = Cursors.Arrow;
		}
	}
    /// <summary>
    /// Credentials are stored first, but the tree reloads only when the view changes. Assigning the
    /// current view with new credentials updates treeWnd without rebuilding the tree.
    /// </summary>
    public ShellItem.RootView this[string user, string password] {
        get {
            return m_viewtype;
        }
        set {
            this.treeWnd.UserName = user;
            this.treeWnd.Password = password;
            if (value != m_viewtype) {
                m_viewtype = value;
                this.Cursor = Cursors.WaitCursor;
                LoadRootNodes();
                this.Cursor = Cursors.Arrow;
            }
        }
    }
    public string UserName {
        get {
            return this.treeWnd.UserName;
        } set {
            this.treeWnd.UserName = value;
        }
    }
    public string Password {
        get {
            return this.treeWnd.Password;
        } set {
            this.treeWnd.Password = value;
        }
    }
	/// <summary>
	/// Besides toggling checkboxes, the setter also sets _showFiles, so a later load lists files as
	/// well as folders whenever checkboxes are on.
	/// </summary>
	public bool CheckBoxes {
		get {
			//Indicates whether checkboxes are displayed next to the tree nodes in the tree view
			return treeWnd.CheckBoxes;
		}
		set {
			//Indicates whether checkboxes are displayed next to the tree nodes in the tree view
			treeWnd.CheckBoxes = value;
            this._showFiles = value;
		}
    }
	#endregion
	
	#region Public Methods
    /// <summary>
    /// Clears the tree, adds a node for m_viewtype, fills it with that item's direct children and
    /// expands it. Deeper levels are not loaded here.
    /// </summary>
    public void LoadRootNodes() {
		//Util function to load all root level nodes
		TreeNode treenode;
		ShellItem item;
		TreeNode if_empty;
		
		// Keeps RefreshSelections from walking a half-built tree.
		this.rootNode = null;
		// Layout stays suspended until ResumeLayout after the temporary node is removed.
		treeWnd.SuspendLayout();
		treeWnd.Nodes.Clear();
		// Create root node
		treenode = new TreeNode();
		item = ShellItem.GetShellItem(m_viewtype);
		treenode.Text = item.DisplayName;
		treenode.ImageIndex = (int)item.IconIndex;
		treenode.SelectedImageIndex = (int)item.IconIndex;
		treenode.Tag = item;
		treeWnd.Nodes.Add(treenode);
		
		// This top-level message node sits beside the root during the load. DoEvents lets it paint
		// before the possibly slow GetSubFolders call.
		if_empty = new TreeNode("Searching for network computers", 9999999, 9999999);
		treeWnd.Nodes.Add(if_empty);
		System.Windows.Forms.Application.DoEvents();
		ArrayList items = new ArrayList();
		// connection ok?
		try {
			// If this throws, items stays an empty list, so no children are added. The "Connection
			// error" node stays at top level, and rootNode is still assigned at the end.
			items = item.GetSubFolders(_showFiles);
		} catch (System.Exception) {
			TreeNode node;
			
			node = new TreeNode();
			node.Text = "Connection error";
			node.ImageIndex = 9999999;
			node.SelectedImageIndex = 999999;
			treeWnd.Nodes.Add(node);
		}
		foreach (ShellItem item1 in items) {
			//Loop through Desktop Child nodes and add them to the tree
			item = item1;
			TreeNode node;
			
			node = new TreeNode();
			node.Text = item.DisplayName;
			node.ImageIndex = (int)item.IconIndex;
			node.SelectedImageIndex = (int)item.IconIndex;
			node.Tag = item;
			//If the node if folder  then the node has to have a +
			//So the user can click on it and get its child
			//nodes
			if (item.IsFolder && item.HasSubFolder) {
				node.Nodes.Add ("PH");
				
			} 
			treenode.Nodes.Add(node);
			
		}
		// Expands the root node so its loaded children are visible.
		treenode.Expand();
		
		treeWnd.Nodes.Remove(if_empty);
		
		treeWnd.ResumeLayout();
		this.rootNode = treenode; // success!
	}
	
	#endregion
	/// <summary>
	/// Nodes with a Tag are forwarded. A Tag-less node with a parent, such as a "PH" placeholder,
	/// instead collapses and re-expands its parent. Tag-less top-level nodes, like the message
	/// nodes, do nothing.
	/// </summary>
	private void treeWnd_AfterSelect (object sender, TreeViewEventArgs e)
	{
        if (e.Node.Tag != null) {
            if (AfterSelectEvent != null)
                AfterSelectEvent(sender, e);
        } else if (e.Node.Parent != null) {
            //This is a workaround to expand all the subnodes of my computer.
            e.Node.Parent.Collapse();
            e.Node.Parent.Expand();
        }
    }
	/// <summary>
	/// Same pattern as the other handlers: pass through the sender and args from treeWnd only for
	/// nodes carrying a ShellItem. Subscribers therefore see treeWnd as sender, not this control.
	/// </summary>
	private void treeWnd_BeforeSelect (object sender, TreeViewCancelEventArgs e)
	{
        if ((e.Node.Tag != null))
            if (BeforeSelectEvent != null)
                BeforeSelectEvent(sender, e);
	}
	private void treeWnd_AfterCollapse (object sender, TreeViewEventArgs e)
	{ 
        if ((e.Node.Tag != null))
            if (AfterCollapseEvent != null)
                this.AfterCollapseEvent(sender, e);
	}
	private void treeWnd_AfterExpand (object sender, TreeViewEventArgs e)
	{ 
        if ((e.Node.Tag != null))
            if (AfterExpandEvent != null)
                this.AfterExpandEvent(sender, e);
	}
	private void treeWnd_BeforeCollapse (object sender, TreeViewCancelEventArgs e)
	{
        if ((e.Node.Tag != null))
            if (BeforeCollapseEvent != null)
                this.BeforeCollapseEvent(sender, e);
	}
	private void treeWnd_BeforeExpand (object sender, TreeViewCancelEventArgs e)
	{
        if ((e.Node.Tag != null))
            if (BeforeExpandEvent != null) this.BeforeExpandEvent(sender, e);
	}
	private void treeWnd_NodeMouseClick (object sender, TreeNodeMouseClickEventArgs e)
	{
        if ((e.Node.Tag != null))
            if (NodeMouseClickEvent != null)
                this.NodeMouseClickEvent(sender, e);
	}
	private void treeWnd_NodeMouseDoubleClick (object sender, TreeNodeMouseClickEventArgs e)
	{ 
        if ((e.Node.Tag != null))
            if (NodeMouseDoubleClickEvent != null) {
                this.NodeMouseDoubleClickEvent(sender, e);
            }
	}
	private void treeWnd_NodeMouseHover (object sender, TreeNodeMouseHoverEventArgs e)
	{
        if ((e.Node.Tag != null))
            if (NodeMouseHoverEvent != null) this.NodeMouseHoverEvent(sender, e);
	}
	/// <summary>
	/// The result of treeWnd.AddFolder is converted with the VB ToBoolean conversion rules.
	/// </summary>
	public bool AddFolder(string dirname)
	{
		return Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(treeWnd.AddFolder(dirname));
	}
	/// <summary>
	/// Setting Checked from code raises AfterCheck with Action Unknown. The cascade below therefore
	/// changes only direct children, not grandchildren, and the checks set by RefreshSelections are
	/// neither forwarded nor cascaded.
	/// </summary>
	private void treeWnd_AfterCheck (object sender, TreeViewEventArgs e)
	{
        if ((e.Node.Tag != null) & (e.Action != TreeViewAction.Unknown)) {
            if ((AfterCheckEvent != null))
                AfterCheckEvent(sender, e);
            // check or uncheck everything below
            foreach (var child in e.Node.Nodes) {
                TreeNode childs = (TreeNode)child;
                childs.Checked = e.Node.Checked;
            }
        }
	}
	/// <summary>
	/// Like AfterCheck, only user-initiated checks on ShellItem nodes reach subscribers.
	/// </summary>
	private void treeWnd_BeforeCheck (object sender, TreeViewCancelEventArgs e)
	{
        if ((e.Node.Tag != null) & (e.Action != TreeViewAction.Unknown))
            if ((BeforeCheckEvent != null))
                BeforeCheckEvent(sender, e);
    }
	/// <summary>
	/// Clears Checked on every descendant of root, depth first.
	/// </summary>
	private void UncheckChildren (ref TreeNode root)
	{
        foreach (var child in root.Nodes) {
            TreeNode childs;
            childs = (TreeNode)child;
            if (childs.Checked) {
                childs.Checked = false;
            }
            UncheckChildren(ref childs);
        }

    }
	/// <summary>
	/// Does nothing until LoadRootNodes has completed once.
	/// </summary>
	public void RefreshSelections (ref List<string> selected, ref List<string> removed)
	{
        if ((rootNode != null)) {
            RefreshSelections(ref rootNode, ref selected, ref removed);
        }
    }
	/// <summary>
	/// The check state comes from two flags. tempBool is set by the longest selected or removed
	/// entry that covers this node, with removed winning ties. tempBool2 is set when a selected
	/// path lies below this folder.
	/// </summary>
	public void RefreshSelections (ref TreeNode root, ref List<string> selected, ref List<string> removed)
	{
        bool tempBool = false;
        bool tempBool2 = false;
        string currentlongest = "";
        string sroot = null;
		ShellItem sroo = (ShellItem)root.Tag;
		if ((sroo == null))
			return;
		
		// Folder paths get a trailing backslash and file paths lose one. This way a prefix match
		// on "C:\Data\" covers the folder itself but not a sibling such as "C:\Database".
		sroot = sroo.Path;
        if ((sroo.IsFolder)) {
            if (!sroot.EndsWith(@"\"))
                sroot += @"\";
        } else {
            if (sroot.EndsWith(@"\")) {
                sroot = sroot.Remove(sroot.Length - 1);
            }
        }
        // check selected files
		foreach (var str in selected) {
			// match the selected item part
            string s = str;
            // A covering entry must be a folder path ending in a backslash or an exact ordinal
            // match of this node's path.
            if (sroot.StartsWith(s)) {
                if (s.EndsWith(@"\") | Microsoft.VisualBasic.CompilerServices.Operators.CompareString(s, sroot, false) == 0) {
                    if (s.Length >= currentlongest.Length) {
                        currentlongest = s;
                        tempBool = true;
                    }
                }
                // match selected subitem
            } else if ((s.StartsWith(sroot)) & (sroot.EndsWith(@"\"))) {
                if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sroo.Path, "", false) == 0) {
                    if (m_viewtype == ShellItem.RootView.Network) {
                        // network machine without a path: build its share prefix
                        string machine = @"\\" + sroo.DisplayName + @"\";
                        if (s.StartsWith(machine)) {
                            tempBool2 = true;
                        }
                    }
                } else {
                    tempBool2 = true;
                }
            }
        }
        // check removed files
		foreach (var str in removed) {
			// Example with selected "C:\Data\" and removed "C:\Data\Tmp\". For
			// "C:\Data\Tmp\a.txt", the selected entry sets tempBool true at length 8, then the
			// removed entry at length 12 (at least 8) resets it to false.
			if (sroot.StartsWith(str) & (str.EndsWith(@"\") | Microsoft.VisualBasic.CompilerServices.Operators.CompareString(str, sroot, false) == 0) && str.Length >= currentlongest.Length) {
				currentlongest = str;
				tempBool = false;
			}
		}
        // tempBool2 is unaffected by removed entries, so a folder with a selected item below it
        // stays checked even if the folder itself is removed.
        root.Checked = tempBool || tempBool2;
        foreach (var child in root.Nodes) {
            TreeNode childs;
            childs = (TreeNode)child;
            // Recurses into every child. "PH" placeholders return at once because their Tag is
            // null.
            RefreshSelections(ref childs, ref selected, ref removed);
        }
    }
}
}
