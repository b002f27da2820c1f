using System;
using System.IO;
using System.Text;
using System.Windows;

namespace RalroRa
{
    /// <summary>
    /// 新版本说明
    /// </summary>
    public partial class CheckVerDlg : Window
    {
        /// <summary>
        /// Shows itself: UpdateHandler only constructs it, then sets App.IsOpenCheckVerDlg.
        /// </summary>
        public CheckVerDlg()
        {
            InitializeComponent();

            // version.txt is downloaded beside version.xml by MainWindow.UpdateTextRight
            string file = AppDomain.CurrentDomain.BaseDirectory + @"Update\version.txt";
            if (File.Exists(file))
            {
                txtVersion.Text = File.ReadAllText(file, Encoding.Default);
            }
            this.Show();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            App.IsOpenCheckVerDlg = false;
        }
    }
}
