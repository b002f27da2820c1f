/*
 * Builds an order status popup whose title and body resources are chosen by the event's status
 * text, with the rext remark inserted into the body. Each branch also sets App.CallBackFlag, and
 * status "8" additionally starts the popup service's icon flicker. The body is padded with a
 * newline before and two after in every branch, and VisibleCanHidden is always collapsed.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    class OrderStatusChangeHandler : UniquePopupMessageHandler
    {
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            string status = XmlExtend.GetSingleNodeText(msg.EventData, "status", "");
            string remark = XmlExtend.GetSingleNodeText(msg.EventData, "rext", "");
            // Status "4" uses the strRemd36 title and strRemd47 body and sets flag "2".
            if (status.Equals("4"))
            {
                InfoMessage resultbefore =
                    new InfoMessage(Application.Current.FindResource("strRemd36").ToString(), string.Format("\n{0}\n\n", string.Format(Application.Current.FindResource("strRemd47").ToString(), remark)), MessageBoxImage.Asterisk);
                resultbefore.VisibleCanHidden = Visibility.Collapsed;
                App.CallBackFlag = "2";

                return resultbefore;
            }
            else if (status.Equals("5"))
            {
                // Statuses "5" and "3" both set flag "3" but use different texts:
                // strRemd37/strRemd48 here and strRemd50/strRemd49 below.
                InfoMessage resultbefore =
                    new InfoMessage(Application.Current.FindResource("strRemd37").ToString(), string.Format("\n{0}\n\n", string.Format(Application.Current.FindResource("strRemd48").ToString(), remark)), MessageBoxImage.Asterisk);
                resultbefore.VisibleCanHidden = Visibility.Collapsed;
                App.CallBackFlag = "3";

                return resultbefore;
            }
            else if (status.Equals("3"))
            {
                InfoMessage resultbefore =
                    new InfoMessage(Application.Current.FindResource("strRemd50").ToString(), string.Format("\n{0}\n\n", string.Format(Application.Current.FindResource("strRemd49").ToString(), remark)), MessageBoxImage.Asterisk);
                resultbefore.VisibleCanHidden = Visibility.Collapsed;
                App.CallBackFlag = "3";
                return resultbefore;
            }
            else if (status.Equals("8"))
            {
                InfoMessage resultbefore =
                    new InfoMessage(Application.Current.FindResource("strRemd56").ToString(), string.Format("\n{0}\n\n", string.Format(Application.Current.FindResource("strRemd57").ToString(), remark)), MessageBoxImage.Asterisk);
                resultbefore.VisibleCanHidden = Visibility.Collapsed;
                App.CallBackFlag = "8";
                // Only this branch starts flickering; CancelOrdMsgRemindHandler stops it.
                App.GetService<IPopupService>().StartFlickerIcon();
                return resultbefore;
            }
            else
            {
                // Any other status, empty included, reuses the status "4" texts but sets flag "8".
                // Example: status "7" with remark "x" shows strRemd36 over strRemd47 filled with
                // "x".
                InfoMessage resultbefore =
                    new InfoMessage(Application.Current.FindResource("strRemd36").ToString(), string.Format("\n{0}\n\n", string.Format(Application.Current.FindResource("strRemd47").ToString(), remark)), MessageBoxImage.Asterisk);
                resultbefore.VisibleCanHidden = Visibility.Collapsed;
                App.CallBackFlag = "8";
                return resultbefore;
            }
        }
    }
}
