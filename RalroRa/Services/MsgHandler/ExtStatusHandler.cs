/*
 * On a call status change, closes contact-info popups that belong to the same call. Each popup's
 * Message text is searched for its CallId and curtele values. These are compared with the id and
 * curtele attributes of the event's call node. Queued matches are flagged as handled, and a
 * matching popup on screen is closed.
 */
using System;
using RalroRa.Utils;
using RalroRa.Model;

namespace RalroRa.Services.MsgHandler
{
    //通话状态
    class ExtStatusHandler : MessageHandler
    {
        public override void HandleMsg(Model.MessageEvent msg)
        {
            // 尝试自动关闭与来电相关的弹屏提示框
            IPopupService popupServiec = App.GetService<IPopupService>();

            foreach (BaseMessage item in popupServiec.StackMessages)
            {
                if (item.MessageId == RecvEvents.ContactInfo)
                {
                    string callid = GetSubstring(item.Message, "CallId");
                    string tele = GetSubstring(item.Message, "curtele");
                    string newid = XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "id", "");
                    string newtele = XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "curtele", "");
                    // Matches on call id when the popup has one; only a popup with an empty CallId
                    // falls back to comparing phone numbers.
                    if ((!string.IsNullOrEmpty(callid) && callid == newid) ||
                        (string.IsNullOrEmpty(callid) && tele == newtele))
                    {
                        item.Handled = true;
                    }
                }
            }

            BaseMessage curMessage = popupServiec.CurrentMessage;
            if (curMessage != null && curMessage.MessageId == RecvEvents.ContactInfo)
            {
                string callid = GetSubstring(curMessage.Message, "CallId");
                string tele = GetSubstring(curMessage.Message, "curtele");

                string newid = XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "id", "");
                string newtele = XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "curtele", "");
                if ((!string.IsNullOrEmpty(callid) && callid == newid) ||
                    (string.IsNullOrEmpty(callid) && tele == newtele))
                {
                    popupServiec.Close();
                }
            }
        }

        private string GetSubstring(string src, string key)
        {
            // Reads the value after the key and one separator character, up to the next ';', so
            // the key must be present and its value must end with ';'. Example:
            // "CallId=12;curtele=555;" with key "CallId" gives start 7, end 9 and result "12".
            int start = src.IndexOf(key);
            start += key.Length + 1;
            int end = src.IndexOf(";", start);
            return src.Substring(start, end - start);
        }
    }
}
