/*
 * Edits the SMTP settings used to send mail, and can send a test message with them. Callers load a
 * MailSettings into the controls with initialise, show the form, and read the edited values back
 * with getSettings. OK and Test both run checkSettings first. OK closes with DialogResult.OK only
 * when the settings pass. Test sends one message through SmtpClient and reports success or failure
 * in a message box. The property setters for the buttons and the authentication checkbox attach
 * the click and change handlers when InitializeComponent assigns the controls, so handler wiring
 * depends on those assignments.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// Fixed-size modal dialog, centred on its parent. Enter maps to OK_Button and Escape maps to
    /// Cancel_Button through AcceptButton and CancelButton.
    /// </summary>
    [DesignerGenerated()]
    public class EmailForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// After construction the controls hold their designer defaults: empty text, port 25,
        /// timeout 60 and both checkboxes clear. Callers load real values afterwards through
        /// initialise.
        /// </summary>
        [DebuggerNonUserCode()]
        public EmailForm()
        {
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose sits in finally so the form is still torn down even if disposing the
            // component container throws.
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

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            OK_Button = new System.Windows.Forms.Button();
            Cancel_Button = new System.Windows.Forms.Button();
            GroupBox1 = new System.Windows.Forms.GroupBox();
            Label7 = new System.Windows.Forms.Label();
            Email = new System.Windows.Forms.TextBox();
            SecureConnection = new System.Windows.Forms.CheckBox();
            Password = new System.Windows.Forms.TextBox();
            Username = new System.Windows.Forms.TextBox();
            Label1 = new System.Windows.Forms.Label();
            Label6 = new System.Windows.Forms.Label();
            Authentication = new System.Windows.Forms.CheckBox();
            Timeout = new System.Windows.Forms.NumericUpDown();
            Label5 = new System.Windows.Forms.Label();
            Label4 = new System.Windows.Forms.Label();
            Port = new System.Windows.Forms.NumericUpDown();
            Server = new System.Windows.Forms.TextBox();
            Label3 = new System.Windows.Forms.Label();
            TestButton = new System.Windows.Forms.Button();
            RecipientEmail = new System.Windows.Forms.TextBox();
            Label2 = new System.Windows.Forms.Label();
            GroupBox2 = new System.Windows.Forms.GroupBox();
            TableLayoutPanel1.SuspendLayout();
            GroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)Timeout).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Port).BeginInit();
            GroupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // TableLayoutPanel1
            // 
            TableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            TableLayoutPanel1.ColumnCount = 2;
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
            TableLayoutPanel1.Controls.Add(OK_Button, 0, 0);
            TableLayoutPanel1.Controls.Add(Cancel_Button, 1, 0);
            TableLayoutPanel1.Location = new System.Drawing.Point(239, 384);
            TableLayoutPanel1.Name = "TableLayoutPanel1";
            TableLayoutPanel1.RowCount = 1;
            TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
            TableLayoutPanel1.Size = new System.Drawing.Size(146, 29);
            TableLayoutPanel1.TabIndex = 0;
            // 
            // OK_Button
            // 
            OK_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
            OK_Button.Location = new System.Drawing.Point(3, 3);
            OK_Button.Name = "OK_Button";
            OK_Button.Size = new System.Drawing.Size(67, 23);
            OK_Button.TabIndex = 11;
            OK_Button.Text = "OK";
            // 
            // Cancel_Button
            // 
            Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.None;
            Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Cancel_Button.Location = new System.Drawing.Point(76, 3);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new System.Drawing.Size(67, 23);
            Cancel_Button.TabIndex = 12;
            Cancel_Button.Text = "Cancel";
            // 
            // GroupBox1
            // 
            GroupBox1.Controls.Add(Label7);
            GroupBox1.Controls.Add(Email);
            GroupBox1.Controls.Add(SecureConnection);
            GroupBox1.Controls.Add(Password);
            GroupBox1.Controls.Add(Username);
            GroupBox1.Controls.Add(Label1);
            GroupBox1.Controls.Add(Label6);
            GroupBox1.Controls.Add(Authentication);
            GroupBox1.Controls.Add(Timeout);
            GroupBox1.Controls.Add(Label5);
            GroupBox1.Controls.Add(Label4);
            GroupBox1.Controls.Add(Port);
            GroupBox1.Controls.Add(Server);
            GroupBox1.Controls.Add(Label3);
            GroupBox1.Location = new System.Drawing.Point(12, 12);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new System.Drawing.Size(373, 263);
            GroupBox1.TabIndex = 3;
            GroupBox1.TabStop = false;
            GroupBox1.Text = "SMTP Options";
            // 
            // Label7
            // 
            Label7.AutoSize = true;
            Label7.Location = new System.Drawing.Point(14, 20);
            Label7.Name = "Label7";
            Label7.Size = new System.Drawing.Size(75, 13);
            Label7.TabIndex = 14;
            Label7.Text = "Email address:";
            // 
            // Email
            // 
            Email.Location = new System.Drawing.Point(94, 17);
            Email.Name = "Email";
            Email.Size = new System.Drawing.Size(260, 20);
            Email.TabIndex = 1;
            // 
            // SecureConnection
            // 
            SecureConnection.AutoSize = true;
            SecureConnection.Location = new System.Drawing.Point(17, 228);
            SecureConnection.Name = "SecureConnection";
            SecureConnection.Size = new System.Drawing.Size(247, 17);
            SecureConnection.TabIndex = 8;
            SecureConnection.Text = "This server requires a secure connection (SSL)";
            SecureConnection.UseVisualStyleBackColor = true;
            // 
            // Password
            // 
            Password.Location = new System.Drawing.Point(206, 186);
            Password.Name = "Password";
            Password.Size = new System.Drawing.Size(148, 20);
            Password.TabIndex = 7;
            Password.UseSystemPasswordChar = true;
            // 
            // Username
            // 
            Username.Location = new System.Drawing.Point(37, 186);
            Username.Name = "Username";
            Username.Size = new System.Drawing.Size(162, 20);
            Username.TabIndex = 6;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Location = new System.Drawing.Point(203, 170);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(53, 13);
            Label1.TabIndex = 8;
            Label1.Text = "Password";
            // 
            // Label6
            // 
            Label6.AutoSize = true;
            Label6.Location = new System.Drawing.Point(34, 170);
            Label6.Name = "Label6";
            Label6.Size = new System.Drawing.Size(55, 13);
            Label6.TabIndex = 7;
            Label6.Text = "Username";
            // 
            // Authentication
            // 
            Authentication.AutoSize = true;
            Authentication.Location = new System.Drawing.Point(17, 143);
            Authentication.Name = "Authentication";
            Authentication.Size = new System.Drawing.Size(182, 17);
            Authentication.TabIndex = 5;
            Authentication.Text = "My server requires authentication";
            Authentication.UseVisualStyleBackColor = true;
            // 
            // Timeout
            // 
            Timeout.Location = new System.Drawing.Point(94, 103);
            Timeout.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            Timeout.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            Timeout.Name = "Timeout";
            Timeout.Size = new System.Drawing.Size(70, 20);
            Timeout.TabIndex = 4;
            Timeout.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // Label5
            // 
            Label5.AutoSize = true;
            Label5.Location = new System.Drawing.Point(14, 105);
            Label5.Name = "Label5";
            Label5.Size = new System.Drawing.Size(68, 13);
            Label5.TabIndex = 4;
            Label5.Text = "Timeout, sec";
            // 
            // Label4
            // 
            Label4.AutoSize = true;
            Label4.Location = new System.Drawing.Point(300, 52);
            Label4.Name = "Label4";
            Label4.Size = new System.Drawing.Size(26, 13);
            Label4.TabIndex = 3;
            Label4.Text = "Port";
            // 
            // Port
            // 
            Port.Location = new System.Drawing.Point(303, 68);
            Port.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            Port.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            Port.Name = "Port";
            Port.Size = new System.Drawing.Size(51, 20);
            Port.TabIndex = 3;
            Port.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            // 
            // Server
            // 
            Server.Location = new System.Drawing.Point(17, 68);
            Server.Name = "Server";
            Server.Size = new System.Drawing.Size(280, 20);
            Server.TabIndex = 2;
            // 
            // Label3
            // 
            Label3.AutoSize = true;
            Label3.Location = new System.Drawing.Point(14, 52);
            Label3.Name = "Label3";
            Label3.Size = new System.Drawing.Size(71, 13);
            Label3.TabIndex = 0;
            Label3.Text = "SMTP Server";
            // 
            // TestButton
            // 
            TestButton.Location = new System.Drawing.Point(232, 53);
            TestButton.Name = "TestButton";
            TestButton.Size = new System.Drawing.Size(122, 23);
            TestButton.TabIndex = 10;
            TestButton.Text = "Test SMTP settings";
            TestButton.UseVisualStyleBackColor = true;
            // 
            // RecipientEmail
            // 
            RecipientEmail.Location = new System.Drawing.Point(100, 24);
            RecipientEmail.Name = "RecipientEmail";
            RecipientEmail.Size = new System.Drawing.Size(254, 20);
            RecipientEmail.TabIndex = 9;
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Location = new System.Drawing.Point(14, 27);
            Label2.Name = "Label2";
            Label2.Size = new System.Drawing.Size(80, 13);
            Label2.TabIndex = 5;
            Label2.Text = "Recipient Email";
            // 
            // GroupBox2
            // 
            GroupBox2.Controls.Add(TestButton);
            GroupBox2.Controls.Add(Label2);
            GroupBox2.Controls.Add(RecipientEmail);
            GroupBox2.Location = new System.Drawing.Point(12, 281);
            GroupBox2.Name = "GroupBox2";
            GroupBox2.Size = new System.Drawing.Size(373, 88);
            GroupBox2.TabIndex = 6;
            GroupBox2.TabStop = false;
            GroupBox2.Text = "Test Settings";
            // 
            // EmailForm
            // 
            AcceptButton = OK_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = Cancel_Button;
            ClientSize = new System.Drawing.Size(397, 425);
            Controls.Add(GroupBox2);
            Controls.Add(GroupBox1);
            Controls.Add(TableLayoutPanel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EmailForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "EmailForm";
            TableLayoutPanel1.ResumeLayout(false);
            GroupBox1.ResumeLayout(false);
            GroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)Timeout).EndInit();
            ((System.ComponentModel.ISupportInitialize)Port).EndInit();
            GroupBox2.ResumeLayout(false);
            GroupBox2.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Each control lives in a private field behind a property. Its Synchronized setter locks
        /// on the form instance while the field is replaced.
        /// </summary>
        private TableLayoutPanel _TableLayoutPanel1;

        internal virtual TableLayoutPanel TableLayoutPanel1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TableLayoutPanel1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _TableLayoutPanel1 = value;
            }
        }

        private Button _OK_Button;

        internal virtual Button OK_Button
        {
            [DebuggerNonUserCode()]
            get
            {
                return _OK_Button;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                // The handler leaves the old button before the new one is stored, so a reassigned
                // button never fires twice or keeps a stale subscription. Removal works because
                // delegates made from the same method on the same instance compare equal.
                EventHandler eventHandler = OK_Button_Click;
                if (_OK_Button != null)
                {
                    _OK_Button.Click -= eventHandler;
                }
                _OK_Button = value;
                if (_OK_Button != null)
                {
                    _OK_Button.Click += eventHandler;
                }
            }
        }

        private Button _Cancel_Button;

        internal virtual Button Cancel_Button
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Cancel_Button;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                // Same detach-then-attach pattern as OK_Button, here for the cancel handler.
                EventHandler eventHandler = Cancel_Button_Click;
                if (_Cancel_Button != null)
                {
                    _Cancel_Button.Click -= eventHandler;
                }
                _Cancel_Button = value;
                if (_Cancel_Button != null)
                {
                    _Cancel_Button.Click += eventHandler;
                }
            }
        }

        private GroupBox _GroupBox1;

        internal virtual GroupBox GroupBox1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _GroupBox1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _GroupBox1 = value;
            }
        }

        private Label _Label6;

        internal virtual Label Label6
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label6;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label6 = value;
            }
        }

        private CheckBox _Authentication;

        internal virtual CheckBox Authentication
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Authentication;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                // Wires CheckedChanged so toggling the checkbox keeps the credential fields'
                // Enabled state in step with it.
                EventHandler eventHandler = Authentication_CheckedChanged;
                if (_Authentication != null)
                {
                    _Authentication.CheckedChanged -= eventHandler;
                }
                _Authentication = value;
                if (_Authentication != null)
                {
                    _Authentication.CheckedChanged += eventHandler;
                }
            }
        }

        /// <summary>
        /// Designer range is 5 to 600 seconds with a default of 60. TestButton_Click turns this
        /// into milliseconds for SmtpClient.
        /// </summary>
        private NumericUpDown _Timeout;

        internal virtual NumericUpDown Timeout
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Timeout;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Timeout = value;
            }
        }

        private Label _Label5;

        internal virtual Label Label5
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label5;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label5 = value;
            }
        }

        private Label _Label4;

        internal virtual Label Label4
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label4;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label4 = value;
            }
        }

        /// <summary>
        /// Designer range is 1 to 999999 with a default of 25.
        /// </summary>
        private NumericUpDown _Port;

        internal virtual NumericUpDown Port
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Port;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Port = value;
            }
        }

        private TextBox _Server;

        internal virtual TextBox Server
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Server;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Server = value;
            }
        }

        private Label _Label3;

        internal virtual Label Label3
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label3;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label3 = value;
            }
        }

        private CheckBox _SecureConnection;

        internal virtual CheckBox SecureConnection
        {
            [DebuggerNonUserCode()]
            get
            {
                return _SecureConnection;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _SecureConnection = value;
            }
        }

        private TextBox _Password;

        internal virtual TextBox Password
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Password;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Password = value;
            }
        }

        private TextBox _Username;

        internal virtual TextBox Username
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Username;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Username = value;
            }
        }

        private Label _Label1;

        internal virtual Label Label1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label1 = value;
            }
        }

        private Button _TestButton;

        internal virtual Button TestButton
        {
            [DebuggerNonUserCode()]
            get
            {
                return _TestButton;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                // Same detach-then-attach pattern, binding TestButton_Click.
                EventHandler eventHandler = TestButton_Click;
                if (_TestButton != null)
                {
                    _TestButton.Click -= eventHandler;
                }
                _TestButton = value;
                if (_TestButton != null)
                {
                    _TestButton.Click += eventHandler;
                }
            }
        }

        private TextBox _RecipientEmail;

        internal virtual TextBox RecipientEmail
        {
            [DebuggerNonUserCode()]
            get
            {
                return _RecipientEmail;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _RecipientEmail = value;
            }
        }

        private Label _Label2;

        internal virtual Label Label2
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label2;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label2 = value;
            }
        }

        private GroupBox _GroupBox2;

        internal virtual GroupBox GroupBox2
        {
            [DebuggerNonUserCode()]
            get
            {
                return _GroupBox2;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _GroupBox2 = value;
            }
        }

        private Label _Label7;

        internal virtual Label Label7
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label7;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Label7 = value;
            }
        }

        private TextBox _Email;

        internal virtual TextBox Email
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Email;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                _Email = value;
            }
        }

        /// <summary>
        /// Expects a non-null settings object. Assigning Port.Value or Timeout.Value outside the
        /// control's Minimum and Maximum throws ArgumentOutOfRangeException, so a stored timeout of
        /// 2 fails here.
        /// </summary>
        public void initialise(MailSettings settings)
        {
            Email.Text = settings.address;
            Server.Text = settings.server;
            Port.Value = new decimal(settings.port);
            Timeout.Value = new decimal(settings.timeout);
            Authentication.Checked = settings.requireAuthentication;
            Username.Text = settings.username;
            Password.Text = settings.password;
            SecureConnection.Checked = settings.ssl;
            // Enabled is set directly because assigning Checked raises CheckedChanged only when
            // the value changes. Loading false into an already clear box would otherwise leave the
            // handler unrun.
            Username.Enabled = settings.requireAuthentication;
            Password.Enabled = settings.requireAuthentication;
        }

        /// <summary>
        /// Returns a new object on each call. Username and password are copied even when
        /// authentication is unchecked. Convert.ToInt32 rounds any fractional decimal, though the
        /// controls here use whole numbers.
        /// </summary>
        public MailSettings getSettings()
        {
            MailSettings result = new MailSettings();
            result.address = Email.Text;
            result.server = Server.Text;
            result.port = Convert.ToInt32(Port.Value);
            result.timeout = Convert.ToInt32(Timeout.Value);
            result.requireAuthentication = Authentication.Checked;
            result.username = Username.Text;
            result.password = Password.Text;
            result.ssl = SecureConnection.Checked;
            return result;
        }

        /// <summary>
        /// Checks fields in a fixed order: email present, email parseable, server present, then
        /// username only when authentication is on. The first failure shows a warning, moves focus
        /// to that field and returns false. The password may be empty, and a whitespace-only server
        /// passes.
        /// </summary>
        private bool checkSettings()
        {
            // CompareString with textCompare false is an ordinal comparison, and it treats a null
            // string as equal to "".
            if (Operators.CompareString(Email.Text, "", false) == 0)
            {
                MessageBox.Show("Please enter an email address", "Invalid Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Email.Focus();
                return false;
            }

            try
            {
                // Only the constructor matters here. Any FormatException or other failure, for
                // example for "user@", is reported as an invalid address.
                MailAddress test = new MailAddress(Email.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please enter a valid email address", "Invalid Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Email.Focus();
                return false;
            }

            if (Operators.CompareString(Server.Text, "", false) == 0)
            {
                MessageBox.Show("Please enter a server address", "Invalid Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Server.Focus();
                return false;
            }

            // The username is required only when authentication is checked. Otherwise whatever it
            // holds is ignored here.
            if (Authentication.Checked == true)
            {
                if (Operators.CompareString(Username.Text, "", false) == 0)
                {
                    MessageBox.Show("Please enter a username", "Invalid Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Username.Focus();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The dialog stays open on invalid input, so a ShowDialog caller only ever sees OK with
        /// settings that passed checkSettings.
        /// </summary>
        private void OK_Button_Click(object sender, EventArgs e)
        {
            if (checkSettings() == true)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Sets the Cancel result explicitly, the same value the designer gave the button, then
        /// closes.
        /// </summary>
        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Walks the InnerException chain outermost first and writes each message on its own line.
        /// An SmtpException wrapping an IOException gives two lines. A null argument gives "".
        /// </summary>
        private string buildExceptionMessage(Exception exception)
        {
            string result = "";
            var ex = exception;
            while (ex is object)
            {
                result = result + ex.Message + "\r\n";
                ex = ex.InnerException;
            }

            return result;
        }

        /// <summary>
        /// Runs the same validation as OK, then checks the recipient, which only this path needs.
        /// </summary>
        private void TestButton_Click(object sender, EventArgs e)
        {
            if (checkSettings() == false)
            {
                return;
            }

            if (Operators.CompareString(RecipientEmail.Text, "", false) == 0)
            {
                MessageBox.Show("Please enter a recipient email address", "Invalid Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                RecipientEmail.Focus();
                return;
            }

            try
            {
                // Parsed only to validate the address. mail.To.Add parses the same text again
                // below.
                MailAddress test = new MailAddress(RecipientEmail.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please enter a valid recipient email address", "Invalid Settings", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                RecipientEmail.Focus();
                return;
            }

            MailMessage mail = new MailMessage();
            mail.Subject = "Test Mail from GalbeTix V9.0";
            mail.Body = "This is a Mail from GalbeTix v9.0.\r\nIf you can see this, then your email-test was successfully.\r\nhttp://www.backup-tool.example";
            mail.To.Add(RecipientEmail.Text);
            mail.From = new MailAddress(Email.Text);
            // Send is synchronous on the UI thread, so the form is unresponsive until the server
            // replies or the timeout expires.
            var client = new System.Net.Mail.SmtpClient(Server.Text, Convert.ToInt32(Port.Value));
            // Seconds to milliseconds: the default 60 becomes 60000. The 600 maximum gives 600000,
            // well inside Int32.
            client.Timeout = Convert.ToInt32(Timeout.Value * 1000m);
            if (Authentication.Checked == true)
            {
                // Credentials are set only when authentication is checked. Otherwise the client
                // keeps its own default credentials.
                client.Credentials = new NetworkCredential(Username.Text, Password.Text);
            }

            client.EnableSsl = SecureConnection.Checked;
            try
            {
                client.Send(mail);
            }
            catch (SmtpException ex2)
            {
                string message;
                // GeneralFailure is mapped to a connection problem and moves focus to the server
                // field. MailboxUnavailable is mapped to a login problem and moves focus to the
                // username. Other status codes show only the exception chain.
                if (ex2.StatusCode == SmtpStatusCode.GeneralFailure)
                {
                    message = "There was an error connectin to the mail server.\r\nPlease check the server address and port.\r\n\r\n" + buildExceptionMessage(ex2);
                    MessageBox.Show(message);
                    Server.Focus();
                }
                else if (ex2.StatusCode == SmtpStatusCode.MailboxUnavailable)
                {
                    message = "There was an error accessing the mail box.\r\nPlease check your login details.\r\n\r\n" + buildExceptionMessage(ex2);
                    MessageBox.Show(message);
                    Username.Focus();
                }
                else
                {
                    message = buildExceptionMessage(ex2);
                    MessageBox.Show(message);
                }
                // Each failure path returns, so the success message below appears only when Send
                // completes without throwing.
                return;
            }
            catch (AuthenticationException ex3)
            {
                string message = "There was an authentication error.\r\nPlease check your SSL certificate settings.\r\n\r\n" + buildExceptionMessage(ex3);
                MessageBox.Show(message);
                return;
            }
            catch (Exception ex4)
            {
                string message = buildExceptionMessage(ex4);
                MessageBox.Show(message);
                return;
            }

            MessageBox.Show("Message sent successfully");
        }

        /// <summary>
        /// Keeps the credential fields editable only while authentication is required. initialise
        /// applies the same rule when it loads settings.
        /// </summary>
        private void Authentication_CheckedChanged(object sender, EventArgs e)
        {
            Username.Enabled = Authentication.Checked;
            Password.Enabled = Authentication.Checked;
        }
    }
}
