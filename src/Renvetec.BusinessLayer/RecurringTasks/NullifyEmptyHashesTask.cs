/*
 * Recurring task, with a zero default interval, that sets to null every video hash made of sixteen
 * zero characters and leaves other hashes untouched. It returns at once when there are no videos
 * and otherwise saves all changes in one call.
 */
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.RecurringTasks
{
    public class NullifyEmptyHashesTask : RecurringTasks
    {
        protected override TaskType Type
        {
            get { return TaskType.NullifyEmptyHashes; }
        }

        protected override System.TimeSpan DefaultTimeSpan
        {
            get { return System.TimeSpan.Zero; }
        }

        public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
        {
            using (var repository = new Repository(userPaths))
            {
                if (!repository.Entities.Videos.Any())
                    return;

                foreach (var video in repository.Entities.Videos)
                {
                    // This is the same literal that ScrapFromHash rejects before a lookup.
                    if (video.Hash == "0000000000000000")
                        video.Hash = null;
                }

                await repository.SaveChangesAsync();
            }
        }
    }
}
