using System.Xml;

namespace RalroRa.Model
{
    /// <summary>
    /// One event from the server: its name (the Event element's attribute) and the Event element.
    /// </summary>
    public class MessageEvent
    {
        public MessageEvent(string id, XmlNode eventData)
        {
            Id = id;
            EventData = eventData;
        }

        public string Id
        {
            get;
            private set;
        }

        public XmlNode EventData
        {
            get;
            private set;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Id, EventData == null ? "" : EventData.OuterXml);
        }
    }
}
