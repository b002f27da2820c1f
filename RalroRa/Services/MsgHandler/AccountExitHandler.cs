/*
 * Handles the account exit event with an empty HandleMsg, so the event has no effect.
 */
namespace RalroRa.Services.MsgHandler
{
    //用户退出
    class AccountExitHandler : MessageHandler
    {
        public override void HandleMsg(Model.MessageEvent msg)
        {

        }
    }
}
