/*
 * Drives the server held by ServerFixture over HTTP to check its admin side: version and
 * diagnostic, restart, local versus cloud sign-in, creating, migrating, renaming and removing
 * collections, settings read back, and a recurring task started by name. xUnit builds a new
 * instance for each test, so every test gets a fresh auth key. Before any test body runs, the
 * constructor's PutMovie gives that user a Default collection holding one movie. Requests reuse
 * _query, which the tests expect the server to accept for that user and collection. Some tests
 * also open the collection database with Repository, either to set up state or to read what the
 * server wrote. Because the server finishes some work in the background, several tests poll with
 * short sleeps.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Repositories;
using Xunit;

namespace Renvetec.Tests
{
    /// <summary>
    /// Server admin, sign-in, collections, settings and background tasks over HTTP
    /// </summary>
    [Collection("Server")]
    public class AdminTests
    {
        /// <summary>
        /// Fixture shared by every class in the "Server" xUnit collection, so anything written on
        /// the server outlives a single test; the per-test auth key is what keeps each test's data
        /// apart.
        /// </summary>
        private readonly ServerFixture _server;
        /// <summary>
        /// A new Guid for each test instance, so UserPaths built from it point to folders and
        /// databases that no other test uses.
        /// </summary>
        private readonly Guid _authKey = Guid.NewGuid();
        /// <summary>
        /// The same key as ServerFixture.Unity, as a Guid, for request objects posted as bodies
        /// rather than written into query strings.
        /// </summary>
        private readonly Guid _apiKey = Guid.Parse(ServerFixture.Unity);
        /// <summary>
        /// Built once from the auth key; tests append further "&amp;Name=value" pairs to it.
        /// </summary>
        private readonly string _query;

        public AdminTests(ServerFixture server)
        {
            _server = server;
            _query = ServerFixture.Query(_authKey);
            // Seeding in the constructor means every test starts with one movie in Default, and a
            // failed write stops the test before its body runs.
            Assert.Equal(ErrorCode.Success, _server.PutMovie(_authKey, Guid.NewGuid(), "Alien", @"\\nas\films\Alien.mkv", "1111111111111111").ErrorCode);
        }

        [Fact]
        public void TheServerReportsItsVersionAndDiagnosticAndRestartsOnItsPort()
        {
            var version = _server.Get<CheckVersionResult>("CheckVersion", _query);
            // A fixed expectation, so it has to change with the version the server reports.
            Assert.Equal("4.27.278", version.CurrentServerVersion);
            Assert.False(version.CanUpgrade);

            var diagnostic = _server.Get<DiagnosticResult>("Diagnostic", _query);
            // The diagnostic port must match the port of the fixture's base URL, and that same
            // port is then passed back to Restart.
            Assert.Equal(new Uri(_server.BaseUrl).Port, diagnostic.Port);
            Assert.Equal("NAS", diagnostic.ServerType);

            // The monitoring and admin keys are the cloud's: a NAS has none
            Assert.Equal(ErrorCode.BadApiKey, _server.Get<MonitoringResult>("Monitoring", _query).ErrorCode);

            // Without the keys carried by _query, Restart must answer BadApiKey before the
            // accepted call below takes the server down.
            Assert.Equal(ErrorCode.BadApiKey, _server.Get<RestartResult>("Restart", "Port=" + diagnostic.Port).ErrorCode);
            Assert.Equal(ErrorCode.Success, _server.Get<RestartResult>("Restart", _query + "&Port=" + diagnostic.Port).ErrorCode);
            // Waits first so the probe does not catch the old instance still alive and pass
            // without a real restart; the loop then allows at most 40 × 250 ms = 10 s more for
            // IsAlive.
            Thread.Sleep(3500);
            for (var i = 0; i < 40 && !_server.IsAlive(); i++)
                Thread.Sleep(250);
            Assert.True(_server.IsAlive());
        }

        [Fact]
        public void AUserKnownOnThisServerSignsInLocallyAndAnUnknownOneIsAskedToTheCloud()
        {
            // With Offline=true and the auth key as password, the server must find this user
            // locally and return that same key.
            var local = _server.Get<AuthResult>("Auth", _query + "&Email=user@example.org&Password=" + _authKey + "&Offline=true");
            Assert.Equal(_authKey, local.Key);
            Assert.Equal(ErrorCode.UnexpectedError, local.ErrorCode); // no licence for this user: the sign-in stops there

            // A wrong password does not match locally, so the server must ask the cloud; the
            // answer is NotFound, and Cloud.Requests must then hold a request containing "Auth".
            var unknown = _server.Get<AuthResult>("Auth", _query + "&Email=user@example.org&Password=secret&Offline=true");
            Assert.Equal(ErrorCode.NotFound, unknown.ErrorCode);
            Assert.Contains(_server.Cloud.Requests, request => request.Contains("Auth"));
        }

        [Fact]
        public void ANewCollectionNeedsALicenceAndAnOlderOneIsMigratedWhenChecked()
        {
            // Written by hand instead of from _query so the collection can be "Other"; without a
            // licence the call must fail and leave no database file behind.
            var init = _server.Get<InitDatabaseResult>("InitDatabase", "ApiKey=" + ServerFixture.Unity + "&AuthKey=" + _authKey + "&Collection=Other&Email=user@example.org&Language=fr-FR");
            Assert.Equal(ErrorCode.InvalidLicence, init.ErrorCode);
            Assert.False(File.Exists(new UserPaths(_authKey, "Other").DatabasePath));

            // Opens the Default collection seeded by the constructor, stores this user's id, then
            // sets SQLite's user_version to 75, below the 76 that DataLayerTests expects of a new
            // database, so the next check sees an old schema.
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                repository.SettingsRepository.SetDictValue(DatabaseParameters.UserId, _authKey.ToString());
                repository.SaveChanges();
                repository.Entities.Database.ExecuteSqlCommand("PRAGMA user_version = 75");
            }
            // The first check must report MigrationBaseRequired, and later checks must turn to
            // Success; the loop allows up to 40 × 250 ms = 10 s.
            var check = _server.Get<CheckDatabaseResult>("CheckDatabase", _query + "&Email=user@example.org");
            Assert.Equal(ErrorCode.MigrationBaseRequired, check.ErrorCode);
            for (var i = 0; i < 40 && _server.Get<CheckDatabaseResult>("CheckDatabase", _query + "&Email=user@example.org").ErrorCode != ErrorCode.Success; i++)
                Thread.Sleep(250);
            Assert.Equal(ErrorCode.Success, _server.Get<CheckDatabaseResult>("CheckDatabase", _query + "&Email=user@example.org").ErrorCode);
        }

        [Fact]
        public void AnEmptyDatabaseFileIsOpenedAsANewDatabase()
        {
            // As a failed download from the cloud leaves it
            var paths = new UserPaths(_authKey, "Downloaded");
            // The folder is created first because File.WriteAllBytes does not create missing
            // directories.
            Directory.CreateDirectory(paths.CollectionPath);
            File.WriteAllBytes(paths.DatabasePath, new byte[0]);

            // State must succeed on a zero-byte file instead of failing to open it.
            Assert.Equal(ErrorCode.Success, _server.Get<StateResult>("State", "ApiKey=" + ServerFixture.Unity + "&AuthKey=" + _authKey + "&Collection=Downloaded").ErrorCode);
        }

        [Fact]
        public void ARenamedCollectionKeepsItsDatabaseAndItsItems()
        {
            // Carries the auth key but no ApiKey; both calls must fail with BadApiKey, leaving the
            // collection in place for the rename below.
            var withoutApiKey = "AuthKey=" + _authKey + "&Collection=Default";
            Assert.Equal(ErrorCode.BadApiKey, _server.Get<ErrorCodeResult>("RemoveCollection", withoutApiKey).ErrorCode);
            Assert.Equal(ErrorCode.BadApiKey, _server.Get<ErrorCodeResult>("RenameCollection", withoutApiKey + "&NewAlias=Films").ErrorCode);
            // After the rename, Single() throws if the old alias is still listed next to the new
            // one.
            Assert.Equal(ErrorCode.Success, _server.Get<ErrorCodeResult>("RenameCollection", _query + "&NewAlias=Films").ErrorCode);
            Assert.Equal("Films", _server.Get<CollectionsFromCloudResult>("CollectionsFromCloud", _query).ArrayCollections.Single().Alias);

            // The count, titles and CSV must still show the seeded movie under the new alias, with
            // the title first and the path last in its CSV row.
            Assert.Equal(1, _server.Get<GetStatisticsCollectionResult>("GetStatisticsCollection", _query).MovieCount);
            Assert.Equal(new[] { "Alien" }, _server.Get<GetMediaTitlesResult>("GetMediaTitles", _query).Titles.Take(1));
            Assert.Contains(@"Alien;;;0;\\nas\films\Alien.mkv", _server.Get<GetMediaCsvResult>("GetMediaCsv", _query).Data);

            Assert.Equal(ErrorCode.Success, _server.Get<ErrorCodeResult>("RemoveCollection", _query).ErrorCode);
            // ArrayCollections may be null once nothing is left, so null is treated as an empty
            // array.
            Assert.Empty(_server.Get<CollectionsFromCloudResult>("CollectionsFromCloud", _query).ArrayCollections ?? new CollectionInfo[0]);
        }

        [Fact]
        public void SettingsSetAreReadBack()
        {
            // Called first and its result ignored; Settings is then read from the same collection.
            _server.Get<CheckDatabaseResult>("CheckDatabase", _query + "&Email=user@example.org");
            // The settings read back are changed in place and posted whole, so fields not set
            // below keep the values the server returned.
            var settings = _server.Get<SettingsResult>("Settings", _query).Settings;
            settings.Language = "fr-FR";
            settings.Theme = "Dark";
            settings.Recents = 12;
            settings.AutoScan = true;
            settings.AutoScanTimeSpan = 30;
            settings.ExcludedWords = "VOSTFR";
            settings.SoundVolume = "50";
            settings.TimeBetweenEpisodes = 7;
            settings.Folders = new[] { new Folder { Path = @"\\nas\films", Type = FolderType.Movie, Host = "nas" } };
            Assert.Equal(ErrorCode.Success, _server.Post<SetSettingsResult>("SetSettings", new SetSettingsRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Settings = settings }).ErrorCode);

            var read = _server.Get<SettingsResult>("Settings", _query).Settings;
            // Comparing the JSON of both objects checks every serialised field at once, nested
            // Folders included, without needing Equals on the settings type.
            Assert.Equal(ServiceStack.Text.JsonSerializer.SerializeToString(settings), ServiceStack.Text.JsonSerializer.SerializeToString(read));
            Assert.Equal("le la les l' un une des", _server.Get<DefaultExcludeArticleResult>("DefaultExcludeArticle", _query).DefaultValue);
        }

        [Fact]
        public void ARecurringTaskStartedByItsNameRuns()
        {
            // After the start, the loop waits up to 40 × 250 ms = 10 s for State to report no
            // running tasks before the database is read.
            Assert.Equal(ErrorCode.Success, _server.Get<StartTaskResult>("StartTask", _query + "&TaskType=DeleteEmptyItems").ErrorCode);
            for (var i = 0; i < 40 && _server.Get<StateResult>("State", _query).TaskCount > 0; i++)
                Thread.Sleep(250);

            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
            {
                // Starting the task by name must have stored a recurring-task row for
                // DeleteEmptyItems, and its LastResult must still be null after the run.
                var task = repository.SettingsRepository.GetRecurringTask("DeleteEmptyItems");
                Assert.NotNull(task);
                Assert.Null(task.LastResult);
            }
            Assert.Equal(ErrorCode.Success, _server.Get<TaskListResult>("TaskList", _query).ErrorCode);
        }
    }
}
