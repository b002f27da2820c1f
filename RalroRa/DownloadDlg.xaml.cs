/*
 * Keeps the dialog in step with App.downargs. The constructor shows the snapshot there and starts
 * the timer. Each tick redraws only when that reference has changed. A complete or cancelled
 * snapshot stops the timer, and so does closing the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Hex.Common;
using RalroRa.Model;

namespace RalroRa
{
    /// <summary>
    /// Shows the browser's current download. MainWindow replaces App.downargs with a new snapshot
    /// on every update, so the dialog reads it again twice a second until the file is complete
    /// or cancelled.
    /// </summary>
    public partial class DownloadDlg : Window
    {
        private DispatcherTimer timer = new DispatcherTimer();

        private DownloadItem item;

        public DownloadDlg()
        {
            InitializeComponent();
            ShowItem(App.downargs);
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The check is by reference. A new snapshot object always means fresh data, and the
            // same object is not drawn again.
            if (App.downargs != item)
                ShowItem(App.downargs);
        }

        private void ShowItem(DownloadItem download)
        {
            item = download;
            // Null means no download has begun yet. Storing it in item lets the first real
            // snapshot count as a change.
            if (item == null)
                return;
            txtFileName.Text = item.SuggestedFileName;
            ProgressDownload.Value = item.PercentComplete;
            txtTotalBytes.Text = string.Format("{0}/{1}", FileOperate.GetAutoSizeString(Convert.ToDouble(item.ReceivedBytes), 2), FileOperate.GetAutoSizeString(Convert.ToDouble(item.TotalBytes), 2));
            if (item.IsComplete)
            {
                // The bar shows full once the snapshot is complete, whatever PercentComplete held.
                ProgressDownload.Value = 100;
                txtComplete.Visibility = Visibility.Visible;
                // From here on App.downargs is no longer read, so a later download does not show
                // in this dialog.
                timer.Stop();
            }
            else if (item.IsCanceled)
            {
                txtCanceled.Visibility = Visibility.Visible;
                timer.Stop();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
        }
    }
}
