using System.Windows;
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    //USB告警
    class UsbAlarmHandler : UniquePopupMessageHandler
    {
        /// <summary>
        /// Shows the event data's inner text as sent. The base class replaces any popup of the same
        /// event.
        /// </summary>
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            InfoMessage result = new InfoMessage(Application.Current.FindResource("strAppName").ToString(),
                                                 msg.EventData.InnerText,
                                                 MessageBoxImage.Error);
            return result;
        }
    }
}
