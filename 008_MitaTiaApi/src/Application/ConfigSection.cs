using System;
using System.Collections.Generic;
using System.IO;

namespace MitaTia.Api.Application
{
    /// <summary>
    /// One named section of an INI file ("[section]" then "key=value" lines). Without a file name
    /// the section is read from YPERMS.INI; a relative file name is taken from the MitaTia binary
    /// folder. Section and key names are matched without regard to case.
    /// </summary>
    public class ConfigSection
    {
        private const string DefaultFileName = "YPERMS.INI";
        private static readonly object s_lock = new object();

        private readonly string _section;
        private readonly string _fileName;

        public ConfigSection(string section)
            : this(section, DefaultFileName)
        {
        }

        public ConfigSection(string section, string fileName)
        {
            _section = section;
            _fileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(GetMimedorBinaryDir(), fileName);
        }

        /// <summary>
        /// The folder holding the MitaTia binaries (where MitaTia.Api.dll was loaded from, also when
        /// it runs from a shadow copy), without a trailing separator.
        /// </summary>
        public static string GetMimedorBinaryDir()
        {
            return Path.GetDirectoryName(new Uri(typeof(ConfigSection).Assembly.CodeBase).LocalPath);
        }

        public string GetValue(string key, string defaultValue)
        {
            lock (s_lock)
            {
                List<string> lines = ReadLines();
                int start = FindSection(lines);
                if (start < 0)
                    return defaultValue;
                int at = FindKey(lines, start, key);
                if (at < 0)
                    return defaultValue;
                string ln = lines[at];
                return ln.Substring(ln.IndexOf('=') + 1).Trim();
            }
        }

        public void SetValue(string key, string value)
        {
            lock (s_lock)
            {
                List<string> lines = ReadLines();
                int start = FindSection(lines);
                if (start < 0)
                {
                    lines.Add("[" + _section + "]");
                    start = lines.Count;
                }
                int at = FindKey(lines, start, key);
                if (at >= 0)
                    lines[at] = key + "=" + value;
                else
                {
                    // New keys go after the last key of the section.
                    int end = start;
                    while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                        end++;
                    while (end > start && lines[end - 1].Trim().Length == 0)
                        end--;
                    lines.Insert(end, key + "=" + value);
                }
                File.WriteAllLines(_fileName, lines);
            }
        }

        private List<string> ReadLines()
        {
            return File.Exists(_fileName) ? new List<string>(File.ReadAllLines(_fileName)) : new List<string>();
        }

        /// <summary>
        /// Index of the first line after the section header, or -1.
        /// </summary>
        private int FindSection(List<string> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string ln = lines[i].Trim();
                if (ln.StartsWith("[") && ln.EndsWith("]") &&
                    string.Compare(ln.Substring(1, ln.Length - 2).Trim(), _section, StringComparison.OrdinalIgnoreCase) == 0)
                    return i + 1;
            }
            return -1;
        }

        private static int FindKey(List<string> lines, int start, string key)
        {
            for (int i = start; i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && string.Compare(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            }
            return -1;
        }
    }
}
