namespace ExplorerTree {
[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
public partial class ExplorerTreeView : System.Windows.Forms.UserControl
{
        #region " Windows Form Designer generated code "

    [System.Diagnostics.DebuggerNonUserCode()]
    public ExplorerTreeView() : base()
    {
        // This call is required by the Windows Form Designer.
        InitializeComponent();

        //Add any initialization after the InitializeComponent() call

        SystemImageList.SetTVImageList(treeWnd.Handle);
        this.rootNode = null;
        this._showFiles = false;
    }
    //UserControl overrides dispose to clean up the component list.
    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    //Required by the Windows Form Designer
    private System.ComponentModel.IContainer components;

    // NOTE: The following procedure is required by the Windows Form Designer
    // It can be modified using the Windows Form Designer.  
    // Do not modify it using the code editor.
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.treeWnd = new ExplorerTreeViewWnd(components);
        this.SuspendLayout();
        //
        //treeWnd
        //
        this.treeWnd.Dock = System.Windows.Forms.DockStyle.Fill;
        this.treeWnd.Location = new System.Drawing.Point(0, 0);
        this.treeWnd.Name = "treeWnd";
        this.treeWnd.Password = "";
        this.treeWnd.Size = new System.Drawing.Size(259, 354);
        this.treeWnd.TabIndex = 0;
        this.treeWnd.UserName = "";
        //
        //ExplorerTreeView
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.treeWnd);
        this.Name = "ExplorerTreeView";
        this.Size = new System.Drawing.Size(259, 354);
        this.ResumeLayout(false);
    }

    #endregion
    [System.Runtime.CompilerServices.AccessedThroughProperty("treeWnd")]
    private ExplorerTreeViewWnd _treeWnd;

    internal virtual ExplorerTreeViewWnd treeWnd {
        [System.Diagnostics.DebuggerNonUserCode()]
        get { return _treeWnd; }
        [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        set {
            if (_treeWnd != null) {
                _treeWnd.BeforeCheck -= treeWnd_BeforeCheck;
                _treeWnd.AfterCheck -= treeWnd_AfterCheck;
                _treeWnd.NodeMouseHover -= treeWnd_NodeMouseHover;
                _treeWnd.NodeMouseDoubleClick -= treeWnd_NodeMouseDoubleClick;
                _treeWnd.NodeMouseClick -= treeWnd_NodeMouseClick;
                _treeWnd.BeforeExpand -= treeWnd_BeforeExpand;
                _treeWnd.BeforeCollapse -= treeWnd_BeforeCollapse;
                _treeWnd.AfterExpand -= treeWnd_AfterExpand;
                _treeWnd.AfterCollapse -= treeWnd_AfterCollapse;
                _treeWnd.BeforeSelect -= treeWnd_BeforeSelect;
                _treeWnd.AfterSelect -= treeWnd_AfterSelect;
            }

            _treeWnd = value;
            if (_treeWnd != null) {
                _treeWnd.BeforeCheck += treeWnd_BeforeCheck;
                _treeWnd.AfterCheck += treeWnd_AfterCheck;
                _treeWnd.NodeMouseHover += treeWnd_NodeMouseHover;
                _treeWnd.NodeMouseDoubleClick += treeWnd_NodeMouseDoubleClick;
                _treeWnd.NodeMouseClick += treeWnd_NodeMouseClick;
                _treeWnd.BeforeExpand += treeWnd_BeforeExpand;
                _treeWnd.BeforeCollapse += treeWnd_BeforeCollapse;
                _treeWnd.AfterExpand += treeWnd_AfterExpand;
                _treeWnd.AfterCollapse += treeWnd_AfterCollapse;
                _treeWnd.BeforeSelect += treeWnd_BeforeSelect;
                _treeWnd.AfterSelect += treeWnd_AfterSelect;
            }
        }
    }
}
}
