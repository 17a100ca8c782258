using System;
using System.Collections.Concurrent;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Stats
{
    /// <summary>
    /// A request being served: who asked what, and since when
    /// </summary>
    public class StatEntry
    {
        public Guid Id { get; set; }
        public string RequestName { get; set; }
        public Guid AuthKey { get; set; }
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
    }

    /// <summary>
    /// The requests in progress on this server; a request that ends is logged with its duration
    /// </summary>
    public class LocalStatHelper : IStatHelper
    {
        /// <summary>
        /// Static, so every instance on this server shares one set of requests in progress, keyed
        /// by StatEntry.Id.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, StatEntry> Entries = new ConcurrentDictionary<Guid, StatEntry>();

        public void Update(StatEntry statEntry, bool delete)
        {
            if (delete)
            {
                StatEntry removed;
                Entries.TryRemove(statEntry.Id, out removed);
            }
            else
            {
                // The indexer overwrites any entry already stored under the same Id.
                Entries[statEntry.Id] = statEntry;
            }
        }

        public void Update(StatEntry statEntry)
        {
            Update(statEntry, false);
        }

        public void Update(Guid statEntry)
        {
            StatEntry entry;
            // TryRemove ends a request at most once; an id never stored, or already ended, logs
            // nothing.
            if (Entries.TryRemove(statEntry, out entry))
            {
                entry.End = DateTime.UtcNow;
                // Start must be UTC like End. Example: a start at 10:00:00.000 and an end at
                // 10:00:01.250 log 1250 ms.
                LogHelper.GetLogger().Debug(string.Format("{0} ({1}) : {2} ms", entry.RequestName, entry.AuthKey, (entry.End.Value - entry.Start).TotalMilliseconds));
            }
        }
    }
}
