/*
 * Sends the application's log calls to a single log4net logger and configures log4net once per
 * process, on the first construction. The overloads that take tags add the tags to the message in
 * brackets. Otherwise the message and the exception go to log4net unchanged.
 */
using System;
using System.Configuration;
using log4net;
using log4net.Config;

namespace Ghost.Core.Logging
{
    /// <summary>
    /// log4net implementation of ILogManager. It is configured from the log4net section of the
    /// application config file; without such a section a basic console appender is used.
    /// </summary>
    public class LogManager : ILogManager
    {
        /// <summary>
        /// These two fields are static, so every instance shares the lock and the flag.
        /// Configuration therefore runs once, not once per LogManager.
        /// </summary>
        private static readonly object _lock = new object();
        private static bool _configured;
        private readonly ILog _log;

        public LogManager()
        {
            // The lock keeps two threads that construct at the same time from both running a
            // configurator before the flag is set.
            lock (_lock)
            {
                if (!_configured)
                {
                    if (ConfigurationManager.GetSection("log4net") != null)
                        XmlConfigurator.Configure();
                    else
                        BasicConfigurator.Configure();
                    _configured = true;
                }
            }
            // The logger is named after this class, so entries from every caller share one logger
            // name.
            _log = log4net.LogManager.GetLogger(typeof(LogManager));
        }

        public void Info(string message)
        {
            _log.Info(message);
        }

        public void Info(string message, string tags)
        {
            _log.Info(WithTags(message, tags));
        }

        public void Error(string message, Exception exception)
        {
            _log.Error(message, exception);
        }

        public void Error(string message, Exception exception, string tags)
        {
            _log.Error(WithTags(message, tags), exception);
        }

        public void Fatal(string message, Exception exception)
        {
            _log.Fatal(message, exception);
        }

        public void Fatal(string message, Exception exception, string tags)
        {
            _log.Fatal(WithTags(message, tags), exception);
        }

        private static string WithTags(string message, string tags)
        {
            // For example, ("Saved", "robot,queue") gives "Saved [robot,queue]". Null or empty
            // tags return the message as it is, with no empty brackets.
            return string.IsNullOrEmpty(tags) ? message : message + " [" + tags + "]";
        }
    }
}
