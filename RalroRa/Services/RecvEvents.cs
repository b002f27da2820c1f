/*
 * Names the event Ids that can arrive from the other side of the message channel, as string
 * constants whose values equal their names. MsgEventService keys its handler table on these
 * strings, matched without case. Only part of this list is registered in that service's
 * constructor. An incoming message whose Id is not registered is logged and skipped unless a
 * handler is added through AddHandler.
 */
namespace RalroRa.Services
{
    class RecvEvents
    {
        /// <summary>
        /// LoginDone, LoginFailure, LogoutDone and LogoutFailure have no handler in
        /// MsgEventService's constructor table.
        /// </summary>
        public const string LoginDone = "LoginDone";
        public const string WebLoginDone = "WebLoginDone";
        public const string LoginFailure = "LoginFailure";
        public const string LogoutDone = "LogoutDone";
        public const string LogoutFailure = "LogoutFailure";
        public const string SwitchAccountDone = "SwitchAccountDone";
        public const string SwitchAccountFailure = "SwitchAccountFailure";
        public const string AccountExit = "AccountExit";
        public const string Alarm = "Alarm";
        public const string GroupAdd = "GroupAdd";
        public const string GroupDel = "GroupDel";
        public const string UsbAlarm = "UsbAlarm";
        public const string UsbMiss = "UsbMiss";
        public const string ContactInfo = "ContactInfo";
        public const string ClearDone = "ClearDone";
        public const string ClearFailure = "ClearFailure";
        public const string TransferDone = "TransferDone";
        public const string TransferFailure = "TransferFailure";
        /// <summary>
        /// TransferFailed and TransferFailure are different strings even when case is ignored, so
        /// they map to two separate handlers.
        /// </summary>
        public const string TransferFailed = "TransferFailed";
        public const string MissCallStatus = "MissCallStatus";
        public const string MissOrderStatus = "MissOrderStatus";
        public const string TimeoutOrder = "TimeoutOrder";
        public const string OrderStatusChange = "OrderStatusChange";
        public const string ReadAccountListDone = "ReadAccountListDone";
        public const string ShareStatus = "ShareStatus";
        public const string EnjoyContactDone = "EnjoyContactDone";
        public const string EnjoyContactFailure = "EnjoyContactFailure";
        public const string TimeInfo = "TimeInfo";
        public const string ReadTransrateDone = "ReadTransrateDone";
        public const string ReadTransrateFailure = "ReadTransrateFailure";
        public const string AccountVary = "AccountVary";
        public const string ExtStatus = "ExtStatus";
        public const string TransmitOpenUSB = "TransmitOpenUSB";
        public const string ReadVersionDone = "ReadVersionDone";
        public const string ReadOPDone = "ReadOPDone";
        public const string OPChange = "OPChange";
        public const string ReadDialRuleDone = "ReadDialRuleDone";
        public const string DialRuleChange = "DialRuleChange";
        public const string ReadVersionFailure = "ReadVersionFailure";
        /// <summary>
        /// This spelling is the key that selects UpdateHandler, so incoming Ids must match it apart
        /// from case.
        /// </summary>
        public const string Updata = "Updata";
        public const string WebsocketClose = "WebsocketClose";
        public const string PutRecordUrl = "PutRecordUrl";
        public const string GetRecordUrlDone = "GetRecordUrlDone";
        public const string WriteConvertText = "WriteConvertText";
        public const string ErrorReport = "ErrorReport";
        /// <summary>
        /// Same string as SendEvents.UpgradeMccs; here it is the received Id, routed to
        /// UpdateMccsHandler.
        /// </summary>
        public const string UpgradeMccs = "UpgradeMccs";
        public const string UpgradeMccsDone = "UpgradeMccsDone";
        public const string UpgradeMccsFailure = "UpgradeMccsFailure";
        public const string GroupPopAdd = "GroupPopAdd";
        public const string GroupPopDel = "GroupPopDel";
        public const string CancelOrdMsgRemind = "CancelOrdMsgRemind";
        /// <summary>
        /// Unlike ConferenceUpdate and ConferenceClose, this Id gets no handler in
        /// MsgEventService's constructor.
        /// </summary>
        public const string Conference = "Conference"; //会议创建成功通知
        public const string ConferenceUpdate = "ConferenceUpdate"; //会议添加成员通知
        public const string ConferenceClose = "ConferenceClose"; //会议结束通知
        public const string UpgradeWeb = "UpgradeWeb";
        public const string MccsHistory = "MccsHistory";
        public const string QueryOldDBDone = "QueryOldDBDone";
        public const string ReadAccountDone = "ReadAccountDone";
        public const string LoginIP = "LoginIP";
        public const string RecordConvertText = "RecordConvertText";
    }
}
