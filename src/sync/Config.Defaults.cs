/*
 * Gives a new Config its starting values, which MainForm uses when no saved settings can be read
 * back; the reconnect and log values are copied from GlobalMethods.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace sync
{
    public partial class Config
    {
        public Config()
        {
            _recenttasks = new List<string>();
            _mailSettings = new MailSettings();
            _lastwindowstate = FormWindowState.Normal;
            _maxtasks = 1;
            _domissedtasks = true;
            _maxreconnects = GlobalMethods.MaxReconnects;
            _reconnectwait = GlobalMethods.ReconnectWait;
            _logsize = GlobalMethods.LogSize;
            _priority = ProcessPriorityClass.Normal;
        }
    }
}
