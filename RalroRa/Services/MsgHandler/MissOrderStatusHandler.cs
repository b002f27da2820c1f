/*
 * Builds the missed-order status popup: the title is strRemd38 filled with missnum, and the body
 * is missinfo with each '|' turned into a line break. Parsing sets App.CallBackFlag to "8" and
 * collapses VisibleCanHidden.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //补呼订单状态
    class MissOrderStatusHandler : UniquePopupMessageHandler
    {
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            string remindmsg = XmlExtend.GetSingleNodeText(msg.EventData, "missinfo", "").Replace("|", "\n");

            InfoMessage result =
                new InfoMessage(string.Format(Application.Current.FindResource("strRemd38").ToString(), XmlExtend.GetSingleNodeText(msg.EventData, "missnum", "")), remindmsg, MessageBoxImage.Asterisk);
            App.CallBackFlag = "8";
            result.VisibleCanHidden = Visibility.Collapsed;
            return result;
        }
    }
}
