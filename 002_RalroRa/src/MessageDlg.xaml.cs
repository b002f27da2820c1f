using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace RalroRa
{
    /// <summary>
    /// Message box in the application's look: an icon, the message and the buttons asked for.
    /// OK and Yes close it with DialogResult true, No and Cancel with false.
    /// </summary>
    public partial class MessageDlg : Window
    {
        public MessageDlg(MessageBoxImage icon, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            InitializeComponent();

            System.Drawing.Icon sysIcon = null;
            switch (icon)
            {
                case MessageBoxImage.Error:
                    sysIcon = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxImage.Question:
                    sysIcon = System.Drawing.SystemIcons.Question;
                    break;
                case MessageBoxImage.Warning:
                    sysIcon = System.Drawing.SystemIcons.Warning;
                    break;
                case MessageBoxImage.Information:
                    sysIcon = System.Drawing.SystemIcons.Information;
                    break;
            }
            if (sysIcon != null)
                imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            else
                imgIcon.Visibility = Visibility.Collapsed;

            switch (buttons)
            {
                case MessageBoxButton.OKCancel:
                    btnCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    btnOK.Visibility = Visibility.Collapsed;
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnOK.Visibility = Visibility.Collapsed;
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    break;
            }
        }

        public string Message
        {
            set { txtMessage.Text = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
