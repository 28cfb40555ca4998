// Stand-in for the host's manager proxy (ManagerProxy): settings lookup, debug log and debug messages.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Host;
using Utility;

namespace DAO.Millewin
{
    public class ManagerProxy
    {
        private static readonly ManagerProxy instance = new ManagerProxy();

        private ManagerProxy()
        {
            PropertiesManager = new PropertiesManager();
            DebugLogManager = new DebugLogManager();
            DebugMessageManager = new DebugMessageManager();
        }

        public static ManagerProxy getInstance()
        {
            return instance;
        }

        public PropertiesManager PropertiesManager { get; private set; }

        public DebugLogManager DebugLogManager { get; private set; }

        public DebugMessageManager DebugMessageManager { get; private set; }
    }

    /// <summary>The host's settings, read from the settings file: [group] and [group/section] hold name = value lines.</summary>
    public class PropertiesManager
    {
        /// <summary>The value of name in [group/section], else in [group]; null when neither has it.</summary>
        public string getResourceForRegion(string group, string section, string name)
        {
            string value = string.IsNullOrEmpty(section) ? null : HostSettings.Get(group + "/" + section, name);
            return value ?? HostSettings.Get(group, name);
        }

        /// <summary>
        /// The names and values of [group] with those of [group/section] over them (just [group] when section is empty);
        /// only name when name is given. Empty when nothing matches.
        /// </summary>
        public Dictionary<string, object> getResource(string group, string section, string name)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in HostSettings.GetSection(group))
            {
                values[pair.Key] = pair.Value;
            }
            if (!string.IsNullOrEmpty(section))
            {
                foreach (var pair in HostSettings.GetSection(group + "/" + section))
                {
                    values[pair.Key] = pair.Value;
                }
            }
            if (!string.IsNullOrEmpty(name))
            {
                object value;
                var one = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                if (values.TryGetValue(name, out value))
                {
                    one[name] = value;
                }
                return one;
            }
            return values;
        }
    }

    /// <summary>The host's debug log: files in the log folder of the settings ([Logging] Directory).</summary>
    public class DebugLogManager
    {
        /// <summary>Writes the request text to "group_section_Request.log", after what it holds when append is set.</summary>
        public void LogRequest(string text, string group, string section, string category, bool append)
        {
            HostLog.WriteFile(group + "_" + section + "_Request.log", Entry(category, text), append);
        }

        public void LogResponse(string text, string group, string section, string category, bool append)
        {
            HostLog.WriteFile(group + "_" + section + "_Response.log", Entry(category, text), append);
        }

        /// <summary>Adds a line to "series.log".</summary>
        public void Log(string series, LogLevel level, string tag, string message)
        {
            HostLog.AppendLine(series + ".log", level + " [" + tag + "] " + message);
        }

        /// <summary>Writes content to fileName; a relative name is taken inside the log folder.</summary>
        public void LogFile(string content, string fileName, bool append)
        {
            HostLog.WriteFile(fileName, content, append);
        }

        private static string Entry(string category, string text)
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}]{2}{3}{2}", DateTime.Now, category, Environment.NewLine, text);
        }
    }

    /// <summary>The host's debug message window: here a trace line and a line in DebugMessages.log.</summary>
    public class DebugMessageManager
    {
        public void MsgDbg(string message, string series, LogLevel level)
        {
            Trace.WriteLine(level + " " + series + ": " + message);
            HostLog.AppendLine("DebugMessages.log", level + " " + series + ": " + message);
        }
    }
}
