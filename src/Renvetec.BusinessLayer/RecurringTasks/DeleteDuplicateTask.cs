/*
 * Removes duplicate video items and duplicate links from a user's collection in a recurring run.
 * Items are handled first, then links, and both sets of removals are committed by a single save at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Pictures;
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
	public class DeleteDuplicateTask : RecurringTasks
	{
		protected override TaskType Type
		{
			get { return TaskType.DeleteDuplicate; }
		}

		protected override TimeSpan DefaultTimeSpan
		{
			get { return TimeSpan.Zero; }
		}

		public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
		{
			using (var repository = new DataAccessLayer.Repositories.Repository(userPaths))
			{
				// An empty item table ends the run without touching links.
				if (!repository.Entities.Items.Any())
				{
					return;
				}

				DeleteDuplicateItem(taskItem, repository);
				DeleteDuplicateLink(repository);
				await repository.SaveChangesAsync();
			}
		}

		private static void DeleteDuplicateLink(DataAccessLayer.Repositories.Repository repository)
		{
			foreach (var linkToDelete in repository.LinkRepository.GetOneOfDuplicateLink())
			{
				repository.Entities.Links.Remove(linkToDelete);
			}
		}

		private static void DeleteDuplicateItem(TaskItem taskItem, DataAccessLayer.Repositories.Repository repository)
		{
			var duplicates = repository.VideoRepository.GetAllDuplicates();
			// Progress counts from zero to the number of duplicate groups, with each group's key
			// shown as the current info.
			taskItem.MaxValue = duplicates.Count;

			foreach (var d in duplicates)
			{
				taskItem.CurrentValue++;
				taskItem.Info = d.Key;
				// In each group the earliest created entry is kept. It takes over the hash of the
				// most recently modified entry when that hash is not blank, so the oldest copy
				// survives carrying the newest hash.
				var itemToKeep = d.Value.OrderBy(k => k.Item.Creation).FirstOrDefault();
				var lastModifiedItem = d.Value.OrderByDescending(k => k.Item.Modification).FirstOrDefault();

				if (itemToKeep != null && lastModifiedItem != null)
				{
					if (!string.IsNullOrWhiteSpace(lastModifiedItem.Video.Hash))
					{
						itemToKeep.Video.Hash = lastModifiedItem.Video.Hash;
					}

					foreach (var duplicateItem in d.Value)
					{
						// Compared by reference. Every other entry has its item removed, along
						// with any scan errors recorded for its video path.
						if (duplicateItem != itemToKeep)
						{
							repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(
								duplicateItem.Video.Path);
							repository.Entities.Items.Remove(duplicateItem.Item);
						}
					}

					Console.WriteLine(d.Key);
				}
			}
		}
	}
}
