// Stand-in for the host's settings store: reads the settings file of the stand-ins (host-settings.ini, or the file HOST_SETTINGS_FILE names).
using System;
using System.Collections.Generic;
using System.IO;

namespace Host
{
    /// <summary>
    /// Reads an ini-like file: "[group]" or "[group/section]" headers, "name = value" lines, '#' or ';' comments.
    /// Names compare case-insensitively. The file is read again whenever its path or its time stamp changes.
    /// </summary>
    internal static class HostSettings
    {
        public const string SettingsFileVariable = "HOST_SETTINGS_FILE";
        public const string DefaultFileName = "host-settings.ini";

        private static readonly object sync = new object();
        private static string loadedPath;
        private static DateTime loadedStamp;
        private static Dictionary<string, Dictionary<string, string>> loaded =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Folder of Host.dll, where the default settings file and the test certificate are copied: its load folder, else (for a
        /// shadow copy) the folder it was copied from, else the application's folder.
        /// </summary>
        public static string AssemblyFolder
        {
            get
            {
                var assembly = typeof(HostSettings).Assembly;
                var candidates = new List<string>();
                if (!string.IsNullOrEmpty(assembly.Location))
                {
                    candidates.Add(Path.GetDirectoryName(assembly.Location));
                }
                Uri codeBase;
                if (Uri.TryCreate(assembly.CodeBase, UriKind.Absolute, out codeBase) && codeBase.IsFile)
                {
                    candidates.Add(Path.GetDirectoryName(codeBase.LocalPath));
                }
                candidates.Add(AppDomain.CurrentDomain.BaseDirectory);
                return candidates.Find(folder => File.Exists(Path.Combine(folder, DefaultFileName))) ?? candidates[0];
            }
        }

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(SettingsFileVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(AssemblyFolder, DefaultFileName) : Path.GetFullPath(path);
            }
        }

        /// <summary>The value of name in [section], or null.</summary>
        public static string Get(string section, string name)
        {
            Dictionary<string, string> values;
            string value;
            if (Sections().TryGetValue(section ?? "", out values) && values.TryGetValue(name ?? "", out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>A copy of every name and value in [section]; empty when the section is missing.</summary>
        public static Dictionary<string, string> GetSection(string section)
        {
            Dictionary<string, string> values;
            return Sections().TryGetValue(section ?? "", out values)
                ? new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>A relative path in the settings is taken from the folder of the settings file.</summary>
        public static string ResolvePath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.Combine(Path.GetDirectoryName(FilePath), path);
        }

        private static Dictionary<string, Dictionary<string, string>> Sections()
        {
            string path = FilePath;
            lock (sync)
            {
                DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (path != loadedPath || stamp != loadedStamp)
                {
                    loaded = Parse(path);
                    loadedPath = path;
                    loadedStamp = stamp;
                }
                return loaded;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Parse(string path)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                return sections;
            }
            var current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections[""] = current;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections[name] = current;
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return sections;
        }
    }
}
