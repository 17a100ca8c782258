/*
 * Writes one log line per call for a user and a collection. The line holds the source type's name,
 * the messages joined by " | " and any tags. The log level follows from LogType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renvetec.Framework
{
    public enum LogType
    {
        Debug,
        Info,
        Warning,
        Error,
        Exception,
        ServerError
    }

    public enum Tags
    {
        Cloud
    }

    /// <summary>
    /// One log line for a user and a collection: "[user/collection] message | message [tags]".
    /// </summary>
    public static class LogFormater
    {
        public static void LogMessage(LogType logType, string authKey, string collection, Exception exception, List<string> messages, List<Tags> tags = null)
        {
            // Without a source type, the line shows "LogFormater" as its source.
            LogMessage(typeof(LogFormater), logType, authKey, collection, exception, messages, tags);
        }

        public static void LogMessage(Type source, LogType logType, string authKey, string collection, Exception exception, List<string> messages, List<Tags> tags = null)
        {
            // For example, ("abc", "Films", messages ["a", "b"]) gives "[abc/Films] LogFormater: a
            // | b". Null messages leave the text after the colon empty.
            var text = string.Format("[{0}/{1}] {2}: {3}", authKey, collection, source.Name,
                string.Join(" | ", messages ?? new List<string>()));
            // Tags are added only when present, for example " [Cloud]".
            if (tags != null && tags.Any())
                text += " [" + string.Join(",", tags) + "]";

            var logger = LogHelper.GetLogger();
            switch (logType)
            {
                case LogType.Debug:
                    logger.Debug(text, exception);
                    break;
                case LogType.Info:
                    logger.Info(text, exception);
                    break;
                case LogType.Warning:
                    logger.Warn(text, exception);
                    break;
                // Error, Exception and ServerError all fall through to Error.
                default:
                    logger.Error(text, exception);
                    break;
            }
        }
    }
}
