using System;
using System.IO;
using Microsoft.Win32;

namespace Register
{
    /// <summary>
    /// Stores the activated key (hardware id followed by the product key): in the current user's
    /// registry for an installed copy, in license.key beside the program for a portable one.
    /// </summary>
    public sealed class regkey
    {
        private const string subkey = "Software\\sync";
        private const string valuename = "LicenseKey";

        private static string keyfile()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.key");
        }

        public static void writekey(string key, bool portable)
        {
            if (portable)
            {
                File.WriteAllText(keyfile(), key);
            }
            else
            {
                RegistryKey reg = Registry.CurrentUser.CreateSubKey(subkey);
                reg.SetValue(valuename, key);
                reg.Close();
            }
        }

        /// <summary>
        /// Null when no key was stored.
        /// </summary>
        public static string readkey(bool portable)
        {
            if (portable)
            {
                return File.Exists(keyfile()) ? File.ReadAllText(keyfile()) : null;
            }
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(subkey, false);
            if (reg == null)
                return null;
            string key = reg.GetValue(valuename) as string;
            reg.Close();
            return key;
        }
    }
}
