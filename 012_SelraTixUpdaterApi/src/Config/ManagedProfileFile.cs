using System;
using System.Collections.Generic;
using System.IO;

namespace SelraTix.Updater.Api.Config
{
    /// <summary>
    /// Reads and writes an INI file the way kernel32's Get/WritePrivateProfileString do, for systems without
    /// kernel32: section and key names match case-insensitively, names and values are trimmed, one pair of
    /// enclosing quotes is dropped from a value, ';' lines are comments, and a null value deletes the key.
    /// </summary>
    internal static class ManagedProfileFile
    {
        public static string GetString(string section, string key, string defaultValue, int size, string filePath)
        {
            string value = defaultValue;
            if (File.Exists(filePath))
            {
                string[] lines = File.ReadAllLines(filePath);
                int index = FindKey(lines, FindSection(lines, section), key);
                if (index >= 0)
                {
                    value = Unquote(lines[index].Substring(lines[index].IndexOf('=') + 1).Trim());
                }
            }

            // Like the native call, the value is cut to the buffer size less the terminating null.
            return value.Length < size ? value : value.Substring(0, size - 1);
        }

        public static void WriteString(string section, string key, string value, string filePath)
        {
            var lines = new List<string>(File.Exists(filePath) ? File.ReadAllLines(filePath) : Array.Empty<string>());
            int sectionIndex = FindSection(lines, section);
            int keyIndex = FindKey(lines, sectionIndex, key);
            if (keyIndex >= 0)
            {
                if (value == null)
                {
                    lines.RemoveAt(keyIndex);
                }
                else
                {
                    lines[keyIndex] = key + "=" + value;
                }
            }
            else if (value != null)
            {
                if (sectionIndex < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                {
                    // A new key goes after the last entry of its section.
                    int insertAt = sectionIndex + 1;
                    for (int i = sectionIndex + 1; i < lines.Count && !IsSectionHeader(lines[i]); i++)
                    {
                        if (lines[i].Trim().Length > 0)
                        {
                            insertAt = i + 1;
                        }
                    }

                    lines.Insert(insertAt, key + "=" + value);
                }
            }

            File.WriteAllLines(filePath, lines);
        }

        private static bool IsSectionHeader(string line)
        {
            return line.TrimStart().StartsWith("[", StringComparison.Ordinal);
        }

        private static int FindSection(IReadOnlyList<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                int end = line.IndexOf(']');
                if (line.StartsWith("[", StringComparison.Ordinal) && end > 0 &&
                    string.Equals(line.Substring(1, end - 1).Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        private static int FindKey(IReadOnlyList<string> lines, int sectionIndex, string key)
        {
            if (sectionIndex < 0)
            {
                return -1;
            }

            for (int i = sectionIndex + 1; i < lines.Count && !IsSectionHeader(lines[i]); i++)
            {
                string line = lines[i];
                int separator = line.IndexOf('=');
                if (separator > 0 && !line.TrimStart().StartsWith(";", StringComparison.Ordinal) &&
                    string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        private static string Unquote(string value)
        {
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
            {
                return value.Substring(1, value.Length - 2);
            }

            return value;
        }
    }
}
