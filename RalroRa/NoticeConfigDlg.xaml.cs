using System.Windows;
using System.Windows.Controls;

namespace RalroRa
{
    /// <summary>
    /// Turns each kind of tray notice on or off for the current user. Each check box holds its
    /// event name in Tag and saves its setting as soon as it is clicked.
    /// </summary>
    public partial class NoticeConfigDlg : Window
    {
        public NoticeConfigDlg()
        {
            InitializeComponent();
            foreach (CheckBox box in panelNotices.Children)
            {
                box.IsChecked = App.Config.ReadNoticeEnabledSetting((string)box.Tag);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            App.Config.SetNoticeSetting((string)box.Tag, box.IsChecked == true);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
