using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Register
{
    /// <summary>
    /// The hardware id of this computer, shown on the upgrade screen and sent with an activation:
    /// 20 hex digits of a hash of the machine name, processor count and network adapter addresses.
    /// </summary>
    public class UID
    {
        public string pw;

        public UID()
        {
            string addresses = "";
            try
            {
                addresses = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .OrderBy(a => a));
            }
            catch (Exception)
            {
            }
            string machine = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + addresses;
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(machine));
                pw = BitConverter.ToString(hash).Replace("-", "").Substring(0, 20);
            }
        }
    }
}
