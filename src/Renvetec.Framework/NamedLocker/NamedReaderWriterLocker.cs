using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Renvetec.Framework.NamedLocker
{
    /// <summary>
    /// One reader/writer lock per name (for instance one per user database).
    /// </summary>
    public class NamedReaderWriterLocker
    {
        private readonly ConcurrentDictionary<string, ReaderWriterLockSlim> _locks = new ConcurrentDictionary<string, ReaderWriterLockSlim>();

        private ReaderWriterLockSlim GetLock(string name)
        {
            // SupportsRecursion lets code that already holds a name's lock take it again on the
            // same thread. Entries are never removed, so one lock stays for each name ever used.
            return _locks.GetOrAdd(name, s => new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion));
        }

        /// <summary>
        /// Runs the action under the write lock of the name; false when the lock could not be taken.
        /// </summary>
        public bool TryRunWithWriteLock(string name, Action action, int millisecondsTimeout = Timeout.Infinite)
        {
            var rwLock = GetLock(name);
            // With Timeout.Infinite this waits as long as needed. With a timeout, false is
            // returned without running the action.
            if (!rwLock.TryEnterWriteLock(millisecondsTimeout))
                return false;

            try
            {
                action();
                return true;
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }
    }
}
