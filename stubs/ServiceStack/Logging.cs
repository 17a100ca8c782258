// Stand-in for ServiceStack.Logging (ServiceStack.Interfaces), which no registry serves here:
// the ILog contract the project calls, a console logger by default, and NLogFactory handing on to NLog.
using System;

namespace ServiceStack.Logging
{
    /// <summary>
    /// LogManager hands each logger request to the factory it holds: by default a console logger
    /// that writes timestamped lines, or, once NLogFactory is set, a wrapper that passes each
    /// message to NLog as text.
    /// </summary>
    public interface ILog
    {
        bool IsDebugEnabled { get; }
        void Debug(object message);
        void Debug(object message, Exception exception);
        void Info(object message);
        void Info(object message, Exception exception);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void Error(object message);
        void Error(object message, Exception exception);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
    }

    public interface ILogFactory
    {
        ILog GetLogger(string typeName);
    }

    public static class LogManager
    {
        /// <summary>
        /// In this stub the default factory writes to the console, and setting null makes GetLogger
        /// throw; ServiceStack's LogManager falls back to a NullLogFactory, which logs nothing.
        /// </summary>
        public static ILogFactory LogFactory { get; set; } = new ConsoleLogFactory();

        public static ILog GetLogger(string typeName) => LogFactory.GetLogger(typeName);

        public static ILog GetLogger(Type type) => LogFactory.GetLogger(type.FullName);
    }

    public class ConsoleLogFactory : ILogFactory
    {
        public ILog GetLogger(string typeName) => new ConsoleLogger(typeName);
    }

    public class ConsoleLogger : ILog
    {
        private readonly string _name;

        public ConsoleLogger(string name) { _name = name; }

        public bool IsDebugEnabled => true;

        private void Write(string level, object message, Exception exception) =>
            Console.WriteLine($"{DateTime.Now:O} {level} {_name}: {message}{(exception == null ? "" : Environment.NewLine + exception)}");

        public void Debug(object message) => Write("DEBUG", message, null);
        public void Debug(object message, Exception exception) => Write("DEBUG", message, exception);
        public void Info(object message) => Write("INFO", message, null);
        public void Info(object message, Exception exception) => Write("INFO", message, exception);
        public void Warn(object message) => Write("WARN", message, null);
        public void Warn(object message, Exception exception) => Write("WARN", message, exception);
        public void Error(object message) => Write("ERROR", message, null);
        public void Error(object message, Exception exception) => Write("ERROR", message, exception);
        public void Fatal(object message) => Write("FATAL", message, null);
        public void Fatal(object message, Exception exception) => Write("FATAL", message, exception);
    }
}

namespace ServiceStack.Logging.NLogger
{
    /// <summary>ILog over NLog (stand-in for ServiceStack.Logging.NLog).</summary>
    public class NLogFactory : ILogFactory
    {
        public ILog GetLogger(string typeName) => new NLogLogger(NLog.LogManager.GetLogger(typeName));
    }

    public class NLogLogger : ILog
    {
        private readonly NLog.Logger _logger;

        public NLogLogger(NLog.Logger logger) { _logger = logger; }

        public bool IsDebugEnabled => _logger.IsDebugEnabled;

        public void Debug(object message) => _logger.Debug(message?.ToString());
        public void Debug(object message, Exception exception) => _logger.Debug(exception, message?.ToString());
        public void Info(object message) => _logger.Info(message?.ToString());
        public void Info(object message, Exception exception) => _logger.Info(exception, message?.ToString());
        public void Warn(object message) => _logger.Warn(message?.ToString());
        public void Warn(object message, Exception exception) => _logger.Warn(exception, message?.ToString());
        public void Error(object message) => _logger.Error(message?.ToString());
        public void Error(object message, Exception exception) => _logger.Error(exception, message?.ToString());
        public void Fatal(object message) => _logger.Fatal(message?.ToString());
        public void Fatal(object message, Exception exception) => _logger.Fatal(exception, message?.ToString());
    }
}
