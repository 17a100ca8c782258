/*
 * Starts the server. It registers process-wide exception logging and a case-insensitive SQLite
 * IndexOf function, then runs startup actions in order until one fails, whose StartResult key is
 * returned. The migration manager is built from a fixed list of migration tasks. The ServiceStack
 * host is restarted on the configured port, and StartService, StopService and StatusService share
 * the _renvetecAppHost and _hasStarted state. The static Instance and ServerRuntimeType properties
 * let other code reach the running controller and the runtime that Start recorded.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using ServiceStack.Common;
using ServiceStack.Logging;
using ServiceStack.Text;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Configuration;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.BusinessLayer.Migration;
using Renvetec.BusinessLayer.Native;

namespace Renvetec.BusinessLayer
{
    /// <summary>
    /// Exposes IndexOf(needle, haystack) to SQL once Start has registered it; the result is
    /// 1-based, so it can be used like SQL's position functions, where 0 means not found.
    /// </summary>
    [SQLiteFunction(Name = "IndexOf", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class SQLiteCaseIndexOf : SQLiteFunction
    {
        /// <summary>
        /// String.IndexOf returns -1 when the needle is absent, so adding one maps that to 0.
        /// Example: IndexOf('b', 'ABC') gives 1 + 1 = 2, and IndexOf('', 'ABC') gives 1 because an
        /// empty needle matches at position 0.
        /// </summary>
        public override object Invoke(object[] args)
        {
            return (((args[1] as string).IndexOf(args[0] as string, StringComparison.OrdinalIgnoreCase)) + 1);
        }
    }

    public abstract class RenvetecController
    {
        #region Members

        /// <summary>
        /// Set by LogInit; it stays null until that method has run.
        /// </summary>
        protected ILog Logger;
        private IRenvetecAppHost _renvetecAppHost;

        /// <summary>
        /// Set only after the host's Start call has returned, so StatusService reports false for a
        /// host that is initialised but not listening.
        /// </summary>
        private bool _hasStarted;

        public static RenvetecController Instance { get; set; }

        #endregion Members

        #region Methods to override

        protected abstract void NinjectInit();
        protected abstract void ApiKeysInit();
        public abstract StartResult Start();

        #endregion Methods to override

        protected StartResult Start(ServerRuntimeType serverRuntime, Dictionary<StartResult, Action> actions)
        {
            // Stored first because StartService reads it to decide whether to load configuration
            // or force port 80.
            ServerRuntimeType = serverRuntime;

            // These handlers are added on every call, so calling Start twice logs each unhandled
            // or unobserved exception twice.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;
            SQLiteFunction.RegisterFunction(typeof(SQLiteCaseIndexOf));
            
            // Actions run in the dictionary's enumeration order. The first one that throws is
            // logged, its key is returned, and none of the later actions run.
            foreach (var action in actions)
            {
                try
                {
                    action.Value.Invoke();
                }
                catch (Exception ex)
                {
                    LogFormater.LogMessage(LogType.Error, "RenvetecController", null, ex, new List<string> { "Erreur lors du lancement du serveur", string.Format("{0}", action) });
                    return action.Key;
                }
            }

            return StartResult.Success;
        }

        public static void InitMigrationManager()
        {
            // Tasks are passed in this array order, which is not strictly ascending:
            // MigrationToV21(false) sits before V19 and V20, and MigrationToV21(true) comes after
            // them. The required client version is passed alongside the list.
            Repository.MigrationManager = new MigrationManager(
                new MigrationTask[] { 
                    new MigrationToV01(), 
                    new MigrationToV02(),
                    new MigrationToV04(),
                    new MigrationToV06(),
                    new MigrationToV07(),
                    new MigrationToV08(),
                    new MigrationToV09(),
                    new MigrationToV10(),
                    new MigrationToV12(),
                    new MigrationToV14(),
                    new MigrationToV17(),
                    new MigrationToV21(false),
                    new MigrationToV19(),
                    new MigrationToV20(), 
                    new MigrationToV21(true),
                    new MigrationToV23(),
                    new MigrationToV24(),
                    new MigrationToV25(),
                    new MigrationToV26(),
                    new MigrationToV27(),
                    new MigrationToV28(),
                    new MigrationToV29(),
                    new MigrationToV30(),
                    new MigrationToV31(),
                    new MigrationToV32(),
                    new MigrationToV34(),
                    new MigrationToV35(),
                    new MigrationToV36(),
                    new MigrationToV37(),
                    new MigrationToV38(),
                    new MigrationToV39(),
                    new MigrationToV40(),
                    new MigrationToV41(),
                    new MigrationToV42(),
                    new MigrationToV43(),
                    new MigrationToV44(),
                    new MigrationToV45(),
                    new MigrationToV46(),
                    new MigrationToV47(),
                    new MigrationToV48(),
                    new MigrationToV50(),
                    new MigrationToV51(),
                    new MigrationToV52(),
                    new MigrationToV54(),
                    new MigrationToV55(),
                    new MigrationToV56(),
                    new MigrationToV57(),
                    new MigrationToV58(),
                    new MigrationToV59(),
                    new MigrationToV60(),
                    new MigrationToV61(),
                    new MigrationToV63(),
                    new MigrationToV65(),
                    new MigrationToV66(),
                    new MigrationToV67(),
                    new MigrationToV68(),
                    new MigrationToV69(),
                    new MigrationToV70(),
                    new MigrationToV71(),
                    new MigrationToV72(),
                    new MigrationToV73(),
                    new MigrationToV74(),
                    new MigrationToV75(),
                    new MigrationToV76(),
                }, Versioning.ServerVersion.UNITY_VERSION_REQUIRED);
        }

        protected void LogInit()
        {
            LogHelper.InitFactory("Renvetec");
            // Called before Logger is fetched, so the factory is initialised before the logger is
            // requested.
            LogHelper.SendReport(true);
            Logger = LogHelper.GetLogger();

            LogFormater.LogMessage(LogType.Info, "", "", null, new List<string> { "Started" });
        }

        protected void RegisterLicense()
        {
            try
            {
                Licensing.RegisterLicense("YOUR-SERVICESTACK-LICENSE-KEY");

                // DateTimes are written as their raw tick count in invariant culture, whatever
                // their Kind. For example, DateTime.MinValue becomes "0".
                JsConfig<DateTime>.SerializeFn = time => time.Ticks.ToString(CultureInfo.InvariantCulture);
                // Reading assumes the ticks are UTC. Text that is not a valid long, such as an ISO
                // date string, falls back to ServiceStack's default parser.
                JsConfig<DateTime>.DeSerializeFn = time =>
                {
                    try
                    {
                        return new DateTime(long.Parse(time), DateTimeKind.Utc);
                    }
                    catch (Exception)
                    {
                        return JsConfig<DateTime>.RawDeserializeFn(time);
                    }
                };
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Info, "", "", ex, new List<string> { "Impossible de récupérer la license" });
                // The failure is logged and then rethrown, so a licensing or serializer setup
                // error still stops the caller.
                throw;
            }
        }

        public void StartService()
        {
            // Progress messages are collected here and written only when startup fails, so the log
            // shows how far startup got.
            List<string> logs = new List<string>();
            try
            {
                // Stops and disposes any previous host first, so calling this method again
                // restarts the service instead of opening a second listener.
                StopService();

                // This callback and the protocol setting apply to every outgoing HTTP connection
                // in the process. A certificate is accepted only when the SSL policy reports no
                // errors, and only TLS 1.2 is allowed.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                _renvetecAppHost = ServiceLocator.Current.GetInstance<IRenvetecAppHost>();
                // Init must run before Start is called on the host.
                _renvetecAppHost.Init();

                logs.Add("Starting ServiceStack");
                // When no runtime is available, configuration is not loaded and only the port is
                // set, to 80.
                if (ServerRuntimeType != ServerRuntimeType.NotAvailable)
                    ConfigurationManager.LoadConfiguration();
                else
                    ConfigurationManager.Configuration.Port = 80;

                var port = ConfigurationManager.Configuration.Port;

                logs.Add("Starting ServiceStack on port : " + port);
                _renvetecAppHost.Start("http://+:" + port + "/");

                logs.Add("ServiceStack started");
                _hasStarted = true;
            }
            catch (Exception ex)
            {
                logs.Add("Erreur lors du démarrage de Service Stack");
                LogFormater.LogMessage(LogType.Info, "", "", ex, logs);
                throw;
            }
        }

        protected void SetNativeLibraryPath()
        {
            try
            {
                // Adds the "lib" folder next to this assembly to the native DLL search path. A
                // failure is logged but not rethrown, so startup continues.
                NativeKernel32Calls.SetDllDirectory(Path.Combine(Path.GetDirectoryName(typeof(RenvetecController).Assembly.Location), "lib"));
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Info, "", "", ex, new List<string> { "Erreur lors de l'initialisation des libaries natives" });
            }
        }

        public void StopService()
        {
            // Stop runs before Dispose, and the field is cleared so that StatusService and later
            // StartService calls see no host. When no host exists, only the flag is reset.
            if (_renvetecAppHost != null)
            {
                _renvetecAppHost.Stop();
                _renvetecAppHost.Dispose();
                _renvetecAppHost = null;
            }

            _hasStarted = false;
        }

        public bool StatusService()
        {
            // Both conditions are needed: after a failed start, the host can exist while
            // _hasStarted is still false.
            return _renvetecAppHost != null && _hasStarted;
        }

        public static ServerRuntimeType ServerRuntimeType { get; private set; }

        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;

            // ExceptionObject can hold a non-Exception object; such objects are not logged.
            if (ex == null)
                return;

            LogFormater.LogMessage(LogType.Info, "", "", ex, new List<string> { "Erreur loggée par CurrentDomainUnhandledException" });
        }

        private void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Flatten expands nested AggregateExceptions, so each underlying exception is logged
            // as its own entry.
            foreach (var ex in e.Exception.Flatten().InnerExceptions)
                LogFormater.LogMessage(LogType.Info, "", "", ex, new List<string> { "Erreur loggée par TaskSchedulerUnobservedTaskException" });
            // Marks the task exception as observed, so the runtime treats it as handled.
            e.SetObserved();
        }
    }
}
