/*
 * Disables, without deleting, active items that GetActiveEmptyItems reports as empty, working
 * bottom-up: seasons first, then TV shows and collections. The seasons are saved before the second
 * query, so that query runs against stored data that already has them disabled.
 */
using System;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Plugin.IMDB;
using Renvetec.Plugin.TMDB;
using Renvetec.Plugin.TheTVDB;
using Renvetec.Plugin.RenvetecDb;

namespace Renvetec.BusinessLayer.RecurringTasks
{
	public class DeleteEmptyItemsTask : RecurringTasks
	{
		protected override TaskType Type
		{
			get { return TaskType.DeleteEmptyItems; }
		}

		protected override TimeSpan DefaultTimeSpan
		{
			get { return TimeSpan.Zero; }
		}

		public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
		{
			using (var repository = new DataAccessLayer.Repositories.Repository(userPaths))
			{
				foreach (var item in repository.ItemRepository.GetActiveEmptyItems(new[] { Renvetec.Models.Common.ItemType.TVShowSeason }))
				{
					item.IsDisabled = true;
				}

				await repository.SaveChangesAsync();

				foreach (var item in repository.ItemRepository.GetActiveEmptyItems(new[] { Renvetec.Models.Common.ItemType.TVShow, Renvetec.Models.Common.ItemType.Collection }))
				{
					item.IsDisabled = true;
				}

				await repository.SaveChangesAsync();
			}
		}
	}
}
