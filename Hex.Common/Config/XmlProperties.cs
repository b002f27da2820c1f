using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Hex.Common.Config
{
    /// <summary>
    /// xml file of keys and values: &lt;paramname&gt;value&lt;/paramname&gt;,
    /// an element with child elements is a nested XmlProperties
    /// </summary>
    public class XmlProperties
    {
        /// <summary>
        /// root element name used when saving
        /// </summary>
        private string m_Name = "Properties";
        /// <summary>
        /// keys in file order
        /// </summary>
        private List<string> m_Keys = new List<string>();
        /// <summary>
        /// value: string or XmlProperties
        /// </summary>
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();

        /// <summary>
        /// load xml file
        /// </summary>
        /// <param name="file">xml file</param>
        /// <returns></returns>
        public static XmlProperties Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return ReadElement(doc.DocumentElement);
        }

        private static XmlProperties ReadElement(XmlElement element)
        {
            XmlProperties properties = new XmlProperties();
            properties.m_Name = element.Name;
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (null == child) continue;

                object value;
                if (null != child.SelectSingleNode("*"))
                {
                    value = ReadElement(child);
                }
                else
                {
                    value = child.InnerText;
                }
                if (!properties.m_Values.ContainsKey(child.Name))
                {
                    properties.m_Keys.Add(child.Name);
                }
                properties.m_Values[child.Name] = value;
            }
            return properties;
        }

        /// <summary>
        /// get value of key convert to T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">paramname</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>if not found, print log to info, return default value</returns>
        public T Get<T>(string key, T defaultValue)
        {
            object value;
            if (!m_Values.TryGetValue(key, out value))
            {
                LoggingService.Info(string.Format("XmlProperties: {0} not found, use default value {1}", key, defaultValue));
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString((string)value);
        }

        /// <summary>
        /// save to xml file
        /// </summary>
        /// <param name="file">xml file</param>
        public void Save(string file)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(file, settings))
            {
                WriteElement(writer, m_Name);
            }
        }

        private void WriteElement(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
            foreach (string key in m_Keys)
            {
                XmlProperties properties = m_Values[key] as XmlProperties;
                if (null != properties)
                {
                    properties.WriteElement(writer, key);
                }
                else
                {
                    writer.WriteElementString(key, Convert.ToString(m_Values[key], CultureInfo.InvariantCulture));
                }
            }
            writer.WriteEndElement();
        }
    }
}
