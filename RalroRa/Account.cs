using System.Windows.Media;

namespace RalroRa
{
    /// <summary>
    /// One agent shown in TransferDlg's list.
    /// </summary>
    public class Account
    {
        public string AccountId { get; set; }

        public string AccountName { get; set; }

        public string AccountExt { get; set; }

        public string AccountStatus { get; set; }

        /// <summary>
        /// 状态图标
        /// </summary>
        public ImageSource StatusPng { get; set; }
    }
}
