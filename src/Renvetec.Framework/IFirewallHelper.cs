/*
 * Contract for checking the firewall and opening a port in it, plus the exception that
 * implementations throw when they cannot.
 */
using System;

namespace Renvetec.Framework
{
    public interface IFirewallHelper
    {
        bool IsFirewallInstalled { get; }
        bool IsFirewallEnabled { get; }
        void GrantAuthorization(string appName, int port, int protocol);
        bool HasAuthorization(int port, int protocol);
    }

    public class FirewallHelperException : Exception
    {
        public FirewallHelperException(string message)
            : base(message)
        {
        }
    }
}
