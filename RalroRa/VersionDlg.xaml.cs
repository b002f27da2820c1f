using System.Windows;

namespace RalroRa
{
    /// <summary>
    /// About box: the version labels, one a line, beside their values.
    /// </summary>
    public partial class VersionDlg : Window
    {
        public VersionDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The labels, separated by '\n'.
        /// </summary>
        public string Message
        {
            set { txtMessage.Text = value; }
        }

        /// <summary>
        /// The values, one a line in the order of the labels.
        /// </summary>
        public string Message2
        {
            set { txtMessage2.Text = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
