/*
 * Holds the controls of the wizard form as virtual auto-properties. The handlers in
 * Wizard.BackupAndSources.cs read and set them to pick a backup method, a target folder, a
 * password and the source filters. The eight radio buttons act as one group of choices, which the
 * click handlers keep exclusive by hand.
 */
namespace sync
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Wizard : global::System.Windows.Forms.Form
    {
        internal virtual global::System.Windows.Forms.RadioButton RadioBackupIncremental { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioBackupZip { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioBackup { get; set; }
        internal virtual global::System.Windows.Forms.Label InfoLabel { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioTWMerge { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioTWUpdate { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioOWMirror { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioOWUpdateAndDelete { get; set; }
        internal virtual global::System.Windows.Forms.RadioButton RadioOWUpdate { get; set; }
        /// <summary>
        /// Folder tree for picking the backup target. Its Root and AddFolder are used by the
        /// selection and new-folder handlers.
        /// </summary>
        internal virtual global::ExplorerTree.ExplorerTreeView ExplorerTreeView1 { get; set; }
        /// <summary>
        /// Rows match _Task.SourceList by index, which the remove and selection handlers rely on.
        /// </summary>
        internal virtual global::System.Windows.Forms.ListView SourceListView { get; set; }
        internal virtual global::System.Windows.Forms.CheckBox UsePassword { get; set; }
        internal virtual global::System.Windows.Forms.Button PasswordButton { get; set; }
        /// <summary>
        /// Shows the include and exclude patterns of the source selected in SourceListView, one row
        /// per pattern.
        /// </summary>
        internal virtual global::System.Windows.Forms.ListView SelectionsListView { get; set; }
    }
}
