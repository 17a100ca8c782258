/*
 * IRequest pairing the ApiKey and AuthKey with a Hash string, an AutoScan flag that defaults to
 * false, and the ListEpisode string carried as text.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ConsiderChoiceSeasonEpisodeRequest : IRequest
    {
        public Guid ApiKey
        {
            get;
            set;
        }

        public Guid AuthKey
        {
            get;
            set;
        }

        public bool AutoScan { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// Json Array of SeasonEpisodeScraper
        /// </summary>
        public string ListEpisode { get; set; }
    }
}
