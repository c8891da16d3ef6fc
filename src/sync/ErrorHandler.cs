using System;
using System.IO;

namespace sync
{
    public class ErrorHandler
    {
        /// <summary>
        /// Appends the error, with where it happened, to error.log in the program's data folder.
        /// A failure to write the log is swallowed: the caller is already handling an error.
        /// </summary>
        public static void HandleError(Exception ex, string where)
        {
            try
            {
                FileInfo log = GlobalMethods.GetFileInfo("error.log");
                if (!log.Directory.Exists)
                    log.Directory.Create();
                File.AppendAllText(log.FullName, DateTime.Now.ToString("u") + " " + where + "\r\n" + ex.ToString() + "\r\n\r\n");
            }
            catch (Exception)
            {
            }
        }
    }
}
