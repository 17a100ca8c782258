/*
 * Console entry point for the NAS server. It starts the NAS controller and writes the server
 * version and process id files next to the executable. It then blocks the main thread in a
 * one-second polling loop. The loop ends only when the ProcessExit handler sets the shared
 * _isDisposed flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using Renvetec.BusinessLayer;
using Renvetec.Common;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer.PathHelpers;
using Renvetec.BusinessLayer.Versioning;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Threading;
using Renvetec.Models;

namespace Renvetec.Server.NAS
{
    class Program
    {
        private static RenvetecController _renvetecController;
        private static bool _isDisposed = false;

        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.ProcessExit += SigTermReceived;
            // Applies process-wide to ServicePointManager-based requests and accepts a server
            // certificate only when validation reported no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, ssl) => { return ssl == SslPolicyErrors.None; };
            try
            {
                _renvetecController = new NasRenvetecController(ServerRuntimeType.NAS);
                File.WriteAllText(Path.Combine(UserPaths.RenvetecExePath, "ServerVersion.txt"), ServerVersion.GetVersion().ToString().Replace(".", ""));
                SaveProcessId();
                var result = _renvetecController.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Any startup failure prints only the message and returns without entering the
                // wait loop, so the process ends.
                return;
            }

            WaitUntilStopIsRequired();
        }

        static void SaveProcessId()
        {
            var process = Process.GetCurrentProcess();
            File.WriteAllText(Path.Combine(UserPaths.RenvetecExePath, "process.txt"), process.Id.ToString());
        }

        private static void SigTermReceived(object sender, EventArgs e)
        {
            Console.WriteLine("SIGTERM signal received");
            _isDisposed = true;
        }

        private static void WaitUntilStopIsRequired()
        {
            // The loop checks the flag once per second, so shutdown is noticed up to one second
            // after the handler runs.
            while(!_isDisposed)
            {
                Thread.Sleep(1000);
            }
        }
    }
}
