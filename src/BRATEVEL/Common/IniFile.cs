using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BRATEVEL.Common
{
    /// <summary>
    /// Reads "[section]" and "key=value" lines. Section and key names ignore case, blanks around
    /// names and values are dropped, and lines starting with ';' or '#' are comments. A missing
    /// file, section or key, or a value that does not parse, gives the default.
    /// The last argument of every read, writeDefault, says what happens when the key is missing:
    /// true writes "key=default" into the file (creating the file or section if needed), so the
    /// setting is there to be edited; false leaves the file untouched. The file is read afresh on
    /// every call.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        public int ReadInt(string section, string key, int defaultValue, bool writeDefault)
        {
            string value = Read(section, key, defaultValue.ToString(CultureInfo.InvariantCulture), writeDefault, Encoding.UTF8);
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        /// <summary>
        /// "true"/"false" in any case, or a whole number where anything but 0 is true.
        /// </summary>
        public bool ReadBool(string section, string key, bool defaultValue, bool writeDefault)
        {
            string value = Read(section, key, defaultValue ? "true" : "false", writeDefault, Encoding.UTF8);
            if (bool.TryParse(value, out bool result))
                return result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number != 0 : defaultValue;
        }

        /// <summary>
        /// Reads the file as UTF-8 unless it starts with a byte order mark.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue, bool writeDefault)
        {
            return Read(section, key, defaultValue, writeDefault, Encoding.UTF8);
        }

        /// <summary>
        /// Reads the file in the system's ANSI code page unless it starts with a byte order mark.
        /// </summary>
        public string ReadStringAnsi(string section, string key, string defaultValue, bool writeDefault)
        {
            return Read(section, key, defaultValue, writeDefault, Encoding.Default);
        }

        /// <summary>
        /// Reads the file as UTF-16 (little-endian) unless it starts with a byte order mark.
        /// </summary>
        public string ReadStringUnicode(string section, string key, string defaultValue, bool writeDefault)
        {
            return Read(section, key, defaultValue, writeDefault, Encoding.Unicode);
        }

        private string Read(string section, string key, string defaultValue, bool writeDefault, Encoding encoding)
        {
            List<string> lines = ReadLines(encoding, out _);
            bool inSection = false;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = SameName(line.Substring(1, line.Length - 2), section);
                }
                else if (inSection && !line.StartsWith(";") && !line.StartsWith("#"))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && SameName(line.Substring(0, equals), key))
                        return line.Substring(equals + 1).Trim();
                }
            }
            if (writeDefault)
                WriteDefault(section, key, defaultValue, encoding);
            return defaultValue;
        }

        /// <summary>
        /// The line goes after the last non-blank line of the section, or into a new section at
        /// the end. The file keeps the encoding it was read in. A file that cannot be written
        /// leaves the default in use without the line.
        /// </summary>
        private void WriteDefault(string section, string key, string value, Encoding encoding)
        {
            List<string> lines = ReadLines(encoding, out Encoding fileEncoding);
            int insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (insertAt >= 0)
                        break;
                    if (SameName(line.Substring(1, line.Length - 2), section))
                        insertAt = i + 1;
                }
                else if (insertAt >= 0 && line != "")
                {
                    insertAt = i + 1;
                }
            }
            if (insertAt < 0)
            {
                if (lines.Count > 0 && lines[lines.Count - 1].Trim() != "")
                    lines.Add("");
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            try
            {
                File.WriteAllLines(path, lines, fileEncoding);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
        }

        private List<string> ReadLines(Encoding encoding, out Encoding fileEncoding)
        {
            List<string> lines = new List<string>();
            fileEncoding = encoding;
            if (!File.Exists(path))
                return lines;
            using (StreamReader reader = new StreamReader(path, encoding, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    lines.Add(line);
                fileEncoding = reader.CurrentEncoding;
            }
            return lines;
        }

        private static bool SameName(string name, string wanted)
        {
            return string.Equals(name.Trim(), wanted, StringComparison.OrdinalIgnoreCase);
        }
    }
}
