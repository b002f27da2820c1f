using System.Windows;

namespace RalroRa
{
    /// <summary>
    /// A small reminder shown without blocking the main window. The server's broadcast
    /// messages come without a title, which then leaves the title line out.
    /// </summary>
    public partial class WarmPromptDlg : Window
    {
        public WarmPromptDlg(string title, string message)
        {
            InitializeComponent();
            if (string.IsNullOrEmpty(title))
                txtTitle.Visibility = Visibility.Collapsed;
            else
                txtTitle.Text = title;
            txtMessage.Text = message;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
