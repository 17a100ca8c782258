/*
 * Checks that the local firewall allows traffic on one port for both protocol numbers 6 and 17,
 * and tries to grant access when it does not. CheckFirewall first works in-process through
 * CheckProtocole. If that fails or throws, it starts the console tool elevated to add the rules,
 * then checks the firewall again.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Tasks
{
    public class WebDiagnosticTask
    {
        private readonly int _port;

        public WebDiagnosticTask(int port)
        {
            _port = port;
        }

        /// <summary>
        /// A missing or disabled firewall counts as success. Exceptions from the in-process attempt
        /// are logged and fall through to the elevated attempt. Failed is returned when the process
        /// cannot be started or the rules are still absent afterwards.
        /// </summary>
        public async Task<StepState> CheckFirewall()
        {
            StepState state;
            try
            {
                var fireWall = FirewallHelper.Create();
                if (!fireWall.IsFirewallInstalled)
                    return StepState.Succeed;

                if (!fireWall.IsFirewallEnabled)
                    return StepState.Succeed;

                // Because && short-circuits, protocol 17 is not tried when 6 fails, and both are
                // then left to the elevated step.
                if (CheckProtocole(fireWall, 6) && CheckProtocole(fireWall, 17))
                    return StepState.Succeed;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            try
            {
                // The "runas" verb asks Windows to run the console tool with elevation, which may
                // prompt the user. The call then blocks until the tool exits.
                var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "Renvetec.Console.exe",
                    Arguments = "FireWall " + _port,
                    Verb = "runas",
                    WorkingDirectory = UserPaths.RenvetecExePath
                });
                if (process != null)
                {
                    process.WaitForExit();
                }
                else
                {
                    return StepState.Failed;
                }
                // A new helper is created to check the rules after the console tool has run.
                var newFireWall = FirewallHelper.Create();
                if (newFireWall.HasAuthorization(_port, 6) && newFireWall.HasAuthorization(_port, 17))
                    return StepState.Succeed;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
            }

            state = StepState.Failed;
            return state;
        }

        /// <summary>
        /// Returns true if the port is already allowed for the protocol, or becomes allowed after
        /// GrantAuthorization. Exceptions are logged and rethrown, so CheckFirewall moves on to its
        /// elevated step.
        /// </summary>
        private bool CheckProtocole(IFirewallHelper firewallHelper, int protocole)
        {
            try
            {
                if (firewallHelper.HasAuthorization(_port, protocole))
                    return true;

                firewallHelper.GrantAuthorization("Renvetec", _port, protocole);

                if (firewallHelper.HasAuthorization(_port, protocole))
                    return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
                throw;
            }
            return false;
        }
    }
}
