/*
 * Tab page that fills itself with one docked RestorePanel, sized and coloured in
 * InitializeComponent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace sync {
    public class RestorePage : MyTabPage {
        internal virtual RestorePanel AnalysePanel1 { get; set; }
        public RestorePage() {
            InitializeComponent();
        }

        public void InitializeComponent() {
            SuspendLayout();
            AnalysePanel1 = new RestorePanel();
            AnalysePanel1.BackColor = Color.FromArgb(185, 209, 240);
            AnalysePanel1.Dock = DockStyle.Fill;
            AnalysePanel1.ForeColor = Color.FromArgb(21, 66, 139);
            AnalysePanel1.Location = new Point(0, 0);
            AnalysePanel1.Margin = new Padding(0);
            AnalysePanel1.Name = "RestorePanel1";
            AnalysePanel1.Size = new Size(758, 383);
            AnalysePanel1.TabIndex = 0;
            Controls.Add(AnalysePanel1);
            Location = new Point(4, 23);
            Margin = new Padding(0);
            Name = "RestoreTabPage";
            Size = new Size(758, 383);
            Text = "RestoreTabPage";
            ResumeLayout();
        }
    }
}
