/*
 * Removes the first App.GroupList entry whose curtele matches the event's curtele node text. Once
 * the list is empty, it closes the group window and clears App.groupPop, so a later add creates a
 * fresh one.
 */
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //删除多通路弹屏
    class GroupPopDelHandler : MessageHandler
    {
        public override void HandleMsg(Model.MessageEvent msg)
        {
            string curtele =
                XmlExtend.GetSingleNodeText(msg.EventData, "curtele", "");
            foreach (var item in App.GroupList)
            {
                if (curtele.Equals(item.curtele))
                {
                    App.GroupList.Remove(item);
                    // Leaving the loop right after Remove keeps enumeration from going on over the
                    // changed list.
                    break;
                }
            }
            if (App.GroupList.Count == 0)
            {
                if (App.groupPop != null)
                {
                    App.groupPop.Close();
                }
                App.groupPop = null;
            }
        }
    }
}
