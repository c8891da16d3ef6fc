namespace Register
{
    /// <summary>
    /// Product key checks. The key scheme is not part of this code, so no key is accepted here and
    /// no trial days are given: every copy stays the Free edition.
    /// </summary>
    public sealed class Check
    {
        public static bool checkkey(string key, bool portable)
        {
            return false;
        }

        public static main.versiontype getversion(string key, bool portable)
        {
            return main.versiontype.Free;
        }

        public static int trialTime(bool portable)
        {
            return 0;
        }
    }
}
