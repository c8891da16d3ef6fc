/*
 * Exception that carries its own message and, optionally, the name of the file involved. FileName
 * is an empty string when no file was passed, never null from the constructors.
 */
using System;

namespace sync
{
    public class FileLockedException : Exception
    {
        private string _message;
        private string _file;

        public FileLockedException()
        {
            _message = "";
            _file = "";
        }

        public FileLockedException(string msg)
        {
            _message = msg;
            _file = "";
        }

        public FileLockedException(string msg, string filename)
        {
            _message = msg;
            _file = filename;
        }

        public override string Message
        {
            get { return _message; }
        }

        public string FileName
        {
            get { return _file; }
        }
    }
}
