/*
 * Tests a collection's library endpoints over HTTP against the shared server: edit, search and
 * delete, playback data, technical info, next episode, pictures, modules, categories, menus and
 * sagas. xUnit builds a new instance for each test, so every test seeds two movies, Alien and
 * Aliens, for a fresh auth key and keeps their ids in _first and _second. Requests go through
 * ServerFixture.Get with _query, or through Post with request objects carrying _apiKey, _authKey
 * and the Default collection. Several tests check the result by opening the collection database
 * with Repository. PutTvItem builds a show, a season and episodes through PutItem for the
 * next-episode test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using ImageMagick;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Xunit;

namespace Renvetec.Tests
{
    /// <summary>
    /// The endpoints of a collection's library, over HTTP, on movies written by PutItem
    /// </summary>
    [Collection("Server")]
    public class LibraryTests
    {
        /// <summary>
        /// Fixture shared by the "Server" collection, so server state outlives each test; the fresh
        /// auth key keeps each test's collection apart.
        /// </summary>
        private readonly ServerFixture _server;
        private readonly Guid _authKey = Guid.NewGuid();
        private readonly Guid _apiKey = Guid.Parse(ServerFixture.Unity);
        private readonly string _query;
        /// <summary>
        /// Ids of the two seeded movies, new for each test instance, so assertions can find them in
        /// results.
        /// </summary>
        private readonly Guid _first = Guid.NewGuid();
        private readonly Guid _second = Guid.NewGuid();

        public LibraryTests(ServerFixture server)
        {
            _server = server;
            _query = ServerFixture.Query(_authKey);
            // Alien is tied to _first and Aliens to _second, and the tests rely on those paths and
            // titles; each movie gets its own hash.
            Assert.Equal(ErrorCode.Success, _server.PutMovie(_authKey, _first, "Alien", @"\\nas\films\Alien.mkv", "1111111111111111").ErrorCode);
            Assert.Equal(ErrorCode.Success, _server.PutMovie(_authKey, _second, "Aliens", @"\\nas\films\Aliens.mkv", "2222222222222222").ErrorCode);
        }

        /// <summary>
        /// Keeps only Id and Path from each MediaList entry, enough to check which items are still
        /// listed.
        /// </summary>
        private Media[] Medias()
        {
            return _server.Get<MediaListResult>("MediaList", _query).Medias.Select(k => new Media { Id = k.Id, Path = k.Path }).ToArray();
        }

        [Fact]
        public void AnEditedTitleIsSavedAndADeletedItemLeavesTheList()
        {
            // The new title contains "huitième", which the Movie search below must find.
            var edit = _server.Post<ErrorCodeResult>("Edit", new EditRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Media = new Media { Id = _first, Title = "Alien, le huitième passager", Type = MediaType.Movie, TechnicalInfo = new TechnicalInfo() } });
            Assert.Equal(ErrorCode.Success, edit.ErrorCode);
            var search = _server.Get<SearchResult>("Search", _query + "&Type=Movie&Word=huitième");
            Assert.Contains(search.Items.SelectMany(k => k.values), k => k.Id == _first);
            // A Playlists search for "lien" must return no items, so the movie matched above does
            // not show up under another type.
            Assert.Empty(_server.Get<SearchResult>("Search", _query + "&Type=Playlists&Word=lien").Items);
            // The same search without ApiKey must be refused with BadApiKey.
            Assert.Equal(ErrorCode.BadApiKey, _server.Get<SearchResult>("Search", "AuthKey=" + _authKey + "&Collection=Default&Type=Movie&Word=huitième").ErrorCode);

            // After the delete, MediaList must hold only the first movie, and the deleted movie's
            // path must appear among the deleted medias read from the database.
            var delete = _server.Post<DeleteItemResult>("DeleteItem", new DeleteItemRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Id = _second, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, delete.ErrorCode);
            Assert.Equal(_first, Assert.Single(Medias()).Id);
            using (var repository = new Repository(new UserPaths(_authKey, "Default")))
                Assert.Equal(@"\\nas\films\Aliens.mkv", Assert.Single(repository.ItemRepository.GetAllDeletedMedias()).Path);
        }

        [Fact]
        public void PlaybackGivesThePathAndKeepsThePositionAndTheSeenState()
        {
            Assert.Equal(@"\\nas\films\Alien.mkv", _server.Get<PathMediaResult>("PathMedia", _query + "&Id=" + _first).Path);
            // A random ApiKey must be refused with BadApiKey and return no path.
            var subtitle = _server.Get<SubtitleResult>("Subtitle", "ApiKey=" + Guid.NewGuid() + "&AuthKey=" + _authKey + "&Collection=Default&ItemType=Movie&ItemId=" + _first);
            Assert.Equal(ErrorCode.BadApiKey, subtitle.ErrorCode);
            Assert.Null(subtitle.Path);
            var position = _server.Post<ErrorCodeResult>("SetPlaybackPosition", new SetPlaybackPositionRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", MediaId = _first, Position = 1234 });
            // This endpoint answers None rather than Success, and the test holds it to that code.
            Assert.Equal(ErrorCode.None, position.ErrorCode);

            // SeenState and State are both set to Seen; the database check below reads the item's
            // SeenState and the position stored for this item and auth key.
            var seen = _server.Post<SetSeenStateResult>("SetSeenState", new SetSeenStateRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", ItemId = _first, SeenState = SeenState.Seen, State = SeenState.Seen, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, seen.ErrorCode);
            using (var repository = new Renvetec.DataAccessLayer.Repositories.Repository(new Renvetec.BusinessLayer.UserPaths(_authKey, "Default")))
            {
                var item = repository.ItemRepository.GetItem(_first);
                Assert.Equal(Renvetec.Models.Common.SeenState.Seen, item.SeenState);
                // GetPlayInfo is looked up by item and user, so the position sent above is found
                // under this auth key.
                Assert.Equal(1234, repository.ItemRepository.GetPlayInfo(_first, _authKey).Position);
            }

            // A movie has no previous episodes to mark with it
            var recursive = _server.Post<SetSeenStateResult>("SetSeenState", new SetSeenStateRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", ItemId = _second, SeenState = SeenState.Seen, State = SeenState.Seen, Recursive = true, CurrentActiveMenus = new Guid[0] });
            Assert.Equal(ErrorCode.Success, recursive.ErrorCode);
            // Even with Recursive set, ButtonsToRefresh must hold exactly one button, now Seen.
            Assert.Equal(SeenState.Seen, Assert.Single(recursive.ButtonsToRefresh).Button.SeenState);
        }

        [Fact]
        public void ForcedTechnicalInfoIsKeptAndTheClientsOnlyFillsWhatIsMissing()
        {
            // Forced info is set first, so a later SetTechnicalInfo can add only the fields that
            // the forced info lacks.
            var forced = _server.Post<ForceTechnicalInfoResult>("ForceTechnicalInfo", new ForceTechnicalInfoRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Id = _first, TechnicalInfo = new TechnicalInfo { VideoCodec = "HEVC" } });
            Assert.Equal(ErrorCode.Success, forced.ErrorCode);

            var set = _server.Post<SetTechnicalInfoResult>("SetTechnicalInfo", new SetTechnicalInfoRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Id = _first, TechnicalInfo = new TechnicalInfo { VideoCodec = "AVC", Container = "MKV" } });
            Assert.Equal(ErrorCode.Success, set.ErrorCode);
            // HEVC stays over the AVC that was sent, while Container comes from the client,
            // because the forced info had none.
            Assert.Equal("HEVC", set.TechnicalInfo.VideoCodec);
            Assert.Equal("MKV", set.TechnicalInfo.Container);

            // True info forced again replaces the one kept
            foreach (var codec in new[] { "AVC", "AV1" })
                _server.Post<ForceTechnicalInfoResult>("ForceTechnicalInfo", new ForceTechnicalInfoRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Id = _first, TechnicalInfo = new TechnicalInfo { VideoCodec = codec, TechnicalInfoType = TechnicalInfoTypeEnum.TrueInfo } });
            // After AVC and then AV1 are forced as TrueInfo, GetTrueMediaInfo must give the last
            // one, AV1.
            Assert.Equal("AV1", _server.Get<GetTrueMediaInfoResult>("GetTrueMediaInfo", _query + "&Id=" + _first).TechnicalInfo.VideoCodec);
        }

        /// <summary>
        /// Posts one item with its links and, when path is not null, a video whose hash is the
        /// first 16 hex digits of the id in "N" format, so each item's hash differs; the show and
        /// the season pass a null path and get no video.
        /// </summary>
        private void PutTvItem(Guid id, string title, ItemType type, string path, params PutLink[] links)
        {
            var put = _server.Post<PutItemResult>("PutItem", new PutItemRequest
            {
                ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default",
                PutItem = new PutItem { Id = id, Title = title, Type = type, Creation = DateTime.UtcNow.Ticks, Modification = DateTime.UtcNow.Ticks, ItemLink = links },
                PutVideo = path == null ? null : new PutVideo { Id = id, Path = path, Hash = id.ToString("N").Substring(0, 16), TechnicalInfo = new TechnicalInfo() }
            });
            Assert.Equal(ErrorCode.Success, put.ErrorCode);
        }

        [Fact]
        public void NextEpisodeGivesTheFollowingEpisodeOfTheShowAndRefusesAMovie()
        {
            var show = Guid.NewGuid();
            var season = Guid.NewGuid();
            var episodes = new[] { Guid.NewGuid(), Guid.NewGuid() };
            // The show and the season are put first, so the links each episode carries point at
            // parents that already exist.
            PutTvItem(show, "Kaamelott", ItemType.TVShow, null);
            PutTvItem(season, "Livre I", ItemType.TVShowSeason, null, new PutLink { Id = Guid.NewGuid(), ParentId = show, ChildId = season, Position = 1, Type = LinkType.TVShowToSeason });
            // Episodes are put in reverse order, the second first, so the next-episode answer
            // cannot rely on insertion order. Each episode links to the season at position i + 1
            // and to the show at 1001 + i: 1 and 1001 for i = 0, 2 and 1002 for i = 1.
            for (var i = episodes.Length - 1; i >= 0; i--)
            {
                PutTvItem(episodes[i], "Episode " + (i + 1), ItemType.TVShowEpisode, @"\\nas\series\Kaamelott 1x0" + (i + 1) + ".mkv",
                    new PutLink { Id = Guid.NewGuid(), ParentId = season, ChildId = episodes[i], Position = i + 1, Type = LinkType.SeasonToEpisode },
                    new PutLink { Id = Guid.NewGuid(), ParentId = show, ChildId = episodes[i], Position = 1001 + i, Type = LinkType.TVShowToEpisode });
            }

            // Episode 1 leads to episode 2, the last episode gives ItemNotFound, and a movie gives
            // IsNotAnEpisode.
            Assert.Equal(episodes[1], _server.Get<NextEpisodeResult>("NextEpisode", _query + "&CurentEpisodeId=" + episodes[0]).NextEpisode.Id);
            Assert.Equal(ErrorCode.ItemNotFound, _server.Get<NextEpisodeResult>("NextEpisode", _query + "&CurentEpisodeId=" + episodes[1]).ErrorCode);
            Assert.Equal(ErrorCode.IsNotAnEpisode, _server.Get<NextEpisodeResult>("NextEpisode", _query + "&CurentEpisodeId=" + _first).ErrorCode);
        }

        [Fact]
        public void APictureAskedAtASizeComesBackResized()
        {
            // The test writes a 400×200 red JPEG named "poster" with no extension into
            // DataFolder/authKey/Default/Pictures, and the server must serve it as Hash=poster.
            var pictures = Path.Combine(_server.DataFolder, _authKey.ToString(), "Default", "Pictures");
            Directory.CreateDirectory(pictures);
            using (var image = new MagickImage(MagickColors.Red, 400, 200))
                image.Write(Path.Combine(pictures, "poster"), MagickFormat.Jpeg);

            // Raw HTTP instead of Get<T>, because the body is image bytes rather than a result
            // object; asking for 100×50 from 400×200 keeps the 2:1 ratio, so both sides are
            // checked exactly.
            var response = _server.Http.GetAsync(_server.BaseUrl + "api/1.2/Picture?" + _query + "&Hash=poster&Width=100&Height=50").Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using (var resized = new MagickImage(response.Content.ReadAsByteArrayAsync().Result))
            {
                Assert.Equal(100u, resized.Width);
                Assert.Equal(50u, resized.Height);
            }
            // A random ApiKey on Picture gives HTTP 400 instead of an error code in a body.
            Assert.Equal(HttpStatusCode.BadRequest, _server.Http.GetAsync(_server.BaseUrl + "api/1.2/Picture?ApiKey=" + Guid.NewGuid() + "&AuthKey=" + _authKey + "&Collection=Default&Hash=poster").Result.StatusCode);

            // With RecentDate=0 the list must hold four entries, which sort to two Background and
            // two Poster, one of each per seeded movie.
            var hashes = _server.Get<PicturesHashResult>("PicturesHash", _query + "&RecentDate=0").Pictures;
            Assert.Equal(new[] { PictureEnum.Background, PictureEnum.Background, PictureEnum.Poster, PictureEnum.Poster }, hashes.Select(k => k.Type).OrderBy(k => k));
        }

        [Fact]
        public void AModuleMovedKeepsItsNewPosition()
        {
            // The new collection must already list seeded modules; the first one is moved and read
            // back.
            var modules = _server.Get<ModulesResult>("Modules", _query).Modules;
            Assert.NotEmpty(modules);
            var module = modules.First();
            // Positions maps each module Id to its new position; only one module is sent.
            var moved = _server.Post<ErrorCodeResult>("ModulesPositions", new ModulesPositionsRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Positions = new Dictionary<Guid, int> { { module.Id, 42 } } });
            Assert.Equal(ErrorCode.Success, moved.ErrorCode);
            Assert.Equal(42, _server.Get<ModulesResult>("Modules", _query).Modules.Single(k => k.Id == module.Id).Position);
        }

        [Fact]
        public void ACategoryLinkEditedShowsInItemCategories()
        {
            var categories = _server.Get<CategoriesResult>("Categories", _query).ListOfCategories;
            var category = categories.First();
            // The item must then have exactly the one category sent.
            var edit = _server.Post<ErrorCodeResult>("EditCategoryLinks", new EditCategoryLinksRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", ItemId = _first, Categories = new[] { category.Id } });
            Assert.Equal(ErrorCode.Success, edit.ErrorCode);
            Assert.Equal(new[] { category.Id }, _server.Get<ItemCategoriesResult>("ItemCategories", _query + "&ItemId=" + _first + "&Type=Movie").AssociatedCategories);

            // The saga holding the item takes the categories of its movies
            var group = _server.Post<PutGroupResult>("PutGroup", new PutGroupRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Title = "Alien", ItemsToAdd = new[] { _first, _second }, ItemsToRemove = new Guid[0], CurrentActiveMenusGuids = new Guid[0] }).GroupId;
            var other = categories.Last();
            _server.Post<ErrorCodeResult>("EditCategoryLinks", new EditCategoryLinksRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", ItemId = _second, Categories = new[] { other.Id } });
            using (var repository = new Renvetec.DataAccessLayer.Repositories.Repository(new Renvetec.BusinessLayer.UserPaths(_authKey, "Default")))
                Assert.Contains(other.Id, repository.CategoryRepository.GetItemCategoryByItemId(group));
        }

        [Fact]
        public void ACategoryIsCreatedRenamedMovedLinkedToAnItemAndDeleted()
        {
            // Creation without IconHashCategory must fail with Error, so the accepted category
            // below is given an icon hash.
            Assert.Equal(ErrorCode.Error, _server.Post<CreateCategoryResult>("CreateCategory", new CreateCategoryRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", NameCategory = "No icon" }).ErrorCode);
            var created = _server.Post<CreateCategoryResult>("CreateCategory", new CreateCategoryRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", NameCategory = "Favourites", IconHashCategory = "icon" });
            Assert.Equal(ErrorCode.Success, created.ErrorCode);
            var id = created.CategoryId;

            Assert.Equal(ErrorCode.Success, _server.Post<EditCategoryResult>("EditCategory", new EditCategoryRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", CategoryId = id, NewCategoryName = "Best of", NewCategoryIcon = "icon2" }).ErrorCode);
            Assert.Equal("Best of", Assert.Single(_server.Get<CategoriesResult>("Categories", _query).ListOfCategories, k => k.Id == id).Name);
            // The Categories result is not used for the position, so position 0 is read back from
            // the database.
            Assert.Equal(ErrorCode.Success, _server.Post<MoveCategoryResult>("MoveCategory", new MoveCategoryRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", ListCategoryMoved = new[] { new MoveCategory { Id = id, Position = 0 } } }).ErrorCode);
            using (var repository = new Renvetec.DataAccessLayer.Repositories.Repository(new Renvetec.BusinessLayer.UserPaths(_authKey, "Default")))
                Assert.Equal(0, repository.Entities.Categories.Single(k => k.Id == id).Position);
            // LinkCategory links one item to a list of categories; afterwards ItemCategories must
            // return exactly that id.
            Assert.Equal(ErrorCode.Success, _server.Post<CreateLinkCategoryResult>("CreateLinkCategory", new CreateLinkCategoryRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", NewLinks = new LinkCategory { ItemId = _first, ListCategoryLinked = new[] { id } } }).ErrorCode);
            Assert.Equal(new[] { id }, _server.Get<ItemCategoriesResult>("ItemCategories", _query + "&ItemId=" + _first + "&Type=Movie").AssociatedCategories);

            // After deletion the category must be gone from the Categories list.
            Assert.Equal(ErrorCode.Success, _server.Post<DeleteCategoryResult>("DeleteCategory", new DeleteCategoryRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", CategoryId = id }).ErrorCode);
            Assert.DoesNotContain(_server.Get<CategoriesResult>("Categories", _query).ListOfCategories, k => k.Id == id);
        }

        [Fact]
        public void TheMenuOfMoviesListsThemAndAnItemGivesItsDetails()
        {
            // Called first and its result ignored, before any menu is read.
            _server.Get<CheckDatabaseResult>("CheckDatabase", _query + "&Email=user@example.org");
            // ByName=Movies must list both seeded titles within Take=10, and an unknown name gives
            // WrongParameter.
            var menu = _server.Get<MenuResult>("Menu", _query + "&Type=Menu&ByName=Movies&Take=10");
            Assert.Equal(ErrorCode.Success, menu.ErrorCode);
            Assert.Equal(new[] { "Alien", "Aliens" }, menu.Menu.Buttons.Select(k => k.Text).OrderBy(k => k));
            Assert.Equal(ErrorCode.WrongParameter, _server.Get<MenuResult>("Menu", _query + "&Type=Menu&ByName=Nothing").ErrorCode);
            // Type=Letter with LetterName=A lists both movies, since both titles start with A.
            Assert.Equal(new[] { "Alien", "Aliens" }, _server.Get<MenuResult>("Menu", _query + "&Type=Letter&LetterName=A").Menu.Buttons.Select(k => k.Text).OrderBy(k => k));
            var settings = _server.Get<SettingsResult>("Settings", _query).Settings;
            // Recents is set to 30 and saved before RecentsVideo is read, and both movies seeded
            // moments earlier must be listed there.
            settings.Recents = 30;
            _server.Post<SetSettingsResult>("SetSettings", new SetSettingsRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Settings = settings });
            Assert.Equal(new[] { "Alien", "Aliens" }, _server.Get<MenuResult>("Menu", _query + "&Type=Menu&ByName=RecentsVideo").Menu.Buttons.Select(k => k.Text).OrderBy(k => k));

            var media = _server.Get<MediaResult>("Media", _query + "&Id=" + _first);
            Assert.Equal(ErrorCode.Success, media.ErrorCode);
            Assert.Equal(@"\\nas\films\Alien.mkv", media.MediaInfo.Path);
            // An unknown id gives NotFound.
            Assert.Equal(ErrorCode.NotFound, _server.Get<MediaResult>("Media", _query + "&Id=" + Guid.NewGuid()).ErrorCode);
        }

        [Fact]
        public void TwoMoviesGroupedIntoASagaAreListedAndABadApiKeyIsRefused()
        {
            // Groups both movies under the title Alien; AllGroup must then hold exactly one group
            // with the returned id and that title.
            var group = _server.Post<PutGroupResult>("PutGroup", new PutGroupRequest { ApiKey = _apiKey, AuthKey = _authKey, Collection = "Default", Title = "Alien", ItemsToAdd = new[] { _first, _second }, ItemsToRemove = new Guid[0], CurrentActiveMenusGuids = new Guid[0] });
            Assert.Equal(ErrorCode.Success, group.ErrorCode);
            Assert.Equal("Alien", Assert.Single(_server.Get<AllGroupResult>("AllGroup", _query).ListGroup, k => k.Id == group.GroupId).Title);

            // Modules with a random ApiKey must answer BadApiKey.
            Assert.Equal(ErrorCode.BadApiKey, _server.Get<ModulesResult>("Modules", "ApiKey=" + Guid.NewGuid() + "&AuthKey=" + _authKey + "&Collection=Default").ErrorCode);
        }
    }
}
