/*
 * Opens a connection to the root of a remote computer (\\name) through the Windows networking API,
 * under a given user name and password, and cancels that connection on dispose. The constructor is
 * private, so callers go through AccessByIpOrHostname, which connects at once. A failed connect
 * throws, so no object is returned for it. The object belongs in a using block so the connection
 * ends when the work on the shares ends.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Renvetec.Framework
{
    /// <summary>
    /// A connection to the shares of a Windows computer with other credentials (WNetAddConnection2), closed on dispose
    /// </summary>
    public class NetworkShareAccesser : IDisposable
    {
        /// <summary>
        /// Passed to the API by reference with a sequential Unicode layout, so the field order must
        /// match the native NETRESOURCE structure and must not be changed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type = 1; // RESOURCETYPE_DISK
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// The same "\\computer" text is used to connect and to cancel, so Dispose cancels the
        /// connection that was made.
        /// </summary>
        private readonly string _remoteUncName;

        public string RemoteComputerName { get; private set; }

        private NetworkShareAccesser(string remoteComputerName, string userName, string password)
        {
            RemoteComputerName = remoteComputerName;
            _remoteUncName = @"\\" + remoteComputerName;

            // Only RemoteName is set and LocalName stays null, so no drive letter is mapped. Flags
            // 0 means the connection is not remembered for later logons. Any non-zero code is a
            // Win32 error and becomes the exception.
            var result = WNetAddConnection2(new NetResource { RemoteName = _remoteUncName }, password, userName, 0);
            if (result != 0)
                throw new Win32Exception(result, "Unable to connect to " + _remoteUncName);
        }

        public static NetworkShareAccesser AccessByIpOrHostname(string remoteComputerName, string userName, string password)
        {
            return new NetworkShareAccesser(remoteComputerName, userName, password);
        }

        public void Dispose()
        {
            // force true cancels the connection even while files on the remote computer are still
            // open. The return code is not checked.
            WNetCancelConnection2(_remoteUncName, 0, true);
        }
    }
}
