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
        private const string MediaFolder = "/tmp/renvetec-media";
        private readonly ServerFixture _server;
        private readonly Guid _authKey = Guid.NewGuid();
        private readonly string _query;

        public ScanTests(ServerFixture server)
        {
            _server = server;
            _query = ServerFixture.Query(_authKey);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                repository.SettingsRepository.AddFolder(new Renvetec.Models.Folder { Id = Guid.NewGuid(), Path = ShareFolder, Host = Dns.GetHostName(), Type = Renvetec.Models.Common.FolderType.Movie });
                repository.SaveChanges();
            }
            Directory.CreateDirectory(Path.Combine(MediaFolder, _authKey.ToString("N")));
        }

        private string ShareFolder => @"\\" + Dns.GetHostName() + @"\RenvetecMedia\" + _authKey.ToString("N");

        private NewMedia CopyMedia(string fileName, string hash)
        {
            var path = Path.Combine(MediaFolder, _authKey.ToString("N"), fileName);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "movie.mkv"), path, true);
            return new NewMedia { Path = ShareFolder + @"\" + fileName, Hash = hash, Size = new FileInfo(path).Length, Type = MediaType.Movie };
        }

        private void Scan(params NewMedia[] medias)
        {
            var result = _server.Post<ScanMediasResult>("ScanMedias", new ScanMediasRequest { AuthKey = _authKey, Collection = "Default", PreviewTotalMedias = medias.Length, ScannedMedias = medias });
            Assert.Equal(ErrorCode.None, result.ErrorCode);
            var scanManager = ServiceLocator.Current.GetInstance<IScanManager>();
            var taskManager = ServiceLocator.Current.GetInstance<ITaskManager>();
            for (var i = 0; i < 240 && (scanManager.GetNewMedias(_authKey, "Default").Length > 0 || taskManager.GetTasks(_authKey, "Default").Any(k => k.Type == "SCAS")); i++)
                Thread.Sleep(250);
        }

        [Fact]
        public void AMovieFileThatTheCloudDoesNotKnowLandsInTheScanErrors()
        {
            // TMDB finds the movie by the title of the file, but the cloud (the stand-in) knows no id for it
            Scan(CopyMedia("The Matrix (1999) 1080p VOSTFR.mkv", "0123456789abcdef"));

            Assert.Contains(_server.Tmdb.Requests, request => request.Contains("search/movie?query=the matrix&year=1999&"));
            Assert.Equal(1, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
            var error = Assert.Single(_server.Get<ScasMediaErrorListResult>("ScasMediaErrorList", _query + "&Take=10").MediaScasErrors);
            Assert.Equal("the matrix", error.Title);
            Assert.Empty(_server.Get<MediaListResult>("MediaList", _query).Medias);

            _server.Get<ErrorCodeResult>("ClearMediaScasError", _query);
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void TheMovieScraperNamedByTheSettingsIsAsked()
        {
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                repository.SettingsRepository.SetDictValue(Renvetec.Common.Database.DatabaseParameters.MovieInfoScraper, "IMDB");
                repository.SaveChanges();
            }
            var tmdbCalls = _server.Tmdb.Requests.Count;

            Scan(CopyMedia("Alien (1979).mkv", "5555555555555555"));

            Assert.Contains(_server.Cloud.Requests, request => request.StartsWith("/imdb/find"));
            Assert.Equal(tmdbCalls, _server.Tmdb.Requests.Count);
            Assert.Equal(1, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void AMovieWrittenByPutItemIsListedAndAKnownFileIsRelocated()
        {
            var id = Guid.NewGuid();
            Assert.Equal(ErrorCode.Success, _server.PutMovie(_authKey, id, "Amélie", ShareFolder + @"\old\Amelie.mkv", "fedcba9876543210").ErrorCode);
            Assert.Equal(ShareFolder + @"\old\Amelie.mkv", Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).Path);

            // The same file (same hash) found at another path is relocated, not added again
            Scan(CopyMedia("Amelie (2001).mkv", "fedcba9876543210"));

            var media = Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias);
            Assert.Equal(id, media.Id);
            Assert.Equal(ShareFolder + @"\Amelie (2001).mkv", media.Path);
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void AFileCreatedAsAPersonalVideoGetsItsTechnicalInfoAndARemovedOneIsDisabled()
        {
            var media = CopyMedia("Holiday video.mkv", "abababababababab");
            var created = _server.Post<CreateEmptyResult>("CreateEmpty", new CreateEmptyRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Path = media.Path, Hash = media.Hash, Title = "Holiday video", Type = ItemType.Custom, FileSize = media.Size, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, created.ErrorCode);

            // Read from the file by libmediainfo
            var button = Assert.Single(created.ButtonToRefresh).Button;
            Assert.Equal("Holiday video", button.Text);
            Assert.Equal("MKV", button.Container);
            Assert.False(Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).IsDisabled);

            Assert.Equal(ErrorCode.Success, _server.Post<ErrorCodeResult>("RemoveMedias", new RemoveMediasRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", PathArray = new[] { media.Path } }).ErrorCode);
            Assert.True(Assert.Single(_server.Get<MediaListResult>("MediaList", _query).Medias).IsDisabled);
        }

        [Fact]
        public void AScanErrorKeptAsItIsBecomesAnUnknownItem()
        {
            var media = CopyMedia("Amelie.mkv", "cdcdcdcdcdcdcdcd");
            var error = new MediaScasError { Path = media.Path, Type = ItemType.Movie, Hash = media.Hash };
            Assert.Equal(ErrorCode.Success, _server.Post<ErrorCodeResult>("SetScasError", new SetScasErrorRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Errors = new[] { error } }).ErrorCode);
            Assert.Equal(1, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);

            var kept = _server.Post<RescrapToEmptyResult>("RescrapToEmpty", new RescrapToEmptyRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = _authKey, Collection = "Default", Path = media.Path, Hash = media.Hash, Type = ItemType.Movie, Title = "Amélie", FileSize = media.Size, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, kept.ErrorCode);
            var button = Assert.Single(kept.ButtonToRefresh).Button;
            Assert.Equal(ButtonType.Unknown, button.Type);
            Assert.Equal("Amélie", button.Text);
            Assert.Equal(0, _server.Get<CountMediaScasErrorResult>("CountMediaScasError", _query).CountMedias);
        }

        [Fact]
        public void ACancelEmptiesTheQueueOfTheScan()
        {
            var scanManager = ServiceLocator.Current.GetInstance<IScanManager>();
            scanManager.Enqueue(_authKey, "Default", new[] { CopyMedia("a.mkv", "1"), CopyMedia("b.mkv", "2") });

            Assert.Equal(ErrorCode.Success, _server.Get<CancelScasTaskResult>("CancelScasTask", _query).ErrorCode);
            Assert.Empty(scanManager.GetNewMedias(_authKey, "Default"));
        }

        [Fact]
        public void ScrapSearchAndTvShowEpisodesAnswerFromTheScraper()
        {
            var search = _server.Get<ScrapSearchResult>("ScrapSearch", _query + "&ItemType=Movie&ByTitle=Amelie");
            Assert.Equal("194", Assert.Single(search.SearchEntities).Id);

            var episodes = _server.Get<TVShowEpisodesResult>("TVShowEpisodes", _query + "&ScrapperId=2316&Language=en");
            Assert.Equal(2, episodes.Episodes.Count);
        }
    }
}
