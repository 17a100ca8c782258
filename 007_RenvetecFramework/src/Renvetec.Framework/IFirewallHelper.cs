using System;
using System.Collections;

namespace Renvetec.Framework
{
    public interface IFirewallHelper
    {
        bool IsFirewallInstalled { get; }
        bool IsFirewallEnabled { get; }
        bool AppAuthorizationsAllowed { get; }
        void GrantAuthorization(string applicationFullPath, string appName, int protocol);
        void GrantAuthorization(string appName, int port, int protocol);
        void RemoveAuthorization(string applicationFullPath);
        bool HasAuthorization(int port, int protocol);
        bool HasAuthorization(string applicationFullPath, int protocol);
        ICollection GetAuthorizedAppPaths(int protocol);
    }

    public class FirewallHelperException : Exception
    {
        public FirewallHelperException(string message)
            : base(message)
        {
        }
    }
}
