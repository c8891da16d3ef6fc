/*
 * Drives a tabbed wizard dialog that shows the current license state and then moves the user
 * through picking an activation method, activating a product key and seeing the result. The
 * constructor fills the welcome page from the caller's license type, mode and version, and the
 * Back, Next and Activate buttons switch MyTabControl1's selected page. Online activation posts
 * the key to the configured server and branches on the HTTP status. Offline activation checks a
 * hex activation code against the key and the Hardware ID box. Both paths finish by passing the
 * key to regkey.writekey, refreshing _currentversion and showing DoneTab, and the closing button
 * sets DialogResult for the caller.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using sync;
namespace Register
{
    /// <summary>
    /// Wizard form whose pages all live in one MyTabControl1, so moving between steps only means
    /// changing SelectedTab and never opens another window. The fields _uid, _currentversion,
    /// _portable and _appversion are set once in the constructor and read by every activation
    /// handler afterwards.
    /// </summary>
    [DesignerGenerated()]
    internal class UpgradeForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Container for designer-created components that need disposing; Dispose releases it only
        /// when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container only on an explicit dispose (disposing true), and the
        /// finally block makes sure the base Form still releases its own resources even if that
        /// step throws.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds every page and control, then adds the five pages to MyTabControl1 with WelcomeTab
        /// selected first. Assigning the button properties here runs their setters, which is what
        /// hooks up the Click handlers, so this must run before the form is used. Layout is
        /// suspended on each container while controls are added and resumed at the end, so
        /// positions are computed only once.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpgradeForm));
            this.MyTabControl1 = new MyTabControl();
            this.OfflineTab = new MyTabPage();
            this.Label15 = new System.Windows.Forms.Label();
            this.CancelButton2 = new System.Windows.Forms.Button();
            this.NextButton2 = new System.Windows.Forms.Button();
            this.BackButton2 = new System.Windows.Forms.Button();
            this.ActivationTextBox = new System.Windows.Forms.TextBox();
            this.Label10 = new System.Windows.Forms.Label();
            this.GoButton = new System.Windows.Forms.Button();
            this.Label9 = new System.Windows.Forms.Label();
            this.HardwareTextBox = new System.Windows.Forms.TextBox();
            this.KeyTextBox2 = new System.Windows.Forms.TextBox();
            this.Label8 = new System.Windows.Forms.Label();
            this.Label7 = new System.Windows.Forms.Label();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.WelcomeTab = new MyTabPage();
            this.TitleLabel = new System.Windows.Forms.Label();
            this.ButtonClose = new System.Windows.Forms.Button();
            this.ButtonActivate = new System.Windows.Forms.Button();
            this.ButtonUpgrade = new System.Windows.Forms.Button();
            this.WelcomeLabel = new System.Windows.Forms.Label();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.LabelLicenseType = new System.Windows.Forms.Label();
            this.LabelAppVersion = new System.Windows.Forms.Label();
            this.LabelAppMode = new System.Windows.Forms.Label();
            this.SelectTab = new MyTabPage();
            this.ButtonCancel1 = new System.Windows.Forms.Button();
            this.ButtonNext1 = new System.Windows.Forms.Button();
            this.ButtonBack1 = new System.Windows.Forms.Button();
            this.RadioManual = new System.Windows.Forms.RadioButton();
            this.RadioAuto = new System.Windows.Forms.RadioButton();
            this.Label2 = new System.Windows.Forms.Label();
            this.OnlineTab = new MyTabPage();
            this.Label1 = new System.Windows.Forms.Label();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.KeyTextBox = new System.Windows.Forms.TextBox();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.ButtonCancel2 = new System.Windows.Forms.Button();
            this.ButtonNext2 = new System.Windows.Forms.Button();
            this.ButtonBack2 = new System.Windows.Forms.Button();
            this.DoneTab = new MyTabPage();
            this.Label12 = new System.Windows.Forms.Label();
            this.Button5 = new System.Windows.Forms.Button();
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.TypeLabel2 = new System.Windows.Forms.Label();
            this.AppVersionLabel2 = new System.Windows.Forms.Label();
            this.ModeLabel2 = new System.Windows.Forms.Label();
            this.Label11 = new System.Windows.Forms.Label();
            this.MyTabControl1.SuspendLayout();
            this.OfflineTab.SuspendLayout();
            this.WelcomeTab.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.SelectTab.SuspendLayout();
            this.OnlineTab.SuspendLayout();
            this.DoneTab.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            this.SuspendLayout();
            //
            //MyTabControl1
            //
            this.MyTabControl1.Controls.Add(this.WelcomeTab);
            this.MyTabControl1.IgnoreCmdKeys = false;
            this.MyTabControl1.Location = new System.Drawing.Point(12, 12);
            this.MyTabControl1.Name = "MyTabControl1";
            this.MyTabControl1.SelectedTab = this.WelcomeTab;
            this.MyTabControl1.Size = new System.Drawing.Size(392, 296);
            this.MyTabControl1.TabIndex = 5;
            this.MyTabControl1.TabPages.Add(this.WelcomeTab);
            this.MyTabControl1.TabPages.Add(this.SelectTab);
            this.MyTabControl1.TabPages.Add(this.OnlineTab);
            this.MyTabControl1.TabPages.Add(this.DoneTab);
            this.MyTabControl1.TabPages.Add(this.OfflineTab);
            //
            //OfflineTab
            //
            this.OfflineTab.Controls.Add(this.Label15);
            this.OfflineTab.Controls.Add(this.CancelButton2);
            this.OfflineTab.Controls.Add(this.NextButton2);
            this.OfflineTab.Controls.Add(this.BackButton2);
            this.OfflineTab.Controls.Add(this.ActivationTextBox);
            this.OfflineTab.Controls.Add(this.Label10);
            this.OfflineTab.Controls.Add(this.GoButton);
            this.OfflineTab.Controls.Add(this.Label9);
            this.OfflineTab.Controls.Add(this.HardwareTextBox);
            this.OfflineTab.Controls.Add(this.KeyTextBox2);
            this.OfflineTab.Controls.Add(this.Label8);
            this.OfflineTab.Controls.Add(this.Label7);
            this.OfflineTab.Controls.Add(this.Label6);
            this.OfflineTab.Controls.Add(this.Label5);
            this.OfflineTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OfflineTab.Location = new System.Drawing.Point(0, 0);
            this.OfflineTab.Name = "OfflineTab";
            this.OfflineTab.Size = new System.Drawing.Size(392, 296);
            this.OfflineTab.TabIndex = 0;
            //
            //Label15
            //
            this.Label15.AutoSize = true;
            this.Label15.Location = new System.Drawing.Point(20, 148);
            this.Label15.Name = "Label15";
            this.Label15.Size = new System.Drawing.Size(309, 39);
            this.Label15.TabIndex = 13;
            this.Label15.Text = "If you don’t have an Internet connection on this PC." + "\r" + "\n" + "Go to http://www.talvolix.com/activate.php on a PC that does, " + "\r" + "\n" + "and enter your Product Key and Hardware ID." + "\r" + "\n" + "";
            //
            //CancelButton2
            //
            this.CancelButton2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.CancelButton2.Location = new System.Drawing.Point(307, 261);
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.Size = new System.Drawing.Size(82, 32);
            this.CancelButton2.TabIndex = 12;
            this.CancelButton2.Text = "Cancel";
            this.CancelButton2.UseVisualStyleBackColor = true;
            //
            //NextButton2
            //
            this.NextButton2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.NextButton2.Location = new System.Drawing.Point(219, 261);
            this.NextButton2.Name = "NextButton2";
            this.NextButton2.Size = new System.Drawing.Size(82, 32);
            this.NextButton2.TabIndex = 11;
            this.NextButton2.Text = "Next";
            this.NextButton2.UseVisualStyleBackColor = true;
            //
            //BackButton2
            //
            this.BackButton2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.BackButton2.Location = new System.Drawing.Point(131, 261);
            this.BackButton2.Name = "BackButton2";
            this.BackButton2.Size = new System.Drawing.Size(82, 32);
            this.BackButton2.TabIndex = 10;
            this.BackButton2.Text = "Back";
            this.BackButton2.UseVisualStyleBackColor = true;
            //
            //ActivationTextBox
            //
            this.ActivationTextBox.Location = new System.Drawing.Point(23, 225);
            this.ActivationTextBox.Name = "ActivationTextBox";
            this.ActivationTextBox.Size = new System.Drawing.Size(345, 20);
            this.ActivationTextBox.TabIndex = 9;
            //
            //Label10
            //
            this.Label10.AutoSize = true;
            this.Label10.Location = new System.Drawing.Point(8, 205);
            this.Label10.Name = "Label10";
            this.Label10.Size = new System.Drawing.Size(174, 13);
            this.Label10.TabIndex = 8;
            this.Label10.Text = "3. Paste your Activation Code here:";
            //
            //GoButton
            //
            this.GoButton.Location = new System.Drawing.Point(302, 123);
            this.GoButton.Name = "GoButton";
            this.GoButton.Size = new System.Drawing.Size(66, 23);
            this.GoButton.TabIndex = 7;
            this.GoButton.Text = "Go";
            this.GoButton.UseVisualStyleBackColor = true;
            //
            //Label9
            //
            this.Label9.AutoSize = true;
            this.Label9.Location = new System.Drawing.Point(8, 127);
            this.Label9.Name = "Label9";
            this.Label9.Size = new System.Drawing.Size(244, 13);
            this.Label9.TabIndex = 6;
            this.Label9.Text = "2. Click the Go button to get your Activation Code:";
            //
            //HardwareTextBox
            //
            this.HardwareTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.HardwareTextBox.Location = new System.Drawing.Point(93, 86);
            this.HardwareTextBox.Name = "HardwareTextBox";
            this.HardwareTextBox.ReadOnly = true;
            this.HardwareTextBox.Size = new System.Drawing.Size(275, 20);
            this.HardwareTextBox.TabIndex = 5;
            //
            //KeyTextBox2
            //
            this.KeyTextBox2.Location = new System.Drawing.Point(93, 56);
            this.KeyTextBox2.Name = "KeyTextBox2";
            this.KeyTextBox2.Size = new System.Drawing.Size(275, 20);
            this.KeyTextBox2.TabIndex = 4;
            //
            //Label8
            //
            this.Label8.AutoSize = true;
            this.Label8.Location = new System.Drawing.Point(19, 89);
            this.Label8.Name = "Label8";
            this.Label8.Size = new System.Drawing.Size(70, 13);
            this.Label8.TabIndex = 3;
            this.Label8.Text = "Hardware ID:";
            //
            //Label7
            //
            this.Label7.AutoSize = true;
            this.Label7.Location = new System.Drawing.Point(19, 59);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(68, 13);
            this.Label7.TabIndex = 2;
            this.Label7.Text = "Product Key:";
            //
            //Label6
            //
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(8, 32);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(380, 13);
            this.Label6.TabIndex = 1;
            this.Label6.Text = "1. Please copy and paste your license information from the registration message";
            //
            //Label5
            //
            this.Label5.AutoSize = true;
            this.Label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.Label5.Location = new System.Drawing.Point(8, 5);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(120, 15);
            this.Label5.TabIndex = 0;
            this.Label5.Text = "Manual activation";
            //
            //WelcomeTab
            //
            this.WelcomeTab.Controls.Add(this.TitleLabel);
            this.WelcomeTab.Controls.Add(this.ButtonClose);
            this.WelcomeTab.Controls.Add(this.ButtonActivate);
            this.WelcomeTab.Controls.Add(this.ButtonUpgrade);
            this.WelcomeTab.Controls.Add(this.WelcomeLabel);
            this.WelcomeTab.Controls.Add(this.GroupBox1);
            this.WelcomeTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WelcomeTab.Location = new System.Drawing.Point(0, 0);
            this.WelcomeTab.Name = "WelcomeTab";
            this.WelcomeTab.Size = new System.Drawing.Size(392, 296);
            this.WelcomeTab.TabIndex = 0;
            //
            //TitleLabel
            //
            this.TitleLabel.AutoSize = true;
            this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.TitleLabel.Location = new System.Drawing.Point(3, 5);
            this.TitleLabel.Name = "TitleLabel";
            this.TitleLabel.Size = new System.Drawing.Size(270, 15);
            this.TitleLabel.TabIndex = 10;
            this.TitleLabel.Text = "Welcome to the Product Upgrade Wizard.";
            //
            //ButtonClose
            //
            this.ButtonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonClose.Location = new System.Drawing.Point(307, 261);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(82, 32);
            this.ButtonClose.TabIndex = 9;
            this.ButtonClose.Text = "Close";
            this.ButtonClose.UseVisualStyleBackColor = true;
            //
            //ButtonActivate
            //
            this.ButtonActivate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonActivate.Location = new System.Drawing.Point(219, 261);
            this.ButtonActivate.Name = "ButtonActivate";
            this.ButtonActivate.Size = new System.Drawing.Size(82, 32);
            this.ButtonActivate.TabIndex = 8;
            this.ButtonActivate.Text = "Activate";
            this.ButtonActivate.UseVisualStyleBackColor = true;
            //
            //ButtonUpgrade
            //
            this.ButtonUpgrade.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonUpgrade.Location = new System.Drawing.Point(131, 261);
            this.ButtonUpgrade.Name = "ButtonUpgrade";
            this.ButtonUpgrade.Size = new System.Drawing.Size(82, 32);
            this.ButtonUpgrade.TabIndex = 7;
            this.ButtonUpgrade.Text = "Upgrade";
            this.ButtonUpgrade.UseVisualStyleBackColor = true;
            //
            //WelcomeLabel
            //
            this.WelcomeLabel.Location = new System.Drawing.Point(3, 25);
            this.WelcomeLabel.Name = "WelcomeLabel";
            this.WelcomeLabel.Size = new System.Drawing.Size(384, 127);
            this.WelcomeLabel.TabIndex = 6;
            this.WelcomeLabel.Text = resources.GetString("WelcomeLabel.Text");
            //
            //GroupBox1
            //
            this.GroupBox1.Controls.Add(this.LabelLicenseType);
            this.GroupBox1.Controls.Add(this.LabelAppVersion);
            this.GroupBox1.Controls.Add(this.LabelAppMode);
            this.GroupBox1.Location = new System.Drawing.Point(5, 152);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(384, 100);
            this.GroupBox1.TabIndex = 5;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Current Settings";
            //
            //LabelLicenseType
            //
            this.LabelLicenseType.AutoSize = true;
            this.LabelLicenseType.Location = new System.Drawing.Point(20, 69);
            this.LabelLicenseType.Name = "LabelLicenseType";
            this.LabelLicenseType.Size = new System.Drawing.Size(74, 13);
            this.LabelLicenseType.TabIndex = 2;
            this.LabelLicenseType.Text = "License Type:";
            //
            //LabelAppVersion
            //
            this.LabelAppVersion.AutoSize = true;
            this.LabelAppVersion.Location = new System.Drawing.Point(20, 47);
            this.LabelAppVersion.Name = "LabelAppVersion";
            this.LabelAppVersion.Size = new System.Drawing.Size(100, 13);
            this.LabelAppVersion.TabIndex = 1;
            this.LabelAppVersion.Text = "Application Version:";
            //
            //LabelAppMode
            //
            this.LabelAppMode.AutoSize = true;
            this.LabelAppMode.Location = new System.Drawing.Point(20, 25);
            this.LabelAppMode.Name = "LabelAppMode";
            this.LabelAppMode.Size = new System.Drawing.Size(92, 13);
            this.LabelAppMode.TabIndex = 0;
            this.LabelAppMode.Text = "Application Mode:";
            //
            //SelectTab
            //
            this.SelectTab.Controls.Add(this.ButtonCancel1);
            this.SelectTab.Controls.Add(this.ButtonNext1);
            this.SelectTab.Controls.Add(this.ButtonBack1);
            this.SelectTab.Controls.Add(this.RadioManual);
            this.SelectTab.Controls.Add(this.RadioAuto);
            this.SelectTab.Controls.Add(this.Label2);
            this.SelectTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectTab.Location = new System.Drawing.Point(0, 0);
            this.SelectTab.Name = "SelectTab";
            this.SelectTab.Size = new System.Drawing.Size(392, 296);
            this.SelectTab.TabIndex = 0;
            //
            //ButtonCancel1
            //
            this.ButtonCancel1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonCancel1.Location = new System.Drawing.Point(307, 261);
            this.ButtonCancel1.Name = "ButtonCancel1";
            this.ButtonCancel1.Size = new System.Drawing.Size(82, 32);
            this.ButtonCancel1.TabIndex = 5;
            this.ButtonCancel1.Text = "Cancel";
            this.ButtonCancel1.UseVisualStyleBackColor = true;
            //
            //ButtonNext1
            //
            this.ButtonNext1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonNext1.Location = new System.Drawing.Point(219, 261);
            this.ButtonNext1.Name = "ButtonNext1";
            this.ButtonNext1.Size = new System.Drawing.Size(82, 32);
            this.ButtonNext1.TabIndex = 4;
            this.ButtonNext1.Text = "Next";
            this.ButtonNext1.UseVisualStyleBackColor = true;
            //
            //ButtonBack1
            //
            this.ButtonBack1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonBack1.Location = new System.Drawing.Point(131, 261);
            this.ButtonBack1.Name = "ButtonBack1";
            this.ButtonBack1.Size = new System.Drawing.Size(82, 32);
            this.ButtonBack1.TabIndex = 3;
            this.ButtonBack1.Text = "Back";
            this.ButtonBack1.UseVisualStyleBackColor = true;
            //
            //RadioManual
            //
            this.RadioManual.AutoSize = true;
            this.RadioManual.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RadioManual.Location = new System.Drawing.Point(26, 137);
            this.RadioManual.Name = "RadioManual";
            this.RadioManual.Size = new System.Drawing.Size(316, 69);
            this.RadioManual.TabIndex = 2;
            this.RadioManual.Text = resources.GetString("RadioManual.Text");
            this.RadioManual.UseVisualStyleBackColor = true;
            //
            //RadioAuto
            //
            this.RadioAuto.AutoSize = true;
            this.RadioAuto.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RadioAuto.Checked = true;
            this.RadioAuto.Location = new System.Drawing.Point(26, 56);
            this.RadioAuto.Name = "RadioAuto";
            this.RadioAuto.Size = new System.Drawing.Size(286, 56);
            this.RadioAuto.TabIndex = 1;
            this.RadioAuto.TabStop = true;
            this.RadioAuto.Text = "Automatic activation process. " + "\r" + "\n" + "It is the easiest and quickest way to activate your copy." + "\r" + "\n" + "Make sure an Internet connection is established. " + "\r" + "\n" + "The wizard will automatically activate the product." + "\r" + "\n" + "";
            this.RadioAuto.UseVisualStyleBackColor = true;
            //
            //Label2
            //
            this.Label2.AutoSize = true;
            this.Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.Label2.Location = new System.Drawing.Point(23, 23);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(168, 15);
            this.Label2.TabIndex = 0;
            this.Label2.Text = "Select activation method:";
            //
            //OnlineTab
            //
            this.OnlineTab.Controls.Add(this.Label1);
            this.OnlineTab.Controls.Add(this.StatusLabel);
            this.OnlineTab.Controls.Add(this.KeyTextBox);
            this.OnlineTab.Controls.Add(this.Label4);
            this.OnlineTab.Controls.Add(this.Label3);
            this.OnlineTab.Controls.Add(this.ButtonCancel2);
            this.OnlineTab.Controls.Add(this.ButtonNext2);
            this.OnlineTab.Controls.Add(this.ButtonBack2);
            this.OnlineTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OnlineTab.Location = new System.Drawing.Point(0, 0);
            this.OnlineTab.Name = "OnlineTab";
            this.OnlineTab.Size = new System.Drawing.Size(392, 296);
            this.OnlineTab.TabIndex = 0;
            //
            //Label1
            //
            this.Label1.AutoSize = true;
            this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.Label1.Location = new System.Drawing.Point(11, 39);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(135, 15);
            this.Label1.TabIndex = 14;
            this.Label1.Text = "Automatic activation";
            //
            //StatusLabel
            //
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(11, 203);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(40, 13);
            this.StatusLabel.TabIndex = 13;
            this.StatusLabel.Text = "Status:";
            this.StatusLabel.Visible = false;
            //
            //KeyTextBox
            //
            this.KeyTextBox.Location = new System.Drawing.Point(85, 139);
            this.KeyTextBox.Name = "KeyTextBox";
            this.KeyTextBox.Size = new System.Drawing.Size(256, 20);
            this.KeyTextBox.TabIndex = 11;
            //
            //Label4
            //
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(11, 142);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(68, 13);
            this.Label4.TabIndex = 10;
            this.Label4.Text = "Product Key:";
            //
            //Label3
            //
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(11, 86);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(371, 13);
            this.Label3.TabIndex = 9;
            this.Label3.Text = "Please copy and paste your license information from the registration message.";
            //
            //ButtonCancel2
            //
            this.ButtonCancel2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonCancel2.Location = new System.Drawing.Point(307, 261);
            this.ButtonCancel2.Name = "ButtonCancel2";
            this.ButtonCancel2.Size = new System.Drawing.Size(82, 32);
            this.ButtonCancel2.TabIndex = 8;
            this.ButtonCancel2.Text = "Cancel";
            this.ButtonCancel2.UseVisualStyleBackColor = true;
            //
            //ButtonNext2
            //
            this.ButtonNext2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonNext2.Location = new System.Drawing.Point(219, 261);
            this.ButtonNext2.Name = "ButtonNext2";
            this.ButtonNext2.Size = new System.Drawing.Size(82, 32);
            this.ButtonNext2.TabIndex = 7;
            this.ButtonNext2.Text = "Next";
            this.ButtonNext2.UseVisualStyleBackColor = true;
            //
            //ButtonBack2
            //
            this.ButtonBack2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ButtonBack2.Location = new System.Drawing.Point(131, 261);
            this.ButtonBack2.Name = "ButtonBack2";
            this.ButtonBack2.Size = new System.Drawing.Size(82, 32);
            this.ButtonBack2.TabIndex = 6;
            this.ButtonBack2.Text = "Back";
            this.ButtonBack2.UseVisualStyleBackColor = true;
            //
            //DoneTab
            //
            this.DoneTab.Controls.Add(this.Label12);
            this.DoneTab.Controls.Add(this.Button5);
            this.DoneTab.Controls.Add(this.GroupBox2);
            this.DoneTab.Controls.Add(this.Label11);
            this.DoneTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DoneTab.Location = new System.Drawing.Point(0, 0);
            this.DoneTab.Name = "DoneTab";
            this.DoneTab.Size = new System.Drawing.Size(392, 296);
            this.DoneTab.TabIndex = 0;
            //
            //Label12
            //
            this.Label12.AutoSize = true;
            this.Label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.Label12.Location = new System.Drawing.Point(9, 29);
            this.Label12.Name = "Label12";
            this.Label12.Size = new System.Drawing.Size(76, 15);
            this.Label12.TabIndex = 11;
            this.Label12.Text = "Thank you.";
            //
            //Button5
            //
            this.Button5.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.Button5.Location = new System.Drawing.Point(307, 261);
            this.Button5.Name = "Button5";
            this.Button5.Size = new System.Drawing.Size(82, 32);
            this.Button5.TabIndex = 10;
            this.Button5.Text = "Finish";
            this.Button5.UseVisualStyleBackColor = true;
            //
            //GroupBox2
            //
            this.GroupBox2.Controls.Add(this.TypeLabel2);
            this.GroupBox2.Controls.Add(this.AppVersionLabel2);
            this.GroupBox2.Controls.Add(this.ModeLabel2);
            this.GroupBox2.Location = new System.Drawing.Point(4, 126);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(384, 100);
            this.GroupBox2.TabIndex = 6;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "Upgrade Settings";
            //
            //TypeLabel2
            //
            this.TypeLabel2.AutoSize = true;
            this.TypeLabel2.Location = new System.Drawing.Point(20, 69);
            this.TypeLabel2.Name = "TypeLabel2";
            this.TypeLabel2.Size = new System.Drawing.Size(74, 13);
            this.TypeLabel2.TabIndex = 2;
            this.TypeLabel2.Text = "License Type:";
            //
            //AppVersionLabel2
            //
            this.AppVersionLabel2.AutoSize = true;
            this.AppVersionLabel2.Location = new System.Drawing.Point(20, 47);
            this.AppVersionLabel2.Name = "AppVersionLabel2";
            this.AppVersionLabel2.Size = new System.Drawing.Size(100, 13);
            this.AppVersionLabel2.TabIndex = 1;
            this.AppVersionLabel2.Text = "Application Version:";
            //
            //ModeLabel2
            //
            this.ModeLabel2.AutoSize = true;
            this.ModeLabel2.Location = new System.Drawing.Point(20, 25);
            this.ModeLabel2.Name = "ModeLabel2";
            this.ModeLabel2.Size = new System.Drawing.Size(92, 13);
            this.ModeLabel2.TabIndex = 0;
            this.ModeLabel2.Text = "Application Mode:";
            //
            //Label11
            //
            this.Label11.AutoSize = true;
            this.Label11.Location = new System.Drawing.Point(9, 76);
            this.Label11.Name = "Label11";
            this.Label11.Size = new System.Drawing.Size(213, 13);
            this.Label11.TabIndex = 0;
            this.Label11.Text = "Your activation has successfully completed.";
            //
            //UpgradeForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 320);
            this.Controls.Add(this.MyTabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeForm";
            this.Text = "Product Upgrade";
            this.MyTabControl1.ResumeLayout(false);
            this.OfflineTab.ResumeLayout(false);
            this.OfflineTab.PerformLayout();
            this.WelcomeTab.ResumeLayout(false);
            this.WelcomeTab.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.SelectTab.ResumeLayout(false);
            this.SelectTab.PerformLayout();
            this.OnlineTab.ResumeLayout(false);
            this.OnlineTab.PerformLayout();
            this.DoneTab.ResumeLayout(false);
            this.DoneTab.PerformLayout();
            this.GroupBox2.ResumeLayout(false);
            this.GroupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The five wizard pages. Navigation goes Welcome to Select, then Online or Offline
        /// depending on the radio choice, then Done, and the Back buttons go one step the other
        /// way.
        /// </summary>
        internal MyTabControl MyTabControl1;
        internal MyTabPage WelcomeTab;
        internal MyTabPage SelectTab;
        internal MyTabPage OnlineTab;
        internal MyTabPage DoneTab;
        internal MyTabPage OfflineTab;
        /// <summary>
        /// Backing field for ButtonClose. Only the property setter below should assign it, because
        /// that setter keeps the Click subscription in step with the stored button.
        /// </summary>
        private System.Windows.Forms.Button _ButtonClose;

        /// <summary>
        /// Event-wiring wrapper: each button in this form uses the same pattern of backing field,
        /// synchronized getter and a setter that moves its Click handler.
        /// </summary>
        internal System.Windows.Forms.Button ButtonClose
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonClose;
            }

            // Detaches ButtonClose_Click from the old button before storing the new one and
            // attaches it afterwards, so swapping buttons never leaves the handler on both or
            // fires it twice. A null value just clears the field and detaches.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The handler delegate is built once so the same instance is used for removal and
                // addition; event removal matches on the target and the method.
                EventHandler eventHandler = ButtonClose_Click;
                if (_ButtonClose != null)
                {
                    _ButtonClose.Click -= eventHandler;
                }
                _ButtonClose = value;
                if (_ButtonClose != null)
                {
                    _ButtonClose.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _ButtonActivate;

        /// <summary>
        /// Same wiring pattern; the Activate button opens the method-selection page.
        /// </summary>
        internal System.Windows.Forms.Button ButtonActivate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonActivate;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonActivate_Click;
                if (_ButtonActivate != null)
                {
                    _ButtonActivate.Click -= eventHandler;
                }
                _ButtonActivate = value;
                if (_ButtonActivate != null)
                {
                    _ButtonActivate.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _ButtonUpgrade;

        /// <summary>
        /// Same wiring pattern; the Upgrade button opens the purchase address.
        /// </summary>
        internal System.Windows.Forms.Button ButtonUpgrade
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonUpgrade;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonUpgrade_Click;
                if (_ButtonUpgrade != null)
                {
                    _ButtonUpgrade.Click -= eventHandler;
                }
                _ButtonUpgrade = value;
                if (_ButtonUpgrade != null)
                {
                    _ButtonUpgrade.Click += eventHandler;
                }
            }
        }

        internal System.Windows.Forms.Label WelcomeLabel;
        internal System.Windows.Forms.GroupBox GroupBox1;
        internal System.Windows.Forms.Label LabelLicenseType;
        internal System.Windows.Forms.Label LabelAppVersion;
        internal System.Windows.Forms.Label LabelAppMode;
        private System.Windows.Forms.Button _ButtonCancel1;

        /// <summary>
        /// Cancel on the selection page; its handler closes the dialog with DialogResult.Cancel.
        /// </summary>
        internal System.Windows.Forms.Button ButtonCancel1
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonCancel1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonCancel1_Click;
                if (_ButtonCancel1 != null)
                {
                    _ButtonCancel1.Click -= eventHandler;
                }
                _ButtonCancel1 = value;
                if (_ButtonCancel1 != null)
                {
                    _ButtonCancel1.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _ButtonNext1;

        /// <summary>
        /// Next on the selection page; its handler picks the online or offline page from RadioAuto.
        /// </summary>
        internal System.Windows.Forms.Button ButtonNext1
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonNext1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonNext1_Click;
                if (_ButtonNext1 != null)
                {
                    _ButtonNext1.Click -= eventHandler;
                }
                _ButtonNext1 = value;
                if (_ButtonNext1 != null)
                {
                    _ButtonNext1.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _ButtonBack1;

        internal System.Windows.Forms.Button ButtonBack1
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonBack1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonBack1_Click;
                if (_ButtonBack1 != null)
                {
                    _ButtonBack1.Click -= eventHandler;
                }
                _ButtonBack1 = value;
                if (_ButtonBack1 != null)
                {
                    _ButtonBack1.Click += eventHandler;
                }
            }
        }

        internal System.Windows.Forms.RadioButton RadioManual;
        internal System.Windows.Forms.RadioButton RadioAuto;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.TextBox KeyTextBox;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.Label Label3;
        private System.Windows.Forms.Button _ButtonCancel2;

        internal System.Windows.Forms.Button ButtonCancel2
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonCancel2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonCancel2_Click;
                if (_ButtonCancel2 != null)
                {
                    _ButtonCancel2.Click -= eventHandler;
                }
                _ButtonCancel2 = value;
                if (_ButtonCancel2 != null)
                {
                    _ButtonCancel2.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _ButtonNext2;

        /// <summary>
        /// Next on the online page, which runs the server activation request.
        /// </summary>
        internal System.Windows.Forms.Button ButtonNext2
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonNext2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonNext2_Click;
                if (_ButtonNext2 != null)
                {
                    _ButtonNext2.Click -= eventHandler;
                }
                _ButtonNext2 = value;
                if (_ButtonNext2 != null)
                {
                    _ButtonNext2.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _ButtonBack2;

        internal System.Windows.Forms.Button ButtonBack2
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ButtonBack2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = ButtonBack2_Click;
                if (_ButtonBack2 != null)
                {
                    _ButtonBack2.Click -= eventHandler;
                }
                _ButtonBack2 = value;
                if (_ButtonBack2 != null)
                {
                    _ButtonBack2.Click += eventHandler;
                }
            }
        }

        internal System.Windows.Forms.Label Label8;
        internal System.Windows.Forms.Label Label7;
        internal System.Windows.Forms.Label Label6;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.GroupBox GroupBox2;
        internal System.Windows.Forms.Label TypeLabel2;
        internal System.Windows.Forms.Label AppVersionLabel2;
        internal System.Windows.Forms.Label ModeLabel2;
        internal System.Windows.Forms.Label Label11;
        private System.Windows.Forms.Button _CancelButton2;

        /// <summary>
        /// The offline page's Cancel, Next and Back buttons use the same pattern with their own
        /// handlers.
        /// </summary>
        internal System.Windows.Forms.Button CancelButton2
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _CancelButton2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = CancelButton2_Click;
                if (_CancelButton2 != null)
                {
                    _CancelButton2.Click -= eventHandler;
                }
                _CancelButton2 = value;
                if (_CancelButton2 != null)
                {
                    _CancelButton2.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _NextButton2;

        internal System.Windows.Forms.Button NextButton2
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _NextButton2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = NextButton2_Click;
                if (_NextButton2 != null)
                {
                    _NextButton2.Click -= eventHandler;
                }
                _NextButton2 = value;
                if (_NextButton2 != null)
                {
                    _NextButton2.Click += eventHandler;
                }
            }
        }

        private System.Windows.Forms.Button _BackButton2;

        internal System.Windows.Forms.Button BackButton2
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _BackButton2;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = BackButton2_Click;
                if (_BackButton2 != null)
                {
                    _BackButton2.Click -= eventHandler;
                }
                _BackButton2 = value;
                if (_BackButton2 != null)
                {
                    _BackButton2.Click += eventHandler;
                }
            }
        }

        internal System.Windows.Forms.TextBox ActivationTextBox;
        internal System.Windows.Forms.Label Label10;
        private System.Windows.Forms.Button _GoButton;

        /// <summary>
        /// Go on the offline page opens the browser with the product key and the Hardware ID box
        /// value so the user can obtain an activation code.
        /// </summary>
        internal System.Windows.Forms.Button GoButton
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _GoButton;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = GoButton_Click;
                if (_GoButton != null)
                {
                    _GoButton.Click -= eventHandler;
                }
                _GoButton = value;
                if (_GoButton != null)
                {
                    _GoButton.Click += eventHandler;
                }
            }
        }

        internal System.Windows.Forms.Label Label9;
        internal System.Windows.Forms.TextBox HardwareTextBox;
        internal System.Windows.Forms.TextBox KeyTextBox2;
        private System.Windows.Forms.Button _Button5;

        /// <summary>
        /// Finish button on DoneTab; its handler is the only one that closes the dialog with
        /// DialogResult.OK.
        /// </summary>
        internal System.Windows.Forms.Button Button5
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _Button5;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = Button5_Click;
                if (_Button5 != null)
                {
                    _Button5.Click -= eventHandler;
                }
                _Button5 = value;
                if (_Button5 != null)
                {
                    _Button5.Click += eventHandler;
                }
            }
        }

        /// <summary>
        /// Hidden by the designer; it is shown only while ButtonNext2_Click talks to the server and
        /// hidden again on success.
        /// </summary>
        internal System.Windows.Forms.Label StatusLabel;
        internal System.Windows.Forms.Label Label15;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label Label12;
        internal System.Windows.Forms.Label TitleLabel;
        #endregion

        /// <summary>
        /// The user value from the caller; its pw member is shown in HardwareTextBox, sent in the
        /// online request and prefixed to the key passed to regkey.writekey.
        /// </summary>
        private UID _uid;
        /// <summary>
        /// License type the dialog treats as current. It starts as the caller's value and is
        /// replaced after a successful activation, so later upgrade checks in the same session
        /// compare against the new type.
        /// </summary>
        private main.versiontype _currentversion;
        /// <summary>
        /// Passed to every Check and regkey call, so key checks and storage follow the portable or
        /// desktop mode chosen by the caller.
        /// </summary>
        private bool _portable;
        private string _appversion;

        /// <summary>
        /// Builds the controls first, since every later line writes into them, then fills the
        /// welcome page. When nag is false the standard welcome text is used and message is
        /// ignored. When nag is true the title names the current license's limitations and message
        /// is put in front of the upgrade instructions, except for Backup, which keeps the standard
        /// wording.
        /// </summary>
        public UpgradeForm(UID uid, main.versiontype v, bool portable, string appverion, bool nag, string message)
        {
            InitializeComponent();
            _uid = uid;
            _currentversion = v;
            _portable = portable;
            _appversion = appverion;
            // Fills the read-only Hardware ID box on the offline page; the offline code check and
            // the Go button's URL both read this box, not _uid directly.
            this.HardwareTextBox.Text = _uid.pw;
            if (_portable)
            {
                this.LabelAppMode.Text = "Application Mode: Portable";
            }
            else
            {
                this.LabelAppMode.Text = "Application Mode: Desktop";
            }
            this.LabelAppVersion.Text = "Application Version: " + _appversion;
            // Any versiontype value not listed here leaves the designer text "License Type:" in
            // place.
            switch (_currentversion)
            {
                case main.versiontype.Free:
                    this.LabelLicenseType.Text = "License Type: File sync Free";
                    break;
                case main.versiontype.Trial:
                    // For a trial the remaining days come from Check.trialTime with the portable
                    // flag, worked out once when the dialog opens.
                    this.LabelLicenseType.Text = "License Type: File sync Trial - " + Conversions.ToString(Check.trialTime(portable)) + " days left";
                    break;
                case main.versiontype.Standard:
                    this.LabelLicenseType.Text = "License Type: File sync";
                    break;
                case main.versiontype.Professional:
                    this.LabelLicenseType.Text = "License Type: File sync pro";
                    break;
                case main.versiontype.Realtime:
                    this.LabelLicenseType.Text = "License Type: File sync real-time";
                    break;
                case main.versiontype.Backup:
                    this.LabelLicenseType.Text = "License Type: File sync backup";
                    break;
            }
            // Nag mode changes only the title and the body text; the pages and buttons stay the
            // same.
            if (nag)
            {
                switch (_currentversion)
                {
                    case main.versiontype.Free:
                        this.TitleLabel.Text = "Limitations of the File sync Free license";
                        break;
                    case main.versiontype.Trial:
                        this.TitleLabel.Text = "Limitations of the Trial version";
                        break;
                    case main.versiontype.Standard:
                        this.TitleLabel.Text = "Limitations of the File sync license";
                        break;
                    case main.versiontype.Professional:
                        this.TitleLabel.Text = "Limitations of the File sync pro license";
                        break;
                    case main.versiontype.Realtime:
                        this.TitleLabel.Text = "Limitations of the File sync real-time license";
                        break;
                    // Backup in nag mode uses the normal welcome title and text, and the return
                    // leaves the constructor so the message-based text below is not applied.
                    case main.versiontype.Backup:
                        this.TitleLabel.Text = "Welcome to the Product Upgrade Wizard.";
                        this.WelcomeLabel.Text = "This wizard will allow you to purchase a product code to upgrade SyncBack4all. \r\nBy upgrading you can activate more advanced features currently unavailable.\r\n\r\nTo purchase a product code select Upgrade.\r\n\r\nIf you already have a product code and would like to upgrade this version of SyncBack4all select Activate.";
                        return;
                }
                // The caller's message is joined directly to the fixed text with no separator, so
                // any line break between them has to be at the end of message.
                this.WelcomeLabel.Text = message + "To remove these restrictions you must upgrade.\r\n\r\nTo purchase a product code select Upgrade.\r\n\r\nIf you already have a product code and would like to upgrade this version of SyncBack4all select Activate.";
            }
            else
            {
                // Without nag the message argument is not used at all.
                this.TitleLabel.Text = "Welcome to the Product Upgrade Wizard.";
                this.WelcomeLabel.Text = "This wizard will allow you to purchase a product code to upgrade SyncBack4all. \r\nBy upgrading you can activate more advanced features currently unavailable.\r\n\r\nTo purchase a product code select Upgrade.\r\n\r\nIf you already have a product code and would like to upgrade this version of SyncBack4all select Activate.";
            }
        }

        /// <summary>
        /// Close and the Cancel buttons all set DialogResult.Cancel before closing, so the caller
        /// can tell them apart from a finished activation (OK).
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Builds the purchase address from the ServerURL setting. ServerURL has to end with a
        /// slash, because the page name is appended with no separator.
        /// </summary>
        private void ButtonUpgrade_Click(object sender, EventArgs e)
        {
            string url = My.MySettingsProperty.Settings.ServerURL + "upgrade.php";
            try
            {
                // Process.Start with a URL hands it to the shell, which normally opens the default
                // browser. If that throws for any reason, the catch below falls back to an in-app
                // dialog.
                Process.Start(url);
            }
            catch (Exception)
            {
                // Fallback: shows the Buy form built with the same address modally, so control
                // only returns here when it closes.
                Buy buyForm = new Buy(url);
                buyForm.ShowDialog();
            }
        }

        /// <summary>
        /// Activate does no checks; it only moves to the method-selection page.
        /// </summary>
        private void ButtonActivate_Click(object sender, EventArgs e)
        {
            this.MyTabControl1.SelectedTab = this.SelectTab;
        }

        private void ButtonCancel1_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Back from the selection page returns to the welcome page without resetting any input.
        /// </summary>
        private void ButtonBack1_Click(object sender, EventArgs e)
        {
            this.MyTabControl1.SelectedTab = this.WelcomeTab;
        }

        private void ButtonNext1_Click(object sender, EventArgs e)
        {
            // RadioAuto is checked by the designer, so unless the user picks the manual option,
            // Next leads to the online page.
            if (this.RadioAuto.Checked)
            {
                this.MyTabControl1.SelectedTab = this.OnlineTab;
            }
            else
            {
                this.MyTabControl1.SelectedTab = this.OfflineTab;
            }
        }

        private void ButtonCancel2_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Online activation: normalises and checks the key locally, rejects keys that are not a
        /// higher license than the current one, posts to the server, and on HTTP 200 saves the key
        /// and shows DoneTab. Every failure path shows a message box and leaves the user on this
        /// page.
        /// </summary>
        private void ButtonNext2_Click(object sender, EventArgs e)
        {
            // Writes the trimmed upper-case key back into the box so what the user sees matches
            // what is checked and sent; formatcode returns object, hence the conversion.
            this.KeyTextBox.Text = Conversions.ToString(formatcode(this.KeyTextBox.Text));
            // Check.checkkey is given the key and the mode; a false result stops here before any
            // network call.
            if (!Check.checkkey(this.KeyTextBox.Text, _portable))
            {
                Interaction.MsgBox("Your product key is invalid", MsgBoxStyle.Exclamation, "Invalid Key");
                return;
            }
            // Ranks license types so Trial is 0, Free 1, Standard 2, Professional 3, Realtime 4
            // and Backup 5. A value not listed keeps the starting 0, which ranks it the same as
            // Trial.
            int currentLevel = 0;
            switch (_currentversion)
            {
                case main.versiontype.Free:
                    currentLevel = 1;
                    break;
                case main.versiontype.Trial:
                    currentLevel = 0;
                    break;
                case main.versiontype.Standard:
                    currentLevel = 2;
                    break;
                case main.versiontype.Professional:
                    currentLevel = 3;
                    break;
                case main.versiontype.Realtime:
                    currentLevel = 4;
                    break;
                case main.versiontype.Backup:
                    currentLevel = 5;
                    break;
            }
            // The key's rank uses the same table, applied to the type Check.getversion reports for
            // the key.
            int keyLevel = 0;
            switch (Check.getversion(this.KeyTextBox.Text, _portable))
            {
                case main.versiontype.Free:
                    keyLevel = 1;
                    break;
                case main.versiontype.Trial:
                    keyLevel = 0;
                    break;
                case main.versiontype.Standard:
                    keyLevel = 2;
                    break;
                case main.versiontype.Professional:
                    keyLevel = 3;
                    break;
                case main.versiontype.Realtime:
                    keyLevel = 4;
                    break;
                case main.versiontype.Backup:
                    keyLevel = 5;
                    break;
            }
            // Only a strictly higher rank is accepted. For example, current Free (1) with a
            // Standard key (2) goes on, since 1 >= 2 is false. Current Professional (3) with a
            // Standard key (2), or any key of the same type (3 >= 3), is rejected here.
            if (currentLevel >= keyLevel)
            {
                Interaction.MsgBox("The higher version of SyncBack4all has already been activated on this computer. This key cannot be used to upgrade.", MsgBoxStyle.Information, "Invalid Key");
                return;
            }
            // Shows the status line before the blocking request.
            this.StatusLabel.Visible = true;
            this.StatusLabel.Text = "Status: Connection to registration server";
            // DoEvents lets the label repaint before the synchronous web call freezes the UI
            // thread. Without it the status text would not show until the request ended.
            Application.DoEvents();
            this.StatusLabel.Text = "Status: Sending registration request to server";
            Application.DoEvents();
            // Starts as null so the check below can tell that no HTTP response came back at all.
            HttpWebResponse response = null;
            try
            {
                // Form body fields version, uid and key, joined as they are; the request body is
                // encoded as ASCII further down.
                string postData = "version=" + _appversion + "&uid=" + _uid.pw + "&key=" + this.KeyTextBox.Text;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(My.MySettingsProperty.Settings.ServerURL + "backend/register.php");
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must be set before GetRequestStream is called. It uses the string
                // length, which equals the ASCII byte count for ASCII text.
                request.ContentLength = postData.Length;
                request.Method = "POST";
                request.AllowAutoRedirect = true;
                // Opening the request stream sends the headers. The body has to be written and the
                // stream closed before GetResponse will complete.
                Stream requestStream = request.GetRequestStream();
                byte[] postBytes = Encoding.ASCII.GetBytes(postData);
                requestStream.Write(postBytes, 0, postBytes.Length);
                requestStream.Close();
                // A non-success HTTP status makes GetResponse throw a WebException, so status
                // codes such as 400 or 403 arrive through the catch below.
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // For HTTP error statuses the exception carries the response, so its status can
                // still be examined. For failures with no reply, such as DNS or connection errors,
                // ex.Response is null. Other exception types are not caught here.
                response = (HttpWebResponse)ex.Response;
            }
            // No response at all is treated as server unavailable and points the user to manual
            // activation.
            if (response == null)
            {
                this.StatusLabel.Text = "Status: Error connecting to registration server";
                Interaction.MsgBox("Error connecting to registration server, please use manual activation.", MsgBoxStyle.Exclamation, "Server unavailable");
                return;
            }
            // Branches on the HTTP status: 200 activates, 400 and 402 report an invalid key, 403 a
            // key already used elsewhere, and 404 or any other code a server problem.
            HttpStatusCode statusCode = response.StatusCode;
            if (statusCode == HttpStatusCode.OK)
            {
                // On success the stored value is _uid.pw followed directly by the key, in the
                // mode's storage, matching what the offline path writes.
                regkey.writekey(_uid.pw + this.KeyTextBox.Text, _portable);
                // Refreshes the current type from the new key, which the DoneTab labels and any
                // later upgrade attempt in this dialog use.
                _currentversion = Check.getversion(this.KeyTextBox.Text, _portable);
                this.MyTabControl1.SelectedTab = this.DoneTab;
                this.StatusLabel.Visible = false;
                if (_portable)
                {
                    this.ModeLabel2.Text = "Application Mode: Portable";
                }
                else
                {
                    this.ModeLabel2.Text = "Application Mode: Desktop";
                }
                this.AppVersionLabel2.Text = "Application Version: " + _appversion;
                switch (_currentversion)
                {
                    case main.versiontype.Free:
                        this.TypeLabel2.Text = "License Type: File sync Free";
                        break;
                    case main.versiontype.Trial:
                        this.TypeLabel2.Text = "License Type: File sync Trial - " + Conversions.ToString(Check.trialTime(_portable)) + " days left";
                        break;
                    case main.versiontype.Standard:
                        this.TypeLabel2.Text = "License Type: File sync";
                        break;
                    case main.versiontype.Professional:
                        this.TypeLabel2.Text = "License Type: File sync pro";
                        break;
                    case main.versiontype.Realtime:
                        this.TypeLabel2.Text = "License Type: File sync real-time";
                        break;
                    case main.versiontype.Backup:
                        this.TypeLabel2.Text = "License Type: File sync backup";
                        break;
                }
            }
            else if (statusCode == HttpStatusCode.BadRequest)
            {
                // A 400 is reported to the user the same way as a key that fails the local check.
                this.StatusLabel.Text = "Status: Error product key invalid";
                Interaction.MsgBox("Your product key is invalid", MsgBoxStyle.Exclamation, "Invalid Key");
            }
            else if (statusCode == HttpStatusCode.NotFound)
            {
                // A 404 is treated as a server problem, not as a bad key.
                this.StatusLabel.Text = "Status: Error connecting to registration server";
                Interaction.MsgBox("Error connecting to registration server, please use manual activation.", MsgBoxStyle.Exclamation, "Server unavailable");
            }
            else if (statusCode == HttpStatusCode.Forbidden)
            {
                // A 403 means the server refused because the key is already in use on another
                // computer.
                this.StatusLabel.Text = "Status: Error product key already used";
                Interaction.MsgBox("Your product key has already been used to activate the software on another computer", MsgBoxStyle.Exclamation, "Invalid Key");
            }
            else if (statusCode == HttpStatusCode.PaymentRequired)
            {
                // A 402 gets the same invalid-key message as a 400.
                this.StatusLabel.Text = "Status: Error product key invalid";
                Interaction.MsgBox("Your product key is invalid", MsgBoxStyle.Exclamation, "Invalid Key");
            }
            else
            {
                // Any other status, including redirects AllowAutoRedirect did not follow and
                // server errors, falls back to the unavailable message.
                this.StatusLabel.Text = "Status: Error connecting to registration server";
                Interaction.MsgBox("Error connecting to registration server, please use manual activation.", MsgBoxStyle.Exclamation, "Server unavailable");
            }
            // Releases the connection for every status branch that gets this far; the early return
            // for a null response has nothing to close.
            response.Close();
        }

        /// <summary>
        /// Upper-cases the code and removes leading and trailing space characters only; tabs and
        /// inner spaces stay. For example, "  ab-12 " becomes "AB-12". A null input makes ToUpper
        /// throw, which the catch turns into "".
        /// </summary>
        private object formatcode(string code)
        {
            try
            {
                code = code.ToUpper();
                // Mid from position 2 drops the first character, repeated until no leading space
                // is left. A string of only spaces becomes "".
                while (code.StartsWith(" "))
                {
                    code = Strings.Mid(code, 2);
                }
                // Mid keeping Length - 1 characters drops one trailing space per pass.
                while (code.EndsWith(" "))
                {
                    code = Strings.Mid(code, 1, code.Length - 1);
                }
            }
            catch (Exception)
            {
                // Any failure gives an empty string, which the callers' empty checks or checkkey
                // then reject.
                code = "";
            }
            return code;
        }

        /// <summary>
        /// Back from the online page returns to method selection; the typed key stays in the box.
        /// </summary>
        private void ButtonBack2_Click(object sender, EventArgs e)
        {
            this.MyTabControl1.SelectedTab = this.SelectTab;
        }

        /// <summary>
        /// The only exit with DialogResult.OK, reached only from DoneTab after a successful
        /// activation.
        /// </summary>
        private void Button5_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void CancelButton2_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Back from the offline page returns to method selection without clearing its boxes.
        /// </summary>
        private void BackButton2_Click(object sender, EventArgs e)
        {
            this.MyTabControl1.SelectedTab = this.SelectTab;
        }

        /// <summary>
        /// Offline activation: checks the key the same way as online, then decodes the activation
        /// code and requires its first 10 characters to start the key and characters 11 to 20 to
        /// start the Hardware ID box. If both match, it saves the key locally without contacting
        /// the server and fills DoneTab.
        /// </summary>
        private void NextButton2_Click(object sender, EventArgs e)
        {
            // The key box is normalised in place first, so the empty check below also rejects
            // input that was only spaces.
            this.KeyTextBox2.Text = Conversions.ToString(formatcode(this.KeyTextBox2.Text));
            if (this.KeyTextBox2.Text == "")
            {
                Interaction.MsgBox("Please enter your product key", MsgBoxStyle.Exclamation, "Invalid Key");
                return;
            }
            if (!Check.checkkey(this.KeyTextBox2.Text, _portable))
            {
                Interaction.MsgBox("Your product key is invalid", MsgBoxStyle.Exclamation, "Invalid Key");
                return;
            }
            // Same ranking and strictly-higher rule as the online path: for example, a Realtime
            // key (4) on a Standard install (2) passes, and a Free key (1) on a Trial install (0)
            // also passes.
            int currentLevel = 0;
            switch (_currentversion)
            {
                case main.versiontype.Free:
                    currentLevel = 1;
                    break;
                case main.versiontype.Trial:
                    currentLevel = 0;
                    break;
                case main.versiontype.Standard:
                    currentLevel = 2;
                    break;
                case main.versiontype.Professional:
                    currentLevel = 3;
                    break;
                case main.versiontype.Realtime:
                    currentLevel = 4;
                    break;
                case main.versiontype.Backup:
                    currentLevel = 5;
                    break;
            }
            int keyLevel = 0;
            switch (Check.getversion(this.KeyTextBox2.Text, _portable))
            {
                case main.versiontype.Free:
                    keyLevel = 1;
                    break;
                case main.versiontype.Trial:
                    keyLevel = 0;
                    break;
                case main.versiontype.Standard:
                    keyLevel = 2;
                    break;
                case main.versiontype.Professional:
                    keyLevel = 3;
                    break;
                case main.versiontype.Realtime:
                    keyLevel = 4;
                    break;
                case main.versiontype.Backup:
                    keyLevel = 5;
                    break;
            }
            if (currentLevel >= keyLevel)
            {
                Interaction.MsgBox("The higher version of SyncBack4all has already been activated on this computer. This key cannot be used to upgrade.", MsgBoxStyle.Information, "Invalid Key");
                return;
            }
            // The activation code is trimmed and upper-cased before decoding; upper-case letters
            // are still valid hex digits for the decoder.
            this.ActivationTextBox.Text = Conversions.ToString(formatcode(this.ActivationTextBox.Text));
            // Decodes the code's hex pairs into characters using XORDecryption with the fixed key
            // string passed here; the checks below compare only the first 20 decoded characters.
            string decoded = XORDecryption("ACTIVATION_XOR_KEY_PLACEHOLDER", this.ActivationTextBox.Text);
            if (this.ActivationTextBox.Text == "")
            {
                Interaction.MsgBox("Please enter your Activation Code", MsgBoxStyle.Exclamation, "Invalid Code");
                return;
            }
            // Decoded characters 1 to 10 must be a prefix of the product key, which ties the code
            // to this key.
            if (!this.KeyTextBox2.Text.StartsWith(Strings.Mid(decoded, 1, 10)))
            {
                Interaction.MsgBox("Your Activation Code is invalid", MsgBoxStyle.Exclamation, "Invalid code");
                return;
            }
            // Decoded characters 11 to 20 must be a prefix of the Hardware ID box text, which
            // holds _uid.pw, so a code made for another ID fails here.
            if (!this.HardwareTextBox.Text.StartsWith(Strings.Mid(decoded, 11, 10)))
            {
                Interaction.MsgBox("Your Activation Code is invalid", MsgBoxStyle.Exclamation, "Invalid code");
                return;
            }
            // Stores the same _uid.pw plus key value as a successful online activation would.
            regkey.writekey(_uid.pw + this.KeyTextBox2.Text, _portable);
            // Updates the current type from the key so DoneTab shows the upgraded license and
            // later checks use it.
            _currentversion = Check.getversion(this.KeyTextBox2.Text, _portable);
            this.MyTabControl1.SelectedTab = this.DoneTab;
            this.StatusLabel.Visible = false;
            if (_portable)
            {
                this.ModeLabel2.Text = "Application Mode: Portable";
            }
            else
            {
                this.ModeLabel2.Text = "Application Mode: Desktop";
            }
            this.AppVersionLabel2.Text = "Application Version: " + _appversion;
            switch (_currentversion)
            {
                case main.versiontype.Free:
                    this.TypeLabel2.Text = "License Type: File sync Free";
                    break;
                case main.versiontype.Trial:
                    this.TypeLabel2.Text = "License Type: File sync Trial - " + Conversions.ToString(Check.trialTime(_portable)) + " days left";
                    break;
                case main.versiontype.Standard:
                    this.TypeLabel2.Text = "License Type: File sync";
                    break;
                case main.versiontype.Professional:
                    this.TypeLabel2.Text = "License Type: File sync pro";
                    break;
                case main.versiontype.Realtime:
                    this.TypeLabel2.Text = "License Type: File sync real-time";
                    break;
                case main.versiontype.Backup:
                    this.TypeLabel2.Text = "License Type: File sync backup";
                    break;
            }
        }

        /// <summary>
        /// Reads DataIn as pairs of hex digits and XORs each byte with a character of CodeKey,
        /// building the result one character at a time. For example, pair "41" is 65, and with key
        /// character 'B' (66) the output is Chr(65 ^ 66), which is Chr(3).
        /// </summary>
        private string XORDecryption(string CodeKey, string DataIn)
        {
            string result = "";
            // Number of pairs is the length halved, rounded with Math.Round's default
            // round-half-to-even. So 40 characters give 20 pairs, 5 give 2 and 7 give 4; the last
            // pair for 7 is a single digit.
            long pairCount = (long)Math.Round(Strings.Len(DataIn) / 2d);
            for (long index = 1L; index <= pairCount; index++)
            {
                // Pair n starts at character 2n - 1, so pairs are read from positions 1, 3, 5 and
                // onward. Val with the "&H" prefix reads them as hexadecimal, and an empty string
                // gives 0.
                int dataValue = (int)Math.Round(Conversion.Val("&H" + Strings.Mid(DataIn, (int)(2L * index - 1L), 2)));
                // The key character is chosen by index mod key length plus 1, so the first pair
                // uses the key's second character. With a key of length 4, pairs 1 to 5 use key
                // characters 2, 3, 4, 1, 2.
                int keyValue = Strings.Asc(Strings.Mid(CodeKey, (int)(index % Strings.Len(CodeKey) + 1L), 1));
                // Each step concatenates one decoded character, so the output has one character
                // per pair read.
                result = result + Conversions.ToString(Strings.Chr(dataValue ^ keyValue));
            }
            return result;
        }

        /// <summary>
        /// Checks the key the same way as the Next buttons, then opens the activation page in the
        /// browser with the key and the Hardware ID box value as query parameters. The user then
        /// pastes the returned code into ActivationTextBox for NextButton2_Click.
        /// </summary>
        private void GoButton_Click(object sender, EventArgs e)
        {
            // Normalises the key box in place so the URL carries the same text that
            // NextButton2_Click will later check against the decoded code.
            this.KeyTextBox2.Text = Conversions.ToString(formatcode(this.KeyTextBox2.Text));
            if (!Check.checkkey(this.KeyTextBox2.Text, _portable))
            {
                Interaction.MsgBox("Your product key is invalid", MsgBoxStyle.Exclamation, "Invalid Key");
                return;
            }
            int currentLevel = 0;
            switch (_currentversion)
            {
                case main.versiontype.Free:
                    currentLevel = 1;
                    break;
                case main.versiontype.Trial:
                    currentLevel = 0;
                    break;
                case main.versiontype.Standard:
                    currentLevel = 2;
                    break;
                case main.versiontype.Professional:
                    currentLevel = 3;
                    break;
                case main.versiontype.Realtime:
                    currentLevel = 4;
                    break;
                case main.versiontype.Backup:
                    currentLevel = 5;
                    break;
            }
            int keyLevel = 0;
            switch (Check.getversion(this.KeyTextBox2.Text, _portable))
            {
                case main.versiontype.Free:
                    keyLevel = 1;
                    break;
                case main.versiontype.Trial:
                    keyLevel = 0;
                    break;
                case main.versiontype.Standard:
                    keyLevel = 2;
                    break;
                case main.versiontype.Professional:
                    keyLevel = 3;
                    break;
                case main.versiontype.Realtime:
                    keyLevel = 4;
                    break;
                case main.versiontype.Backup:
                    keyLevel = 5;
                    break;
            }
            // Refuses to open the page for keys that are not a higher license, using the same
            // ranking as the other two handlers.
            if (currentLevel >= keyLevel)
            {
                Interaction.MsgBox("The higher version of SyncBack4all has already been activated on this computer. This key cannot be used to upgrade.", MsgBoxStyle.Information, "Invalid Key");
                return;
            }
            // Page address is the ServerURL setting plus activate.php.
            string activateUrl = My.MySettingsProperty.Settings.ServerURL + "activate.php";
            try
            {
                // The key and ID values are added to the query string as they are.
                Process.Start(activateUrl + "?key=" + this.KeyTextBox2.Text + "&id=" + this.HardwareTextBox.Text);
            }
            catch (Exception)
            {
                // If the shell cannot open a browser, the message gives the base page address
                // without the query parameters, so the user has to type the key and ID in by hand.
                Interaction.MsgBox("Error launching web browser, please go to " + activateUrl, MsgBoxStyle.Exclamation, "Error launching browser");
            }
        }
    }
}
