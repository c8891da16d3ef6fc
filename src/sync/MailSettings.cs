using System;

namespace sync
{
    /// <summary>
    /// Outgoing mail server and recipient for task notifications, edited by EmailForm and kept in
    /// Config. The timeout is in seconds.
    /// </summary>
    [Serializable]
    public class MailSettings : ICloneable
    {
        public string address = "";
        public string server = "";
        public int port = 25;
        public int timeout = 100;
        public bool requireAuthentication = false;
        public string username = "";
        public string password = "";
        public bool ssl = false;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
