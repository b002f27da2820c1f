/*
 * Builds the conference invitation popup, whose body is the strRemd59 resource text followed
 * directly by the Room value from the event, with "" passed as the default. It uses the asterisk
 * icon and collapses VisibleCanHidden.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //会议邀请
    class ConferenceUpdateHandler : UniquePopupMessageHandler
    {
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            string room = XmlExtend.GetSingleNodeText(msg.EventData, "Room", "");
            InfoMessage result = new InfoMessage(Application.Current.FindResource("strRemd58").ToString(),
                                                 Application.Current.FindResource("strRemd59").ToString() + room,
                                                 MessageBoxImage.Asterisk)
            {
                VisibleCanHidden = System.Windows.Visibility.Collapsed
            };
            return result;
        }
    }
}
