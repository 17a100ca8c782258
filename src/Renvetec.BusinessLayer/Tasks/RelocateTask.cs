using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Plugin.RenvetecDb;

namespace Renvetec.BusinessLayer.Tasks
{
    public static class RelocateTask
    {
        /// <summary>
        /// Reactivates existing items of the same type that match the scraped file's path or hash.
        /// Returns false when nothing was relocated, including for unsupported types.
        /// </summary>
        internal static async Task<bool> TryToRelocate(MediaScrappedHistory mediaScrappedHistory, Repository repository)
        {
            if (mediaScrappedHistory == null || mediaScrappedHistory.MediaToScrap == null)
            {
                return false;
            }

            Renvetec.Models.Common.ItemType type;

            // a movie/video file just need his id to be updated.
            // An episode can be linked to multiple time the same video, we need to make a 
            // relation beetween the parsed and already parsed episode to modify the good episode.
            switch (mediaScrappedHistory.MediaToScrap.ItemType)
            {
                case Renvetec.Api.Common.ItemType.Movie:
                    type = Renvetec.Models.Common.ItemType.Movie;
                    break;
                case Renvetec.Api.Common.ItemType.Custom:
                    type = Renvetec.Models.Common.ItemType.Custom;
                    break;
				case Renvetec.Api.Common.ItemType.TVShowEpisode:
					type = Renvetec.Models.Common.ItemType.TVShowEpisode;
					break;
                default:
                    mediaScrappedHistory.AddLog(String.Format("La conversion de type dans TryRelocate a échoué : {0}", mediaScrappedHistory.MediaToScrap.ItemType));
                    return false;
            }

            // Candidates match on path or on hash; the filters below narrow them down.
            var alreadyRefactored = (from k in repository.Entities.Videos
                                     join m in repository.Entities.Items on k.Id equals m.Id
                                     where m.Type == type && (k.Path == mediaScrappedHistory.MediaToScrap.DatabasePath || k.Hash == mediaScrappedHistory.MediaToScrap.Hash)
                                     select new
                                     {
                                         Id = k.Id,
                                         Path = k.Path,
                                         Hash = k.Hash
                                     }).ToArray();

            // First choice: candidates matching both path and hash.
            List<Guid> idsToUpdate = (from k in alreadyRefactored
                                      where k.Hash == mediaScrappedHistory.MediaToScrap.Hash && k.Path == mediaScrappedHistory.MediaToScrap.DatabasePath
                                      select k.Id).ToList();

            // Check if we have a hash, if we do not, if we have alreadyRefactored for the same path we can keep searching
            if (string.IsNullOrEmpty(mediaScrappedHistory.MediaToScrap.Hash) == false
                && mediaScrappedHistory.MediaToScrap.Hash != "0000000000000000")
            {
                // There was nothing already accurate with the hash and path
                if (idsToUpdate.Any() == false)
                {
                    // Path alone is tried before hash alone. Both fallbacks run only when the file
                    // has a usable hash; otherwise only the both-match list is kept.
                    idsToUpdate = (from k in alreadyRefactored
                                   where k.Path == mediaScrappedHistory.MediaToScrap.DatabasePath
                                   select k.Id).ToList();
                }

                // still nothing ? search the same Hash ?
                if (idsToUpdate.Any() == false)
                {
                    idsToUpdate = (from k in alreadyRefactored
                                   where k.Hash == mediaScrappedHistory.MediaToScrap.Hash
                                   select k.Id).ToList();
                }
            }

            // Nothing to relocated, we just created a new one
            if (idsToUpdate.Any() == false)
            {
                mediaScrappedHistory.AddLog(String.Format("Pas d'éléments déjà existant à réactiver : {0}", mediaScrappedHistory.ToString()));
                return false;
            }

            // On a trouvé des éléments, on regarde si ce sont des épisodes.
            
            switch (type)
            {
                // Movies and custom items keep only the first candidate, so one file reactivates
                // one item.
                case Renvetec.Models.Common.ItemType.Movie:
                    // Les éléments obtenus contiennent à minima la même balise de lancement, donc ok.
                    idsToUpdate = new List<Guid>() { idsToUpdate.First() };
                    break;
                case Renvetec.Models.Common.ItemType.Custom:
                    // Les éléments obtenus contiennent à minima la même balise de lancement, donc ok.
                    idsToUpdate = new List<Guid>() { idsToUpdate.First() };
                    break;
                case Renvetec.Models.Common.ItemType.TVShowEpisode:
                    // An episode file can map to several items. Only those whose position matches
                    // an episode number parsed from the file name are kept, and an empty list
                    // makes relocation return false.
                    idsToUpdate = ProcessEpisodesToUpdate(repository, mediaScrappedHistory, idsToUpdate);
                    break;
				default:
					break;
            }
            
            bool isRelocated = await RelocateFiles(repository, mediaScrappedHistory, idsToUpdate);

            return isRelocated;
        }

