/*
 * Builds the alarm reminder popup from the event's info text, with a fixed title resource and an
 * asterisk icon.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //提醒
    class AlarmHandler : UniquePopupMessageHandler
    {
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
           InfoMessage result = new InfoMessage(string.Format(Application.Current.FindResource("strAlarmRemd").ToString()),
                                                             XmlExtend.GetSingleNodeText(msg.EventData, "info", ""),
                                                             MessageBoxImage.Asterisk);
            // Raises the application-wide alarm flag as a side effect of parsing, before the popup
            // is shown.
            App.IsAlarmEnv = true;
            // Collapses whatever is bound to VisibleCanHidden for this popup.
            result.VisibleCanHidden = Visibility.Collapsed;
            return result;
        }
    }
}
