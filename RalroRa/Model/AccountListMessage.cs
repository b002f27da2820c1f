using System.Xml;

namespace RalroRa.Model
{
    /// <summary>
    /// The agent list as it is read page by page from the server.
    /// </summary>
    public class AccountListMessage
    {
        public AccountListMessage()
        {
            ValueList = new DataNodeList();
        }

        /// <summary>
        /// Set once the last page has been read.
        /// </summary>
        public bool ReadAccountListFinish { get; set; }

        /// <summary>
        /// The account nodes of the page read last.
        /// </summary>
        public XmlNodeList AccountMsg { get; set; }

        public DataNodeList ValueList { get; private set; }
    }
}
