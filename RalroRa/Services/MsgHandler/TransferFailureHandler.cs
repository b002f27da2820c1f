/*
 * Shows a transfer-failure warning whose body is only the errcodes text for the event's errcode,
 * since the "{0}" format adds nothing around it. VisibleCanHidden is collapsed.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    class TransferFailureHandler : PopupMessageHandler
    {
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            return new InfoMessage(Application.Current.FindResource("strTransferFailed").ToString(),
                                   string.Format("{0}", errcodes.GetStringByKey(XmlExtend.GetSingleNodeText(msg.EventData, "errcode", ""))),
                                   MessageBoxImage.Exclamation)
            {
                VisibleCanHidden = Visibility.Collapsed
            };
        }
    }
}
