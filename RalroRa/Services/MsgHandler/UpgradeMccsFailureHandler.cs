/*
 * Reports a failed service upgrade as a warning. The text is looked up in errcodes using the
 * errcode element of the event data, and an empty key is used when that element is absent.
 */
using System.Windows;
using System.Windows.Controls;
using Hex.Common;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    class UpgradeMccsFailureHandler : PopupMessageHandler
    {
        protected override BaseMessage ParseMessage(MessageEvent msg)
        {
            return new InfoMessage( Application.Current.FindResource("strRemd55").ToString(),
                                    errcodes.GetStringByKey(XmlExtend.GetSingleNodeText(msg.EventData, "errcode", "")),
                                    MessageBoxImage.Warning)
            {
                VisibleCanHidden = Visibility.Collapsed
            };
        }
    }
}
