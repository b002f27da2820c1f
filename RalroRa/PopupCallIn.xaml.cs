using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalroRa.Model;
using RalroRa.Services;
using Hex.Common;

namespace RalroRa
{
    /// <summary>
    /// 来电弹屏, for ContactMessage and GroupAddMessage
    /// </summary>
    public partial class PopupCallIn : UserControl
    {
        /// <summary>
        /// Group calls (GroupAddHandler) address the call as its visitor leg, "vistor", as their
        /// Reject does; contact calls use the call type from the event.
        /// </summary>
        private readonly bool m_IsGroup;

        public PopupCallIn(bool isGroup)
        {
            InitializeComponent();
            m_IsGroup = isGroup;
            if (string.IsNullOrEmpty(App.User.EnMusic) || (App.User.EnMusic.Equals("true")))
            {
                // popping message box should play sound as possible.
                LoggingService.Debug(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav");
                MediaPlayer mediaPlayer = new MediaPlayer();
                mediaPlayer.Open(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Music\\shake.wav", UriKind.Absolute));
                mediaPlayer.Play();
            }
        }

        /// <summary>
        /// 关闭弹出窗口
        /// </summary>
        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            App.GetService<IPopupService>().Close();
        }

        /// <summary>
        /// 接听: the page answers the call, then the pop-up closes.
        /// </summary>
        private void btnAnswer_Click(object sender, RoutedEventArgs e)
        {
            App.GetService<IPopupService>().AnswerCall();
            App.GetService<IPopupService>().Close();
        }

        /// <summary>
        /// 转接: reads the agent list afresh and opens TransferDlg beside the pop-up once all of it
        /// has arrived.
        /// </summary>
        private void ButtonTransfer_Click(object sender, RoutedEventArgs e)
        {
            ContactMessage msg = (ContactMessage)DataContext;
            string callType = m_IsGroup ? "vistor" : msg.CallType;
            string callId = msg.CallId;
            string phoneNo = msg.PhoneNo;
            string name = msg.Name;

            // Left of the pop-up, in the units of Window.Left and Top.
            Point pos = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(PointToScreen(new Point(0, 0)));
            double x = pos.X - ActualWidth;
            double y = pos.Y;

            App.AccountListMsg = new AccountListMessage();
            App.GetService<IAgentService>().ReadTransrate();

            // AgentService asks for each next page on ReadTransrateDone through the UI thread, so
            // the wait runs on its own thread.
            new Thread(() =>
            {
                while (!App.AccountListMsg.ReadAccountListFinish)
                {
                    Thread.Sleep(10);
                }
                Dispatcher.BeginInvoke(new Action(() => new TransferDlg(x, y, callType, callId, phoneNo, name).Show()));
            }) { IsBackground = true }.Start();
        }
    }
}
