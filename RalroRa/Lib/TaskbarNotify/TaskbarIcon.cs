using System.Windows.Media;

namespace RalroRa.Lib.TaskbarNotify
{
    /// <summary>
    /// 托盘图标: the tray icon of the H.NotifyIcon.Wpf package under the name MainWindow.xaml uses.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        /// <summary>
        /// The package makes an icon only from .ico data, so each image (the PNGs in resources/) is
        /// handed on as the package's GeneratedIconSource, which draws it. A disposed icon takes none.
        /// </summary>
        public new ImageSource IconSource
        {
            set
            {
                if (IsDisposed)
                {
                    return;
                }
                base.IconSource = value == null ? null : new H.NotifyIcon.GeneratedIconSource { BackgroundSource = value };
            }
        }
    }
}
