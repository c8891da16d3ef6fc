// Plain stand-in for a device-notice watcher (Windows' WM_DEVICECHANGE notices about volumes).
// It decodes the messages that the form hands to WndProc: a volume's arrival or removal, named
// by its drive ("E:\"), and a query to remove the drive that was hooked with EnableQueryRemove,
// which a handler may refuse. Nothing sends such notices where Windows doesn't run.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SimpleDetector
{
    public class DriveDetectorEventArgs : EventArgs
    {
        public string Drive = "";
        public bool Cancel;
        public bool HookQueryRemove;
    }

    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    public class DriveDetector
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 2;
        private const int DBT_DEVTYP_HANDLE = 6;
        private const int BROADCAST_QUERY_DENY = 0x424D5144;

        private string _hooked;

        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;
        public event DriveDetectorEventHandler QueryRemove;

        public DriveDetector(Control control)
        {
        }

        public bool IsQueryHooked
        {
            get { return _hooked != null; }
        }

        /// <summary>
        /// Asks to be told before the drive of the path is removed.
        /// </summary>
        public bool EnableQueryRemove(string fileOnDrive)
        {
            if (string.IsNullOrEmpty(fileOnDrive) || fileOnDrive.IndexOf(':') != 1)
                return false;
            _hooked = fileOnDrive.Substring(0, 2) + "\\";
            return true;
        }

        public void DisableQueryRemove()
        {
            _hooked = null;
        }

        public void WndProc(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero)
                return;
            int type = Marshal.ReadInt32(m.LParam, 4);
            switch (m.WParam.ToInt32())
            {
                case DBT_DEVICEARRIVAL:
                    if (type == DBT_DEVTYP_VOLUME)
                    {
                        DriveDetectorEventArgs e = new DriveDetectorEventArgs();
                        e.Drive = DriveOf(Marshal.ReadInt32(m.LParam, 12));
                        DeviceArrived?.Invoke(this, e);
                        if (e.HookQueryRemove)
                            EnableQueryRemove(e.Drive);
                    }
                    break;
                case DBT_DEVICEQUERYREMOVE:
                    if (type == DBT_DEVTYP_HANDLE && _hooked != null)
                    {
                        DriveDetectorEventArgs e = new DriveDetectorEventArgs();
                        e.Drive = _hooked;
                        QueryRemove?.Invoke(this, e);
                        if (e.Cancel)
                            m.Result = (IntPtr)BROADCAST_QUERY_DENY;
                        else
                            _hooked = null;
                    }
                    break;
                case DBT_DEVICEREMOVECOMPLETE:
                    if (type == DBT_DEVTYP_VOLUME)
                    {
                        DriveDetectorEventArgs e = new DriveDetectorEventArgs();
                        e.Drive = DriveOf(Marshal.ReadInt32(m.LParam, 12));
                        if (e.Drive == _hooked)
                            _hooked = null;
                        DeviceRemoved?.Invoke(this, e);
                    }
                    break;
            }
        }

        // The lowest bit set in the unit mask: bit 0 is A, bit 4 is E.
        private static string DriveOf(int unitmask)
        {
            for (int i = 0; i < 26; i++)
            {
                if ((unitmask & (1 << i)) != 0)
                    return (char)('A' + i) + ":\\";
            }
            return "";
        }
    }
}