        /// <summary>
        /// Each parsed episode number is consumed once it matches, so a file naming two episodes
        /// reactivates at most two items. Ids missing from the repository are skipped.
        /// </summary>
        private static List<Guid> ProcessEpisodesToUpdate(Repository repository, MediaScrappedHistory mediaScrappedHistory, List<Guid> idsToUpdate)
        {
            List<Guid> finalIds = new List<Guid>();

            // etape 1 : on transforme le numéro des épisodes
            Renvetec.Common.SeasonEpisodeNumber[] seasonEpisodeNumbers = Renvetec.Common.SeasonEpisodeNumber.ParseNumbers(mediaScrappedHistory.MediaToScrap.Filename);

            // pas d'épisodes à activer ???
            if (seasonEpisodeNumbers == null || seasonEpisodeNumbers.Any() == false)
            {
                return finalIds;
            }

            // etape 2 : on compare avec l'existant
            var allEpisodesName = seasonEpisodeNumbers.Select(k => k.DataFound).ToList();
            foreach (var idToUpdate in idsToUpdate)
            {
                var entityTempItem = repository.ItemRepository.GetItem(idToUpdate);

                if (entityTempItem == null)
                {
                    continue;
                }
                var episodeNameFound = allEpisodesName.Where(k => k == entityTempItem.Position).SingleOrDefault();

                if (string.IsNullOrWhiteSpace(episodeNameFound) == false)
                {
                    finalIds.Add(idToUpdate);
                    allEpisodesName.Remove(episodeNameFound);
                }
            }

            return finalIds;
        }

        /// <summary>
        /// Returns true if at least one item was relocated. An exception stops the loop and is only
        /// logged, so items relocated before it stay saved and the result can still be true.
        /// </summary>
        private static async Task<bool> RelocateFiles(Repository repository, MediaScrappedHistory mediaScrappedHistory, List<Guid> idsToUpdate)
        {
            bool isRelocated = false;
            try
            {
                foreach (var idToUpdate in idsToUpdate)
                {
                    // activate the item in base
                    if (repository.MediaRepository.Relocate(idToUpdate, mediaScrappedHistory.MediaToScrap.DatabasePath, mediaScrappedHistory.MediaToScrap.Hash))
                    {
                        // The relocation is committed before the seen state is refreshed, and the
                        // refresh is saved separately afterwards.
                        repository.SaveChanges();

                        // refresh the seen state in case of movie set
                        ChangeStateTask changeStateTask = new ChangeStateTask(repository);
                        await changeStateTask.RefreshAsync(idToUpdate);

                        repository.SaveChanges();

                        isRelocated = true;

                        mediaScrappedHistory.AddLog(String.Format("Activation de l'item réussi: IdToUpdate={0} Media=>{1}", idToUpdate, mediaScrappedHistory.ToString()));
                    }
                    else
                    {
                        mediaScrappedHistory.AddLog(String.Format("Echec lors de l'activation de l'item : IdToUpdate={0} Media=>{1}", idToUpdate, mediaScrappedHistory.ToString()));
                    }
                }
            }
            catch (Exception e)
            {
                mediaScrappedHistory.AddLog(String.Format("Echec lors de l'activation de l'item : Erreur : {0} Media=>{1}", e.Message, mediaScrappedHistory.ToString()));
            }

            return isRelocated;
        }
    }
}
