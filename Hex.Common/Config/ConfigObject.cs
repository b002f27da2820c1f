/*
 * Wraps one named section of an IniFile as a typed key/value store. Every read and write goes
 * straight to the IniFile with the fixed section name, so nothing is cached here. Numbers and
 * booleans are parsed from, or turned into, the stored text.
 */
using Hex.Resource;

namespace Hex.Common.Config
{
    /// <summary>
    /// one section of an ini file
    /// </summary>
    public class ConfigObject : IConfigObject
    {
        private IniFile m_Ini;
        private string m_SectionName;

        public ConfigObject(IniFile ini, string sectionName)
        {
            m_Ini = ini;
            m_SectionName = sectionName;
        }

        public string GetString(string key, string defaultValue)
        {
            return m_Ini.GetString(m_SectionName, key, defaultValue);
        }

        /// <summary>
        /// A missing key comes back from the ini as "", which fails TryParse, so a missing key and
        /// an unparsable value both return defaultValue; "12" gives 12, "12a" gives defaultValue.
        /// </summary>
        public int GetInt32(string key, int defaultValue)
        {
            int value;
            if (int.TryParse(m_Ini.GetString(m_SectionName, key, ""), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// bool.TryParse accepts only "true" or "false" in any letter case; a missing key, "1" or
        /// "yes" all give false.
        /// </summary>
        public bool GetBoolean(string key)
        {
            bool value;
            return bool.TryParse(m_Ini.GetString(m_SectionName, key, ""), out value) && value;
        }

        public void SetString(string key, string value)
        {
            m_Ini.WriteValue(m_SectionName, key, value);
        }

        public void SetInt32(string key, int value)
        {
            // Uses the IniFile int overload, which writes the number as text.
            m_Ini.WriteValue(m_SectionName, key, value);
        }

        public void SetBoolean(string key, bool value)
        {
            // Writes "True" or "False", the form GetBoolean reads back.
            m_Ini.WriteValue(m_SectionName, key, value.ToString());
        }
    }
}
