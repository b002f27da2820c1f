/*
 * Builds the order timeout popup: ordernum fills the strOrderRemdnum format, followed by a blank
 * line and one line per item node. Parsing sets App.CallBackFlag to "8" and collapses
 * VisibleCanHidden.
 */
using System.Windows;
using System.Xml;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    class TimeoutOrderHandler : UniquePopupMessageHandler
    {
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {

            string ordernum = XmlExtend.GetSingleNodeText(msg.EventData, "ordernum", "");
            XmlNodeList itemList = msg.EventData.SelectNodes("item");
            string subject = "";
            foreach (XmlNode node in itemList)
            {
                // Each item adds its rext, a tab, its content and a newline. Example: items a/1
                // and b/2 give "a\t1\nb\t2\n", and no items leave the subject empty.
                subject = subject + XmlExtend.GetAttribute(node, "rext", "") + "\t" + XmlExtend.GetAttribute(node, "content", "") + "\n";
            }

            InfoMessage resultbefore =
               new InfoMessage(Application.Current.FindResource("strOrderAlarmRemd").ToString(), string.Format(Application.Current.FindResource("strOrderRemdnum").ToString(), ordernum) + "\n\n" + subject,
                               MessageBoxImage.Asterisk);
            resultbefore.VisibleCanHidden = Visibility.Collapsed;
            App.CallBackFlag = "8";

            return resultbefore;
        }
    }
}
