using System.Windows;

namespace RalroRa
{
    /// <summary>
    /// Asks what closing the main window does: minimise to the tray ("Min") or exit ("Exit").
    /// MainWindow reads the answer from App.User once the dialog is closed.
    /// </summary>
    public partial class CloseDlg : Window
    {
        public CloseDlg()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            App.User.Close_Mode = rbExit.IsChecked == true ? "Exit" : "Min";
            // An empty Close_Remember makes MainWindow ask again next time.
            App.User.Close_Remember = checkRemember.IsChecked == true ? "Y" : "";
            App.User.Close_ClickOK = "Y";
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
