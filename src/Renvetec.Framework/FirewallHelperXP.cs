/*
 * Works with the pre-Vista Windows firewall through COM objects created from their ProgIDs. A
 * missing ProgID or a failed creation leaves fwMgr null. In that case IsFirewallInstalled is
 * false, and anything that goes through Profile throws FirewallHelperException. GrantAuthorization
 * adds a globally open port under the application's name unless HasAuthorization already finds a
 * matching one.
 */
using System;
using NetFwTypeLib;

namespace Renvetec.Framework
{
    /// <summary>
    /// Windows firewall before Vista (HNetCfg.FwMgr): authorized applications and globally open ports of the current profile.
    /// </summary>
    class FirewallHelperXP : IFirewallHelper
    {
        private readonly INetFwMgr fwMgr;

        public FirewallHelperXP()
        {
            Type tNetFwMgr = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
            if (tNetFwMgr != null)
            {
                try
                {
                    // An exception is turned into "no firewall" rather than passed to the caller.
                    fwMgr = (INetFwMgr)Activator.CreateInstance(tNetFwMgr);
                }
                catch (Exception)
                {
                    fwMgr = null;
                }
            }
        }

        private INetFwProfile Profile
        {
            get
            {
                if (!IsFirewallInstalled)
                    throw new FirewallHelperException("Firewall is not installed.");
                // The current profile is read again on each access and is not cached.
                return fwMgr.LocalPolicy.CurrentProfile;
            }
        }

        public bool IsFirewallInstalled
        {
            get { return fwMgr != null && fwMgr.LocalPolicy != null && fwMgr.LocalPolicy.CurrentProfile != null; }
        }

        public bool IsFirewallEnabled
        {
            // The && keeps Profile from being touched, and so from throwing, when there is no
            // firewall.
            get { return IsFirewallInstalled && Profile.FirewallEnabled; }
        }

        private bool AppAuthorizationsAllowed
        {
            get { return IsFirewallInstalled && !Profile.ExceptionsNotAllowed; }
        }

        public void GrantAuthorization(string appName, int port, int protocol)
        {
            if (appName == null)
                throw new ArgumentNullException("appName");
            // This check happens before the port is looked up. A profile that forbids exceptions
            // therefore throws even if the port is already open.
            if (!AppAuthorizationsAllowed)
                throw new FirewallHelperException("Application exemptions are not allowed.");

            if (HasAuthorization(port, protocol))
                return;

            Type tPort = Type.GetTypeFromProgID("HNetCfg.FWOpenPort", false);
            var openPort = tPort == null ? null : (INetFwOpenPort)Activator.CreateInstance(tPort);
            if (openPort == null)
                throw new FirewallHelperException("Could not grant authorization: can't create INetFwOpenPort instance.");

            openPort.Name = appName;
            openPort.Port = port;
            openPort.Protocol = protocol;
            openPort.Enabled = true;
            // The port is enabled and open for all remote addresses of the current profile.
            Profile.GloballyOpenPorts.Add(openPort);
        }

        public bool HasAuthorization(int port, int protocol)
        {
            foreach (INetFwOpenPort openPort in Profile.GloballyOpenPorts)
            {
                // A protocol of 0 matches an open port of any protocol. Disabled entries never
                // count.
                if (openPort.Enabled && openPort.Port == port && (openPort.Protocol == protocol || protocol == 0))
                    return true;
            }
            return false;
        }
    }
}
