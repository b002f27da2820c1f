/*
 * Reusable popup handler set up at construction with a title, an icon and a function that turns
 * the event into body text. The string constructor wraps its fixed message in a function that
 * ignores the event, so both public constructors feed the same ParseMessage.
 */
using System;
using RalroRa.Model;
using System.Windows;

namespace RalroRa.Services.MsgHandler
{
    class GeneralHandler : PopupMessageHandler
    {
        private string m_Title;
        private Func<MessageEvent, string> m_MessageFunc;
        private MessageBoxImage m_MessageBoxImage;
        public GeneralHandler(string title, string message, MessageBoxImage messageBoxImage = MessageBoxImage.Asterisk) :this(title, msg => message, messageBoxImage)
        {
            
        }

        public GeneralHandler(string title, Func<MessageEvent, string> messageFunc, MessageBoxImage messageBoxImage = MessageBoxImage.Asterisk)
        {
            m_Title = title;
            m_MessageFunc = messageFunc;
            m_MessageBoxImage = messageBoxImage;
        }

        /// <summary>
        /// Leaves all fields unset, so m_MessageFunc is null. A subclass built this way needs its
        /// own ParseMessage.
        /// </summary>
        protected GeneralHandler()
        {
            
        }

        protected override BaseMessage ParseMessage(MessageEvent msg)
        {
           return new InfoMessage(m_Title,
                                  m_MessageFunc(msg),
                                  this.m_MessageBoxImage);
        }

        
    }
}
