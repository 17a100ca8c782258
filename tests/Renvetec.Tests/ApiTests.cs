/*
 * Checks the menu-filter endpoints on a collection that the first call creates for a fresh auth
 * key. AllFilters lists the Movies menu, the menu's id is read straight from the new database,
 * then filters are written with SetMenuFilters and read back with MenuFilters. The serialised
 * filter string is compared exactly, so the round trip must return it unchanged.
 */
using System;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.DataAccessLayer.Filters;
using ItemType = Renvetec.Models.Common.ItemType;
using Xunit;

namespace Renvetec.Tests
{
    [Collection("Server")]
    public class ApiTests
    {
        private readonly ServerFixture _server;

        public ApiTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void AllFiltersListsTheMenusOfANewCollectionAndSetMenuFiltersChangesOne()
        {
            var authKey = Guid.NewGuid();
            // No ApiKey is sent and this auth key has no collection yet. The call still succeeds,
            // and the Default database it leaves holds the Movies menu read below.
            var all = _server.Get<AllFiltersResult>("AllFilters", "AuthKey=" + authKey + "&Collection=Default");
            Assert.Equal(ErrorCode.Success, all.ErrorCode);
            Assert.Contains("Movies", all.Filters);
            Guid moviesId;
            using (var repository = new Renvetec.DataAccessLayer.Repositories.Repository(new Renvetec.BusinessLayer.UserPaths(authKey, "Default")))
                moviesId = System.Linq.Enumerable.First(repository.Entities.Menus, k => k.Code == "Movies").Id;

            var filters = Filter.Serialize(new Filter[] { new ItemTypeFilter(ItemType.Custom), new IsEnabledFilter() });
            var set = _server.Post<ErrorCodeResult>("SetMenuFilters", new SetMenuFiltersRequest { ApiKey = Guid.Parse(ServerFixture.Unity), AuthKey = authKey, Collection = "Default", Id = moviesId, Filters = filters });
            Assert.Equal(ErrorCode.Success, set.ErrorCode);

            var read = _server.Get<MenuFiltersResult>("MenuFilters", "AuthKey=" + authKey + "&Collection=Default&Id=" + moviesId);
            Assert.Equal(filters, read.Result);
        }
    }
}
