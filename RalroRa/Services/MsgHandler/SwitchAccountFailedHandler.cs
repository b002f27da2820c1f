/*
 * Handles a refused status change. The tray icon is set back from AgentService.SeatStatus, then
 * the event goes on to the base handler. ParseMessage builds the pop-up content the base handler
 * uses.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //坐席状态切换失败
    class SwitchAccountFailedHandler : PopupMessageHandler
    {
        /// <summary>
        /// The tray icon already shows the refused status: put back the one still in force.
        /// </summary>
        public override void HandleMsg(Model.MessageEvent msg)
        {
            SwitchAccountHandler.ChangeStatusIcon(AgentService.SeatStatus);
            base.HandleMsg(msg);
        }

        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            // The errcode element's text, empty when it is absent, is looked up in errcodes. The
            // result fills the strSwitchFailedRemd format, and both strings come from application
            // resources.
            InfoMessage result = new InfoMessage(Application.Current.FindResource("strSwitchFailed").ToString(),
                                                 string.Format(Application.Current.FindResource("strSwitchFailedRemd").ToString(), errcodes.GetStringByKey(XmlExtend.GetSingleNodeText(msg.EventData, "errcode", ""))),
                                                 MessageBoxImage.Exclamation)
            {
                VisibleCanHidden = Visibility.Collapsed
            };
            return result;
        }
    }
}
