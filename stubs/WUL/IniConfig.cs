// Stand-in for WUL.Configuration.IniConfig: reads and writes a Windows-style ini file,
// going to the file itself on every call, so that two processes can share it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace WUL.Configuration
{
    public class IniConfig
    {
        private readonly string fileName;

        public IniConfig(string fileName)
        {
            this.fileName = fileName;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public string ReadValue(string section, string ident, string defaultValue)
        {
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return defaultValue;
            }
            for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                if (IsKey(lines[i], ident))
                {
                    return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
                }
            }
            return defaultValue;
        }

        public void WriteValue(string section, string ident, string value)
        {
            List<string> lines = ReadLines();
            string line = ident + "=" + value;
            int start = FindSection(lines, section);
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            else
            {
                int i = start + 1;
                for (; i < lines.Count && !IsSection(lines[i]); i++)
                {
                    if (IsKey(lines[i], ident))
                    {
                        lines[i] = line;
                        WriteLines(lines);
                        return;
                    }
                }
                while (i > start + 1 && lines[i - 1].Trim().Length == 0)
                {
                    i--;
                }
                lines.Insert(i, line);
            }
            WriteLines(lines);
        }

        public int ReadInt(string section, string ident, int defaultValue)
        {
            int value;
            return int.TryParse(ReadValue(section, ident, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void WriteInt(string section, string ident, int value)
        {
            WriteValue(section, ident, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool ReadBool(string section, string ident, bool defaultValue)
        {
            string text = ReadValue(section, ident, null);
            bool value;
            if (text == "1" || text == "0")
            {
                return text == "1";
            }
            return bool.TryParse(text, out value) ? value : defaultValue;
        }

        public void WriteBool(string section, string ident, bool value)
        {
            WriteValue(section, ident, value ? "1" : "0");
        }

        public DateTime ReadDateTime(string section, string ident, DateTime defaultValue)
        {
            DateTime value;
            return DateTime.TryParse(ReadValue(section, ident, null), CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : defaultValue;
        }

        public void WriteDateTime(string section, string ident, DateTime value)
        {
            WriteValue(section, ident, value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        public void DeleteSection(string section)
        {
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return;
            }
            int end = start + 1;
            while (end < lines.Count && !IsSection(lines[end]))
            {
                end++;
            }
            lines.RemoveRange(start, end - start);
            WriteLines(lines);
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(fileName))
            {
                WriteLines(new List<string>());
            }
            return new List<string>(File.ReadAllLines(fileName, Encoding.UTF8));
        }

        private void WriteLines(List<string> lines)
        {
            File.WriteAllLines(fileName, lines.ToArray(), new UTF8Encoding(false));
        }

        private static bool IsSection(string line)
        {
            string text = line.Trim();
            return text.StartsWith("[") && text.EndsWith("]");
        }

        private static bool IsKey(string line, string ident)
        {
            int eq = line.IndexOf('=');
            return eq > 0 && string.Equals(line.Substring(0, eq).Trim(), ident, StringComparison.OrdinalIgnoreCase);
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (IsSection(lines[i]) && string.Equals(lines[i].Trim().Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
