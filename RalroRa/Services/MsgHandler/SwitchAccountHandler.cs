using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //坐席状态切换成功
    class SwitchAccountHandler : MessageHandler
    {
        private static bool m_FirstChanged = false;

        public override void HandleMsg(Model.MessageEvent msg)
        {
            string accountStatus = XmlExtend.GetSingleNodeText(msg.EventData, "status", SeatStatus.Online);
            if (!string.IsNullOrEmpty(accountStatus))
            {
                AgentService.SetSeatStatus(accountStatus);
                ChangeStatusIcon(accountStatus);
                App.GetService<IPopupService>().ChangeTipStaus();
            }
        }

        /// <summary>
        /// 切换托盘状态图标
        /// </summary>
        public static void ChangeStatusIcon(string status)
        {
            App.GetService<IPopupService>().SwitchStatusIcon(AccountVaryHandler.GetStatusIcon(status));
        }

        /// <summary>
        /// Sets the icon after login. MainWindow calls this on every operator or dial-rule update,
        /// so only the first call changes it; later status changes come through the events.
        /// </summary>
        public static void First_ChangeStatusIcon(string status)
        {
            if (m_FirstChanged)
            {
                return;
            }
            m_FirstChanged = true;
            ChangeStatusIcon(status);
        }
    }
}
