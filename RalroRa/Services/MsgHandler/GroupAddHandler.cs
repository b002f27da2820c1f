/*
 * Shows an incoming group call in a PopupCallIn control, with view and reject commands bound to
 * the parsed GroupAddMessage. View closes the popup and brings back the main window. Reject hangs
 * up the "vistor" leg of that call id, then closes the popup.
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //处理信息弹屏
    class GroupAddHandler : PopupMessageHandler
    {
        #region 响应弹窗按钮事件方法
        private void OnClickView(GroupAddMessage msg)
        {
            PopupService.Close();
            PopupService.RestoreMainWindow();
        }

        private void OnClickReject(GroupAddMessage msg)
        {
            AgentService.Hangup("vistor", msg.CallId);
            PopupService.Close();
        }
        #endregion

        #region 弹窗显示
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            GroupAddMessage result = new GroupAddMessage();
            result.ReadFrom(msg);
            result.ViewCommand = new Command<GroupAddMessage>(OnClickView, result);
            // The third argument is a predicate that returns false for every message.
            result.RejectCommand = new Command<GroupAddMessage>(OnClickReject, result, msgObj => false);
            return result;
        }

        protected override System.Windows.Controls.Control PopupControl
        {
            get
            {
                return new PopupCallIn(true);
            }
        }
        #endregion
    }
}
