using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Tasks;

namespace Renvetec.BusinessLayer.Scan
{
    /// <summary>
    /// The medias waiting to be scanned, one queue per user and collection
    /// </summary>
    public class LocalScanManager : IScanManager
    {
        /// <summary>
        /// One list per user and collection, keyed "userId/collection". Keys are never removed, so
        /// a queue emptied by Remove or CancelScan stays as an empty list.
        /// </summary>
        private readonly Dictionary<string, List<NewMedia>> _queues = new Dictionary<string, List<NewMedia>>();

        /// <summary>
        /// Not locked here: every caller must already hold the lock on _queues. A null collection
        /// gives the key "userId/", the same as an empty collection.
        /// </summary>
        private List<NewMedia> GetQueue(Guid userId, string collection)
        {
            var key = userId + "/" + collection;
            List<NewMedia> queue;
            if (!_queues.TryGetValue(key, out queue))
            {
                queue = new List<NewMedia>();
                _queues.Add(key, queue);
            }
            return queue;
        }

        public void Enqueue(Guid userId, string collection, NewMedia[] newfiles)
        {
            lock (_queues)
            {
                var queue = GetQueue(userId, collection);
                // A media already queued with the same Path and the same Hash is skipped. The same
                // path with a different hash is queued again.
                queue.AddRange(newfiles.Where(media => !queue.Any(k => k.Path == media.Path && k.Hash == media.Hash)));
            }
        }

        /// <summary>
        /// The medias waiting, left in the queue until they are removed
        /// </summary>
        public NewMedia[] GetNewMedias(Guid userId, string collection)
        {
            lock (_queues)
            {
                // Returns a copy, so callers can enumerate it outside the lock while the queue
                // changes.
                return GetQueue(userId, collection).ToArray();
            }
        }

        public NewMedia GetNewMedia(Guid userId, string collection)
        {
            lock (_queues)
            {
                // The oldest waiting media, or null when the queue is empty.
                return GetQueue(userId, collection).FirstOrDefault();
            }
        }

        public void Remove(Guid userId, string collection, params NewMedia[] newMedias)
        {
            lock (_queues)
            {
                // Matches with Contains, so removal depends on NewMedia's Equals. Medias not in
                // the queue are ignored.
                GetQueue(userId, collection).RemoveAll(newMedias.Contains);
            }
        }

        /// <summary>
        /// Scans the medias waiting in the queue
        /// </summary>
        public void RunScan(Guid authKey, string collection)
        {
            // Passes only the number of medias waiting at this moment. authKey is used as the user
            // id of the queue.
            new SCAS(new UserPaths(authKey, collection)).Enqueue(GetNewMedias(authKey, collection).Length);
        }

        /// <summary>
        /// Empties the queue: the scan stops after the media in progress
        /// </summary>
        public void CancelScan(Guid authKey, string collection)
        {
            lock (_queues)
            {
                GetQueue(authKey, collection).Clear();
            }
        }
    }
}
