namespace RalroRa.Lib.TaskbarNotify
{
    /// <summary>
    /// 托盘图标: the tray icon of the H.NotifyIcon.Wpf package under the name MainWindow.xaml uses.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
    }
}
