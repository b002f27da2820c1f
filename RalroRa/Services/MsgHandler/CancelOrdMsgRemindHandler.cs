/*
 * Stops the flickering popup icon when an order reminder is cancelled, clearing App.isFlickerIcon
 * first so the flag and the icon agree.
 */
using RalroRa.Model;


namespace RalroRa.Services.MsgHandler
{
    //订单信息提醒，取消呼叫、订单超时、CDG等，右下角提示信息修改为IDLE
    class CancelOrdMsgRemindHandler : MessageHandler
    {
        public override void HandleMsg(Model.MessageEvent msg)
        {

            App.isFlickerIcon = false;
            App.GetService<IPopupService>().StopFlickerIcon();
        }
    }
}
