/*
 * Extension methods that read an attribute, or the text of the first XPath match, from an XmlNode,
 * returning defaultValue when either is absent.
 */
using System.Xml;

namespace RalroRa.Utils
{
    static class XmlExtend
    {
        public static string GetAttribute(this XmlNode node, string name, string defaultValue="")
        {
            // Attributes is null for non-element nodes such as text.
            if (node.Attributes != null)
            {
                var attr = node.Attributes[name];
                return attr != null ? attr.Value : defaultValue;
            }

            return defaultValue;
        }

        public static string GetSingleNodeText(this XmlNode node, string xpath, string defaultValue = "")
        {
            var valNode = node.SelectSingleNode(xpath);
            return valNode != null ? valNode.InnerText : defaultValue;
        }
    }
}
