using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace RalroRa
{
    /// <summary>
    /// Plays a call recording. AgentService opens it with flag 0 while the recording downloads,
    /// 1 once the wav file is ready (it then starts playing) and 2 when the download failed.
    /// </summary>
    public partial class MusicPlayerDlg : Window
    {
        private MediaPlayer mediaPlayer;

        public MusicPlayerDlg(int flag, string file)
        {
            InitializeComponent();
            txtFileName.Text = Path.GetFileName(file);
            switch (flag)
            {
                case 0:
                    txtDownloading.Visibility = Visibility.Visible;
                    break;
                case 1:
                    panelPlayer.Visibility = Visibility.Visible;
                    mediaPlayer = new MediaPlayer();
                    mediaPlayer.Open(new Uri(file, UriKind.Absolute));
                    mediaPlayer.Play();
                    break;
                default:
                    txtFailed.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Stop first so that a finished recording plays again from the start.
            mediaPlayer.Stop();
            mediaPlayer.Play();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            mediaPlayer.Stop();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// MainWindow closes this window before it opens the next one; the sound must stop with it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (mediaPlayer != null)
                mediaPlayer.Close();
        }
    }
}
