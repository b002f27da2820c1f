/*
 * Routes incoming messages to handler objects chosen by each message's Id string. The constructor
 * fills a case-insensitive table that maps RecvEvents names to one handler instance each.
 * ProcessMessage looks up msg.Id through GetHandler and passes the whole message to that handler's
 * HandleMsg. Messages whose Id has no entry are logged as warnings and dropped, and exceptions
 * thrown by a handler are logged instead of reaching the caller. AddHandler overwrites any earlier
 * entry for the same Id.
 */
using RalroRa.Model;
using RalroRa.Services.MsgHandler;
using RalroRa.Utils;
using Hex.Common;
using System;
using System.Collections.Generic;

namespace RalroRa.Services
{
    class MsgEventService : IMsgEventService
    {
        /// <summary>
        /// Holds one handler instance per message Id, and every message with that Id shares it. The
        /// constructor fills it and AddHandler changes it.
        /// </summary>
        private Dictionary<string, MessageHandler> m_MessageHandlers;

        public MsgEventService()
        {
            // The table must exist before InitMessageHandler fills it. Keys compare without case
            // under the current culture, so an incoming Id of "alarm" finds the handler registered
            // for "Alarm".
            m_MessageHandlers = new Dictionary<string, MessageHandler>(StringComparer.CurrentCultureIgnoreCase);
            InitMessageHandler();
        }

        private void InitMessageHandler()
        {
            AddHandler(RecvEvents.WebLoginDone, new WebLoginDoneHandler());
            AddHandler(RecvEvents.Alarm, new AlarmHandler());
            AddHandler(RecvEvents.GroupAdd, new GroupAddHandler());
            AddHandler(RecvEvents.GroupDel, new GroupDelHandler());
            AddHandler(RecvEvents.UsbAlarm, new UsbAlarmHandler());
            AddHandler(RecvEvents.UsbMiss, new UniquePopupMessageHandler());
            AddHandler(RecvEvents.ContactInfo, new ContactHandler());
            AddHandler(RecvEvents.MissCallStatus, new CallMissHandler());
            AddHandler(RecvEvents.MissOrderStatus, new MissOrderStatusHandler());
            AddHandler(RecvEvents.TimeoutOrder, new TimeoutOrderHandler());
            AddHandler(RecvEvents.OrderStatusChange, new OrderStatusChangeHandler());
            AddHandler(RecvEvents.SwitchAccountDone, new SwitchAccountHandler());
            AddHandler(RecvEvents.SwitchAccountFailure, new SwitchAccountFailedHandler());
            AddHandler(RecvEvents.AccountExit, new AccountExitHandler());
            AddHandler(RecvEvents.TransferFailure, new TransferFailureHandler());
            AddHandler(RecvEvents.TransferFailed, new TransferFailedHandler());
            AddHandler(RecvEvents.ClearFailure, new ClearFailureHandler());
            AddHandler(RecvEvents.ShareStatus, new ShareStatusHandler());
            AddHandler(RecvEvents.EnjoyContactFailure, new EnjoyContactFailureHandler());
            // The title is read from the application resources once, at construction. The lambda
            // instead reads the "strRemd18" format each time a TimeInfo message arrives and fills
            // its {0} with the "time" node text, with "" passed as the default. Constructing the
            // service therefore needs System.Windows.Application.Current to be set and
            // "strTimeRemd" to be resolvable.
            AddHandler(RecvEvents.TimeInfo, new GeneralHandler(System.Windows.Application.Current.FindResource("strTimeRemd").ToString(), m => string.Format(System.Windows.Application.Current.FindResource("strRemd18").ToString(), XmlExtend.GetSingleNodeText(m.EventData, "time", "")), System.Windows.MessageBoxImage.Asterisk));
            AddHandler(RecvEvents.AccountVary, new AccountVaryHandler());
            AddHandler(RecvEvents.ExtStatus, new ExtStatusHandler());
            AddHandler(RecvEvents.TransmitOpenUSB, new TransmitOpenUSBHandler());
            AddHandler(RecvEvents.Updata, new UpdateHandler());
            AddHandler(RecvEvents.UpgradeMccs, new UpdateMccsHandler());
            AddHandler(RecvEvents.UpgradeMccsDone, new UpgradeMccsDoneHandler());
            AddHandler(RecvEvents.UpgradeMccsFailure, new UpgradeMccsFailureHandler());
            AddHandler(RecvEvents.WebsocketClose, new WebsocketCloseHandler());
            AddHandler(RecvEvents.GroupPopAdd, new GroupPopAddHandler());
            AddHandler(RecvEvents.GroupPopDel, new GroupPopDelHandler());
            AddHandler(RecvEvents.CancelOrdMsgRemind, new CancelOrdMsgRemindHandler());
            AddHandler(RecvEvents.ConferenceUpdate, new ConferenceUpdateHandler());
            AddHandler(RecvEvents.ConferenceClose, new ConferenceCloseHandler());
            AddHandler(RecvEvents.ClearDone, new ClearDoneHandler());
        }

        public void AddHandler(string msgId, MessageHandler handler)
        {
            // Assigns through the indexer, so registering an Id that already exists replaces its
            // handler instead of throwing as Dictionary.Add would.
            m_MessageHandlers[msgId] = handler;
        }

        public MessageHandler GetHandler(string msgId)
        {
            MessageHandler handler = null;
            // TryGetValue leaves handler null when the Id is absent, so an unknown Id yields null
            // rather than an exception.
            m_MessageHandlers.TryGetValue(msgId, out handler);
            return handler;
        }

        public void ProcessMessage(MessageEvent msg)
        {
            {
                // A null msg.Id makes the dictionary lookup throw ArgumentNullException, and that
                // happens outside the try block that guards handler calls.
                var handler = GetHandler(msg.Id);
                if (handler == null)
                {
                    LoggingService.WarnFormatted("ingore process message:{0}", msg.ToString());
                    return;
                }

                try
                {
                    // Any exception from the handler is caught and logged here, so it never
                    // propagates out of ProcessMessage.
                    handler.HandleMsg(msg);
                }
                catch (Exception ex)
                {
                    LoggingService.Error(ex);
                }
            }
        }
    }
}
