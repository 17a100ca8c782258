/*
 * Holds one scraped result to be shared with the mutualisation service: title, file hash, item
 * type, scraper name and id, and technical details. MutualisationManager reads these values when
 * it pushes data to the remote repositories. The aliases pick ItemType from Api.Common and
 * ScraperName from Models.Common.
 */
using Renvetec.Api.Common;
using Renvetec.Models.Common;
using ItemType = Renvetec.Api.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.BusinessLayer.Mutualisation
{
    public class MutualisationInformation
    {
        public string Title { get; set; }
        public string Hash { get; set; }
        public ItemType Type { get; set; }
        public ScraperName ScraperName { get; set; }
        public string ScraperId { get; set; }
        public TechnicalInfo TechnicalInformation { get; set; }

        /// <summary>
        /// The technical details are assigned to a new TechnicalInfo with twelve properties taken
        /// one by one from the argument. Any other members of TechnicalInfo keep their default
        /// values, and the property values themselves are assigned as they are, not cloned. A null
        /// argument leaves TechnicalInformation null, and MutualiseTechnicalInfo then skips this
        /// entry.
        /// </summary>
        public MutualisationInformation(string title, string hash, ItemType type, TechnicalInfo technicalInfo, ScraperName scraperName, string scraperId)
        {
            Title = title;
            Hash = hash;
            Type = type;
            ScraperName = scraperName;
            ScraperId = scraperId;

            if (technicalInfo != null)
            {
                TechnicalInformation = new TechnicalInfo()
                {
                    AudioChannels = technicalInfo.AudioChannels,
                    AudioCodec = technicalInfo.AudioCodec,
                    AudioFormatProfile = technicalInfo.AudioFormatProfile,
                    AudioLanguages = technicalInfo.AudioLanguages,
                    Container = technicalInfo.Container,
                    Runtime = technicalInfo.Runtime,
                    Subtitles = technicalInfo.Subtitles,
                    VideoAspectRatio = technicalInfo.VideoAspectRatio,
                    VideoCodec = technicalInfo.VideoCodec,
                    VideoColorDepth = technicalInfo.VideoColorDepth,
                    VideoDefinition = technicalInfo.VideoDefinition,
                    VideoFramerate = technicalInfo.VideoFramerate
                };
            }
        }
    }
}
