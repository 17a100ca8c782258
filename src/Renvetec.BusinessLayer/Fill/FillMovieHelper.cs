/*
 * Turns a scraped movie and the media file it came from into a PutItemRequest for the local
 * server. CreatePutItemRequest drives the work: FillItemMovie builds the item with its scraper
 * reference and pictures, and FillVideo builds the video record from the file's technical data and
 * the scraped details. Categories are then gathered from legacy references and from 4K and 3D
 * detection on the path, definition and size. The UserPaths given to the constructor supplies the
 * picture store, the user id sent as auth key, and the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Api1 = Renvetec.Api.Common.Requests;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Model = Renvetec.Models;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Framework;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Common.Scrap.Scraper;
using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.BusinessLayer.Fill
{    
    using Api = Renvetec.Api.Common;

    public class FillMovieHelper
    {
        private readonly UserPaths _userPath;
        public FillMovieHelper(UserPaths userPath)
        {
            _userPath = userPath;
        }
        
        private Api.PutItem FillItemMovie(Guid uniqueId, MediaScrappedHistory mediaScrappedHistory, IMovie nfo, long creation, long modification, IMovieScraper moviescraper, out Api.PutScraper newScraper)
        {
            // The out parameter is never left null: an empty scraper is returned when the movie
            // has no scraper id.
            newScraper = new Api.PutScraper();

            Api.PutItem newItem = new Api.PutItem
            {
                Id = uniqueId,
                Poster = nfo.PosterPath,
                Creation = creation,
                Type = Api.ItemType.Movie,
                Modification = modification,                
                SeenState = Api.SeenState.Unseen
            };

            if (!string.IsNullOrEmpty(nfo.Id))
            {
                Api.ScraperName apiNameEnum;
                // The model's Renvetec scraper name is mapped to the API enum by its text; if the
                // API enum has no member with that name, the empty scraper stays.
                if (Enum.TryParse(ScraperName.Renvetec.ToString(), out apiNameEnum))                
                    newScraper = new Api.PutScraper
                    {
                        Id = Guid.NewGuid(),
                        ItemId = uniqueId,
                        ScraperName = apiNameEnum,
                        ScraperId = nfo.Id
                    };
            }

            // set background image and associate with item (file path in server user paths).
            try
            {
                // Pictures are imported only when the media has a contextual path and the server
                // runtime type is not None.
                if (mediaScrappedHistory.MediaToScrap.ContextualPath != null
                    && RenvetecController.ServerRuntimeType != Api.UdpMessage.ServerRuntimeType.None)
                {
                    var dir = Path.GetDirectoryName(mediaScrappedHistory.MediaToScrap.ContextualPath);
                    if (File.Exists(Path.Combine(dir, "backdrop.jpg")))
                    {
                        IPictureManager pictureManager = PictureManagerFactory.Create(_userPath);
                        // The picture is copied into the store under its file hash, and the item
                        // keeps that hash as its Background reference.
                        newItem.Background = FileHelper.GetHash(Path.Combine(dir, "backdrop.jpg"));
                        pictureManager.Copy(Path.Combine(dir, "backdrop.jpg"), newItem.Background);
                    }
                }
            }
            catch (Exception e)
            {
                // A picture failure is logged, and the item is still returned without that
                // picture.
                ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
            }

            // set poster image.
            try
            {
                if (mediaScrappedHistory.MediaToScrap.ContextualPath != null
                    && RenvetecController.ServerRuntimeType != Api.UdpMessage.ServerRuntimeType.None)
                {
                    var dir = Path.GetDirectoryName(mediaScrappedHistory.MediaToScrap.ContextualPath);
                    if (File.Exists(Path.Combine(dir, "folder.jpg")))
                    {
                        IPictureManager pictureManager = PictureManagerFactory.Create(_userPath);
                        // A folder.jpg next to the media replaces the poster path taken from the
                        // scraped data.
                        newItem.Poster = FileHelper.GetHash(Path.Combine(dir, "folder.jpg"));
                        pictureManager.Copy(Path.Combine(dir, "folder.jpg"), newItem.Poster);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error(e.Message, e);
            }

            newItem.Title = nfo.Title;

            return newItem;
        }

        // create vid
        private Api.PutVideo FillVideo(Guid uniqueGuid, MediaScrappedHistory mediaScrappedHistory, IMovie movie)
        {
            // Missing movie or media data gives no video at all rather than a partial one.
            if (movie == null || mediaScrappedHistory == null || mediaScrappedHistory.MediaToScrap == null)
                return null;

            var put = new Api.PutVideo
            {
                Id = uniqueGuid,
                TechnicalInfo = mediaScrappedHistory.MediaToScrap.TechnicalInfo
            };

            put.Path = mediaScrappedHistory.MediaToScrap.DatabasePath;
            put.Hash = mediaScrappedHistory.MediaToScrap.Hash;
            put.Aired = movie.ReleaseDate;
            // Names are joined with '|', so actors A and B become "A|B"; directors are stored the
            // same way.
            put.Actors = string.Join("|", movie.Actors.Select(k => k.Name).ToArray());
            put.Directors = string.Join("|", movie.Directors.ToArray());
            put.Rating100 = SCAS.Rating10To100(movie.Rating10);
            // The scraped runtime is only a fallback, used when the file's technical info reports
            // 0; an unparseable value leaves the runtime at 0.
            if (put.TechnicalInfo.Runtime == 0)
            {
                var runtimeFromNfo = ParseRuntime.ParseRun(movie.Runtime);
                if (runtimeFromNfo != null)
                    put.TechnicalInfo.Runtime = runtimeFromNfo.Value;
            }            
            put.Synopsis = movie.Plot;
            return put;
        }

        private static Api.PutItemCategory FillItemCategory(Guid itemId, Guid categoryId)
        {
            return new Api.PutItemCategory
            {
                Id = Guid.NewGuid(),
                ItemId = itemId,
                CategoryId = categoryId
            };
        }

        public Api1.PutItemRequest CreatePutItemRequest(Repository repository, IMovieScraper movieScraper, MediaScrappedHistory mediaScrappedHistory, IMovie newMovie,string[] categorieRefs)
        {
            // The same new id is used for both the item and its video.
            var itemId = Guid.NewGuid();

            Api.PutScraper newScraper;
            var putItem = FillItemMovie(itemId, mediaScrappedHistory, newMovie, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, movieScraper, out newScraper);
            putItem.ItemScraper = newScraper;
            var putVideo = FillVideo(itemId, mediaScrappedHistory, newMovie);

            var categories = new List<Api.PutItemCategory>();

            //Add Categories with legacy rules
            if (categorieRefs != null)
            {
                // Each legacy reference can match several categories, and every match becomes its
                // own item-category link.
                foreach (var categorieRef in categorieRefs)
                {
                    foreach (var c in repository.CategoryRepository.MatchByScraperRef(categorieRef))
                    {
                        var categorie = FillItemCategory(putItem.Id, c);
                        categories.Add(categorie);
                    }
                }
            }

            //Add Categories from Technical Info
            categories.AddRange(GetCategoriesRelatedToTechnicalInfo(repository, putItem, putVideo, mediaScrappedHistory));
            
            // ItemCategories is assigned only when at least one category was found. The request
            // below stamps DateTime as the creation ticks padded to 19 digits by d19, so
            // 638000000000000000 becomes "0638000000000000000".
            if (categories.Count > 0)
                putItem.ItemCategories = categories.ToArray();

            //Create PutItemRequest
            return new Api1.PutItemRequest
            {
                ApiKey = ApiKeys.LocalServer,
                AuthKey = _userPath.UserId,
                PutItem = putItem,
                PutVideo = putVideo,
                Collection = _userPath.Collection,
                DateTime = $"{putItem.Creation:d19}"
            };
        }


        private List<Api.PutItemCategory> GetCategoriesRelatedToTechnicalInfo(Repository repository,Api.PutItem newItem,Api.PutVideo newVideo,MediaScrappedHistory mediaScrappedHistory)
        {
            var categories = new List<Api.PutItemCategory>();


            //Add 4K category
            if (Is4KVideo(newVideo.Path, newVideo.TechnicalInfo.VideoDefinition, mediaScrappedHistory.MediaToScrap.Size))
            {
                // Categories are looked up by these fixed keys; if the database has no such
                // category, the item simply gets no 4K or 3D link.
                var c4K = repository.CategoryRepository.GetCategory("Category._4K");
                if (c4K != null)
                    categories.Add(FillItemCategory(newItem.Id, c4K.Id));
            }

            //Add 3D category
            if ((PathHelper.GetExtension(newVideo.Path)?.ToLowerInvariant() == ".mk3d") || Is3DVideoWithPath(newVideo.Path) || Is3DVideoWithFileName(PathHelper.GetFileName(newVideo.Path)))
            {
                // Reached when any of three tests holds: an .mk3d extension in any case, a
                // delimited 3d/3D token in the path, or a 3D marker in the file name.
                var c3D = repository.CategoryRepository.GetCategory("Category._3D");
                if (c3D != null)
                    categories.Add(FillItemCategory(newItem.Id, c3D.Id));
            }

            return categories;
        }

        private bool Is3DVideoWithPath(string path)
        {
            // The token must follow a character that is neither letter nor digit and be followed
            // by one or by the end, so "/m/Film.3D.mkv" matches and "Film3D" does not; the path is
            // not lowercased, so only 3d and 3D are accepted.
            const string pattern3D = @"[^\p{L}\p{Nd}](3d|3D)([^\p{L}\p{Nd}]|$)";

            if (!string.IsNullOrEmpty(path) && Regex.IsMatch(path, pattern3D))
            {
                return true;
            }

            return false;
        }

        private bool Is3DVideoWithFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                string fileNameLower = fileName.ToLowerInvariant();
                // These are plain substring tests on the lowercased name with no word boundaries,
                // so a marker inside a longer word also counts.
                if (fileNameLower.Contains("sbs") || fileNameLower.Contains("htab") || fileNameLower.Contains("stereoscopy") || fileNameLower.Contains("mvc"))
                {
                    return true;
                }
            }
            return false;
        }

        private bool Is4KVideo(string path,string videoDefinition,long size)
        {
            // The reported definition is checked first, case-insensitively, and must equal one of
            // these four values exactly.
            if (!string.IsNullOrEmpty(videoDefinition))
            {
                videoDefinition = videoDefinition.ToLowerInvariant();

                if (videoDefinition== "2160p" || videoDefinition == "uhd" || videoDefinition == "4k hdr" || videoDefinition == "4k")
                {
                    return true;
                }
            }

            // Uses the same delimiting rule as the 3D pattern on the lowercased path:
            // "movie.2160p.mkv" and "movie.2160.mkv" match and "movie4k.mkv" does not. A token at
            // the very start of the string cannot match, because a preceding character is
            // required.
            const string pattern4k = @"[^\p{L}\p{Nd}](4k|uhd|2160p?|(ultra hd)|3840|4096)([^\p{L}\p{Nd}]|$)";

            if (!string.IsNullOrEmpty(path) && Regex.IsMatch(path.ToLowerInvariant(), pattern4k))
            {
                return true;
            }

            // 53687091200 bytes is 50 × 1024³, so any file above 50 GiB counts as 4K whatever its
            // name.
            if (size > 53687091200) // > 50GB 
            {
                return true;
            }

            return false;
        }

    }
}
