using System;

namespace Ghost.Core.Logging
{
    /// <summary>
    /// Application log. tags is a comma-separated list of words that helps to find the entry.
    /// </summary>
    public interface ILogManager
    {
        void Info(string message);
        void Info(string message, string tags);
        void Error(string message, Exception exception);
        void Error(string message, Exception exception, string tags);
        void Fatal(string message, Exception exception);
        void Fatal(string message, Exception exception, string tags);
    }
}
