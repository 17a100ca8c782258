/*
 * Sets up NLog behind the ServiceStack logging facade. InitFactory must run first: it sets the log
 * folder and name that GetLogger and SendReport use, and it writes Info-to-Fatal lines to a file
 * and to the console. SendReport adds or removes an extra errors-only report file. The user and
 * collection values appear in each line through global diagnostics variables.
 */
using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using ServiceStack.Logging;
using ServiceStack.Logging.NLogger;
using ILog = ServiceStack.Logging.ILog;
using LogManager = ServiceStack.Logging.LogManager;

namespace Renvetec.Framework
{
    /// <summary>
    /// Logs of the server: NLog files in the application data folder ("user" and "collection" variables in every line),
    /// and the error report file when reports are sent.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Used as the logger name and the file names. Until InitFactory is called, loggers are
        /// named "Renvetec".
        /// </summary>
        private static string _name = "Renvetec";

        public static string LogFolder { get; private set; }

        public static void InitFactory(string name)
        {
            _name = name;
            // For example, with the name "Renvetec" the folder is "<LocalAppData>/Renvetec/Logs"
            // and the file is "Renvetec.log".
            LogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name, "Logs");
            Directory.CreateDirectory(LogFolder);

            var config = new LoggingConfiguration();
            var layout = "${longdate} ${level:uppercase=true} [${gdc:item=user}] [${gdc:item=collection}] ${logger} ${message} ${exception:format=tostring}";
            var file = new FileTarget("file") { FileName = Path.Combine(LogFolder, name + ".log"), Layout = layout };
            // Debug lines match no rule, so LogType.Debug messages are not written.
            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, file);
            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, new ConsoleTarget("console") { Layout = layout });
            NLog.LogManager.Configuration = config;

            // After this line, ServiceStack loggers write through the NLog setup above.
            LogManager.LogFactory = new NLogFactory();
        }

        /// <summary>
        /// Errors are also written in the report file that goes with the diagnostics.
        /// </summary>
        public static void SendReport(bool send)
        {
            var config = NLog.LogManager.Configuration;
            // This does nothing until some configuration exists, for example the one InitFactory
            // builds.
            if (config == null)
                return;

            var report = config.FindTargetByName("report");
            // Calling this twice with the same value changes nothing, because the target is looked
            // up by name first.
            if (send && report == null)
            {
                config.AddRule(NLog.LogLevel.Error, NLog.LogLevel.Fatal,
                    new FileTarget("report") { FileName = Path.Combine(LogFolder, _name + ".report.log") });
            }
            else if (!send && report != null)
            {
                config.RemoveTarget("report");
            }
            // Loggers that already exist pick up the added or removed target only through this
            // call.
            NLog.LogManager.ReconfigExistingLoggers();
        }

        public static ILog GetLogger()
        {
            return LogManager.GetLogger(_name);
        }

        public static void SetUserVariableNlog(string user)
        {
            // This is a process-wide value rather than a per-thread one, so the latest call sets
            // the user shown on all threads.
            GlobalDiagnosticsContext.Set("user", user);
        }

        public static void SetCollectionVariableNlog(string collection)
        {
            GlobalDiagnosticsContext.Set("collection", collection);
        }
    }
}
