/*
 * Runs end-to-end scan scenarios against the shared server of the Server collection. xUnit builds
 * a new instance for each test, so each test gets its own auth key. For that key it registers a
 * movie folder and a TV show folder on the share and creates the matching local directories. Tests
 * copy the bundled movie.mkv under chosen names into those directories, post them through
 * ScanMedias, and poll the scan and task managers until the background work settles. Results are
 * then checked over the HTTP API with the fixture's Get and Post helpers, and directly in the
 * user's repository for the Default collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.ScraperIdsManagement;
using Xunit;

namespace Renvetec.Tests
{
    /// <summary>
    /// Scans of media files that the tests make in the media share of this machine: the share RenvetecMedia of the
    /// Samba configuration (/etc/samba/smb.share.conf), which .ci/run declares for /tmp/renvetec-media
    /// </summary>
    [Collection("Server")]
    public class ScanTests
    {
        /// <summary>
        /// Local side of the share: CopyMedia writes files here, while the server is given the UNC
        /// form built by ShareFolder, so both must name the same directory.
        /// </summary>
        private const string MediaFolder = "/tmp/renvetec-media";
        private readonly ServerFixture _server;
        /// <summary>
        /// A fresh key for each test instance, so the folders, the repository data and every query
        /// belong to one new user.
        /// </summary>
        private readonly Guid _authKey = Guid.NewGuid();
        private readonly string _query;

        public ScanTests(ServerFixture server)
        {
            _server = server;
            // Built once so every GET carries the same ApiKey, AuthKey and Collection=Default;
            // tests append their extra parameters with a leading &.
            _query = ServerFixture.Query(_authKey);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                // The movie folder and its sibling with the -tv suffix are both registered on this
                // host; the -tv suffix here, in CopyMedia and in the directory created below must
                // stay the same.
                repository.SettingsRepository.AddFolder(new Renvetec.Models.Folder { Id = Guid.NewGuid(), Path = ShareFolder, Host = Dns.GetHostName(), Type = Renvetec.Models.Common.FolderType.Movie });
                repository.SettingsRepository.AddFolder(new Renvetec.Models.Folder { Id = Guid.NewGuid(), Path = ShareFolder + "-tv", Host = Dns.GetHostName(), Type = Renvetec.Models.Common.FolderType.TVShow });
                repository.SaveChanges();
            }
            // Local directories behind the two registered UNC folders, named by the key in N
            // format (32 hex digits, no dashes), as ShareFolder names them.
            Directory.CreateDirectory(Path.Combine(MediaFolder, _authKey.ToString("N")));
            Directory.CreateDirectory(Path.Combine(MediaFolder, _authKey.ToString("N") + "-tv"));
        }

        /// <summary>
        /// UNC path of the movie folder, for example \\host\RenvetecMedia\ followed by the 32 hex
        /// digits; the TV show folder is this path plus -tv.
        /// </summary>
        private string ShareFolder => @"\\" + Dns.GetHostName() + @"\RenvetecMedia\" + _authKey.ToString("N");

        /// <summary>A copy of Data/movie.mkv in the share: in the movie folder, or an episode in the TV show folder</summary>
        private NewMedia CopyMedia(string fileName, string hash, MediaType type = MediaType.Movie)
        {
            // Episodes go into the -tv sibling; any other MediaType goes into the movie folder.
            var folder = _authKey.ToString("N") + (type == MediaType.TVShowEpisode ? "-tv" : "");
            var path = Path.Combine(MediaFolder, folder, fileName);
            // Overwrite is allowed, so copying a name that already exists does not throw.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "movie.mkv"), path, true);
            // The path is the UNC form the server sees, and Size is read from the local copy. Hash
            // is taken from the caller, not computed from the file, so each test decides which
            // files count as the same one.
            return new NewMedia { Path = @"\\" + Dns.GetHostName() + @"\RenvetecMedia\" + folder + @"\" + fileName, Hash = hash, Size = new FileInfo(path).Length, Type = type };
        }

        private void Scan(params NewMedia[] medias)
        {
            // PreviewTotalMedias is the number of files posted. Only acceptance (ErrorCode.None)
            // is checked here; the processing itself is awaited in the loop below.
            var result = _server.Post<ScanMediasResult>("ScanMedias", new ScanMediasRequest { AuthKey = _authKey, Collection = "Default", PreviewTotalMedias = medias.Length, ScannedMedias = medias });
            Assert.Equal(ErrorCode.None, result.ErrorCode);
            var scanManager = ServiceLocator.Current.GetInstance<IScanManager>();
            var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
            // Polls every 250 ms while the scan manager still holds new medias for this user or an
            // SCAS task is listed. It stops after 240 rounds, about 60 s, and the test then goes
            // on without failing here.
            for (var i = 0; i < 240 && (scanManager.GetNewMedias(_authKey, "Default").Length > 0 || taskManager.GetTasks(_authKey, "Default").Any(k => k.Type == "SCAS")); i++)
                Thread.Sleep(250);
        }

        /// <summary>The movie of the scan of "The Matrix (1999)"</summary>
        private Guid ScanTheMatrix()
        {
            // The assertion on the TMDB search in the first test shows this name is searched as
            // "the matrix" with year 1999; the rest of the name is not part of the query.
            Scan(CopyMedia("The Matrix (1999) 1080p VOSTFR.mkv", "0123456789abcdef"));
            // Single throws unless the scan wrote exactly one movie item, so this also asserts
            // that count.
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
                return repository.Entities.Items.Single(k => k.Type == Renvetec.Models.Common.ItemType.Movie).Id;
        }

        [Fact]
        public void ScannedMoviesAndEpisodesAreWrittenWithTheirDetailsAndAShowIsWrittenOnce()
        {
            var movie = ScanTheMatrix();
            // Two episode files named in different styles (S01E01 and 1x02) are scanned in one
            // call; both must end up under a single show.
            Scan(CopyMedia("The Office S01E01.mkv", "0123456789abcde1", MediaType.TVShowEpisode), CopyMedia("The.Office.1x02.mkv", "0123456789abcde2", MediaType.TVShowEpisode));

            // The search request shows the title was lower-cased and the year taken out of the
            // file name.
            Assert.Contains(_server.Tmdb.Requests, request => request.Contains("search/movie?query=the matrix&year=1999&"));
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
            // One movie plus two episodes gives three medias.
            Assert.Equal(3, _server.Get<MediaListResult>("MediaList", _query).Medias.Length);
            Guid episode;
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                Assert.Equal("The Matrix", repository.ItemRepository.GetItem(movie).Title);
                Assert.NotEmpty(repository.Entities.ItemsCategories.Where(k => k.ItemId == movie));
                // Single fails if the two episodes created one show each.
                var show = repository.Entities.Items.Single(k => k.Type == Renvetec.Models.Common.ItemType.TVShow);
                Assert.NotNull(show.PosterHash);
                // Ordered by Position, so the titles must come back in episode order.
                var episodes = repository.Entities.Items.Where(k => k.Type == Renvetec.Models.Common.ItemType.TVShowEpisode).OrderBy(k => k.Position).ToArray();
                Assert.Equal(new[] { "Pilot", "Diversity Day" }, episodes.Select(k => k.Title));
                Assert.All(episodes, k => Assert.Equal(show.Id, repository.ItemRepository.GetTvShowIdFromEpisodeId(k.Id)));
                episode = episodes[0].Id;
            }

            // The ids that the cloud links to the item's ZMediaDb id
            var ids = _server.Get<GetIdsFromItemIdResult>("GetIdsFromItemId", _query + "&ItemId=" + movie + "&ItemType=Movie");
            Assert.Equal("603", ids.TmdbId);
            Assert.Equal("tt0133093", ids.ImdbId);
            Assert.NotNull(ids.ZMediaDbId);
            // Trailers are asked for the first episode; exactly one YouTube trailer with this key
            // is expected.
            Assert.Equal("oFfIcEtRl01", Assert.Single(_server.Get<TrailersResult>("Trailers", _query + "&MediaId=" + episode + "&MediaType=TVShowEpisode").YoutubeTrailers).Key);
        }

        [Fact]
        public void AFileThatNoScraperIdentifiesLandsInTheScanErrors()
        {
            // A name the scrapers do not match, so the test expects one scan error and no media.
            Scan(CopyMedia("Holiday at the beach (2003).mkv", "0123456789abcd00"));

            Assert.Equal(1, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
            var error = Assert.Single(_server.Get<ScasMediaErrorListResult>("ScasMediaErrorList", _query + "&Take=10").MediaScasErrors);
            // The error keeps the parsed title: lower-cased, with the year in brackets removed.
            Assert.Equal("holiday at the beach", error.Title);
            Assert.Empty(_server.Get<MediaListResult>("MediaList", _query).Medias);

            // The result is not checked; the count of zero on the next line shows the clear took
            // effect.
            _server.Get<ErrorCodeResult>("ClearMediaScasError", _query);
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void ARescrapedMovieIsIdentifiedAsAnotherEntry()
        {
            var movie = ScanTheMatrix();
            // Path of the only media, so the rescrape below targets the same file.
            var path = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).Path;

            // The title search must give exactly one entry, which is passed whole as the new
            // identity of the file.
            var entry = Assert.Single(_server.Get<ScrapSearchResult>("ScrapSearch", _query + "&ItemType=Movie&ByTitle=Amelie").SearchEntities);
            // The file is named by its path, not by the id of its item.
            Assert.Equal(ErrorCode.Success, _server.Post<RescrapVideoResult>("RescrapVideo", new RescrapVideoRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Path = path, Type = ItemType.Movie, Item = entry, CurrentActiveMenus = new Guid[0] }).ErrorCode);

            // Disabled medias are filtered out, which lets the old entry stay in the list
            // disabled; the enabled one must keep the same path and carry the other TMDB id.
            var media = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias.Where(k => !k.IsDisabled));
            Assert.Equal(path, media.Path);
            Assert.Equal("194", _server.Get<GetIdsFromItemIdResult>("GetIdsFromItemId", _query + "&ItemId=" + media.Id + "&ItemType=Movie").TmdbId);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
                Assert.Equal("Amélie", repository.ItemRepository.GetItem(media.Id).Title);
        }

        [Fact]
        public void AMovieFileMovedToTheTvShowFolderIsIdentifiedAsAnEpisode()
        {
            var movie = ScanTheMatrix();
            var oldPath = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).Path;
            // Same name and hash copied into the TV folder, so a second file exists; only its path
            // and size go into the request.
            var episode = CopyMedia("The Matrix (1999) 1080p VOSTFR.mkv", "0123456789abcdef", MediaType.TVShowEpisode);

            // The episode is named by show id, title and a SeasonAndEpisode of 1x1, that is season
            // 1, episode 1.
            var result = _server.Post<RescrapTvShowEpisodeFromMovieResult>("RescrapTvShowEpisodeFromMovie", new RescrapTvShowEpisodeFromMovieRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Type = ItemType.TVShowEpisode, OldPath = oldPath, Path = episode.Path, Item = new SearchEntity { Id = "2316", Title = "The Office", SeasonAndEpisode = "1x1" }, Size = episode.Size, CurrentActiveMenus = new Guid[0] });

            Assert.Equal(ErrorCode.Success, result.ErrorCode);
            // Single runs on the unfiltered list, so the old movie media must be gone, not just
            // disabled.
            var media = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias);
            Assert.Equal(episode.Path, media.Path);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                Assert.Equal("Pilot", repository.ItemRepository.GetItem(media.Id).Title);
                Assert.Equal("The Office", repository.ItemRepository.GetItem(repository.ItemRepository.GetTvShowIdFromEpisodeId(media.Id)).Title);
                // The movie item itself must no longer exist.
                Assert.Null(repository.ItemRepository.GetItem(movie));
            }
        }

        [Fact]
        public void AScannedMovieOfATmdbCollectionIsPutInItsSaga()
        {
            var movie = ScanTheMatrix();
            // The saga name is known right after the scan, before any saga item exists.
            Assert.Equal("The Matrix Collection", _server.Get<SagaNameResult>("SagaName", _query + "&ItemId=" + movie).SagaName);

            Assert.Equal(ErrorCode.Success, _server.Get<CreateMissingSagaResult>("CreateMissingSaga", _query).ErrorCode);
            Renvetec.Models.Item saga = null;
            // Polls up to 120 rounds of 250 ms, about 30 s. Each round opens a new repository, so
            // an item written since the last round can be read.
            for (var i = 0; i < 120 && saga == null; i++, Thread.Sleep(250))
                using (var repository = new Repository(new UserPaths(_authKey, "Default")))
                    saga = repository.Entities.Items.FirstOrDefault(k => k.Type == Renvetec.Models.Common.ItemType.CustomGroup);
            // If the poll ran out, saga is still null and this line throws a
            // NullReferenceException rather than an assertion failure.
            Assert.Equal("The Matrix Collection", saga.Title);
            Assert.Equal(ErrorCode.Success, _server.Post<ErrorCodeResult>("SetGroupSaga", new SetGroupSagaRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", ItemId = movie, GroupId = saga.Id }).ErrorCode);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                // The saga can be found again through ScraperIdsController by the id string given
                // here.
                Assert.Equal(saga.Id, ScraperIdsController.Instance.GetSagaItemByRenvetecId(repository, "2344").Id);
                // After SetGroupSaga, the movie must be among the group's activated children.
                Assert.Contains(repository.ItemRepository.GetActivatedGroupChilds(saga.Id), k => k.Id == movie);
            }
        }

        [Fact]
        public void AMovieScannedWithTheImdbSettingIsWrittenWithTheDetailsOfItsImdbPage()
        {
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                // Switches the movie info scraper of this user's collection to IMDB before the
                // scan; the key is per test, so other tests keep their setting.
                repository.SettingsRepository.SetDictValue(Renvetec.Common.Database.DatabaseParameters.MovieInfoScraper, "IMDB");
                repository.SaveChanges();
            }

            Scan(CopyMedia("Amelie (2001).mkv", "5555555555555555"));

            // IMDb pages are served by the same loopback server as TMDB under /imdb/ (see ImdbUrl
            // in the fixture), so its request log records the page fetch.
            Assert.Contains(_server.Tmdb.Requests, request => request.StartsWith("GET /imdb/title/tt0211915"));
            var media = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                Assert.Equal("Amélie", repository.ItemRepository.GetItem(media.Id).Title);
                var video = repository.Entities.Videos.Single(k => k.Id == media.Id);
                // Aired is nullable, and .Value throws if no date was written.
                Assert.Equal(2001, video.Aired.Value.Year);
                Assert.Contains("Jean-Pierre Jeunet", video.Directors);
            }
        }

        [Fact]
        public void AMovieWrittenByPutItemIsListedAndAKnownFileIsRelocated()
        {
            var id = Guid.NewGuid();
            // The movie is written directly with PutItem, not by a scan, at a path under an old
            // subfolder where no file was copied.
            Assert.Equal(ErrorCode.Success, _server.PutMovie(_authKey, id, "Amélie", ShareFolder + @"\old\Amelie.mkv", "fedcba9876543210").ErrorCode);
            Assert.Equal(ShareFolder + @"\old\Amelie.mkv", Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).Path);

            // The same file (same hash) found at another path is relocated, not added again
            Scan(CopyMedia("Amelie (2001).mkv", "fedcba9876543210"));

            // Single shows no second media was added, and the same id with the new path shows the
            // existing one was moved.
            var media = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias);
            Assert.Equal(id, media.Id);
            Assert.Equal(ShareFolder + @"\Amelie (2001).mkv", media.Path);
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void AFileCreatedAsAPersonalVideoGetsItsTechnicalInfoAndARemovedOneIsDisabled()
        {
            // The file is copied but not scanned; the server learns of it only through
            // CreateEmpty.
            var media = CopyMedia("Holiday video.mkv", "abababababababab");
            var created = _server.Post<CreateEmptyResult>("CreateEmpty", new CreateEmptyRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Path = media.Path, Hash = media.Hash, Title = "Holiday video", Type = ItemType.Custom, FileSize = media.Size, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, created.ErrorCode);

            // Read from the file by libmediainfo
            var button = Assert.Single(created.ButtonToRefresh).Button;
            Assert.Equal("Holiday video", button.Text);
            Assert.Equal("MKV", button.Container);
            Assert.False(Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).IsDisabled);

            // Removing by path keeps the media in the list but disables it, as the next assertion
            // shows.
            Assert.Equal(ErrorCode.Success, _server.Post<ErrorCodeResult>("RemoveMedias", new RemoveMediasRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", PathArray = new[] { media.Path } }).ErrorCode);
            Assert.True(Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).IsDisabled);
        }

        [Fact]
        public void AScanErrorKeptAsItIsBecomesAnUnknownItem()
        {
            var media = CopyMedia("Amelie.mkv", "cdcdcdcdcdcdcdcd");
            // A scan error is registered by hand, with no scan run.
            var error = new MediaScasError { Path = media.Path, Type = ItemType.Movie, Hash = media.Hash };
            Assert.Equal(ErrorCode.Success, _server.Post<ErrorCodeResult>("SetScasError", new SetScasErrorRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Errors = new[] { error } }).ErrorCode);
            Assert.Equal(1, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
            // The state's marker of the last scan error update must have left zero.
            Assert.NotEqual(0, _server.Get<StateResult>("State", _query).LastMediasScasErrorUpdate);

            // Keeping the file as it is, with a given title, turns the error into an item whose
            // button type is Unknown and empties the error count.
            var kept = _server.Post<RescrapToEmptyResult>("RescrapToEmpty", new RescrapToEmptyRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Path = media.Path, Hash = media.Hash, Type = ItemType.Movie, Title = "Amélie", FileSize = media.Size, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, kept.ErrorCode);
            var button = Assert.Single(kept.ButtonToRefresh).Button;
            Assert.Equal(ButtonType.Unknown, button.Type);
            Assert.Equal("Amélie", button.Text);
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);

            // Files whose hash is not known yet are told apart by their paths
            foreach (var fileName in new[] { @"\a.mkv", @"\b.mkv" })
                _server.Post<ErrorCodeResult>("SetScasError", new SetScasErrorRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Errors = new[] { new MediaScasError { Path = ShareFolder + fileName, Type = ItemType.Movie, Hash = "0000000000000000" } } });
            // The count was zero after RescrapToEmpty, so two means neither error replaced the
            // other despite their equal hashes.
            Assert.Equal(2, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void ACancelEmptiesTheQueueOfTheScan()
        {
            var scanManager = ServiceLocator.Current.GetInstance<IScanManager>();
            // Enqueued straight into the scan manager without ScanMedias, with one-character
            // hashes.
            scanManager.Enqueue(_authKey, "Default", new[] { CopyMedia("a.mkv", "1"), CopyMedia("b.mkv", "2") });

            Assert.Equal(ErrorCode.Success, _server.Get<CancelScasTaskResult>("CancelScasTask", _query).ErrorCode);
            // The cancel must leave no new medias queued for this user.
            Assert.Empty(scanManager.GetNewMedias(_authKey, "Default"));
        }

        [Fact]
        public void ScrapSearchAndTvShowEpisodesAnswerFromTheScraper()
        {
            // Searches are answered from the catalogue file the fixture loads.
            var search = _server.Get<ScrapSearchResult>("ScrapSearch", _query + "&ItemType=Movie&ByTitle=Amelie");
            Assert.Equal("194", Assert.Single(search.SearchEntities).Id);

            var episodes = _server.Get<TVShowEpisodesResult>("TVShowEpisodes", _query + "&ScrapperId=2316&Language=en");
            // The catalogue gives this show two episodes in English.
            Assert.Equal(2, episodes.Episodes.Count);
        }
    }
}
