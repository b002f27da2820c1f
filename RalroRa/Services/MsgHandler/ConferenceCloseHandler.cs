/*
 * Withdraws the conference invitation when the conference closes. Queued ConferenceUpdate messages
 * are flagged as handled, and a ConferenceUpdate popup currently on screen is closed. It follows
 * the same pattern as ClearDoneHandler, keyed on the conference event id instead.
 */
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    //会议关闭  
    class ConferenceCloseHandler : MessageHandler
    {
        //关闭会议提示框对象，若正在显示则关闭
        public override void HandleMsg(Model.MessageEvent msg)
        {
            IPopupService popupServiec = App.GetService<IPopupService>();
            foreach (BaseMessage item in popupServiec.StackMessages)
            {
                if (item.MessageId == RecvEvents.ConferenceUpdate)
                {
                    item.Handled = true;
                }
            }

            BaseMessage curMessage = popupServiec.CurrentMessage;
            if (curMessage != null && curMessage.MessageId == RecvEvents.ConferenceUpdate)
            {
                popupServiec.Close();
            }
        }
    }
}
