/*
 * Registers a call in the shared App.GroupList from the call node's curtele, ext and visitorid
 * attributes, then shows the group popup window. Entries are unique by curtele, so a repeated
 * event only re-shows the window. The window is created on first need and reused until
 * GroupPopDelHandler clears App.groupPop.
 */
using System.Linq;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //多通路弹屏
    class GroupPopAddHandler : MessageHandler
    {
        public override void HandleMsg(Model.MessageEvent msg)
        {
            string curtele =
                 XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "curtele", "");
            string ext =
                XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "ext", "");
            string visitorid =
                XmlExtend.GetAttribute(msg.EventData.SelectSingleNode("call"), "visitorid", "");
            GroupPopMessage message = new GroupPopMessage();
            message.curtele = curtele;
            message.ext = ext;
            message.visitorid = visitorid;
            if (!App.GroupList.Any(m => m.curtele == curtele))
            {
                App.GroupList.Add(message);
            }
            if (App.groupPop == null)
            {
                App.groupPop = new GroupPop();
            }
            App.groupPop.Show();
        }
    }
}
