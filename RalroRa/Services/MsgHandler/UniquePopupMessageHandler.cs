using System.Windows;
using System.Windows.Controls;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //同类弹屏只保留一个
    class UniquePopupMessageHandler : PopupMessageHandler
    {
        /// <summary>
        /// Serves UsbMiss: the USB key text, by safeflag as at login, with the USB warning icon.
        /// </summary>
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            string strError = XmlExtend.GetSingleNodeText(msg.EventData, "safeflag", "").Equals("0") ? (string)Application.Current.FindResource("strRemd27") : (string)Application.Current.FindResource("strRemd26");
            InfoMessage result = new InfoMessage(Application.Current.FindResource("strAppName").ToString(),
                                                 strError,
                                                 MessageBoxImage.Error);
            return result;
        }

        /// <summary>
        /// Queued pop-ups of the same event are marked handled and the one on screen is closed, so
        /// the new one replaces them.
        /// </summary>
        protected override void OnPopup(Control popup, BaseMessage msgObj)
        {
            IPopupService popupServiec = this.PopupService;
            foreach (BaseMessage item in popupServiec.StackMessages)
            {
                if (item.MessageId == msgObj.MessageId)
                {
                    item.Handled = true;
                }
            }

            BaseMessage curMessage = popupServiec.CurrentMessage;
            if (curMessage != null && curMessage.MessageId == msgObj.MessageId)
            {
                popupServiec.Close();
            }

            base.OnPopup(popup, msgObj);
        }
    }
}
