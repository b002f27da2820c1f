using System;

namespace Hex.Common.FtpLib
{
    /// <summary>
    /// Exception raised by FTP* classes
    /// </summary>
    public class FTPException : Exception
    {
        /// <summary>
        /// Protected, so only subclasses can create an instance with no message.
        /// </summary>
        protected FTPException() : base() {
        }
        /// <summary>
        /// Create a FTPException from a message
        /// </summary>
        public FTPException(string Message) : base(Message) {
        }
        public FTPException(string Message, Exception innerException) : base(Message, innerException) {
        }
    }
    /// <summary>
    /// Exception raised by FTPCommand
    /// </summary>
    public class FTPCommandException : FTPException
    {
        /// <summary>
        /// Stays 0 unless the instance was built from an FTPReply.
        /// </summary>
        private int errorCode;

        public int ErrorCode
        {
            get { return errorCode; }
        }
        /// <summary>
        /// Create a FTPCommandException from a message
        /// </summary>
        public FTPCommandException(string Message)
            : base(Message)
        {
        }
        public FTPCommandException(string Message, Exception innerException)
            : base(Message, innerException)
        {
        }
        /// <summary>
        /// reply must not be null. Its Message becomes the exception message and its Code becomes
        /// ErrorCode.
        /// </summary>
        public FTPCommandException(FTPReply reply)
            : base(reply.Message)
        {
            errorCode = reply.Code;
        }
    }
    /// <summary>
    /// Exception raised in case of SSL failure
    /// </summary>
    public class FTPSslException : FTPException
    {
        public FTPSslException(string Message) : base(Message) {
        }
        public FTPSslException(string Message, Exception innerException) : base(Message, innerException) {
        }
    }
}
