/*
 * Base for event handlers: a single HandleMsg entry point, plus an AgentService property resolved
 * from App on each access.
 */
namespace RalroRa.Services.MsgHandler
{
   public abstract class MessageHandler
    {
        public abstract void HandleMsg(Model.MessageEvent msg);

        protected IAgentService AgentService
        {
            get { return App.GetService<IAgentService>(); }
        }
    }
}
