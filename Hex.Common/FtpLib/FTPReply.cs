/*
 * Holds a numeric reply code and its text; ToString joins them with one space, so code 220 with
 * message "Ready" gives "220 Ready".
 */
using System.Net.Sockets;

namespace Hex.Common.FtpLib
{
    public class FTPReply
    {
        private int code;
        private string message;

        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public override string ToString()
        {
            return string.Format("{0} {1}", Code, Message);
        }
    }
}
