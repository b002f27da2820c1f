using System.Windows;

namespace RalroRa.Utils
{
    /// <summary>
    /// Message boxes titled with the application's name.
    /// </summary>
    public static class MsgBoxService
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, Application.Current.FindResource("strAppName").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, Application.Current.FindResource("strAppName").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
