/*
 * Recurring task, with a zero default interval, that passes every item's existing title back
 * through the item repository's SetItemTitle, so whatever that method derives from a title is
 * refreshed for all items.
 */
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Repositories;
using TaskItem = Renvetec.BusinessLayer.Tasks.TaskItem;


namespace Renvetec.BusinessLayer.RecurringTasks
{
    public class FormatTitleForFilterTask : RecurringTasks
    {
        protected override System.TimeSpan DefaultTimeSpan
        {
            get
            {
                return System.TimeSpan.Zero;
            }
        }

        protected override TaskType Type
        {
            get
            {
                return TaskType.FormatTitleForFilter;
            }
        }

        public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
        {
            using (var repository = new Repository(userPaths))
            {
                foreach (var item in repository.Entities.Items)
                {
                    repository.ItemRepository.SetItemTitle(item, item.Title);
                }

                // A single save after the loop commits the work for all items; if the loop throws,
                // this save is never reached.
                await repository.SaveChangesAsync();
            }
        }
    }
}
