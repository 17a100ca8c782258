/*
 * Builds a snapshot of which scrapers handle movie and TV show information, pictures and
 * categories. SettingScrapFactory.Create loads every scraper once. For each role it reads a
 * settings key from the repository, turns it into a ScraperName and picks the matching scraper
 * from that list. SettingScrap only carries the results. Information scrapers come out null when
 * no scraper matches. Picture selection falls back to Tmdb when the setting is blank or
 * unrecognised. Category scrapers ignore settings entirely.
 */
using System.Collections.Generic;
using System.Linq;
using Renvetec.Common.Database;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.Common.Scrap.Scraper.Pictures;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models.Common;
using Renvetec.ScraperIdsManagement;

namespace Renvetec.BusinessLayer.Scrap
{
    /// <summary>
    /// Chargement de la configuration a relire a chaque nouvelle analyse
    /// </summary>
    class SettingScrap
    {
        /// <summary>
        /// Null when the configured name matches no scraper that implements the interface.
        /// </summary>
        public IMovieScraper MovieScraper { get; internal set; }
        public ITvShowScraper TvShowScraper { get; internal set; }
        /// <summary>
        /// Arrays are sorted by ScraperPicturesPriority, lowest first.
        /// </summary>
        public IScraperPictures<Renvetec.Common.Core.Group>[] TvShowPictureScraper { get; internal set; }
        public IScraperPictures<Renvetec.Common.Core.Group>[] MoviePictureScraper { get; internal set; }
        public ICategoryScraper MovieCategopryScraper { get; internal set; }
        public ICategoryScraper TVShowCategopryScraper { get; internal set; }
    }

    static class SettingScrapFactory
    {
        public static SettingScrap Create(Repository repository)
        {
            var skrapers = ScrapersLoader.LoadAll();
            return new SettingScrap
            {
                MovieScraper = GetSelectedMovieScraper(skrapers, repository),
                MoviePictureScraper = SelectedMoviePictureScrapers(skrapers, repository),
                TvShowScraper = GetSelectedTvShowScrapers(skrapers, repository),
                TvShowPictureScraper = GetSelectedTvShowPictureScrapers(skrapers, repository),
                MovieCategopryScraper = GetSelectedCategoryScraper<IMovieScraper>(skrapers),
                TVShowCategopryScraper = GetSelectedCategoryScraper<ITvShowScraper>(skrapers)
            };
        }

        private static IMovieScraper GetSelectedMovieScraper(IEnumerable<IScraper> scrappers, Repository repository)
        {
            var movieScraperSelectedConfig = repository.SettingsRepository.GetDictValue((DatabaseParameters.MovieInfoScraper));
            var movieScraperSelected = ScraperNameConverter.Instance.StringScraperNameToEnum(movieScraperSelectedConfig);
            // SingleOrDefault returns null when nothing matches and throws if two scrapers share
            // the configured name.
            return scrappers
                .SingleOrDefault(k => k is IMovieScraper && k.Name == movieScraperSelected) as IMovieScraper;
        }

        private static ITvShowScraper GetSelectedTvShowScrapers(IEnumerable<IScraper> scrappers, Repository repository)
        {
            var scraperName = repository.SettingsRepository.GetDictValue((DatabaseParameters.TvShowInfoScraper));
            // Matches by comparing the lower-cased enum name with the lower-cased stored text, so
            // a stored "tmdb" selects the scraper named Tmdb. This avoids ScraperNameConverter,
            // unlike the movie lookup.
            return scrappers
                .SingleOrDefault(k => k is ITvShowScraper && k.Name.ToString().ToLower() == scraperName.ToLower()) as ITvShowScraper;
        }

        private static IScraperPictures<Renvetec.Common.Core.Group>[] GetSelectedTvShowPictureScrapers(IEnumerable<IScraper> scrappers, Repository repository)
        {
            // The TV picture set holds only the single configured picture scraper.
            // GetTvShowPictureScraper falls back to Tmdb, so the set is not left empty.
            var tokens = new HashSet<ScraperName>();
            var pictureScrap = GetTvShowPictureScraper(repository);
            if (pictureScrap != ScraperName.Unknown)
                tokens.Add(pictureScrap);

            // Each scraper is paired with its picture-interface view. The filter then matches on
            // the base Name, and the result keeps only the picture view, ordered by priority.
            return scrappers
                .Select(k => new {k, scraper = k as IScraperPictures<Renvetec.Common.Core.Group>})
                .Where(a => tokens.Contains(a.k.Name))
                .OrderBy(a => a.scraper.ScraperPicturesPriority).Select(a => a.scraper).ToArray();
        }

        private static IScraperPictures<Renvetec.Common.Core.Group>[] SelectedMoviePictureScrapers(IEnumerable<IScraper> scrappers, Repository repository)
        {
            // Movie pictures always include Renvetec plus the configured scraper. If the setting
            // converts to Imdb, the set is {Renvetec, Imdb}; a blank setting gives {Renvetec,
            // Tmdb}. The HashSet drops the duplicate when Renvetec itself is configured.
            var tokens = new HashSet<ScraperName> {ScraperName.Renvetec};
            var pictureScrap = GetMoviePictureScraper(repository);
            if (pictureScrap != ScraperName.Unknown)
                tokens.Add(pictureScrap);

            return scrappers
                .Select(k => new {k, scraper = k as IScraperPictures<Renvetec.Common.Core.Group>})
                .Where(a => tokens.Contains(a.k.Name))
                .OrderBy(a => a.scraper.ScraperPicturesPriority).Select(a => a.scraper).ToArray();
        }
        
        private static ICategoryScraper GetSelectedCategoryScraper<T>(IScraper[] scrappers)
        {
            // Takes the first scraper in LoadAll order that implements both ICategoryScraper and
            // T; no setting is read.
            return scrappers.FirstOrDefault(k => k is ICategoryScraper && k is T) as ICategoryScraper;
        }

        private static ScraperName GetMoviePictureScraper(Repository repository)
        {
            string scraperName =
                repository.SettingsRepository.GetDictValue((DatabaseParameters.MoviePictureScraper));
            
            // A missing or blank setting and an unrecognised name both fall back to Tmdb, so
            // Unknown is never returned.
            if (string.IsNullOrWhiteSpace(scraperName))
            {
                return ScraperName.Tmdb;
            }

            var posterScraperSelected =
                ScraperNameConverter.Instance.StringScraperNameToEnum(scraperName);

            return posterScraperSelected != ScraperName.Unknown
                ? posterScraperSelected
                : ScraperName.Tmdb;

        }

        private static ScraperName GetTvShowPictureScraper(Repository repository)
        {
            string scraperName =
                repository.SettingsRepository.GetDictValue((DatabaseParameters.TvShowPictureScraper));

            // Same fallback as for movies: blank or unrecognised settings give Tmdb, so Unknown is
            // never returned.
            if (string.IsNullOrWhiteSpace(scraperName))
            {
                return ScraperName.Tmdb;
            }

            var posterScraperSelected =
                ScraperNameConverter.Instance.StringScraperNameToEnum(scraperName);

            return posterScraperSelected != ScraperName.Unknown
                ? posterScraperSelected
                : ScraperName.Tmdb;
        }
    }
}
