/*
 * Serves two operations against the repository opened for the request's auth key and collection.
 * The first reads the activated groups, maps them to API groups, and moves the group that the saga
 * handler reports for the request's Id to the front of the list. The second checks the API key,
 * then writes an item with its links, categories, scraper and video. For an episode it re-enables
 * the parent season and show, then saves, applies the seen state and saves again. For a movie it
 * then calls saga handling after the repository has been disposed. Both catch every exception and
 * return a result marked ErrorCode.Error instead of throwing.
 */
namespace Renvetec.Api
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.Practices.ServiceLocation;

    using ServiceStack;
    using ServiceStack.Logging;

    using Renvetec.Api.Common;
    using Renvetec.Api.Common.Requests;
    using Renvetec.Api.Common.Results;
    using Renvetec.BusinessLayer;
    using Renvetec.BusinessLayer.Saga;
    using Renvetec.BusinessLayer.Tasks;
    using Renvetec.Common;
    using Renvetec.DataAccessLayer.Repositories;
    using Renvetec.Framework;
    using Renvetec.Models.Common;

    using Group = Renvetec.Api.Common.Group;
    using Item = Renvetec.Models.Item;
    using ItemCategory = Renvetec.Models.ItemCategory;
    using Link = Renvetec.Models.Link;
    using Scraper = Renvetec.Models.Scraper;
    using ScraperName = Renvetec.Models.Common.ScraperName;
    using Video = Renvetec.Models.Video;
    using ItemType = Renvetec.Api.Common.ItemType;
    using LinkType = Renvetec.Api.Common.LinkType;

    public partial class RenvetecService : Service, IRenvetecService
    {
        #region Group Methods

        /// <summary>
        /// Gets the activated groups for specified collection
        /// </summary>
        /// <param name="allActivatedGroupRequest">The request for the getting all activated groups<see cref="AllActivatedGroupRequest"/></param>
        /// <returns>The result of the getting all activated groups<see cref="AllActivatedGroupResult"/></returns>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        public async Task<AllActivatedGroupResult> Get(AllActivatedGroupRequest allActivatedGroupRequest)
        {
            // Created before the try so that the catch block and the final return can fill in and
            // return the same instance.
            var allActivatedGroupResult = new AllActivatedGroupResult();

            try
            {
                // The using block disposes the repository on every exit, including the early
                // return for an empty group list.
                using (var repository = new Repository(new UserPaths(allActivatedGroupRequest.AuthKey, allActivatedGroupRequest.Collection)))
                {
                    var activatedGroups = repository.ItemRepository.GetAllActivatedGroups();

                    // With no activated groups the result is returned untouched, leaving ListGroup
                    // unset, and the saga lookup is skipped.
                    if (activatedGroups == null || activatedGroups.Length == 0)
                    {
                        return allActivatedGroupResult;
                    }

                    // Only Id and Title are carried over. A List is used so that one entry can be
                    // moved to the front below.
                    var groupContainer = activatedGroups.Select(k => new Group { Id = k.Id, Title = k.Title }).ToList();

                    // Remonter la Saga en haut de liste, 
                    // si elle existe
                    var sagaItem = new SagaRequestHandler();
                    // A null value means the handler found no saga group for the request's Id, and
                    // the order is left as returned by the repository.
                    var sagaItemId = await sagaItem.GetSagaGroupIdIfExistFor(repository, allActivatedGroupRequest.Id);

                    if (sagaItemId != null)
                    {
                        // If the saga group is not among the activated groups, nothing is moved.
                        var itemToUp2 = groupContainer.FirstOrDefault(k => k.Id == sagaItemId.Value);
                        if (itemToUp2 != null)
                        {
                            // Removing and then inserting at index 0 keeps the others in order, so
                            // [A, B, S, C] becomes [S, A, B, C].
                            groupContainer.Remove(itemToUp2);
                            groupContainer.Insert(0, itemToUp2);
                        }
                    }

                    allActivatedGroupResult.ListGroup = groupContainer.ToArray();
                    return allActivatedGroupResult;
                }
            }
            catch (Exception ex)
            {
                // ListGroup is not set on this path, so callers get only the error code.
                allActivatedGroupResult.ErrorCode = ErrorCode.Error;

                LogFormater.LogMessage(LogType.Error, allActivatedGroupRequest != null ? allActivatedGroupRequest.AuthKey.ToString() : null, allActivatedGroupRequest.Collection, ex, new List<string> { "Erreur lors de la récupération des groupes activés" });
            }

            // Reached only after an exception, because both normal paths return inside the using
            // block.
            return allActivatedGroupResult;
        }

        #endregion

        #region Item Methods

        /// <summary>
        /// Creates an item with its links, categories, scraper and video.
        /// </summary>
        /// <param name="putItemRequest">The request.<see cref="PutItemRequest"/></param>
        /// <returns>The result with the identifiers of the new items<see cref="PutItemResult"/></returns>
        public async Task<PutItemResult> Any(PutItemRequest putItemRequest)
        {
            // Collects the identifiers reported back to the caller: the new video's Id and, for a
            // movie, the Id of a newly created saga.
            var newItemsId = new List<Guid>();
            var putItemResult = new PutItemResult();

            // Only the three listed keys are accepted. Any other outcome is returned at once,
            // before a repository is opened.
            putItemResult.ErrorCode = ApiKeyHelper.CheckApiKey(putItemRequest.ApiKey, new Guid[] { ApiKeys.LocalServer, ApiKeys.CloudServer, ApiKeys.Unity });
            if (putItemResult.ErrorCode != ErrorCode.Success)
            {
                return putItemResult;
            }

            try
            {
                using (var repository = new Repository(new UserPaths(putItemRequest.AuthKey, putItemRequest.Collection)))
                {
                    var putItem = putItemRequest.PutItem;

                    // Creation and Modification arrive as tick counts and are read as UTC. The
                    // seen state and item type are cast numerically from the API enums to the
                    // model enums. The default soundtrack check time is stamped with now, while
                    // the animated background check time is set to DateTime.MinValue.
                    var item = new Item
                        {
                            Id = putItem.Id,
                            BackgroundHash = putItem.Background,
                            Creation = new DateTime(putItem.Creation, DateTimeKind.Utc),
                            Modification = new DateTime(putItem.Modification, DateTimeKind.Utc),
                            PosterHash = putItem.Poster,
                            SeenState = (Renvetec.Models.Common.SeenState)putItem.SeenState,
                            Type = (Renvetec.Models.Common.ItemType)putItem.Type,
                            Position = putItem.Position,
                            IsAllowedForChildren = false,
                            DefaultSoundtrackId = putItem.DefaultSoundtrackId,
                            PersonalSoundtrackId = putItem.SoundtrackId,
                            LastTimeDefaultSoundtrackChecked = DateTime.UtcNow,
                            AnimatedBackgroundId = putItem.AnimatedBackgroundId,
                            LastTimeAnimatedBackgroundChecked = DateTime.MinValue,
                            IsAnimatedBackgroundEnabled = true
                        };

                    // The title is set on the item before it is handed to CreateItem.
                    repository.ItemRepository.SetItemTitle(item, putItem.Title);
                    repository.ItemRepository.CreateItem(item);

                    // Links are optional. Each one is copied field by field, and its type is cast
                    // numerically to the model LinkType.
                    if (putItem.ItemLink != null)
                    {
                        foreach (var putLink in putItem.ItemLink)
                        {
                            var link = new Link
                                {
                                    Id = putLink.Id,
                                    ParentId = putLink.ParentId,
                                    ChildId = putLink.ChildId,
                                    Position = putLink.Position,
                                    Type = (Renvetec.Models.Common.LinkType)putLink.Type
                                };
                            repository.LinkRepository.CreateLink(link);
                        }
                    }

                    // Categories are optional and are copied as given, including their ItemId,
                    // which is not checked against the new item's Id.
                    if (putItem.ItemCategories != null)
                    {
                        foreach (var putItemCategory in putItem.ItemCategories)
                        {
                            var itemCategory = new ItemCategory
                                {
                                    Id = putItemCategory.Id,
                                    ItemId = putItemCategory.ItemId,
                                    CategoryId = putItemCategory.CategoryId
                                };
                            repository.CategoryRepository.CreateItemCategory(itemCategory);
                        }
                    }

                    if (putItem.ItemScraper != null)
                    {
                        ScraperName scraperName;
                        // The API scraper name is turned into text and parsed as the model
                        // ScraperName, so the two enums must share member names. A name with no
                        // match returns Error before any SaveChanges in this method.
                        if (!Enum.TryParse(putItem.ItemScraper.ScraperName.ToString(), out scraperName))
                        {
                            putItemResult.ErrorCode = ErrorCode.Error;
                            return putItemResult;
                        }

                        var scraper = new Scraper
                            {
                                Id = putItem.ItemScraper.Id,
                                ItemId = putItem.ItemScraper.ItemId,
                                ScraperId = putItem.ItemScraper.ScraperId,
                                ScraperName = scraperName.ToString()
                            };
                        repository.VideoRepository.CreateScraper(scraper);
                    }

                    // The video comes from the request itself, not from the item, so an item can
                    // be written without one.
                    var putVideo = putItemRequest.PutVideo;
                    if (putVideo != null)
                    {
                        // An empty TechnicalInfo is put on the request object so that the reads
                        // below do not hit a null.
                        if (putVideo.TechnicalInfo == null)
                        {
                            putVideo.TechnicalInfo = new TechnicalInfo();
                        }

                        // String.Normalize with no argument applies Unicode normalization form C.
                        // A null path stays null.
                        var video = new Video
                            {
                                Id = putVideo.Id,
                                Path = putVideo.Path != null ? putVideo.Path.Normalize() : null,
                                Rating100 = putVideo.Rating100,
                                Synopsis = putVideo.Synopsis,
                                Actors = putVideo.Actors,
                                Directors = putVideo.Directors,
                                Aired = putVideo.Aired,
                                Runtime = putVideo.TechnicalInfo.Runtime,
                                Subtitles = putVideo.TechnicalInfo.Subtitles,
                                VideoDefinition = putVideo.TechnicalInfo.VideoDefinition,
                                VideoCodec = putVideo.TechnicalInfo.VideoCodec,
                                VideoFramerate = putVideo.TechnicalInfo.VideoFramerate,
                                VideoAspectRatio = putVideo.TechnicalInfo.VideoAspectRatio,
                                VideoColorDepth = putVideo.TechnicalInfo.VideoColorDepth,
                                AudioChannels = putVideo.TechnicalInfo.AudioChannels,
                                AudioCodec = putVideo.TechnicalInfo.AudioCodec,
                                AudioFormatProfile = putVideo.TechnicalInfo.AudioFormatProfile,
                                AudioLanguages = putVideo.TechnicalInfo.AudioLanguages,
                                Container = putVideo.TechnicalInfo.Container,
                                Hash = putVideo.Hash
                            };
                        repository.VideoRepository.CreateVideo(video);
                    }

                    // For an episode, the season and the show are found through the episode's own
                    // SeasonToEpisode and TVShowToEpisode links. The season gets a new Creation
                    // time, and both parents are re-enabled if disabled.
                    if (putItem.Type == ItemType.TVShowEpisode)
                    {
                        var seasonLink = putItem.ItemLink.Where(k => k.Type == LinkType.SeasonToEpisode).FirstOrDefault();
                        var season = repository.ItemRepository.GetItem(seasonLink.ParentId);
                        season.Creation = DateTime.UtcNow;
                        if (season.IsDisabled)
                        {
                            season.IsDisabled = false;
                        }

                        var tvShowLink = putItem.ItemLink.Where(k => k.Type == LinkType.TVShowToEpisode).FirstOrDefault();
                        var tvShow = repository.ItemRepository.GetItem(tvShowLink.ParentId);
                        if (tvShow != null && tvShow.IsDisabled)
                        {
                            tvShow.IsDisabled = false;
                        }

                        // Saves the parent changes for episodes. The general save below follows in
                        // every case.
                        repository.SaveChanges();
                    }

                    if (putVideo != null)
                    {
                        // Removes stored errors recorded for this video's path, and reports the
                        // video Id as a new item.
                        repository.MediaScasErrorRepository.DeleteMediaScasErrorByPath(putVideo.Path);
                        newItemsId.Add(putVideo.Id);
                    }

                    // Saves the new rows before ChangeStateTask runs on the same repository.
                    repository.SaveChanges();

                    var changeStateTask = new ChangeStateTask(repository);
                    // Applies the requested seen state to the new item through the task, working
                    // with the rows just saved.
                    await changeStateTask.DoWorkAsync(putItem.Id, (Renvetec.Models.Common.SeenState)putItem.SeenState);

                    // A second save persists whatever the seen-state task changed.
                    repository.SaveChanges();
                }

                // Runs after the repository has been disposed. AddToSaga is given the auth key and
                // collection rather than the repository.
                if (putItemRequest.PutItem.Type == ItemType.Movie)
                {
                    var sagaRequestHandler = new SagaRequestHandler();
                    var addToSagaResult = await sagaRequestHandler.AddToSaga(putItemRequest.AuthKey, putItemRequest.Collection, putItemRequest.PutItem.Id, true);

                    // A saga Id is reported only when the handler created the saga in this call,
                    // not when the movie joined an existing one.
                    if (addToSagaResult.Saga.HasValue && addToSagaResult.IsNewSaga)
                    {
                        newItemsId.Add(addToSagaResult.Saga.Value);
                    }
                }

                putItemResult.ErrorCode = ErrorCode.Success;
                putItemResult.NewItemsId = newItemsId.ToArray();
                return putItemResult;
            }
            catch (Exception ex)
            {
                // The logger is resolved from the service locator only when a failure occurs. The
                // exception is logged and not rethrown, and NewItemsId stays unset.
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Error("Unexpected Error", ex);

                putItemResult.ErrorCode = ErrorCode.Error;
                return putItemResult;
            }
        }

        #endregion
    }
}
