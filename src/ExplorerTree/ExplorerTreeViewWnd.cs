/*
 * Shows shell folders in a TreeView, loading each node's children only when it is first expanded,
 * and can reach folders under alternate Windows credentials. When UserName or Password is
 * non-empty, OnBeforeExpand and AddFolder take a server name from the target path, log on with
 * LogonUser and impersonate that identity before listing or creating folders. The impersonation
 * context in wic is shared across calls and stays active until a later call undoes it. Each node
 * keeps its ShellItem in Tag. AddFolder calls Expand to make OnBeforeExpand fill a node that has
 * not been loaded yet.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ExplorerTree.My.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ExplorerTree
{
    class ExplorerTreeViewWnd : TreeView
    {
        private IContainer components;
        /// <summary>
        /// Impersonation context from the last successful logon, or null when running as the
        /// process identity; each branch below undoes it before replacing or dropping it.
        /// </summary>
        private WindowsImpersonationContext wic;
        /// <summary>
        /// Set by the UserName and Password setters so the next expand or AddFolder logs on again
        /// even when the server is unchanged; cleared after each logon attempt.
        /// </summary>
        private bool _changed = false;
        /// <summary>
        /// Server segment used for the last logon attempt; a later path on the same server keeps
        /// the current wic instead of logging on again.
        /// </summary>
        private string _domain = "";
        private string _user = "";
        private string _password = "";

        /// <summary>
        /// A non-zero return means success, and phToken then receives the token handle;
        /// SetLastError lets the failure code be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.DLL", SetLastError = true)]
        public static extern int LogonUser(string lpszUsername, 
            string lpszDomain, string lpszPassword, int dwLogonType, 
            int dwLogonProvider, ref System.IntPtr phToken);

        #region Constructor

        /// <summary>
        /// Adding the control to the container ties its disposal to the container's.
        /// </summary>
        public ExplorerTreeViewWnd(IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }
        public ExplorerTreeViewWnd()
            : base()
        {
            wic = null;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        #endregion

        public string UserName
        {
            get
            {
                return _user;
            }
            set
            {
                // Only a real change marks _changed, so assigning the same name again does not
                // force a new logon.
                if (_user != value)
                {
                    _user = value;
                    _changed = true;
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    _changed = true;
                }
            }
        }

        #region Events

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // Children load when the node has none or exactly one; a single child counts as
            // unloaded only when its Tag is null, as with the "PH" placeholder or the "Connection
            // error" node, so a failed listing is tried again on the next expand.
            if (e.Node.Nodes.Count <= 1)
            {
                bool needToLoadDir = true;
                if (e.Node.Nodes.Count == 1)
                    needToLoadDir = e.Node.Nodes[0].Tag == null;
                if (needToLoadDir)
                {
                    e.Node.Nodes.Clear();
                    ShellItem item = (ShellItem)e.Node.Tag;
                    if (!(UserName == "" && Password == "")) // use alternative crendetials
                    {
                        // The server is the second segment of FullPath: "Network\srv\share\dir"
                        // becomes "srv\share\dir" after cutting at the first backslash and
                        // trimming, then "srv". A root node with no backslash gives "", which
                        // drops any impersonation.
                        string s = e.Node.FullPath;
                        s = s.IndexOf(@"\") < 0 ? "" : s.Substring(s.IndexOf(@"\")).Trim('\\');
                        if (s.Contains(@"\"))
                            s = s.Substring(0, s.IndexOf(@"\")).Trim('\\');
                        // Logs on again only when credentials changed or the server differs from
                        // _domain; otherwise the current wic stays in effect.
                        if (s != "" && (_changed || _domain != s))
                        {
                            // use alternative credentials
                            if (wic != null)
                            {
                                wic.Undo();
                                wic = null;
                            }
                            System.IntPtr handle = new System.IntPtr(0);
                            WindowsIdentity wid = WindowsIdentity.GetCurrent();
                            WindowsIdentity newId = null;
                            // If logon fails, wic stays null and the listing runs as the process
                            // identity, yet _changed and _domain are still updated, so this server
                            // is not tried again until the credentials or the server change.
                            bool loggedOn = LogonUser(UserName, s, Password, 9, 0, ref handle)!=0;
                            if (loggedOn)
                            {
                                newId = new WindowsIdentity(handle);
                                wic = newId.Impersonate();
                            }
                            _changed = false;
                            _domain = s;
                        }
                        else if (s == "")
                        {
                            if (wic != null)
                            {
                                wic.Undo();
                                wic = null;
                            }
                        }
                    }
                    else // no credentials for this
                    {
                        if (wic != null)
                        {
                            wic.Undo();
                            wic = null;
                        }
                    }
                    ArrayList dirlist = new ArrayList();
                    try
                    {
                        // Any exception leaves dirlist empty and adds a single error node in place
                        // of the children.
                        dirlist = item.GetSubFolders(this.CheckBoxes);
                    }
                    catch (Exception ex)
                    {
                        TreeNode node = new TreeNode();
                        node.Text = "Connection error";
                        node.ImageIndex = 9999999;
                        node.SelectedImageIndex = 999999;
                        e.Node.Nodes.Add(node);
                    }

                    foreach (ShellItem dir in dirlist)
                    {
                        TreeNode node = new TreeNode();
                        node.Text = dir.DisplayName;
                        node.ImageIndex = dir.IconIndex;
                        node.SelectedImageIndex = dir.IconIndex;
                        node.Tag = dir;
                        node.Checked = e.Node.Checked;
                        if (dir.IsFolder && dir.HasSubFolder)
                        {
                            // A placeholder child with no Tag gives the node an expand button and
                            // marks it for loading by this method.
                            node.Nodes.Add("PH");
                        }
                        e.Node.Nodes.Add(node);
                    }
                }
            }
            base.OnBeforeExpand(e);
        }

        #endregion


        #region Cleanup

        /// <summary>
        /// base.Dispose runs in finally so the control is still released if disposing components
        /// throws.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region "functions"

        /// <summary>
        /// Creates dirname under the folder of SelectedNode, which must be non-null with a
        /// ShellItem Tag, then selects the new child. Credentials are applied first, as in
        /// OnBeforeExpand. Returns "True" on success and "False" when creating the folder or
        /// listing the children fails.
        /// </summary>
        public string AddFolder(string dirname)
        {
            ShellItem item = (ShellItem)SelectedNode.Tag;
            if (!(UserName == "" && Password == "")) // use alternative crendetials
            {
                // The server is cut from item.Path: "\\srv\share" keeps its leading backslashes,
                // trims to "srv\share", then becomes "srv".
                string s = item.Path;
                s = s.Substring(s.IndexOf(@"\")).Trim('\\');
                if (s.Contains(@"\"))
                    s = s.Substring(0, s.IndexOf(@"\")).Trim('\\');
                if (s != "" && (_changed || _domain != s))
                {
                    // use alternative credentials
                    if (wic != null)
                    {
                        wic.Undo();
                        wic = null;
                    }
                    System.IntPtr handle = new System.IntPtr(0);
                    WindowsIdentity wid = WindowsIdentity.GetCurrent();
                    WindowsIdentity newId = null;
                    bool loggedOn = LogonUser(UserName, s, Password, 9, 0, ref handle) != 0;
                    if (loggedOn)
                    {
                        newId = new WindowsIdentity(handle);
                        wic = newId.Impersonate();
                    }
                    _changed = false;
                    _domain = s;
                }
                else if (s == "")
                {
                    if (wic != null)
                    {
                        wic.Undo();
                        wic = null;
                    }
                }
            }
            else // no credentials for this
            {
                if (wic != null)
                {
                    wic.Undo();
                    wic = null;
                }
            }
            try
            {
                DirectoryInfo info = new DirectoryInfo(item.Path);
                info.CreateSubdirectory(dirname);
            }
            catch (Exception ex)
            {
                return false.ToString();
            }

            // A node still holding only its placeholder is filled by Expand, which runs
            // OnBeforeExpand; an already loaded node is listed again and rebuilt below so that the
            // new folder appears.
            if (SelectedNode.Nodes.Count <= 1) // we don't have subfolder, must create now
                if ((SelectedNode.Nodes.Count == 1) && (SelectedNode.Nodes[0].Tag == null))
                {
                    SelectedNode.Expand(); // Expand that node
                    // Selection moves to the first child whose Text equals dirname; if none
                    // matches, the result is still "True".
                    for (int i = 0; i <= SelectedNode.Nodes.Count - 1; i++)
                        if (SelectedNode.Nodes[i].Text == dirname)
                        {
                            SelectedNode = SelectedNode.Nodes[i];
                            return true.ToString();
                        }
                    return true.ToString();
                }

            ArrayList dirlist = new ArrayList();
            try
            {
                dirlist = item.GetSubFolders(this.CheckBoxes);
                // Children are cleared only after the listing succeeds; on failure they are
                // replaced by the error node.
                SelectedNode.Nodes.Clear();
            }
            catch (Exception ex)
            {
                TreeNode node = new TreeNode();
                node.Text = "Connection error";
                node.ImageIndex = 9999999;
                node.SelectedImageIndex = 999999;
                SelectedNode.Nodes.Clear();
                SelectedNode.Nodes.Add(node);
                return false.ToString();
            }

            foreach (ShellItem dir in dirlist)
            {
                TreeNode node = new TreeNode();
                node.Text = dir.DisplayName;
                node.ImageIndex = dir.IconIndex;
                node.SelectedImageIndex = dir.IconIndex;
                node.Tag = dir;
                if (dir.IsFolder && dir.HasSubFolder)
                {
                    node.Nodes.Add("PH");
                }
                SelectedNode.Nodes.Add(node);
            }

            SelectedNode.Expand(); // Expand that node
            for (int i = 0; i <= SelectedNode.Nodes.Count - 1; i++)
                if (SelectedNode.Nodes[i].Text == dirname)
                {
                    SelectedNode = SelectedNode.Nodes[i];
                    return true.ToString();
                }
            return true.ToString();
        }

        #endregion
    }
} 
