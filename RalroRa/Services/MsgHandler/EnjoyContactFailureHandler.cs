/*
 * Shows a share-failure warning whose body is the strRemd22 format filled with the text errcodes
 * maps the event's errcode to. It uses the exclamation icon and collapses VisibleCanHidden for
 * this popup.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //分享失败
    class EnjoyContactFailureHandler : PopupMessageHandler
    {
        //提示分享失败内容
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            InfoMessage result = new InfoMessage(Application.Current.FindResource("strShareFailed").ToString(),
                                                 string.Format(Application.Current.FindResource("strRemd22").ToString() , errcodes.GetStringByKey(XmlExtend.GetSingleNodeText(msg.EventData, "errcode", ""))),
                                                 MessageBoxImage.Exclamation)
            {
                VisibleCanHidden = Visibility.Collapsed
            };
            return result;
        }
    }
}
