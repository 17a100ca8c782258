/*
 * Groups movies into "sagas", which are custom group items tied to a movie collection that the
 * TMDB scraper finds for a movie. Each public entry point builds a Repository from the caller's
 * auth key and collection name and disposes it when done. Lookups go through ScraperIdsController,
 * which gives the item's scraper ids, then through the scraper, which gives the collection in the
 * culture's two-letter language. Creating a saga also stores a Scraper row linking the group to
 * the collection id, sets soundtrack ids and sets picture hashes. Callers, not the helpers, call
 * SaveChanges.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Soundtracks;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Plugin.TMDB;
using Renvetec.ScraperIdsManagement;
using ScraperName = Renvetec.Models.Common.ScraperName;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.BusinessLayer.Saga
{
	public class SagaRequestHandler
	{
		/// <summary>
		/// A single scraper instance is shared by every call made on this handler.
		/// </summary>
		private readonly TmdbScraper _scraper = new TmdbScraper();

		#region Private API

		/// <summary>
		/// Returns the TmdbId stored in the item's scraper ids, or null when the item has no ids.
		/// </summary>
		private async Task<string> GetTmdbId(Repository repository, Guid itemId)
		{
			var item = ScraperIdsController.Instance.GetIdsByItemId(repository, itemId);
			string imdbId = null;
			if (item != null)
			{
				imdbId = item.TmdbId;
			}
			return imdbId;
		}

		/// <summary>
		/// Returns null when the item has no scraper ids or their ZMediaDbId renders as blank.
		/// Otherwise it asks the scraper for the movie's collection in the language of the
		/// repository's culture, such as "fr" for a French culture.
		/// </summary>
		private async Task<BelongsToCollection> GetCollection(Repository repository, Guid itemId)
		{

			//Get ids of the item
			var st = ScraperIdsController.Instance.GetIdsByItemId(repository, itemId);
			//check if zmediaDbId is null
			if (String.IsNullOrWhiteSpace(st?.ZMediaDbId.ToString()))
			{
				return null;
			}
			
			var cultureInfo = repository.SettingsRepository.GetCulture();
			return await _scraper.GetCollectionIdForMovie(st, cultureInfo.TwoLetterISOLanguageName);
		}

		/// <summary>
		/// Returns null for a null or empty id list. Otherwise it creates the group and, when the
		/// first item belongs to a collection, decorates the group from that collection. Nothing is
		/// saved here.
		/// </summary>
		private async Task<Item> CreateGroupAsync(Repository repository, string title, params Guid[] itemsToAdd)
		{
			if (itemsToAdd == null || itemsToAdd.Length == 0)
				return null;

			var result = repository.ItemRepository.CreateCustomGroup(title, itemsToAdd);

			// Only the first item decides which collection the new group is linked to.
			var collection = await GetCollection(repository, itemsToAdd.FirstOrDefault());
			// Get poster & backdrop images
			if (collection != null)
			{
				//Create saga attribute
				var newScraper = new Renvetec.Models.Scraper()
				{
					Id = Guid.NewGuid(),
					ItemId = result.Id,
					ScraperId = collection.Id,
					ScraperName = ScraperName.TheTvdb.ToString()
				};

				// The stored Scraper row is what later lookups by collection id use to find this
				// group as a saga.
				repository.VideoRepository.CreateScraper(newScraper);

				var posterUri = await _scraper.GetMovieGroupPoster(collection);
				var backdropUri = await _scraper.GetMovieGroupBackDrop(collection);
				// Must run after newScraper is built, because the soundtrack lookup uses its
				// ScraperId and ScraperName.
				AddSoundtrackToSaga(repository, result, newScraper);

				if (!String.IsNullOrEmpty(posterUri))
				{
					// A hash is only assigned when both the URI and the resulting hash are
					// non-empty, so an image that fails keeps the group's existing value.
					var posterHash = await Tasks.ChangePictureTask.GetHash(repository.UserPaths, posterUri, false);
					if (!String.IsNullOrEmpty(posterHash))
						result.PosterHash = posterHash;
				}

				if (!String.IsNullOrEmpty(backdropUri))
				{
					var backgroundHash = await Tasks.ChangePictureTask.GetHash(repository.UserPaths, backdropUri, false);
					if (!String.IsNullOrEmpty(backgroundHash))
						result.BackgroundHash = backgroundHash;
				}
			}


			return result;
		}

		/// <summary>
		/// Add the soundtrack allocated to the saga to the item.
		/// </summary>
		private void AddSoundtrackToSaga(Repository repository, Item item, Renvetec.Models.Scraper scraperInfo)
		{
			// The collection id is resolved to item ids under the converted item type and scraper
			// name. Without a match, the item's soundtrack fields are left unchanged.
			var apiItemType = ScraperIdsController.Instance.GetApiCommonItemTypeFromModelItemType(item.Type);
			var itemIds = ScraperIdsController.Instance.GetScraperIds(scraperInfo.ScraperId, apiItemType,
				ScraperNameConverter.Instance.StringScraperNameToEnum(scraperInfo.ScraperName));
			if (itemIds == null)
				return;

			var manager = SoundtrackManagerFactory.Create(repository.UserPaths.UserId, repository.UserPaths.Collection);
			item.PersonalSoundtrackId = SoundtrackHelper.GetPersonnalSoundtrackId(manager, repository.UserPaths.UserId, apiItemType, itemIds);
			item.DefaultSoundtrackId = SoundtrackHelper.GetDefaultSoundtrackId(manager, apiItemType, itemIds);
		}

		#endregion

		#region Public API

		/// <summary>
		/// Always reports Success. SagaName stays unset when the movie has no collection.
		/// </summary>
		public async Task<SagaNameResult> GetSagaNameForMovieAsync(SagaNameRequest sageNameRequest)
		{
			var result = new SagaNameResult();

			UserPaths userPath = new UserPaths(sageNameRequest.AuthKey, sageNameRequest.Collection);
			using (var repository = new Repository(userPath))
			{
				var collection = await GetCollection(repository, sageNameRequest.ItemId);
				if (collection != null)
				{
					result.SagaName = collection.Name;
				}

				result.ErrorCode = ErrorCode.Success;
				return result;
			}
		}

        #region Groups

        /// <summary>
        /// Create / Update group.
        /// </summary>
        public async Task<Guid?> PutGroupRequest(PutGroupRequest putRequest)
		{
			UserPaths userPath = new UserPaths(putRequest.AuthKey, putRequest.Collection);
			using (var repository = new Repository(userPath))
			{
				// On update, this holds the group's activated children before the update, keyed by
				// id. It then becomes the final member set passed to UpdateGroupState.
				var listGuidInGroup = new System.Collections.Generic.Dictionary<Guid, Item>();
				Item result;
				if (!putRequest.Id.HasValue)
				{
					// With no Id, a new group is created, and the dictionary stays empty until
					// ItemsToAdd are merged in.
					result = await CreateGroupAsync(repository, putRequest.Title, putRequest.ItemsToAdd);
				}
				else
				{
					foreach (var guid in repository.ItemRepository.GetActivatedGroupChilds(putRequest.Id.Value))

					{
						listGuidInGroup[guid.Id] = guid;
					}
					result = repository.ItemRepository.UpdateCustomGroup(putRequest.Id.Value, putRequest.Title, putRequest.ItemsToAdd, putRequest.ItemsToRemove);
				}

				// A null result, such as a create with no items, returns null before anything is
				// saved.
				if (result == null)
					return null;

				// Saves the create or update before the group's enable state and member state are
				// updated.
				repository.SaveChanges(); 
				repository.ItemRepository.UpdateGroupEnableState(result.Id);

				// Merges the requested changes into the snapshot. For example, children {A,B},
				// adding C and removing A, gives {B,C}. Because the keys are ids, an id already
				// present is simply replaced.
				if (putRequest.ItemsToAdd != null)
				{
					foreach (var guid in putRequest.ItemsToAdd)
					{
						listGuidInGroup[guid] = repository.ItemRepository.GetItem(guid);
					}
				}

				if (putRequest.ItemsToRemove != null)
				{
					foreach (var guid in putRequest.ItemsToRemove)
					{
						listGuidInGroup.Remove(guid);
					}
				}

				var idsToRemove = new System.Collections.Generic.List<Guid>();
				repository.ItemRepository.UpdateGroupState(result, ref idsToRemove, listGuidInGroup.Values.ToArray());
				repository.CategoryRepository.SetCategoriesFromChilds(result);
				repository.SaveChanges();

				return result.Id;
			}
		}

		public async Task<ErrorCodeResult> SetGroupSagaRequest(SetGroupSagaRequest setGroupSagaRequest)
		{
			var result = new ErrorCodeResult();
			// result is created once and returned at the end. It is only set here to
			// WrongParameter, when the item has no usable ids or no collection.
			UserPaths userPath = new UserPaths(setGroupSagaRequest.AuthKey, setGroupSagaRequest.Collection);
			using (var repository = new Repository(userPath))
			{
				var ids = ScraperIdsController.Instance.GetIdsByItemId(repository, setGroupSagaRequest.ItemId);
				//check if zmediaDbId is null
				if (String.IsNullOrWhiteSpace(ids?.ZMediaDbId.ToString()))
				{
					result.ErrorCode = ErrorCode.WrongParameter;
					return result;
				}
				var cultureInfo = repository.SettingsRepository.GetCulture();
				var collection = await _scraper.GetCollectionIdForMovie(ids, cultureInfo.TwoLetterISOLanguageName);
				if (collection != null)
				{
					// Reuses the group's existing Scraper row by pointing it at the new collection
					// id. A new row is added only when the group has none.
					var itemGroup = ScraperIdsController.Instance.GetScraperByItemId(repository, setGroupSagaRequest.GroupId);
					if (itemGroup != null)
					{
						itemGroup.ScraperId = collection.Id;
					}
					else
					{
						var newScraper = new Renvetec.Models.Scraper()
						{
							Id = Guid.NewGuid(),
							ItemId = setGroupSagaRequest.GroupId,
							ScraperId = collection.Id,
							ScraperName = ScraperName.TheTvdb.ToString()
						};
						repository.VideoRepository.CreateScraper(newScraper);
					}
				} else
				{
					result.ErrorCode = ErrorCode.WrongParameter;
				}

				// Runs even when no collection was found, in which case nothing has changed.
				repository.SaveChanges();
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Opens a repository for the user's collection and delegates to the overload that takes a
		/// repository.
		/// </summary>
		public async Task<AddToSagaResult> AddToSaga(Guid authKey, string collection, Guid itemId, bool isAfterScrap)
		{
			UserPaths userPath = new UserPaths(authKey, collection);
			using (var repository = new Repository(userPath))
				return await AddToSaga(repository, itemId, isAfterScrap);
		}

		private async Task<AddToSagaResult> AddToSaga(Repository repository, Guid itemId, bool isAfterScrap)
		{
			var addToSagaResult = new AddToSagaResult();

			// When called after a scrape, work only happens if the AddToSagaOnScrap setting is on.
			// Calls with isAfterScrap false skip this check.
			if (isAfterScrap)
			{// Avoid create saga at startup scraping
				if (!repository.SettingsRepository.GetDictValue<bool>(Common.Database.DatabaseParameters.AddToSagaOnScrap))
					return addToSagaResult;
			}

			//Get ids of the item
			var st = ScraperIdsController.Instance.GetIdsByItemId(repository, itemId);
			//check if zmediaDbId is null
			if (String.IsNullOrWhiteSpace(st?.ZMediaDbId.ToString()))
			{
				return addToSagaResult;
			}

			var cultureInfo = repository.SettingsRepository.GetCulture();
			var collection = await _scraper.GetCollectionIdForMovie(st, cultureInfo.TwoLetterISOLanguageName);

			if (collection == null)
				return addToSagaResult;

			var saga = ScraperIdsController.Instance.GetSagaItemByRenvetecId(repository, collection.Id);

			// A new group, named after the collection and holding only this item, is made when no
			// saga exists or the item found is not a CustomGroup.
			if (saga == null || saga.Type != ItemType.CustomGroup)
			{
				var item = await CreateGroupAsync(repository, collection.Name, itemId);
				saga = item;
				if (item != null)
				{
					addToSagaResult.IsNewSaga = true;
					addToSagaResult.Saga = item.Id;
				}
			}
			else
			{
				// IsNewSaga follows the return value of AddToCustomGroup when the saga already
				// exists.
				if (repository.ItemRepository.AddToCustomGroup(saga, itemId))
					addToSagaResult.IsNewSaga = true;

				addToSagaResult.Saga = saga.Id;
			}
			// Membership is saved first, and then categories and group state are derived from the
			// saga's children and saved again.
			repository.SaveChanges();
			repository.CategoryRepository.SetCategoriesFromChilds(saga);

			var listItemIdToRemove = new System.Collections.Generic.List<Guid>();
			repository.ItemRepository.UpdateGroupState(saga, ref listItemIdToRemove);
			repository.SaveChanges();



			return addToSagaResult;
		}

		/// <summary>
		/// Runs AddToSaga for every movie of the user under a task named "CreateMissingSagaTask".
		/// If GetOrCreate returns an existing task rather than a new one, the method returns
		/// without doing any work.
		/// </summary>
		public async Task CreateMissingSagaTask(IUserPaths userPath)
		{
			Renvetec.BusinessLayer.Tasks.ITaskManager taskManager = ServiceLocator.Current.GetInstance<Renvetec.BusinessLayer.Tasks.ITaskManager>();
			bool isNewTask;
			var taskItem = taskManager.GetOrCreate("CreateMissingSagaTask", Guid.Empty, null, out isNewTask);
			if (!isNewTask)
				return;

			using (taskItem)
			using (var repository = new Repository(userPath))
			{
				var movies = repository.Entities.Items.Where(k => k.Type == ItemType.Movie).ToArray();

				// Progress runs from 0 up to the movie count, and the task manager is updated
				// after each movie.
				taskItem.MaxValue = movies.Length;
				var handler = new SagaRequestHandler();

				foreach (var item in movies)
				{
					// Passes false so that the AddToSagaOnScrap setting does not stop this run.
					await handler.AddToSaga(repository, item.Id, false);

					taskItem.CurrentValue++;
					taskManager.Update(taskItem);
				}
			}
		}

		#endregion

		/// <summary>
		/// Get Id of group saga item for movie, if it exist
		/// </summary>
		public async Task<Guid?> GetSagaGroupIdIfExistFor(Repository repository, Guid itemId)
		{
			// Unlike AddToSaga, this returns the id of whatever item is linked to the collection,
			// without checking that it is a CustomGroup.
			var collection = await GetCollection(
				repository,
				itemId);

			if (collection == null)
				return null;

			var item = ScraperIdsController.Instance.GetSagaItemByRenvetecId(repository, collection.Id);
			return item?.Id;
		}

	}
}
