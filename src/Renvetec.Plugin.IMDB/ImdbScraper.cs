/*
 * Scrapes IMDb HTML pages to provide movie search by title, movie details and lookup by a stored
 * id. Each page is requested through the IWebCache obtained from ServiceLocator, keyed by its URL,
 * with a web request helper call passed in as the loader and CacheDurationDays as the lifetime.
 * Title search parses the find-results table with HtmlAgilityPack. Detail lookup runs one regular
 * expression per field from ImdbRegex over the raw title page and copies the named-group values
 * into an IMovie created by the INfoFactory. Lookup by id first maps the id through
 * ScraperIdsController and then reuses the detail path.
 */
using HtmlAgilityPack;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Renvetec.Api.Common;
using Renvetec.Common.Cache;
using Renvetec.Common.Core;
using Renvetec.Common.Scrap;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.Framework;
using Renvetec.Models.Common;
using Renvetec.ScraperIdsManagement;
using ItemType = Renvetec.Api.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;
using ConfigurationManager = Renvetec.BusinessLayer.Configuration.ConfigurationManager;

namespace Renvetec.Plugin.IMDB
{
    public class ImdbScraper : IMovieScraper
    {
        /// <summary>
        /// Days of cache lifetime passed with each page request; the value in effect when a request
        /// is made is the one used.
        /// </summary>
        public int CacheDurationDays { get; set; } = 7;

        /// <summary>
        /// Resolved once in the constructor, so the ServiceLocator provider must be configured
        /// before the scraper is created.
        /// </summary>
        private readonly INfoFactory _nfoFactory;
        public const ScraperName ConstName = ScraperName.Imdb;

        public ImdbScraper()
        {
            _nfoFactory = ServiceLocator.Current.GetInstance<INfoFactory>();
        }

        public ScraperName Name
        {
            get { return ConstName; }
        }

        /// <summary>
        /// Returns the UTF-8 text of the page at ImdbUrl + "title/{id}/", or null when no data came
        /// back. The language goes into Accept-Language with English as a fallback, e.g. "fr" gives
        /// "fr;q=0.9,en;q=0.8", while a null language gives ";q=0.9,en;q=0.8". The cache key is the
        /// URL alone, so requests for the same id in two languages use the same key.
        /// </summary>
        private async Task<String> GetImdbMovieDetail(string id, string language)
        {
            var url = ConfigurationManager.Configuration.ImdbUrl + "title/" + id + "/";
            var reader = ServiceLocator.Current.GetInstance<IWebRequestHelper>();
            var cache = ServiceLocator.Current.GetInstance<IWebCache>();
            // The loader ignores its key argument and captures url, so the request targets the
            // same URL as the cache key.
            var responseNode = await cache.Get(url, TimeSpan.FromDays(CacheDurationDays), k => reader.GetDataAsync(url, null, null, 30000, null, new Dictionary<HttpRequestHeader, string>
                    {
                        { HttpRequestHeader.Accept, "text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8" },
                        { HttpRequestHeader.AcceptLanguage , string.Format ("{0};q=0.9,en;q=0.8", language) }
                    }));
            if (responseNode?.Data == null)
                return null;
            return responseNode.GetUTF8();
        }

