// Stand-in for the host's logger manager (LoggerManager): adds a log4net file logger at run time.
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace Millennium.Log
{
    public static class LoggerManager
    {
        /// <summary>The log4net repository that holds the loggers added here.</summary>
        public const string Repository = "Flussi.Logger";

        private static readonly object sync = new object();

        /// <summary>Makes the logger loggerName of the repository write to file (its folder is created); a second call for the same file adds nothing.</summary>
        public static void AddToLogger(string loggerName, FileInfo file)
        {
            lock (sync)
            {
                ILoggerRepository repository = LogManager.GetAllRepositories().FirstOrDefault(r => r.Name == Repository)
                    ?? LogManager.CreateRepository(Repository);
                var hierarchy = (Hierarchy)repository;
                var logger = (Logger)hierarchy.GetLogger(loggerName);
                string appenderName = loggerName + ":" + file.FullName;
                if (logger.Appenders.Cast<IAppender>().Any(a => a.Name == appenderName))
                {
                    return;
                }
                Directory.CreateDirectory(file.DirectoryName);
                var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
                layout.ActivateOptions();
                var appender = new FileAppender
                {
                    Name = appenderName,
                    File = file.FullName,
                    AppendToFile = true,
                    Layout = layout,
                    LockingModel = new FileAppender.MinimalLock()
                };
                appender.ActivateOptions();
                logger.AddAppender(appender);
                logger.Level = Level.All;
                hierarchy.Configured = true;
            }
        }
    }
}
