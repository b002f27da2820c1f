/*
 * Shows a transfer-failed warning whose body is the strRemd24 format filled with the text errcodes
 * gives for the event's errcode. VisibleCanHidden is collapsed.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
   class TransferFailedHandler : PopupMessageHandler
    {


        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            return new InfoMessage(Application.Current.FindResource("strTransferFailedRemd").ToString(),
                                   string.Format(Application.Current.FindResource("strRemd24").ToString(),errcodes.GetStringByKey(XmlExtend.GetSingleNodeText(msg.EventData, "errcode", ""))),
                                   MessageBoxImage.Exclamation)
            {
                VisibleCanHidden = Visibility.Collapsed
            };
        }
    }
}