        /// <summary>
        /// Searches the IMDb find page for feature titles and returns one entry per result row that
        /// has both an id and a four-digit year. With a year, the query becomes "title (year)",
        /// e.g. "Alien" and "1979" encode to "Alien+(1979)". Returns null when nothing was fetched,
        /// and an empty array when no row qualifies.
        /// </summary>
        public async Task<SearchResultEntity[]> SearchMovieByTitleAsync(string title, string year, string language, bool includeAdult)
        {
            var url = $"{ConfigurationManager.Configuration.ImdbUrl}find?q={(!string.IsNullOrEmpty(year) ? HttpUtility.UrlEncode(title + " (" + year + ")") : HttpUtility.UrlEncode(title))}&s=tt&ttype=ft&ref_=fn_ft";
            var reader = ServiceLocator.Current.GetInstance<IWebRequestHelper>();
            var cache = ServiceLocator.Current.GetInstance<IWebCache>();
            var responseNode = await cache.Get(url, TimeSpan.FromDays(CacheDurationDays), k => reader.GetDataAsync(url, null, null, 30000, null, null));
            // GetUTF8 runs only when a response node exists; a null response ends the search with
            // null.
            string data = responseNode?.GetUTF8();
            if (data == null)
                return null;
            IList<SearchResultEntity> result = new List<SearchResultEntity>();

            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(data);

            // Only rows with the findResult odd or even classes count as results; a page without
            // them gives an empty array.
            var nodes = htmlDocument.DocumentNode.SelectNodes("//tr[@class='findResult odd' or @class='findResult even']");
            if (nodes != null)
                foreach (HtmlNode node in nodes)
                {
                    var cols = node.SelectNodes("td");
                    // The first cell is read for the id and poster, the second for the title link
                    // and year text.
                    if (cols.Count == 2)
                    {
                        var filmLink = cols[1].SelectSingleNode("a");
                        if (filmLink?.GetAttributeValue("href", null) != null)
                        {
                            string movieName = filmLink.InnerText;

                            // A blank title skips every row, so the result is empty.
                            if (!string.IsNullOrWhiteSpace(title))
                            {
                                // The id is the path segment after /title/, e.g.
                                // "/title/tt0078748/" yields "tt0078748"; the year is the first
                                // run of four digits in the second cell's text.
                                var theId = Regex.Match(cols[0].InnerHtml, @"/title/([t0-9]*)/");
                                Match year2 = Regex.Match(cols[1].InnerText, "([0-9][0-9][0-9][0-9])");
                                if (theId.Success && year2.Success)
                                {
                                    string theId2 = theId.ResultHtmlDecode("$1");
                                    string year3 = year2.ResultHtmlDecode("$1");

                                    // The greedy pattern keeps the image URL up to its last "@@."
                                    // and a size suffix is appended, e.g. "…@@._V1_.jpg" becomes
                                    // "…@@.SY400.jpg"; rows without a match keep a null poster.
                                    Match poster = Regex.Match(cols[0].InnerHtml, "img src=\"(.+@@\\.)");
                                    string poster2 = poster.Success ? poster.ResultHtmlDecode("$1") : null;
                                    if (poster2 != null)
                                        poster2 += "SY400.jpg";
                                    result.Add(new SearchResultEntity { Id = theId2, ItemType = ItemType.Movie, Title = movieName, Year = year3, Poster = poster2 });
                                }
                            }
                        }
                    }
                }

            return result.ToArray();
        }

        /// <summary>
        /// Builds an IMovie by running each field extractor over the same page text, and returns
        /// null when the page could not be fetched, dropping the partly filled object. Fields whose
        /// pattern fails keep the extractor's default (null, zero or DateTime.MinValue), and actors
        /// and directors are appended to the lists the factory created.
        /// </summary>
        public async Task<IMovie> GetMovieDetailsAsync(string id, string language)
        {
            var details = _nfoFactory.CreateMovie();
            details.Id = id;
            details.Language = language;
            var data = await GetImdbMovieDetail(id, language);
            if (data == null)
                return null;
            details.Title = GetTitle(data);
            details.Rating10 = GetRating10(data);
            details.ReleaseDate = GetReleaseDate(data);
            details.Runtime = GetRuntime(data);
            details.Actors.AddRange(GetActors(data));
            details.Directors.AddRange(GetDirectors(data));
            details.Plot = GetPlot(data);
            return details;
        }

        /// <summary>
        /// Returns the HTML-decoded Title group, e.g. "&amp;amp;" becomes "&amp;", or null when the
        /// pattern does not match.
        /// </summary>
        private String GetTitle(String data)
        {
            Regex titleRegex = new Regex(ImdbRegex.Instance.TitleRegex, RegexOptions.Multiline);
            Match titleMatch = titleRegex.Match(data);

            if (titleMatch.Success)
            {
                return HttpUtility.HtmlDecode(titleMatch.Groups["Title"].Value);
            }
            return null;
        }

        /// <summary>
        /// Parses the Rating group with invariant culture and only a decimal point allowed, e.g.
        /// "7.8" gives 7.8m; a miss or non-numeric text gives zero.
        /// </summary>
        private Decimal GetRating10(String data)
        {
            Regex ratingRegex = new Regex(ImdbRegex.Instance.RatingRegex, RegexOptions.Multiline);
            Match ratingMatch = ratingRegex.Match(data);

            if (ratingMatch.Success)
            {
                Decimal rating;
                //si on ne parse pas de chiffre c'est que le film n'a pas de note.
                if(decimal.TryParse(ratingMatch.Groups["Rating"].Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out rating))
                {
                    return rating;
                }
            }
            return decimal.Zero;
        }
        
