/*
 * Supplies posters and backgrounds from the Renvetec cloud as a picture scraper for movies, TV
 * shows, seasons and custom groups. GetImagesResults sends the item's scraper id and scraper name
 * to the cloud. It turns the answer's pictures into poster results and its fanarts into backdrop
 * results, each pointing at the picture CDN by hash. An exception, an unsuccessful answer or a
 * missing list gives no pictures for that part rather than an error.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Configuration;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap.Scraper.Pictures;
using Renvetec.Framework;
using Renvetec.Plugin.TheTVDB;
using ServiceStack;
using ItemType = Renvetec.Api.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;
using Group = Renvetec.Common.Core.Group;
using PictureType = Renvetec.Common.Core.PictureType;
using PictureResult = Renvetec.Plugin.TheTVDB.PictureResult;

namespace Renvetec.Plugin.RenvetecDb
{
    /// <summary>
    /// Pictures chosen by the users of the cloud for an item of a scraper (posters and backgrounds),
    /// served by the picture CDN by their hash
    /// </summary>
    public class RenvetecDbScraper : IScraperPictures<Group>
    {
        public ScraperName Name
        {
            get { return ScraperName.Renvetec; }
        }

        public int ScraperPicturesPriority
        {
            get { return 0; }
        }

        public ItemType[] PicturesSupportedItems
        {
            // Episodes are not in this list.
            get { return new[] { ItemType.Movie, ItemType.TVShow, ItemType.TVShowSeason, ItemType.CustomGroup }; }
        }

        public async Task<IPictureResult[]> GetImagesResults(Group groupe, CultureInfo language)
        {
            try
            {
                RenvetecDbPictureResult result;
                // One client per call, built on the cloud base URL and disposed once the answer is
                // read.
                using (var client = new JsonServiceClient(RenvetecClient.CloudUrl))
                {
                    // The item is named by the id and name of the scraper it came from, not by a
                    // local id.
                    result = await client.GetAsync<RenvetecDbPictureResult>(new RenvetecDbPictureRequest
                    {
                        ApiKey = ApiKeys.LocalServer,
                        Id = groupe.ScraperId,
                        ScraperName = groupe.ScraperName
                    });
                }

                // A null answer or any error code gives an empty array, the same as an item
                // without pictures.
                if (result == null || result.ErrorCode != ErrorCode.Success)
                    return new IPictureResult[0];

                // Posters come first, then backdrops, each in the order the cloud sent them.
                return ToPictureResults(result.Pictures, PictureType.Poster, groupe)
                    .Concat(ToPictureResults(result.Fanarts, PictureType.Backdrop, groupe))
                    .ToArray();
            }
            catch (Exception ex)
            {
                // The exception is logged as a warning and not rethrown.
                LogHelper.GetLogger().Warn("Unable to get pictures from RenvetecDb", ex);
                return new IPictureResult[0];
            }
        }

        private IPictureResult[] ToPictureResults(RenvetecDbPicture[] pictures, PictureType pictureType, Group groupe)
        {
            // The hash is appended to the configured CDN value as is, so that value must end where
            // a hash can follow, such as with a '/'.
            var cdn = ConfigurationManager.Configuration.PictureCdnUrl;
            // A null list from the cloud counts as empty.
            return (pictures ?? new RenvetecDbPicture[0])
                .Select(picture => (IPictureResult)new PictureResult
                {
                    // A null Season becomes 0 and Episode is copied as is. Uri and PreviewUri get
                    // the same address, and every result takes priority 0 from
                    // ScraperPicturesPriority.
                    PictureType = pictureType,
                    Season = groupe.Season ?? 0,
                    Episode = groupe.Episode,
                    Uri = cdn + picture.Hash,
                    PreviewUri = cdn + picture.Hash,
                    CulturesName = picture.CulturesName,
                    ScraperPriority = ScraperPicturesPriority,
                    Rating = picture.Rating
                })
                .ToArray();
        }
    }
}
