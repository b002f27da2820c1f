/*
 * Shows the share notification in a PopupEnjoyContact built from the event's id, name and
 * enjoyname texts. ParseMessage only stores these in the public fields and returns an empty
 * InfoMessage as data context. The popup control, read afterward by the base class, consumes the
 * fields.
 */
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //分享通知
    class ShareStatusHandler : PopupMessageHandler
    {
        public string IdsMsg;
        public string NamesMsg;
        public string enjoyname;
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            this.IdsMsg = XmlExtend.GetSingleNodeText(msg.EventData, "id", "");
            this.NamesMsg = XmlExtend.GetSingleNodeText(msg.EventData, "name", "");
            this.enjoyname = XmlExtend.GetSingleNodeText(msg.EventData, "enjoyname", "");
            return new InfoMessage("","");
        }

        protected override System.Windows.Controls.Control PopupControl
        {
            get
            {
                return new PopupEnjoyContact(IdsMsg, NamesMsg, enjoyname);
            }
        }
    }
}
