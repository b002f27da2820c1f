using RalroRa.Model;
using RalroRa.Services.MsgHandler;

namespace RalroRa.Services
{
    /// <summary>
    /// 消息分发: passes each server event to the handler registered under its name.
    /// </summary>
    public interface IMsgEventService
    {
        void AddHandler(string msgId, MessageHandler handler);

        MessageHandler GetHandler(string msgId);

        void ProcessMessage(MessageEvent msg);
    }
}
