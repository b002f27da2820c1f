/*
 * Ends group-call pop-ups. Queued ones are marked Handled so they are skipped, and one on screen
 * is closed.
 */
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    //群组来电结束
    class GroupDelHandler : MessageHandler
    {
        //关闭群组来电弹屏
        public override void HandleMsg(Model.MessageEvent msg)
        {
            IPopupService popupServiec = App.GetService<IPopupService>();
            foreach (BaseMessage item in popupServiec.StackMessages)
            {
                if (item.MessageId == RecvEvents.GroupAdd)
                {
                    item.Handled = true;
                }
            }
            // The shown pop-up is closed only when it is a group call. Any other pop-up stays
            // open.
            BaseMessage curMessage = popupServiec.CurrentMessage;
            if (curMessage != null && curMessage.MessageId == RecvEvents.GroupAdd)
            {
                popupServiec.Close();
            }
        }
    }
}
