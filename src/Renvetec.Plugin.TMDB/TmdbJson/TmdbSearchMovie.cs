/*
 * Holds the movie shapes that Newtonsoft.Json fills from TMDB search and find answers, and turns
 * one movie into a search result. TmdbSearchMoviePage wraps one page of these movies.
 * TmdbFindResult holds the movie and TV matches of a lookup by external id, which the scraper
 * reads to turn an IMDb id into a TMDB id.
 */
using Newtonsoft.Json;
using Renvetec.Common.Scrap;
using ApiItemType = Renvetec.Api.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// A movie of search/movie, of find/{id} (movie_results) and of the parts of a collection
    /// </summary>
    public class TmdbSearchMovie
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("original_title")]
        public string OriginalTitle { get; set; }
        [JsonProperty("release_date")]
        public string ReleaseDate { get; set; }
        [JsonProperty("overview")]
        public string Overview { get; set; }
        [JsonProperty("poster_path")]
        public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")]
        public string BackdropPath { get; set; }
        [JsonProperty("adult")]
        public bool Adult { get; set; }
        [JsonProperty("genre_ids")]
        public int[] GenreIds { get; set; }
        [JsonProperty("vote_average")]
        public decimal VoteAverage { get; set; }

        /// <summary>
        /// Id becomes its decimal string, so 550 gives "550". The year is the first four characters
        /// of release_date, so "1999-10-15" gives "1999", while null or a shorter string such as ""
        /// gives an empty year. The poster address uses the search size from TmdbSettings.
        /// </summary>
        public SearchResultEntity toSearchResultEntity()
        {
            return new SearchResultEntity
            {
                Id = Id.ToString(),
                ItemType = ApiItemType.Movie,
                Title = Title,
                Year = ReleaseDate?.Length >= 4 ? ReleaseDate.Substring(0, 4) : "",
                Poster = TmdbSettings.ImageUri(TmdbSettings.PosterSearchSize, PosterPath),
                ScraperName = ScraperName.Tmdb
            };
        }
    }

    /// <summary>
    /// One page of search/movie
    /// </summary>
    public class TmdbSearchMoviePage
    {
        /// <summary>
        /// The scraper's searches always ask for page 1 and do not read TotalPages, so results past
        /// the first page never reach them.
        /// </summary>
        [JsonProperty("page")]
        public int ActualPage { get; set; }
        [JsonProperty("results")]
        public TmdbSearchMovie[] Results { get; set; }
        [JsonProperty("total_pages")]
        public int TotalPages { get; set; }
        [JsonProperty("total_results")]
        public int TotalResults { get; set; }
    }

    /// <summary>
    /// Answer of find/{external_id}?external_source=...
    /// </summary>
    public class TmdbFindResult
    {
        /// <summary>
        /// FindByImdbId reads MovieResults for a movie and TvResults for every other item type,
        /// taking the first non-null entry. Either array may be missing from the answer, which
        /// gives no id.
        /// </summary>
        [JsonProperty("movie_results")]
        public TmdbSearchMovie[] MovieResults { get; set; }
        [JsonProperty("tv_results")]
        public TmdbSearchTvShow[] TvResults { get; set; }
    }
}
