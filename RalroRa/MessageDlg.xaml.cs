/*
 * Maps the requested MessageBoxImage to a system icon drawn as a WPF image and shows the text set
 * through Message. OK ends the dialog by setting DialogResult to true.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace RalroRa
{
    /// <summary>
    /// Message box in the application's look: an icon, the message and OK, which closes it with
    /// DialogResult true. Every caller asks for MessageBoxButton.OK.
    /// </summary>
    public partial class MessageDlg : Window
    {
        public MessageDlg(MessageBoxImage icon, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            InitializeComponent();

            System.Drawing.Icon sysIcon = null;
            // Hand and Stop share Error's value, and Exclamation shares Warning's, so they take
            // the same icons. None matches no case and leaves sysIcon null.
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
            // The icon handle becomes a bitmap of the whole icon. Without an icon the image is
            // collapsed, so it takes no space.
            if (sysIcon != null)
                imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(sysIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            else
                imgIcon.Visibility = Visibility.Collapsed;
        }

        public string Message
        {
            set { txtMessage.Text = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, which must have been opened with ShowDialog.
            DialogResult = true;
        }
    }
}
