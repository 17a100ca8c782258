/*
 * Runs the TMDB scraper, the cloud server attribution and the licence endpoint against the shared
 * server fixture of the "Server" collection, so every test sees the same running server and its
 * cloud endpoint. Async calls are waited on by reading Result, and the licence test reads the
 * request log the fixture's cloud keeps.
 */
using System;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using Renvetec.Common;
using Renvetec.Plugin.TMDB;
using Renvetec.ScraperIdsManagement;
using Xunit;

namespace Renvetec.Tests
{
    [Collection("Server")]
    public class StandInTests
    {
        private readonly ServerFixture _server;

        public StandInTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TmdbScraperFindsAMovieAndATvShowOfTheCatalogueAndFillsTheirDetails()
        {
            var scraper = new TmdbScraper();

            // A search with a year narrows the results, so the same title with another year must
            // give an empty list, as the next assertion checks.
            var movie = scraper.SearchMovieByTitleAsync("The Matrix", "1999", "en-US", false).Result.First();
            Assert.Equal("603", movie.Id);
            Assert.Empty(scraper.SearchMovieByTitleAsync("The Matrix", "2005", "en-US", false).Result);
            // Details are asked in a different language from the search, so the expected title is
            // the localized one.
            var details = scraper.GetMovieDetailsAsync(movie.Id, "fr-FR").Result;
            Assert.Equal("Matrix", details.Title);
            Assert.Contains(details.Actors, actor => actor.Name == "Keanu Reeves");

            var show = scraper.SearchTvShowByTitleAsync("The Office", null, "en-US", false).Result.First();
            // The scan asks the episodes by the show's ZMediaDb id
            var zMediaDbId = ScraperIdsController.Instance.GetScraperIds(show.Id, ItemType.TVShow, Renvetec.Models.Common.ScraperName.Tmdb).ZMediaDbId.ToString();
            // Asking for season 1, episode 2 must give exactly one episode, and Assert.Single
            // returns it for the number check.
            var episodes = scraper.GetTVShowEpisodeDetailsIn(zMediaDbId, "en-US", new SeasonEpisodeNumber("1", "2")).Result;
            Assert.Equal("2", Assert.Single(episodes).Episode.ToString());
        }

        [Fact]
        public void TheCloudAttributionGivesTheClientTheCloudUrl()
        {
            Assert.True(new ServerCloudServerAttributionHelper().ComputeCloudServerAttribution());
            // Once the attribution succeeds, the client's static cloud URL must equal the fixture
            // cloud's base URL.
            Assert.Equal(_server.Cloud.BaseUrl, RenvetecClient.CloudUrl);
        }

        [Fact]
        public void TheLicenceIsRefused()
        {
            // The AuthKey is a new random value on each run; the refusal must still come after a
            // request reaches the cloud, which the last assertion finds in its log.
            var licence = _server.Get<LicenceResult>("Licence", "ApiKey=00000000-0000-0000-0000-000000000001&AuthKey=" + Guid.NewGuid() + "&Email=user@example.org");
            Assert.NotEqual(ErrorCode.Success, licence.ErrorCode);
            Assert.Null(licence.Licence);
            Assert.Contains(_server.Cloud.Requests, path => path.EndsWith("/LicenceRequest"));
        }
    }
}
