/*
 * Wraps two synchronous seen-state operations of the item repository in Task.Run so callers can
 * await them; each returns the Guid array that the repository call produces.
 */
using System;
using System.Threading.Tasks;
using Renvetec.Models.Common;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Tasks
{
    public class ChangeStateTask
    {
        private readonly Repository _repository;

        public ChangeStateTask(Repository repository)
        {
            _repository = repository;
        }

        public Task<Guid[]> DoWorkAsync(Guid uniqueId, SeenState newState)
        {
            return Task.Run(() => _repository.ItemRepository.SetGroupSeenState(uniqueId, newState, true));
        }

        public Task<Guid[]> RefreshAsync(Guid uniqueId)
        {
            // Relocation awaits this after each successful relocate, between two SaveChanges
            // calls.
            return Task.Run(() => _repository.ItemRepository.RefreshGroupSeenState(uniqueId));
        }
    }
}
