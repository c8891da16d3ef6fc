/*
 * Exception that carries a connection error category: Host, LoginDetails, Timeout, or Unknown when
 * none is given. Message is overridden to return the stored text, so callers can read both the
 * text and Type from one catch.
 */
using System;

namespace sync
{
    public class ConnectionException : Exception
    {
        public enum errortype
        {
            Unknown,
            Host,
            LoginDetails,
            Timeout
        }

        private string _message;
        private ConnectionException.errortype _type;

        public ConnectionException()
        {
            _message = "";
            _type = ConnectionException.errortype.Unknown;
        }

        public ConnectionException(string msg)
        {
            _message = msg;
            _type = ConnectionException.errortype.Unknown;
        }

        public ConnectionException(string msg, ConnectionException.errortype errortype)
        {
            _message = msg;
            _type = errortype;
        }

        public override string Message
        {
            get { return _message; }
        }

        public ConnectionException.errortype Type
        {
            get { return _type; }
        }
    }
}
