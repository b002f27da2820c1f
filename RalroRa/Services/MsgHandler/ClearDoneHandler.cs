/*
 * After a successful clear, removes any contact-info popup: queued ones in StackMessages are
 * flagged as handled and the one currently shown is closed. Popups of other kinds are left alone.
 */
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    //清除成功
    class ClearDoneHandler : MessageHandler
    {
        //清除成功后，关闭等待弹屏
        public override void HandleMsg(Model.MessageEvent msg)
        {
            IPopupService popupServiec = App.GetService<IPopupService>();
            foreach (BaseMessage item in popupServiec.StackMessages)
            {
                if (item.MessageId == RecvEvents.ContactInfo)
                {
                    item.Handled = true;
                }
            }
            BaseMessage curMessage = popupServiec.CurrentMessage;
            if (curMessage != null && curMessage.MessageId == RecvEvents.ContactInfo)
            {
                popupServiec.Close();
            }
        }
    }
}
