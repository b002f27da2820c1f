/*
 * Reacts to a seat status change by reading the new status from the event and recording it with
 * the agent service. It then swaps the popup service's status icon and tip text to match. Icons
 * come from a static cache keyed by status text and filled on first use, so every handler instance
 * shares the same five images.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //坐席状态改变
    class AccountVaryHandler : MessageHandler
    {
        /// <summary>
        /// Shared by all instances. It stays empty until the first GetStatusIcon call and is filled
        /// once, because LoadStatusIcons only runs while the count is zero.
        /// </summary>
        private static Dictionary<string, ImageSource> m_StatusIcons = new Dictionary<string, ImageSource>();

        public override void HandleMsg(Model.MessageEvent msg)
        {
            // SeatStatus.Online is passed as the default text for this lookup.
            string accountStatus = XmlExtend.GetSingleNodeText(msg.EventData, "status", SeatStatus.Online);
            if (!string.IsNullOrEmpty(accountStatus))
            {
                AgentService.SetSeatStatus(accountStatus);
                System.Windows.Media.ImageSource statusIcon = AccountVaryHandler.GetStatusIcon(accountStatus);
                App.GetService<IPopupService>().SwitchStatusIcon(statusIcon);
                App.GetService<IPopupService>().ChangeTipStaus();
            }
        }

        /// <summary>
        /// 获取状态图标
        /// </summary>
        public static ImageSource GetStatusIcon(string status)
        {
            if (m_StatusIcons.Count == 0)
            {
                LoadStatusIcons();
            }

            // A status outside the five loaded keys yields null, and that null is passed on to
            // SwitchStatusIcon unchanged.
            if (m_StatusIcons.ContainsKey(status))
            {
                return m_StatusIcons[status];
            }
            return null;
        }

        private static void LoadStatusIcons()
        {
            // Pack URIs load PNGs embedded as resources in the RalroRa assembly.
            m_StatusIcons[SeatStatus.Online] = new BitmapImage(new System.Uri("pack://application:,,,/RalroRa;component/resources/st_online.png", System.UriKind.RelativeOrAbsolute));
            m_StatusIcons[SeatStatus.Busy] = new BitmapImage(new System.Uri("pack://application:,,,/RalroRa;component/resources/st_busy.png", System.UriKind.RelativeOrAbsolute));
            m_StatusIcons[SeatStatus.No_Disturb] = new BitmapImage(new System.Uri("pack://application:,,,/RalroRa;component/resources/st_no_disturb.png", System.UriKind.RelativeOrAbsolute));
            m_StatusIcons[SeatStatus.Not_register] = new BitmapImage(new System.Uri("pack://application:,,,/RalroRa;component/resources/st_not_register.png", System.UriKind.RelativeOrAbsolute));
            m_StatusIcons[SeatStatus.Offline] = new BitmapImage(new System.Uri("pack://application:,,,/RalroRa;component/resources/st_offline.png", System.UriKind.RelativeOrAbsolute));
        }
    }
}