        /// <summary>
        /// Parses the Release group with DateTime.TryParse under the current thread culture; a miss
        /// or unparsable text yields DateTime.MinValue.
        /// </summary>
        private DateTime GetReleaseDate(String data)
        {
            Regex releaseRegex = new Regex(ImdbRegex.Instance.ReleaseRegex, RegexOptions.Multiline);
            Match releaseMatch = releaseRegex.Match(data);

            DateTime release;
            if (releaseMatch.Success && DateTime.TryParse(releaseMatch.Groups["Release"].Value, out release))
            {
                return release;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the Runtime group as raw text, neither decoded nor converted to a number.
        /// </summary>
        private String GetRuntime(String data)
        {
            Regex runtimeRegex = new Regex(ImdbRegex.Instance.RuntimeRegex, RegexOptions.Multiline);
            Match runtimeMatch = runtimeRegex.Match(data);

            if (runtimeMatch.Success)
            {
                return runtimeMatch.Groups["Runtime"].Value;
            }
            return null;
        }

        /// <summary>
        /// Uses only the first match of the pattern but reads every capture of its repeated Name
        /// group, so one match can yield several actors; Role and Thumb stay unset.
        /// </summary>
        private List<IActor> GetActors(String data)
        {
            List<IActor> actors = new List<IActor>();
            Regex actorRegex = new Regex(ImdbRegex.Instance.ActorRegex, RegexOptions.Multiline);
            Match actorMatch = actorRegex.Match(data);

            if (actorMatch.Success)
            {
                for (int i = 0; i < actorMatch.Groups["Name"].Captures.Count; i++)
                {
                    actors.Add(new Actor { Name = HttpUtility.HtmlDecode(actorMatch.Groups["Name"].Captures[i].Value) });
                }
            }
            return  actors;
        }

        /// <summary>
        /// Same capture walk as GetActors, applied to the director pattern and returning decoded
        /// names.
        /// </summary>
        private List<String> GetDirectors(String data)
        {
            List<String> directors = new List<string>();
            Regex directorRegex = new Regex(ImdbRegex.Instance.DirectorRegex, RegexOptions.Multiline);
            Match directorMatch = directorRegex.Match(data);

            if (directorMatch.Success)
            {
                for (int i = 0; i < directorMatch.Groups["Name"].Captures.Count; i++)
                {
                    directors.Add(HttpUtility.HtmlDecode(directorMatch.Groups["Name"].Captures[i].Value));
                }
            }
            return directors;
        }

        /// <summary>
        /// Returns the HTML-decoded Plot group, or null when the pattern does not match.
        /// </summary>
        private String GetPlot(String data)
        {
            Regex plotRegex = new Regex(ImdbRegex.Instance.PlotRegex, RegexOptions.Multiline);
            Match plotMatch = plotRegex.Match(data);

            if (plotMatch.Success)
            {
                return HttpUtility.HtmlDecode(plotMatch.Groups["Plot"].Value);
            }
            return null;
        }

        /// <summary>
        /// Maps the given id through ScraperIdsController with ScraperName.Tmdb and fetches details
        /// for the mapped ImdbId. Returns an empty array when no mapping exists or neither fetch
        /// gives details, otherwise a single entry.
        /// </summary>
        public async Task<SearchResultEntity[]> SearchByIdAsync(string id, string language)
        {
            var result = new List<SearchResultEntity>();

            IdsGenericItem scraperId = ScraperIdsController.Instance.GetScraperIds(id, ItemType.Movie, ScraperName.Tmdb);
            if (scraperId == null)
                return result.ToArray();

            var imdbId = scraperId.ImdbId;
            // When the language-specific fetch returns null, the fetch is repeated once with a
            // null language.
            var item = await GetMovieDetailsAsync(imdbId, language) ?? await GetMovieDetailsAsync(imdbId, null);
            if (item != null)
                result.Add(new SearchResultEntity { Id = item.Id, ItemType = ItemType.Movie, Title = item.Title, Year = item.ReleaseDate?.Year.ToString() });
            return result.ToArray();
        }

        /// <summary>
        /// Identifier scheme this scraper reports as supported.
        /// </summary>
        public string SupportedIds
        {
            get { return "IMDb"; }
        }

    }

    /// <summary>
    /// Holds a name and publish date as strings, with Director and Actor typed as object.
    /// </summary>
    public class ImdbScraperJson
    {
        public string Name { get; set; }
        public string DatePublished { get; set; }
        public object Director { get; set; }
        public object Actor { get; set; }
    }
}
