/*
 * Message popup that plays an alert sound when it is created. When App.IsAlarmEnv is set, it also
 * starts a background thread that replays the sound, and it clears the flag at once so only this
 * popup repeats. A mouse-up on the control and the OK button close the popup only for missed-call,
 * order-status-change and timeout-order messages, and unloading stops the replay thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalroRa.Services;
using System.Windows.Media;
using RalroRa.Model;
using System.Threading;
using Hex.Common;

namespace RalroRa
{
    /// <summary>
    /// 消息提示
    /// </summary>
    public partial class PopupMessageBox : UserControl
    {
        /// <summary>
        /// Assigned only when an alarm replay starts; otherwise it stays null until unload.
        /// </summary>
        Thread thread1;
        public PopupMessageBox()
        {
            InitializeComponent();
            if (App.User.EnMusic == null || App.User.EnMusic.Equals("") || App.User.EnMusic.Equals("true"))
            {
                // popping message box should play sound as possible.
                MediaPlayer mediaPlayer = new MediaPlayer();
                mediaPlayer.Open(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav", UriKind.Absolute));
                mediaPlayer.Play();
            }

            if (App.IsAlarmEnv)
            {
                thread1 = new Thread(playshake);
                // As a background thread it does not keep the process alive once the foreground
                // threads end.
                thread1.IsBackground = true;
                thread1.Start();
                App.IsAlarmEnv = false;
            }
            // With handledEventsToo set to false, mouse-ups that child controls have already
            // marked handled do not reach HandleClick.
            AddHandler(System.Windows.UIElement.MouseUpEvent, new System.Windows.Input.MouseButtonEventHandler(HandleClick), false);
        }

        /// <summary>
        /// Every click restores the main window, but the popup stays open for messages other than
        /// the three listed ids.
        /// </summary>
        private void HandleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            App.GetService<IPopupService>().RestoreMainWindow();
            var po = App.GetService<IPopupService>();
            var msg = po.CurrentMessage;
            if (msg != null && msg.MessageId == RecvEvents.MissCallStatus)   //未接来电
            {
                po.Close();
            }
            if (msg != null && msg.MessageId == RecvEvents.OrderStatusChange) //工单状态变化消息
            {
                po.Close();
            }
            if (msg != null && msg.MessageId == RecvEvents.TimeoutOrder) //超时工单消息
            {
                po.Close();
            }
        }
        private void playshake()
        {
            MediaPlayer mediaPlayer = new MediaPlayer();
            mediaPlayer.Open(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav", UriKind.Absolute));
            // Stop rewinds before each Play, so the sound restarts about every 2 seconds, five
            // times, roughly 10 seconds in all.
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(2 * 1000);
                mediaPlayer.Stop();
                mediaPlayer.Play();
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var po = App.GetService<IPopupService>();
            var msg = po.CurrentMessage;
            if (msg != null && msg.MessageId == RecvEvents.MissCallStatus)   //未接来电
            {
                po.Close();
            }
            if (msg != null && msg.MessageId == RecvEvents.OrderStatusChange) //工单状态变化消息
            {
                po.Close();
            }
            if (msg != null && msg.MessageId == RecvEvents.TimeoutOrder) //超时工单消息
            {
                po.Close();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When no alarm thread was started, thread1 is null; the empty catch absorbs that
                // exception as well as any from Abort.
                thread1.Abort();
            }
            catch
            { 
                
            }
        }
    }
}
