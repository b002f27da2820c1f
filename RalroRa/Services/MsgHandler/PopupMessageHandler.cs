/*
 * Template for handlers that show a popup. HandleMsg filters the event, has the subclass
 * ParseMessage it into a BaseMessage, then shows PopupControl bound to that message. While the
 * main window is open, contact-info, share-status and transfer-failure events only bring it
 * forward. A per-event notice setting can suppress the popup entirely. Before showing, current and
 * queued TimeInfo popups are dismissed.
 */
using System.Windows;
using System.Windows.Controls;
using Hex.Common;
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
   public abstract class PopupMessageHandler:MessageHandler
    {

        protected abstract BaseMessage ParseMessage(Model.MessageEvent msg);
        public override void HandleMsg(Model.MessageEvent msg)
        {
            // Contains is a substring test on the event id. When this shortcut is taken, no
            // parsing happens.
            if (App.IsMainWindowOpen && msg.Id.Contains(RecvEvents.ContactInfo))
            {
                Application.Current.MainWindow.Activate();
                return;
            }
            if (App.IsMainWindowOpen && msg.Id.Contains(RecvEvents.ShareStatus))
            {
                Application.Current.MainWindow.Activate();
                return;
            }
            if (App.IsMainWindowOpen)
            {
                if (msg.Id.Contains(RecvEvents.TransferFailure) || msg.Id.Contains(RecvEvents.TransferFailed))
                {
                    Application.Current.MainWindow.Activate();
                    return;
                }
            }
            // Runs before ParseMessage, so a disabled event never reaches the subclass's parse or
            // its side effects.
            if (!App.Config.ReadNoticeEnabledSetting(msg.Id))
            {
                return;
            }
            BaseMessage msgObj = ParseMessage(msg);
            // A message flagged IsNeedHandle after parsing is dropped without a popup.
            if (msgObj.IsNeedHandle)
            {
                return;
            }
            // The id is stamped here, not by subclasses; the close logic in other handlers
            // compares against it.
            msgObj.MessageId = msg.Id;
            LoggingService.Debug(string.Format("msgObj.Message = {0}, msgObj.MessageId = {1}, msgObj.Title = {2}",
                                                msgObj.Message, msgObj.MessageId, msgObj.Title));

            // 自动关闭当前的PopupService 状态弹屏?

            IPopupService popupServiec = App.GetService<IPopupService>();

            BaseMessage curMessage = popupServiec.CurrentMessage;
            if (curMessage != null && curMessage.MessageId == (RecvEvents.TimeInfo))
            {
                popupServiec.Close();
            }

            foreach (BaseMessage item in popupServiec.StackMessages)
            {
                if (item.MessageId == RecvEvents.TimeInfo)
                {
                    item.Handled = true;
                }
            }


            // PopupControl is read after ParseMessage, so a subclass can build the control from
            // state its parse stored.
            Control popup = this.PopupControl;
            OnPopup(popup, msgObj);
        }

        protected IPopupService PopupService
        {
            get
            {
                return App.GetService<IPopupService>();
            }
        }

        protected virtual void OnPopup(Control popup, BaseMessage msgObj)
        {
            popup.DataContext = msgObj;
            this.PopupService.Show(popup);
        }

        protected virtual Control PopupControl
        {
            get
            {
                // A new control is created on each read.
                return new PopupMessageBox();
            }
        }
    }
}
