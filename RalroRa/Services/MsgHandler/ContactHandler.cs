/*
 * Turns a contact-call event into a ContactMessage shown in a new PopupCallIn. Both its buttons
 * close the pop-up. View then brings back the main window, while Reject first hangs up the call by
 * its type and id.
 */
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    //来电弹屏
    class ContactHandler : PopupMessageHandler
    {
        #region 响应弹窗按钮事件方法
        private void OnClickView(ContactMessage msg)
        {
            PopupService.Close();
            PopupService.RestoreMainWindow();
        }

        private void OnClickReject(ContactMessage msg)
        {
            AgentService.Hangup(msg.CallType, msg.CallId);
            PopupService.Close();
        }
        #endregion

        #region 弹窗显示
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            ContactMessage result = new ContactMessage();
            result.ReadFrom(msg);
            // ExtStatusHandler finds the pop-up of a call through these two pairs.
            result.Message = string.Format("CallId={0};curtele={1};", result.CallId, result.PhoneNo);
            result.ViewCommand = new Command<ContactMessage>(OnClickView, result);
            result.RejectCommand = new Command<ContactMessage>(OnClickReject, result);
            return result;
        }

        protected override System.Windows.Controls.Control PopupControl
        {
            get
            {
                // A new control on every read, so pop-ups share none. False picks the contact-call
                // behaviour over the group one.
                return new PopupCallIn(false);
            }
        }
        #endregion
    }
}
