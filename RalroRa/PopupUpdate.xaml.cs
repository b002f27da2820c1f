/*
 * Popup that plays the alert sound when EnMusic is null, empty or "true", shows txtinfo only when
 * App.IsMccsNew is set, and closes through IPopupService from its close button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RalroRa.Model;
using RalroRa.Services;
using System.Windows.Media;
using Hex.Common;

namespace RalroRa
{
    /// <summary>
    /// 客户信息查看
    /// </summary>
    public partial class PopupUpdate : UserControl
    {
        /// <summary>
        /// 开发界面
        /// </summary>
        public PopupUpdate()
        {
            InitializeComponent();
            // Same rule as the other popups: any EnMusic value other than empty or "true" keeps it
            // silent.
            if (string.IsNullOrEmpty(App.User.EnMusic) || (App.User.EnMusic.Equals("true")))
            {
                // popping message box should play sound as possible.
                LoggingService.Debug(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav");
                MediaPlayer mediaPlayer = new MediaPlayer();
                mediaPlayer.Open(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav", UriKind.Absolute));
                mediaPlayer.Play();
            }

            // Otherwise txtinfo keeps whatever visibility its markup gives it.
            if (App.IsMccsNew)
            {
                txtinfo.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 关闭弹出窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            App.GetService<IPopupService>().Close();
        }

        private static Dictionary<string, ImageSource> m_Status = new Dictionary<string, ImageSource>();


    }
}
