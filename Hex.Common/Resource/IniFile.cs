/*
 * Reads and writes ini files as plain line lists, loading the whole file on every call and
 * rewriting it on every change, with no cache between calls. FindSection, SectionEnd and FindKey
 * locate lines by index, and each public method builds on them under one lock per instance. A
 * missing file reads as empty, so getters return their defaults and the first write creates the
 * file. Only the first section with a given name, and the first matching key in it, is ever found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Hex.Resource
{
    /// <summary>
    /// ini file read and write, section and key names compare trimmed and ignore case;
    /// the file is read on each call and written on each change
    /// </summary>
    public class IniFile
    {
        private string m_Path;
        /// <summary>
        /// Orders only the calls made on this instance; other instances or processes on the same
        /// path are not covered.
        /// </summary>
        private object m_Lock = new object();

        public IniFile(string path)
        {
            m_Path = path;
        }

        public string GetString(string section, string key, string defaultValue)
        {
            lock (m_Lock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, section, key);
                if (index < 0) return defaultValue;
                string line = lines[index];
                // Returns everything after the first '=', trimmed: the line "a = b=c" gives "b=c".
                return line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        public short GetInt16(string section, string key, short defaultValue)
        {
            short value;
            // A missing key gives "", which fails TryParse, so a missing key, non-numeric text or
            // a value outside the short range all return defaultValue.
            if (short.TryParse(GetString(section, key, ""), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// write value, a null value deletes the key
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            if (null == value)
            {
                // Checked before taking the lock, as DeleteKey takes the lock itself.
                DeleteKey(section, key);
                return;
            }
            lock (m_Lock)
            {
                List<string> lines = ReadLines();
                // The key is trimmed but the value is stored as given; a replaced line loses any
                // spacing or trailing text it had.
                string line = key.Trim() + "=" + value;
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines[index] = line;
                }
                else
                {
                    int start = FindSection(lines, section);
                    if (start < 0)
                    {
                        // A missing section is added at the end of the file with its name trimmed,
                        // followed by the key.
                        lines.Add("[" + section.Trim() + "]");
                        lines.Add(line);
                    }
                    else
                    {
                        // after the last non-blank line of the section
                        int end = SectionEnd(lines, start);
                        while (end > start + 1 && lines[end - 1].Trim().Length == 0) end--;
                        // From ["[s]","a=1","","[t]"], SectionEnd is 3, the blank line moves end
                        // back to 2, and "b=2" goes in before the blank; a section of only blank
                        // lines takes the key right below its header.
                        lines.Insert(end, line);
                    }
                }
                WriteLines(lines);
            }
        }

        public void WriteValue(string section, string key, int value)
        {
            WriteValue(section, key, value.ToString());
        }

        public void DeleteSection(string section)
        {
            lock (m_Lock)
            {
                List<string> lines = ReadLines();
                int start = FindSection(lines, section);
                if (start < 0) return;
                // Removes the header and every line up to the next header, comments and blank
                // lines included.
                lines.RemoveRange(start, SectionEnd(lines, start) - start);
                WriteLines(lines);
            }
        }

        public void DeleteKey(string section, string key)
        {
            lock (m_Lock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, section, key);
                if (index < 0) return;
                // Removes one line only; a second line with the same key in that section stays and
                // is found next time.
                lines.RemoveAt(index);
                WriteLines(lines);
            }
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(m_Path)) return new List<string>();
            return new List<string>(File.ReadAllLines(m_Path, Encoding.UTF8));
        }

        private void WriteLines(List<string> lines)
        {
            File.WriteAllLines(m_Path, lines.ToArray(), Encoding.UTF8);
        }

        private static bool SameName(string a, string b)
        {
            // " Name " and "name" compare as equal.
            return String.Compare(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// section name of a [section] line, else null
        /// </summary>
        private static string SectionName(string line)
        {
            string text = line.Trim();
            if (!text.StartsWith("[")) return null;
            int end = text.IndexOf(']');
            if (end < 0) return null;
            // "[a]x" gives "a", while "[a" with no closing bracket is not a header; the name is
            // not trimmed here, as SameName trims it.
            return text.Substring(1, end - 1);
        }

        /// <summary>
        /// index of the [section] line, -1 when absent
        /// </summary>
        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string name = SectionName(lines[i]);
                if (null != name && SameName(name, section)) return i;
            }
            return -1;
        }

        /// <summary>
        /// index of the next section line after start, or the line count
        /// </summary>
        private static int SectionEnd(List<string> lines, int start)
        {
            int i = start + 1;
            while (i < lines.Count && null == SectionName(lines[i])) i++;
            // The scan stops at the next header line, so a section runs to the end of the file
            // when none follows.
            return i;
        }

        /// <summary>
        /// index of the key=value line in the section, -1 when absent
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key)
        {
            int start = FindSection(lines, section);
            if (start < 0) return -1;
            int end = SectionEnd(lines, start);
            for (int i = start + 1; i < end; i++)
            {
                string line = lines[i];
                // Lines starting with ';' are comments and never match; lines without '=' are
                // skipped as well.
                if (line.TrimStart().StartsWith(";")) continue;
                int eq = line.IndexOf('=');
                if (eq >= 0 && SameName(line.Substring(0, eq), key)) return i;
            }
            return -1;
        }
    }
}
