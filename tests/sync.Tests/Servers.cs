using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace sync.Tests
{
    /// <summary>
    /// Starts a server of the tests with a script in servers/, beside the test assembly.
    /// </summary>
    public static class Servers
    {
        public static void Start(string script, string arguments)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "servers", script);
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + path + "\" " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, script + " failed: " + errors);
            }
        }

        /// <summary>
        /// Ends the server whose process id is in the file.
        /// </summary>
        public static void Stop(string pidfile)
        {
            if (File.Exists(pidfile))
            {
                Process.Start("kill", File.ReadAllText(pidfile).Trim()).WaitForExit();
                File.Delete(pidfile);
            }
        }
    }
}
