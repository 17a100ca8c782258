/*
 * Tests the data layer directly, without HTTP. Each test opens a Repository on a UserPaths built
 * from a new Guid, so it gets a fresh collection database that has been migrated by the time it is
 * opened. The tests write items, videos, people, roles and menu filters through the repository's
 * sub-repositories and Entities, call SaveChanges, then read the data back. The read happens
 * either in the same Repository or in a second one opened on the same paths. The "Server"
 * collection attribute puts these tests in the same xUnit group as the HTTP tests.
 */
using System;
using System.Linq;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using Xunit;

namespace Renvetec.Tests
{
    [Collection("Server")]
    public class DataLayerTests
    {
        public DataLayerTests(ServerFixture server)
        {
        }

        /// <summary>
        /// A random user Guid gives a database that no other test touches; the caller disposes the
        /// Repository.
        /// </summary>
        private static Repository NewCollection()
        {
            return new Repository(new UserPaths(Guid.NewGuid(), "Collection"));
        }

        [Fact]
        public void ANewCollectionDatabaseIsMigratedToTheLastVersionWithItsMenusAndCategories()
        {
            using (var repository = NewCollection())
            {
                // 76 is the version a new database must reach, and it must also equal the version
                // the migration manager expects, so adding a migration means changing this number.
                Assert.Equal(76, MigrationManager.GetDatabaseVersion(repository));
                Assert.Equal(Repository.MigrationManager.GetExpectedDatabaseVersion(), MigrationManager.GetDatabaseVersion(repository));
                // Menus, categories and modules are seeded when the database is created, and the
                // Movies menu must come with filters.
                Assert.Contains(repository.Entities.Menus.ToArray(), menu => menu.Code == "Movies" && menu.Filters != null);
                Assert.Contains(repository.Entities.Categories.ToArray(), category => category.Name == "Category._4K");
                Assert.Contains(repository.Entities.Modules.ToArray(), module => module.Action == ModuleActionType.Trinnov);
                Assert.Equal("4.27.278", repository.SettingsRepository.GetDictValue(Renvetec.Common.Database.DatabaseParameters.MinimumClientVersion));
            }
        }

        [Fact]
        public void AnItemAndItsVideoReadBack()
        {
            var id = Guid.NewGuid();
            var userPaths = new UserPaths(Guid.NewGuid(), "Default");
            // Written with one Repository and read with a second on the same paths, so the read
            // goes through the database rather than entities still tracked in memory.
            using (var repository = new Repository(userPaths))
            {
                repository.ItemRepository.CreateItem(new Item { Id = id, Title = "Amélie", Type = ItemType.Movie, SeenState = SeenState.Unseen, Creation = DateTime.UtcNow, Modification = DateTime.UtcNow });
                // The video shares the item's Id, which lets GetVideo(id) find it and lets
                // GetItemByHash map "abc" back to exactly one item.
                repository.VideoRepository.CreateVideo(new Video { Id = id, Path = "/videos/Amelie.mkv", Hash = "abc" });
                repository.SaveChanges();
            }

            using (var repository = new Repository(userPaths))
            {
                var item = repository.ItemRepository.GetItem(id);
                Assert.Equal("Amélie", item.Title);
                // AdditionalItem was never set, so it must read back as UnhandledValue.
                Assert.Equal(AdditionalItemType.UnhandledValue, item.AdditionalItem);
                Assert.Equal("/videos/Amelie.mkv", repository.VideoRepository.GetVideo(id).Path);
                Assert.Equal(id, Assert.Single(repository.ItemRepository.GetItemByHash("abc")).Id);
            }
        }

        [Fact]
        public void TheFiltersOfAMenuAreSavedAndReadBackWithTheirTypes()
        {
            using (var repository = NewCollection())
            {
                var menu = repository.Entities.Menus.First(k => k.Code == "Movies");
                // Three filters of different types are serialised together; the read-back checks
                // that each comes back as its own type.
                var filters = Filter.Serialize(new Filter[] { new ItemTypeFilter(ItemType.TVShow), new StartWithFirstLetterFilter { FirstLetter = "A" }, new OrderByGroupeTitle() });

                repository.MenuRepository.SetFilters(menu.Id, filters);
                repository.SaveChanges();

                var read = Filter.Deserialize(repository.MenuRepository.GetFilters(menu.Id));
                Assert.Equal(ItemType.TVShow, Assert.Single(read.OfType<ItemTypeFilter>().SelectMany(k => k.ItemTypes)));
                Assert.Equal("A", read.OfType<StartWithFirstLetterFilter>().Single().FirstLetter);
                Assert.Single(read.OfType<OrderByGroupeTitle>());
            }
        }

        [Fact]
        public void TheMenuFiltersSelectTheItems()
        {
            using (var repository = NewCollection())
            {
                // Titles cover each first-character case: the letter A, another letter, and a
                // digit.
                foreach (var title in new[] { "Alien", "Brazil", "2001" })
                    repository.ItemRepository.CreateItem(new Item { Id = Guid.NewGuid(), Title = title, TitleWithoutDiacritics = title, Type = ItemType.Movie, Creation = DateTime.UtcNow, Modification = DateTime.UtcNow });
                var person = new Person { Id = Guid.NewGuid(), Name = "Terry Gilliam" };
                repository.Entities.Peoples.Add(person);
                // Items.Local finds Brazil among entities added but not yet saved, so the role can
                // refer to its Id before SaveChanges.
                repository.Entities.Roles.Add(new Role { Id = Guid.NewGuid(), Type = RoleType.Director, ItemId = repository.Entities.Items.Local.Single(k => k.Title == "Brazil").Id, PersonId = person.Id });
                repository.SaveChanges();

                // Runs the given filters through MenuRepository.Queryable over all items and
                // returns only the titles.
                string[] Titles(params Filter<Item>[] filters) => repository.MenuRepository.Queryable(filters, repository.Entities.Items, Renvetec.Api.Common.QueryableCallType.Classic).Select(k => k.Item.Title).ToArray();

                Assert.Equal(new[] { "Alien" }, Titles(new StartWithFirstLetterFilter { FirstLetter = "A" }));
                // 2001 is the only title that does not start with a letter, so both the not-letter
                // and the number filters pick it; adding ItemTypeFilter(Movie) keeps it, since all
                // three items are movies.
                Assert.Equal(new[] { "2001" }, Titles(new StartWithNotLetterFilter()));
                Assert.Equal(new[] { "2001" }, Titles(new StartWithNumberFilter(), new ItemTypeFilter(ItemType.Movie)));
                Assert.Empty(Titles(new ItemTypeFilter(ItemType.TVShow)));
                // Only Brazil has a role for this person, so filtering by the person returns only
                // it.
                Assert.Equal(new[] { "Brazil" }, Titles(new WithPerson(person.Id)));
            }
        }
    }
}
