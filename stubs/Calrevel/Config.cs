// Stand-in for the maker's assembly Calrevel.Common, which can't be had here: only the ini calls
// that Calrevel.PelvoLor makes, over plain ini files in the folder that CALREVEL_CONFIG_PATH names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calrevel.Common
{
    public static class Config
    {
        public static string GetCalrevelConfigPath()
        {
            return Environment.GetEnvironmentVariable("CALREVEL_CONFIG_PATH");
        }

        /// <summary>
        /// Reads key=value under [section] from iniFilePath, or from {config folder}/{iniName}.ini
        /// when no path is given; a missing file, section or key gives the default.
        /// </summary>
        public static string GetIniSetting(string iniName, string section, string key, string defaultValue, string iniFilePath = null)
        {
            var path = string.IsNullOrEmpty(iniFilePath) ? IniPath(iniName) : iniFilePath;
            if (!File.Exists(path))
                return defaultValue;

            var lines = File.ReadAllLines(path);
            var keyLine = FindKey(lines, FindSection(lines, section), key);
            return keyLine < 0 ? defaultValue : lines[keyLine].Substring(lines[keyLine].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Writes key=value under [section] into {config folder}/{iniName}.ini, replacing the key or
        /// adding the section and key, and keeping the rest of the file.
        /// </summary>
        public static void SetIniSetting(string iniName, string section, string key, string value)
        {
            var path = IniPath(iniName);
            var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            var sectionLine = FindSection(lines, section);
            var keyLine = FindKey(lines, sectionLine, key);
            if (keyLine >= 0)
                lines[keyLine] = key + "=" + value;
            else if (sectionLine >= 0)
                lines.Insert(sectionLine + 1, key + "=" + value);
            else
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            File.WriteAllLines(path, lines);
        }

        private static string IniPath(string iniName)
        {
            return Path.Combine(GetCalrevelConfigPath(), iniName + ".ini");
        }

        private static int FindSection(IList<string> lines, string section)
        {
            for (var i = 0; i < lines.Count; i++)
                if (string.Equals(lines[i].Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        private static int FindKey(IList<string> lines, int sectionLine, string key)
        {
            if (sectionLine < 0)
                return -1;
            for (var i = sectionLine + 1; i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
            {
                var equals = lines[i].IndexOf('=');
                if (equals > 0 && string.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
