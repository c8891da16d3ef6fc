/*
 * Builds a one-box password prompt in code; its two buttons end ShowDialog with OK or Cancel, and
 * the caller takes the typed text from the public Password box.
 */
using System.Drawing;
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// Asks for the password of a backup archive; the caller reads Password.Text after OK.
    /// </summary>
    public class PasswordEnterDialog : Form
    {
        /// <summary>
        /// A public field so the caller can read Text after ShowDialog; it is created in the
        /// constructor.
        /// </summary>
        public TextBox Password;

        public PasswordEnterDialog()
        {
            Label label = new Label();
            label.Text = "The backup archive is protected. Enter its password:";
            label.Location = new Point(12, 12);
            label.AutoSize = true;
            Password = new TextBox();
            Password.Name = "Password";
            // Masks the entry with the system's own password character rather than a fixed one.
            Password.UseSystemPasswordChar = true;
            Password.Location = new Point(12, 36);
            Password.Width = 300;
            Button ok = new Button();
            ok.Name = "OK_Button";
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(156, 68);
            Button cancel = new Button();
            cancel.Name = "Cancel_Button";
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(237, 68);
            Controls.Add(label);
            Controls.Add(Password);
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter and Esc act as OK and Cancel, and each button's DialogResult closes the dialog
            // with that result.
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(324, 103);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Password";
        }
    }
}
