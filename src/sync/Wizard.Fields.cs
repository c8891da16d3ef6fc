/*
 * Declares the state that the other parts of the partial Wizard class share: five constant method
 * descriptions, a component container, a browser form, an edit flag and the control fields. None
 * of it is assigned here, so each field keeps its default, null or false, until code in another
 * part of the class sets it, and members that read these fields rely on that having happened
 * first. Qualified and unqualified type names, such as System.Windows.Forms.Button and Button,
 * name the same types because of the using directive.
 */
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// The declarations that the other parts of Wizard use: the fields behind the control
    /// properties, the browser dialog, the edit flag and the help texts of the sync methods.
    /// </summary>
    public partial class Wizard
    {
        /// <summary>
        /// Each description puts a carriage return and line feed between its two sentences, so it
        /// holds two lines of text; being const, each is fixed at compile time.
        /// </summary>
        private const string _owupdate = "Copies new and modified files from the source directory to the destination directory. \r\nFiles deleted from the source are kept in the destination.";
        private const string _owupdateanddelete = "Copies new and modified files from the source directory to the destination directory. \r\nFiles deleted from the source are also deleted from the destination.";
        private const string _owmirror = "Makes the destination directory an exact copy of the source directory. \r\nChanges made in the destination are overwritten or removed.";
        /// <summary>
        /// This text matches TwowayUpdate, whose Deletes is true. An item found on one side only is
        /// deleted only when the previous run recorded it on the other side and it has not changed
        /// since. Without a saved previous run, nothing is deleted and the item is copied to the
        /// other side instead.
        /// </summary>
        private const string _twupdate = "Copies new and modified files both ways, so both directories keep the newest files. \r\nFiles deleted from one directory are deleted from the other.";
        /// <summary>
        /// This text matches TwowayMerge, which overrides Deletes to return false. An item on one
        /// side only then always gets MoveRight or MoveLeft and never a delete state, for files and
        /// folders alike.
        /// </summary>
        private const string _twmerge = "Copies new and modified files both ways, so both directories keep the newest files. \r\nNo files are deleted from either directory.";

        private System.ComponentModel.IContainer components;
        private BrowserForm browser;
        /// <summary>
        /// As a bool field it starts as false, and nothing in this file changes it.
        /// </summary>
        private bool _edit;

        /// <summary>
        /// The control fields from here on are null until they are created and assigned elsewhere
        /// in the class, so reading one before that throws a NullReferenceException.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _Buffer;
        private System.Windows.Forms.Button _ButtonAddFile;
        private System.Windows.Forms.Button _ButtonAddType;
        private System.Windows.Forms.Button _ButtonCancel;
        private System.Windows.Forms.Button _ButtonDeleteFile;
        private System.Windows.Forms.Button _ButtonDeleteFolder;
        private System.Windows.Forms.Button _ButtonFolder;
        private Button _ButtonNewFolder;
        private System.Windows.Forms.Button _ButtonNext;
        private System.Windows.Forms.Button _ButtonPrevious;
        private System.Windows.Forms.CheckBox _CheckBoxCaseSensitive;
        private System.Windows.Forms.CheckBox _CheckBoxEstimate;
        private System.Windows.Forms.CheckBox _CheckBoxHidden;
        private System.Windows.Forms.CheckBox _CheckBoxLock;
        private System.Windows.Forms.CheckBox _CheckBoxReadOnly;
        private System.Windows.Forms.CheckBox _CheckBoxReconnect;
        private System.Windows.Forms.CheckBox _CheckBoxSafeCopy;
        private System.Windows.Forms.CheckBox _CheckBoxSavePrevious;
        private System.Windows.Forms.CheckBox _CheckBoxSystem;
        private System.Windows.Forms.ColumnHeader _ColumnHeader1;
        private System.Windows.Forms.ColumnHeader _ColumnHeader2;
        private ColumnHeader _ColumnHeader3;
        private ColumnHeader _ColumnHeader4;
        private ColumnHeader _DirectoryColumnHeader;
        private ExplorerTree.ExplorerTreeView _ExplorerTreeView1;
        private System.Windows.Forms.ListView _FileFilters;
        private System.Windows.Forms.ListView _FolderFilters;
        private System.Windows.Forms.GroupBox _GroupBox1;
        private System.Windows.Forms.GroupBox _GroupBox2;
        private System.Windows.Forms.GroupBox _GroupBox3;
        private System.Windows.Forms.GroupBox _GroupBox4;
        private GroupBox _GroupBox5;
        private GroupBox _GroupBox6;
        private System.Windows.Forms.GroupBox _GroupBox7;
        private System.Windows.Forms.GroupBox _GroupBox8;
        private GroupBox _GroupBox9;
        private ColumnHeader _HostColumnHeader;
        private Label _InfoLabel;
        private System.Windows.Forms.Panel _InfoPanel;
        private Label _Label1;
        private System.Windows.Forms.Label _Label2;
        private System.Windows.Forms.Label _Label3;
        private System.Windows.Forms.Label _Label4;
        private System.Windows.Forms.Label _Label5;
        private Label _Label6;
        private Label _Label7;
        private Label _Label8;
        private Label _Label9;
        private TextBox _NameBox;
        private GroupBox _NameGroupBox;
        private Label _NameLabel;
        private Button _PasswordButton;
        private System.Windows.Forms.RadioButton _RadioBackup;
        private System.Windows.Forms.RadioButton _RadioBackupIncremental;
        private System.Windows.Forms.RadioButton _RadioBackupZip;
        private System.Windows.Forms.RadioButton _RadioButtonConflictOldest;
        private System.Windows.Forms.RadioButton _RadioButtonConflictSkip;
        private System.Windows.Forms.RadioButton _RadioButtonConflictSource;
        private System.Windows.Forms.RadioButton _RadioButtonConflictTarget;
        private System.Windows.Forms.RadioButton _RadioDesktop;
        private System.Windows.Forms.RadioButton _RadioDocs;
        private System.Windows.Forms.RadioButton _RadioFavorites;
        private System.Windows.Forms.RadioButton _RadioLiveMail;
        private System.Windows.Forms.RadioButton _RadioMail;
        private System.Windows.Forms.RadioButton _RadioManual;
        private System.Windows.Forms.RadioButton _RadioMusic;
        private RadioButton _RadioOWMirror;
        private RadioButton _RadioOWUpdate;
        private RadioButton _RadioOWUpdateAndDelete;
        private System.Windows.Forms.RadioButton _RadioPicture;
        private RadioButton _RadioTWMerge;
        private RadioButton _RadioTWUpdate;
        private SchedulePanel _SchedulePanel1;
        private ListView _SelectionsListView;
        private System.Windows.Forms.Button _SourceAddButton;
        private System.Windows.Forms.GroupBox _SourceGroupBox;
        private ListView _SourceListView;
        private Button _SourceRemoveButton;
        private MyTabControl _TabControler;
        private MyTabPage _TabPageAdvanced;
        private MyTabPage _TabPageFilter;
        private MyTabPage _TabPageName;
        private MyTabPage _TabPageSchedule;
        private MyTabPage _TabPageSource;
        private MyTabPage _TabPageSourceKnown;
        private MyTabPage _TabPageTarget;
        /// <summary>
        /// sync.MyTabPage is the same type as the unqualified MyTabPage used for the tab pages
        /// above it, because this class is declared in namespace sync.
        /// </summary>
        private sync.MyTabPage _TabPageTargetBackup;
        private System.Windows.Forms.Button _TargetButton;
        private System.Windows.Forms.Label _TargetFolderLabel;
        private System.Windows.Forms.GroupBox _TargetGroupBox;
        private System.Windows.Forms.Label _TargetHostLabel;
        private System.Windows.Forms.Label _TargetTypeLabel;
        private System.Windows.Forms.Label _TargetUserLabel;
        private ToolTip _ToolTip1;
        private ColumnHeader _TypeColumnHeader;
        private CheckBox _UsePassword;
        private ColumnHeader _UserColumnHeader;
        private Panel _ZipPasswordPanel;
        /// <summary>
        /// Only this field is a TextBox. The four _email fields after it are check boxes, so code
        /// that reads them all needs .Text for this one and .Checked for the others.
        /// </summary>
        private TextBox _email;
        private CheckBox _emailEnd;
        private CheckBox _emailError;
        private CheckBox _emailStart;
        private CheckBox _emailSummary;
    }
}
