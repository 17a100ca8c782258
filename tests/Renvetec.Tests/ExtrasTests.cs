/*
 * Checks item extras over HTTP: soundtracks, animated backgrounds, TMDB trailers, the folders and
 * files of this machine, mounts and sharing. Each test gets a fresh user, and the constructor
 * seeds one movie whose id doubles as the button and item id in the requests. Calls the server
 * passes on to the cloud are checked by their error codes and by the fixture's Cloud request log.
 * Some results are read straight from the database through a Repository on the same UserPaths.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Xunit;

namespace Renvetec.Tests
{
    /// <summary>
    /// Soundtracks, animated backgrounds, trailers, source folders and sharing over HTTP
    /// </summary>
    [Collection("Server")]
    public class ExtrasTests
    {
        private readonly ServerFixture _server;
        private readonly Guid _authKey = Guid.NewGuid();
        private readonly Guid _apiKey = Guid.Parse(ServerFixture.Unity);
        /// <summary>
        /// The seeded movie's id, sent as ItemId, ButtonGuid or MediaId depending on the endpoint.
        /// </summary>
        private readonly Guid _movie = Guid.NewGuid();
        private readonly string _query;

        public ExtrasTests(ServerFixture server)
        {
            _server = server;
            _query = ServerFixture.Query(_authKey);
            Assert.Equal(ErrorCode.Success, _server.PutMovie(_authKey, _movie, "The Matrix", @"\\nas\films\Matrix.mkv", "3333333333333333").ErrorCode);
        }

        [Fact]
        public void ASoundtrackAddedToAMovieIsServedAndAnIdOutOfItsFolderIsRefused()
        {
            // The bytes go up base64-encoded with an empty list of active menus. The returned
            // SoundtrackId must be the one stored on the item as PersonalSoundtrackId.
            var added = _server.Post<AddSoundtrackToItemResult>("AddSoundtrackToItem", new AddSoundtrackToItemRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", ButtonGuid = _movie, ButtonType = ButtonType.Movie, BytesInBase64 = Convert.ToBase64String(new byte[] { 1, 2, 3 }), CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, added.ErrorCode);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
                Assert.Equal(added.SoundtrackId, repository.ItemRepository.GetItem(_movie).PersonalSoundtrackId);

            // Reading it back by that id gives the same three bytes.
            var soundtrack = _server.Get<GetSoundtrackResult>("GetSoundtrack", _query + "&SoundtrackId=" + added.SoundtrackId);
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), soundtrack.BytesInBase64);

            // Out of the soundtracks folder: not read from the disk, asked to the cloud, which has none
            var outside = _server.Get<GetSoundtrackResult>("GetSoundtrack", _query + "&SoundtrackId=" + Uri.EscapeDataString("../../Configuration.xml"));
            // The error code and the absent bytes show that the escaped relative path does not
            // return the file's content.
            Assert.Equal(ErrorCode.Error, outside.ErrorCode);
            Assert.Null(outside.BytesInBase64);
        }

        [Fact]
        public void TheAnimatedBackgroundIsSwitchedOnTheItemAndAskedToTheCloud()
        {
            // The flag is checked on the stored item, not only through the call's error code.
            Assert.Equal(ErrorCode.Success, _server.Get<SetIsAnimatedBackgroundEnabledResult>("SetIsAnimatedBackgroundEnabled", _query + "&ItemId=" + _movie + "&EnableAnimatedBackground=false").ErrorCode);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
                Assert.False(repository.ItemRepository.GetItem(_movie).IsAnimatedBackgroundEnabled);

            Assert.Equal(ErrorCode.Exception, _server.Get<GetAnimatedBackgroundResult>("GetAnimatedBackground", _query + "&ButtonGuid=" + _movie + "&AnimatedBackgroundId=matrix").ErrorCode);
            Assert.Contains(_server.Cloud.Requests, request => request.Contains("AnimatedBackground"));
        }

        [Fact]
        public void TheTrailersOfAMovieComeFromItsTmdbVideos()
        {
            // Without a scraper link the movie has no trailers and the call answers NotFound.
            Assert.Equal(ErrorCode.NotFound, _server.Get<TrailersResult>("Trailers", _query + "&MediaId=" + _movie + "&MediaType=Movie").ErrorCode);

            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                // A TMDB scraper row is added directly, with the enum name stored as a string. The
                // lookup below goes through this scraper id.
                repository.Entities.Scrapers.Add(new Renvetec.Models.Scraper { Id = Guid.NewGuid(), ItemId = _movie, ScraperName = ScraperName.Tmdb.ToString(), ScraperId = "603" });
                repository.SaveChanges();
            }
            var trailers = _server.Get<TrailersResult>("Trailers", _query + "&MediaId=" + _movie + "&MediaType=Movie");
            Assert.Equal(ErrorCode.Success, trailers.ErrorCode);
            // Exactly one YouTube trailer comes back, identified by its key.
            Assert.Equal("vKQi3bBA1y8", Assert.Single(trailers.YoutubeTrailers).Key);

            // The YouTube searches are kept by the cloud, which knows none
            Assert.Equal(ErrorCode.Unknown, _server.Get<YoutubeStartSearchResult>("YoutubeStartSearch", _query + "&Language=en&ItemId=" + _movie).ErrorCode);
            Assert.Contains(_server.Cloud.Requests, request => request.Contains("GetSavedYoutubeSearch"));
        }

        [Fact]
        public void TheFoldersAndFilesOfThisMachineAreListedAndAShareNeedsAHost()
        {
            // The temp folder name includes the auth key in "N" form, so parallel or repeated runs
            // never collide.
            var folder = Path.Combine(Path.GetTempPath(), "renvetec-folders-" + _authKey.ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Films"));
            File.WriteAllText(Path.Combine(folder, "Alien.mkv"), "");
            try
            {
                // Folders lists subdirectories only, so "Films" is the single entry. Files filters
                // by the comma-separated "Extentions" parameter, spelled as the API takes it.
                Assert.Equal("Films", Assert.Single(_server.Get<FoldersResult>("Folders", _query + "&Path=" + Uri.EscapeDataString(folder)).Folders).Name);
                Assert.Contains("Alien.mkv", _server.Get<FilesResult>("Files", _query + "&Extentions=.mkv,.avi&Path=" + Uri.EscapeDataString(folder)).Files);

                // The first call may create the folder's info. The second call, without the flag,
                // must report the same StorageId, so the id persists between calls.
                var info = _server.Get<FolderInfoResult>("FolderInfo", _query + "&CreateIfNotExist=true&Path=" + Uri.EscapeDataString(folder));
                Assert.Equal(info.RenvetecInfo.StorageId, _server.Get<FolderInfoResult>("FolderInfo", _query + "&Path=" + Uri.EscapeDataString(folder)).RenvetecInfo.StorageId);

                // No SMB server nor NAS on this machine: the share listing and the mount end at their commands' errors
                Assert.Equal(ErrorCode.SystemError, _server.Get<SharedFoldersResult>("SharedFolders", _query + "&Path=" + Uri.EscapeDataString(@"\\localhost")).ErrorCode);
                // MountErrorCode is a string here. The host is under the reserved .invalid domain,
                // so it never resolves.
                Assert.Equal("Failed", _server.Get<ServerMountResult>("ServerMount", _query + "&Host=nas.invalid&Path=films").MountErrorCode);
            }
            finally
            {
                // The folder is removed even when an assertion above throws.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SharingGoesToTheCloud()
        {
            Assert.Equal(ErrorCode.NotFound, _server.Get<ShareWithResult>("ShareWith", _query + "&Email=friend@example.org").ErrorCode);
            Assert.Equal(ErrorCode.NotFound, _server.Get<SharesResult>("Shares", _query).ErrorCode);
            Assert.Equal(ErrorCode.NotFound, _server.Get<RemoveShareResult>("RemoveShare", _query + "&Email=friend@example.org").ErrorCode);
            Assert.Contains(_server.Cloud.Requests, request => request.Contains("ShareWith"));
        }
    }
}
