/*
 * Clears the disabled flag on every group in the user's collection and saves. ToList loads all
 * groups before any flag changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Tasks;

namespace Renvetec.BusinessLayer.RecurringTasks
{
	public class ReactivateGroupsTask : RecurringTasks
	{
		protected override TimeSpan DefaultTimeSpan
		{
			get { return TimeSpan.Zero; }
		}

		protected override TaskType Type
		{
			get { return TaskType.ReactivateGroups; }
		}

		public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
		{
			using (var repository = new DataAccessLayer.Repositories.Repository(userPaths))
			{
				repository.Entities.Groups.ToList().ForEach(g => g.IsDisabled = false);
				await repository.SaveChangesAsync();
			}
		}
	}
}
