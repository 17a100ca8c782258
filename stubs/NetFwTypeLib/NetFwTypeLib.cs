// Plain stand-in for NetFwTypeLib, the COM interop of the Windows firewall (FirewallAPI.dll).
// Only the interfaces the firewall helpers use; there is no Windows firewall here, so
// Type.GetTypeFromProgID("HNetCfg.*") answers null and the helpers report no firewall installed.
using System.Collections;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1
    }

    public interface INetFwRule
    {
        string Name { get; set; }
        string ApplicationName { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        string InterfaceTypes { get; set; }
        bool Enabled { get; set; }
        NET_FW_ACTION_ Action { get; set; }
    }

    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);
        void Remove(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int Port { get; set; }
        int Protocol { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        void Add(INetFwOpenPort port);
    }

    public interface INetFwProfile
    {
        bool FirewallEnabled { get; set; }
        bool ExceptionsNotAllowed { get; set; }
        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }
}
