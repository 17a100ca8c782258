/*
 * Builds the API records for a season and for a scraped TV episode. FillItemSaison makes a bare,
 * unseen item with a given type and title. FillItemTvShowEpisodeItem makes the episode item with
 * its scraper reference and any backdrop.jpg and folder.jpg found next to the media. FillTvEpisode
 * then builds the episode's video record from the item it is given and resets that item's creation
 * time. The UserPaths given to the constructor selects the picture store.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Models.Nfo;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.Common;
using Renvetec.Framework;

using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.BusinessLayer.Fill
{
    public class FillTVShowEpisodeHelper
    {
        private readonly UserPaths _userPath;
        public FillTVShowEpisodeHelper(UserPaths userPath)
        {
            _userPath = userPath;
        }

        internal PutItem FillItemSaison(Guid uniqueId, long creation, ItemType type, long modification, string title)
        {
            return new PutItem
                   {
                       Id = uniqueId,
                       Creation = creation,
                       Type = type,
                       Modification = modification,
                       Title = title,
                       SeenState = SeenState.Unseen
                   };
        }

        internal PutItem FillItemTvShowEpisodeItem(Guid uniqueId, MediaScrappedHistory mediaScrappedHistory, TVEpisode tvEpisodeInfo, long creation, long modification, ScraperName tvshowScraperName, out PutScraper newScraper)
        {
            // An empty scraper is returned when the episode has no id, or when the caller's
            // scraper name has no API enum member with the same text.
            newScraper = new PutScraper();

            //get episode info.
            var newItem = new PutItem
                                {
                                    Id = uniqueId,
                                    Creation = creation,
                                    Type = Renvetec.Api.Common.ItemType.TVShowEpisode,
                                    Modification = modification,
                                    SeenState = SeenState.Unseen,
                                };

            Renvetec.Api.Common.ScraperName apiNameEnum;
            if (!string.IsNullOrEmpty(tvEpisodeInfo.Id) && Enum.TryParse(tvshowScraperName.ToString(), out apiNameEnum)) // scraper id is required to create backdrop id in dapi (internet proxy)
            {
                newScraper = new PutScraper
                                 {
                                    Id = Guid.NewGuid(),
                                     ItemId = uniqueId,
                                     ScraperName = apiNameEnum,
                                     ScraperId = tvEpisodeInfo.Id
                                 };
            }

            // set background image and associate with item (file path in server user paths).
            try
            {
                // Picture import runs only with a contextual path and a server runtime type other
                // than None; each picture's failure is logged separately and does not stop the
                // other.
                if (mediaScrappedHistory.MediaToScrap.ContextualPath != null 
                    && RenvetecController.ServerRuntimeType != Renvetec.Api.Common.UdpMessage.ServerRuntimeType.None)
                {
                    var dir = Path.GetDirectoryName(mediaScrappedHistory.MediaToScrap.ContextualPath);
                    if (File.Exists(Path.Combine(dir, "backdrop.jpg")))
                    {
                        IPictureManager pictureManager = PictureManagerFactory.Create(_userPath);
                        // The picture is copied into the store under its file hash, and the item
                        // keeps that hash as its reference.
                        newItem.Background = FileHelper.GetHash(Path.Combine(dir, "backdrop.jpg"));
                        pictureManager.Copy(Path.Combine(dir, "backdrop.jpg"), newItem.Background);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
            }

            // set poster image.
            try
            {
                if (mediaScrappedHistory.MediaToScrap.ContextualPath != null
                    && RenvetecController.ServerRuntimeType != Renvetec.Api.Common.UdpMessage.ServerRuntimeType.None)
                {
                    var dir = Path.GetDirectoryName(mediaScrappedHistory.MediaToScrap.ContextualPath);
                    if (File.Exists(Path.Combine(dir, "folder.jpg")))
                    {
                        IPictureManager pictureManager = PictureManagerFactory.Create(_userPath);
                        newItem.Poster = FileHelper.GetHash(Path.Combine(dir, "folder.jpg"));
                        pictureManager.Copy(Path.Combine(dir, "folder.jpg"), newItem.Poster);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
            }

            newItem.Title = tvEpisodeInfo.Title;
            return newItem;
        }

        internal PutVideo FillTvEpisode(Guid uniqueGuid, MediaScrappedHistory mediaScrappedHistory, TVEpisode tvEpisodeInfo, PutItem itemEpisode)
        {
            // No item means no video, and the caller gets null.
            if (itemEpisode == null)
                return null;

            SeasonEpisodeNumber seasonEpisode;
            // Numbers from the scraped data are used only if both are present; otherwise they are
            // parsed from the file name without its extension.
            if (tvEpisodeInfo.Season == null || tvEpisodeInfo.Episode == null)
            {
                var tmpSeasonEpisode = SeasonEpisodeNumber.ParseNumbers(PathHelper.GetFileNameWithoutExtension(mediaScrappedHistory.MediaToScrap.ContextualPath));
                // A null parse result aborts with ApplicationException, and a name that yields
                // more than one season/episode pair makes SingleOrDefault throw.
                if (tmpSeasonEpisode != null)
                    seasonEpisode = tmpSeasonEpisode.SingleOrDefault();
                else
                    throw new ApplicationException("Unable to get season or episode number.");
            }
            else
            {
                seasonEpisode = new SeasonEpisodeNumber
                {
                    Season = tvEpisodeInfo.Season,
                    Episode = tvEpisodeInfo.Episode
                };
            }
            
            int seasonNumber;
            int episodeNumber;

            // Numbers that cannot be turned into integers give no video instead of an exception.
            if (!seasonEpisode.TryParse(out seasonNumber, out episodeNumber))
            {
                return null;
            }


            // The passed item is changed in place: its creation time becomes now, replacing the
            // value it was built with.
            itemEpisode.Creation = DateTime.UtcNow.Ticks;

            DateTime? aired = null;
            // Aired stays null when the scraped episode has no aired value.
            if(tvEpisodeInfo.Aired != null)
                aired = SCAS.GetAiredDateTime(tvEpisodeInfo.Aired);

            // Actor names and directors are joined with '|', so two actors A and B give "A|B".
            PutVideo put = new PutVideo
            {
                Id = uniqueGuid,
                Path = mediaScrappedHistory.MediaToScrap.DatabasePath,
                Hash = mediaScrappedHistory.MediaToScrap.Hash,
                Actors = string.Join("|", tvEpisodeInfo.Actors.Select(k => k.Name).ToArray()),
                Directors = string.Join("|", tvEpisodeInfo.Directors.ToArray()),
                Aired = aired,
                Synopsis = tvEpisodeInfo.Plot,
                TechnicalInfo = mediaScrappedHistory.MediaToScrap.TechnicalInfo
            };

            put.Rating100 = SCAS.Rating10To100(tvEpisodeInfo.Rating10);
            // The scraped runtime is a fallback only when the technical runtime is 0; if it cannot
            // be parsed, the runtime stays 0.
            if (put.TechnicalInfo.Runtime == 0)
            {
                var runtimeFromNfo = ParseRuntime.ParseRun(tvEpisodeInfo.Runtime);
                if (runtimeFromNfo != null)
                    put.TechnicalInfo.Runtime = runtimeFromNfo.Value;
            }            
            put.Synopsis=tvEpisodeInfo.Plot;
            return put;
        }
    }
}
