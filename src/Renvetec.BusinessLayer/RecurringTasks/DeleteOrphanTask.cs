/*
 * Recurring task, with a default interval of thirty days, that removes the items the item
 * repository reports as orphans. It opens a repository for the given user paths and returns at
 * once when there are no items. Otherwise it deletes each orphan id and then saves every deletion
 * in one call.
 */
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.DataAccessLayer.Repositories;


namespace Renvetec.BusinessLayer.RecurringTasks
{
    public class DeleteOrphanTask : RecurringTasks
    {
        protected override TaskType Type
        {
            get { return TaskType.DeleteOrphan; }
        }

        protected override System.TimeSpan DefaultTimeSpan
        {
            get { return System.TimeSpan.FromDays(30); }
        }

        public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
        {
            using (var repository = new Repository(userPaths))
            {
                if (!repository.Entities.Items.Any())
                    return;

                foreach (var itemId in repository.ItemRepository.GetOrphanItems())
                {
                    repository.ItemRepository.Delete(itemId, true);
                }

                await repository.SaveChangesAsync();
            }
        }
    }
}
