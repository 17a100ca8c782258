using System;
using System.Threading;

namespace Renvetec.Framework
{
    /// <summary>
    /// Credentials that the network accesses of the current request use until it is disposed
    /// (logon type 9, "new credentials": the local accesses keep the identity of the server)
    /// </summary>
    public class ImpersonateUser : IDisposable
    {
        /// <summary>
        /// AsyncLocal flows into awaited continuations and child tasks. A value set inside a child
        /// flow does not reach the caller.
        /// </summary>
        private static readonly AsyncLocal<ImpersonateUser> CurrentUser = new AsyncLocal<ImpersonateUser>();
        private readonly ImpersonateUser _previous;

        public ImpersonateUser(string userName, string domain, string password, int logonType)
        {
            UserName = userName;
            Domain = domain;
            Password = password;
            LogonType = logonType;
            // Instances nest. Each one remembers the one before it and becomes Current as soon as
            // it is constructed.
            _previous = CurrentUser.Value;
            CurrentUser.Value = this;
        }

        /// <summary>The credentials in force, or null</summary>
        public static ImpersonateUser Current
        {
            get { return CurrentUser.Value; }
        }

        public string UserName { get; private set; }
        public string Domain { get; private set; }
        public string Password { get; private set; }
        public int LogonType { get; private set; }

        public void Dispose()
        {
            // This restores the previous instance, so instances must be disposed in reverse order
            // of creation. Otherwise Current points at an instance that was already disposed.
            CurrentUser.Value = _previous;
        }
    }
}
