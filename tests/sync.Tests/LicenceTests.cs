/*
 * Exercises the licence checks in main. The first test expects Free from Version with either first
 * argument, and still Free after regkey stores a key built from UID's pw and a fixed key; the key
 * file beside the test assembly is then deleted. The second test calls Upgrade on its own STA
 * thread while two Windows Forms timers drive the upgrade screen. One timer clicks through
 * activation and enters a key, and the other closes every other form and records its title. The
 * test expects Free back and an Invalid Key message.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Register;
using Xunit;

namespace sync.Tests
{
    [Collection("Windows Forms")]
    public class LicenceTests
    {
        [Fact]
        public void AFreshMachineIsFreeAndAStoredKeyDoesNotChangeIt()
        {
            Assert.Equal(main.versiontype.Free, main.Version(false, "4.0.0.0"));
            Assert.Equal(main.versiontype.Free, main.Version(true, "4.0.0.0"));

            string keyfile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "license.key");
            try
            {
                regkey.writekey(new UID().pw + "ABCDE-FGHIJ-KLMNO-PQRST", true);
                Assert.Equal(main.versiontype.Free, main.Version(true, "4.0.0.0"));
            }
            finally
            {
                File.Delete(keyfile);
            }
        }

        [Fact]
        public void UpgradeAfterATriedOnlineActivationStillReturnsFree()
        {
            // Starts at a value other than Free, so the assert below shows that Upgrade itself
            // returned Free.
            main.versiontype result = main.versiontype.Backup;
            List<string> messages = new List<string>();
            Thread ui = new Thread(() =>
            {
                int step = 0;
                System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer { Interval = 200 };
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
                driver.Tick += (s, e) =>
                {
                    // Until the upgrade screen is open a tick does nothing and step stays
                    // unchanged; after that, each tick takes one step.
                    Form upgrade = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "UpgradeForm");
                    if (upgrade == null)
                        return;
                    switch (step++)
                    {
                        case 0:
                            Click(upgrade, "ButtonActivate");
                            break;
                        case 1:
                            Click(upgrade, "ButtonNext1");
                            break;
                        case 2:
                            upgrade.Controls.Find("KeyTextBox", true)[0].Text = "abcde-fghij-klmno-pqrst";
                            // The closer starts just before the second Next so that it can close
                            // the box that click is expected to raise and record that box's text.
                            closer.Start();
                            Click(upgrade, "ButtonNext2");
                            break;
                        default:
                            driver.Stop();
                            Click(upgrade, "ButtonCancel2");
                            break;
                    }
                };
                closer.Tick += (s, e) =>
                {
                    // ToList copies the forms first, since closing one changes OpenForms while it
                    // is being walked.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Name != "UpgradeForm").ToList())
                    {
                        messages.Add(box.Text);
                        box.Close();
                    }
                };
                driver.Start();
                result = main.Upgrade(main.versiontype.Free, true, "4.0.0.0", true, "No more than 3 tasks\r\n\r\n");
                driver.Stop();
                closer.Stop();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Upgrade blocks this thread until its screen closes; the join gives up after 60
            // seconds.
            Assert.True(ui.Join(60000), "the upgrade screen did not close");

            Assert.Equal(main.versiontype.Free, result);
            Assert.Contains("Invalid Key", messages);
        }

        private static void Click(Form form, string name)
        {
            ((Button)form.Controls.Find(name, true)[0]).PerformClick();
        }
    }
}
