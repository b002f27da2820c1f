/*
 * Carries one server event to subscribers. The event is fixed once the arguments are built.
 */
using System;

namespace RalroRa.Model
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(MessageEvent messageEvent)
        {
            MessageEvent = messageEvent;
        }

        public MessageEvent MessageEvent
        {
            get;
            private set;
        }
    }
}
