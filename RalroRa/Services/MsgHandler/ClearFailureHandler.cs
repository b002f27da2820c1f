/*
 * Shows a clear-failure warning whose body is the strRemd21 format filled with the text errcodes
 * maps the event's errcode to. It uses the exclamation icon and collapses VisibleCanHidden for
 * this popup.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //清除失败
    class ClearFailureHandler : PopupMessageHandler
    {
        //提示清除失败信息
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            InfoMessage result = new InfoMessage(Application.Current.FindResource("strClearFailed").ToString(),
                                                 string.Format(Application.Current.FindResource("strRemd21").ToString(), errcodes.GetStringByKey(XmlExtend.GetSingleNodeText(msg.EventData, "errcode", ""))),
                                                 MessageBoxImage.Exclamation)
            {
                VisibleCanHidden = Visibility.Collapsed
            };
            return result;
        }
    }
}
