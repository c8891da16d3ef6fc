using System;
using System.Drawing;
using System.Windows.Forms;

namespace sync
{
    /// <summary>
    /// Shows the program's name, version and the edition of this copy.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = "About " + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 130);
            Icon = My.Resources.Resources.logo;
            // By value, as the upgrade screen names them: 0 is both Free and Lite, 5 both Backup and Commercial.
            string edition = new[] { "Free", "Trial", "Standard", "Professional", "Real-time", "Backup" }[My.MySettingsProperty.Settings.version];
            Controls.Add(new PictureBox { Image = My.Resources.Resources.logo.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
            Controls.Add(new Label
            {
                Text = Application.ProductName + "\r\nVersion " + typeof(AboutForm).Assembly.GetName().Version + "\r\nEdition: " + edition,
                Location = new Point(56, 12),
                Size = new Size(250, 60),
            });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(232, 94) };
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
