/*
 * Per-user, per-collection queue of new media: enqueue items, read all of them or one, remove
 * given items, and run or cancel a scan.
 */
using System;
using Renvetec.Api.Common.Requests;

namespace Renvetec.BusinessLayer.Tasks
{
    public interface IScanManager
    {
        void Enqueue(Guid userId, string collection, NewMedia[] newfiles);
        NewMedia[] GetNewMedias(Guid userId, string collection);
        NewMedia GetNewMedia(Guid userId, string collection);
        void Remove(Guid userId, string collection, params NewMedia[] newMedias);
        void RunScan(Guid authKey, string collection);
        void CancelScan(Guid authKey, string collection);
    }
}
