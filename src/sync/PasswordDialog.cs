/*
 * Builds a two-box password prompt in code; one shared TextChanged handler re-checks both boxes
 * after every edit, and the caller reads Password once the dialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// Asks for a password twice; OK is enabled only when both entries match and are not empty.
    /// </summary>
    public class PasswordDialog : Form
    {
        private readonly TextBox _first = new TextBox { PasswordChar = '*', Location = new Point(120, 12), Width = 170 };
        private readonly TextBox _second = new TextBox { PasswordChar = '*', Location = new Point(120, 40), Width = 170 };
        /// <summary>
        /// Starts disabled because both boxes are empty at first.
        /// </summary>
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 74), Enabled = false };
        private readonly Button _cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 74) };

        public PasswordDialog()
        {
            Text = "Zip Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(305, 110);
            Controls.Add(new Label { Text = "Password:", Location = new Point(12, 15), AutoSize = true });
            Controls.Add(new Label { Text = "Confirm password:", Location = new Point(12, 43), AutoSize = true });
            Controls.AddRange(new Control[] { _first, _second, _ok, _cancel });
            AcceptButton = _ok;
            CancelButton = _cancel;
            // Attached to both boxes so an edit in either one re-tests the match: typing abc and
            // then ab keeps OK off until the second box also reads abc.
            EventHandler changed = (s, e) => _ok.Enabled = _first.Text != "" && _first.Text == _second.Text;
            _first.TextChanged += changed;
            _second.TextChanged += changed;
        }

        public string Password
        {
            // Only the first box is returned; whenever OK can be clicked it equals the second.
            get { return _first.Text; }
        }
    }
}
