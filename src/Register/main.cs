using Microsoft.VisualBasic.CompilerServices;

namespace Register
{
    /// <summary>
    /// The licensed edition of this copy. Free and Lite are the unregistered edition (0, the value
    /// the panels test for); Commercial is the Backup edition.
    /// </summary>
    [StandardModule]
    public sealed class main
    {
        public enum versiontype
        {
            Free = 0,
            Lite = 0,
            Trial = 1,
            Standard = 2,
            Professional = 3,
            Realtime = 4,
            Backup = 5,
            Commercial = 5
        }

        /// <summary>
        /// The edition of the key stored for this computer (see regkey), or Trial while trial days
        /// remain, or Free.
        /// </summary>
        public static versiontype Version(bool portable, string appversion)
        {
            UID uid = new UID();
            string stored = regkey.readkey(portable);
            if (stored != null && stored.StartsWith(uid.pw))
            {
                string key = stored.Substring(uid.pw.Length);
                if (Check.checkkey(key, portable))
                    return Check.getversion(key, portable);
            }
            if (Check.trialTime(portable) > 0)
                return versiontype.Trial;
            return versiontype.Free;
        }

        /// <summary>
        /// Shows the upgrade screen, with message as the nag text when nag is set, and returns the
        /// edition as it stands once the screen is closed.
        /// </summary>
        public static versiontype Upgrade(versiontype current, bool portable, string appversion, bool nag, string message)
        {
            using (UpgradeForm form = new UpgradeForm(new UID(), current, portable, appversion, nag, message))
            {
                form.ShowDialog();
            }
            return Version(portable, appversion);
        }
    }
}
