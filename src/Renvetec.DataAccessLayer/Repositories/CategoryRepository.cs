namespace Renvetec.DataAccessLayer.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Renvetec.Common.Categories;
    using Renvetec.Models;
    using Renvetec.Models.Common;

    /// <summary>
    /// A category repository.
    /// </summary>
    public class CategoryRepository : RepositoryBase
    {
        /// <summary>
        /// The lock categories.
        /// </summary>
        private static readonly object LockCategories = new object();

        /// <summary>
        /// Initialize a new instance of the <see cref="CategoryRepository"/> class.
        /// </summary>
        /// <param name="repository">
        /// The repository.
        /// </param>
        public CategoryRepository(Repository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Delete the item categories by the item id.
        /// </summary>
        /// <param name="itemId">Id of the item to fetch</param>
        public void DeleteItemCategoryByItemId(Guid itemId)
        {
            // Only links to enabled categories are removed, so links to disabled categories
            // survive a call and remain on the item.
            var itemCategories = Entities.ItemsCategories.Where(a => a.ItemId == itemId);
            // The links are materialised with ToArray before any removal, so the query is not
            // enumerated while the set is being changed.
            var collection =
                itemCategories.Join(Entities.Categories, a => a.CategoryId, categorie => categorie.Id, (a, categorie) => new { a, categorie })
                    .Where(_ => _.categorie.IsDisabled == false)
                    .Select(_ => _.a)
                    .ToArray();
            foreach (ItemCategory itemCategorie in collection)
            {
                this.Entities.ItemsCategories.Remove(itemCategorie);
            }
        }

        /// <summary>
        /// Get the Categories of the item.
        /// </summary>
        /// <param name="idItem"> The Id of the item</param>
        /// <returns> The Id of the Categories of the item</returns>
        public Guid[] GetItemCategoryByItemId(Guid idItem)
        {
            // Returns an empty array when the item has no links; disabled categories are included
            // here.
            return this.Entities.ItemsCategories.Where(a => a.ItemId == idItem).Select(a => a.CategoryId).ToArray();
        }

        /// <summary>
        /// Delete the Category in the database.
        /// </summary>
        /// <param name="categoryId">Id of the Category to delete</param>
        /// <returns> If the category has been correctly deleted</returns>
        public bool Delete(Guid categoryId)
        {
            // Only removes the category from the context; nothing here saves it or touches its
            // item links.
            var category = Entities.Categories.Where(a => a.Id == categoryId).FirstOrDefault();
            if (category == null)
            {
                return false;
            }
            Entities.Categories.Remove(category);
            return true;
        }

        /// <summary>
        /// Delete the Category link in the database.
        /// </summary>
        /// <param name="name">Name of the Category</param>
        public void DeleteCategorie(string name)
        {
            // An unknown name yields Guid.Empty, which is treated as "not found" and skips the
            // delete.
            Guid id = this.Entities.Categories.Where(cat => cat.Name == name).Select(cat => cat.Id).FirstOrDefault();
            if(id != Guid.Empty)
            {
                this.Delete(id);
            }
        }

        /// <summary>
        /// Return all the Category in the database.
        /// </summary>
        /// <returns> The Categories</returns>
        public Category[] GetCategories()
        {
            // Only enabled categories, sorted by name; callers that need disabled ones must query
            // Entities directly.
            return (from k in this.Entities.Categories where k.IsDisabled == false orderby k.Name select k).ToArray();
        }

        /// <summary>
        /// Return the Category with the given name.
        /// </summary>
        /// <returns> The Category</returns>
        public Category GetCategory(string name)
        {
            // Matches disabled categories too; returns null when no name matches.
            return (from k in this.Entities.Categories where k.Name == name select k).FirstOrDefault();
        }

        /// <summary>
        /// Number of the enabled movies of the 3D category.
        /// </summary>
        public int GetNbActiveMoviesIn3dCategory()
        {
            // The stored category name is the key here, so renaming this category changes the
            // count to zero.
            return GetNbActiveMoviesInCategory("Category._3D");
        }

        /// <summary>
        /// Number of the enabled movies of the 4K category.
        /// </summary>
        public int GetNbActiveMoviesIn4kCategory()
        {
            return GetNbActiveMoviesInCategory("Category._4K");
        }

        private int GetNbActiveMoviesInCategory(string categoryName)
        {
            // Distinct makes a movie linked twice to the same category count once; disabled movies
            // and non-movie items are excluded.
            return (from category in this.Entities.Categories
                    join itemCategory in this.Entities.ItemsCategories on category.Id equals itemCategory.CategoryId
                    join item in this.Entities.Items on itemCategory.ItemId equals item.Id
                    where category.Name == categoryName && item.Type == ItemType.Movie && !item.IsDisabled
                    select item.Id).Distinct().Count();
        }

        /// <summary>
        /// Gets the video categories.
        /// </summary>
        /// <returns>
        /// The video categories.
        /// </returns>
        private Guid[] GetVideoCategories()
        {
            return
                this.Entities.Categories.Where(k => k.Type == CategoryType.Video)
                    .Select(k => k.Id)
                    .ToArray();
        }

        /// <summary>
        /// Edit the category link.
        /// </summary>
        /// <param name="mediaId"> Id of the episode/movie linked to the categories</param>
        /// <param name="categories">Id of the categories link to the item</param>
        public void EditCategoryLinks(Guid mediaId, Guid[] categories)
        {
            // An empty id or a null array leaves the links untouched; an empty array removes every
            // link to an enabled category.
            if (mediaId == Guid.Empty || categories == null)
            {
                return;
            }

            // Existing links are cleared first, then one new link is created per entry, so
            // repeated ids in the array produce repeated links.
            this.DeleteItemCategoryByItemId(mediaId);

            foreach (Guid category in categories)
            {
                var newItemCategory = new ItemCategory { Id = Guid.NewGuid(), ItemId = mediaId, CategoryId = category };
                this.CreateItemCategory(newItemCategory);
            }
        }

        /// <summary>
        /// Gets the last position.
        /// </summary>
        /// <returns>The last position.</returns>
        public int GetLastPosition()
        {
            // Throws on an empty table, because the selected position is not nullable.
            return (from p in this.Entities.Categories select p.Position).Max();
        }

        /// <summary>
        /// Categories the is custom.
        /// </summary>
        /// <param name="categoryId">Category identifier.</param>
        /// <returns>Is custom.</returns>
        public bool IsCustom(Guid categoryId)
        {
            // SingleOrDefault throws if two rows share the id; an unknown id yields the enum's
            // default value.
            IQueryable<CategoryType> typeCat = from row in this.Entities.Categories where row.Id == categoryId select row.Type;
            return typeCat.SingleOrDefault() == CategoryType.Custom;
        }

        /// <summary>
        /// Sets the state (hidden or not).
        /// </summary>
        /// <param name="categoryId">Category identifier.</param>
        /// <param name="newIsDisabled">newIsDisable value.</param>
        /// <returns>True if edit correctly else false.</returns>
        public bool SetIsDisabledValue(Guid categoryId, bool newIsDisabled)
        {
            // The lock is static, so it is shared by every instance of this repository in the
            // process.
            lock (LockCategories)
            {
                var match = this.Entities.Categories.SingleOrDefault(k => k.Id == categoryId);
                // Returns false both for an unknown id and when the category is already in the
                // requested state.
                if (match == null || match.IsDisabled == newIsDisabled) 
				{
                    return false;
                }
                match.IsDisabled = newIsDisabled;
                return true;
            }
        }

        /// <summary>
        /// change the name and the icon of the categoray if its type is custom
        /// </summary>
        /// <param name="categoryId">Category identifier.</param>
        /// <param name="name">new name</param>
        /// <param name="icon">new icon</param>
        /// <returns>True if edit correctly else false.</returns>
        public bool EditNameAndIcon(Guid categoryId, string name, string icon)
        {
            lock (LockCategories)
            {
                var match = this.Entities.Categories.SingleOrDefault(k => k.Id == categoryId);
                // Only Custom categories may be renamed or given a new icon.
                if (match == null || match.Type != CategoryType.Custom)
                {
                    return false;
                }
                // A blank name or icon leaves that field unchanged, yet the method still returns
                // true.
                if (!String.IsNullOrWhiteSpace(name))
                {
                    match.Name = name;
                }

                if (!String.IsNullOrWhiteSpace(icon))
                {
                    // Uses the same path prefix as CreateCategory, so icon values stay comparable
                    // between the two.
                    string pathIcoHash = "component/Themes/Categories/" + icon;
                    match.IconHash = pathIcoHash;
                }
                
                return true;
            }
        }


        /// <summary>
        /// Resets the disabled property on classic categories.
        /// </summary>
        /// <returns>True if reset correctly else false.</returns>
        public bool ResetClassicCategoryDisabled()
        {
            lock (LockCategories)
            {
                var categories = from cat in this.Entities.Categories select cat;
                // Position of a non-Custom category is its index in this combined list, matched by
                // name, or -1 when the name is absent.
                var legacyCategories = LegacyCategory.GetCategories().Concat(LegacyCategory.GetAdditionalLegacyCategories()).ToArray();
                
                // Get the classic categories
                var customCat = categories.Where(cat => cat.Type != CategoryType.Custom);
                // Categories left after removing the non-Custom ones, that is the Custom ones,
                // kept in their current order.
                var matchedClassicCategories =
                    categories.Except(customCat).OrderBy(cat => cat.Position).ToArray();
                // This loop runs over every category whose type is not Custom.
                foreach (var categorie in customCat)
                {
                    if (categorie.IsDisabled)
                    {
                        // Re-enabling a disabled category also creates or resets its module at the
                        // end of the module list.
                        short position = (short)(this.ModuleRepository.GetLastModulePosition() + 1);
                        this.ModuleRepository.CreateOrResetModule(categorie.Id, DateTime.MinValue, ref position, true, false, true, ModuleActionType.Activation);
                    }
                    categorie.IsDisabled = false;                    
                    categorie.Position = Array.FindIndex(legacyCategories, k => k.Name == categorie.Name); 
                }
                // Custom categories follow all listed ones; with 20 listed entries they get
                // positions 20, 21, and so on.
                for(int i = 0; i < matchedClassicCategories.Length; i++)
                {
                    matchedClassicCategories[i].Position = legacyCategories.Length + i;
                }
            }

            return true;
        }

        /// <summary>
        /// Retrieves the ids of the categories that match a scraper ref (TheMovieDatabase or TheTvDatabase)
        /// </summary>
        /// <param name="scraperRef">The scraper id.</param>
        /// <returns>An array of category guids.</returns>
        public Guid[] MatchByScraperRef(string scraperRef)
        {
            // A null ref returns null rather than an empty array.
            if (scraperRef == null)
            {
                return null;
            }
            // A category matches when either scraper reference equals the value.
            return
                this.Entities.Categories.Where(k => k.TmdbRef == scraperRef || k.TheTvdbRef == scraperRef)
                    .Select(k => k.Id)
                    .ToArray();
        }

        /// <summary>
        /// Create a new link between a category and an item.
        /// </summary>
        /// <param name="newItemCategory">New Item Category</param>
        public void CreateItemCategory(ItemCategory newItemCategory)
        {
            this.Entities.ItemsCategories.Add(newItemCategory);
        }

        /// <summary>
        /// Create new categories from the genres.
        /// </summary>
        public void CreateLegacyCategories()
        {
            LegacyCategory[] categories = LegacyCategory.GetCategories();

            // Initial position equals the index in the list, so the list order defines the display
            // order.
            for (int index = 0; index < categories.Length; index++)
            {
                this.CreateCategory(
                    categories[index],
                    index);
            }
        }

        /// <summary>
        /// Create new categories in the database.
        /// </summary>
        /// <param name="legacyCategory">The legacy Category</param>
        /// <param name="index"> The position of the Categories in the list</param>
        /// <returns> The Category create</returns>
        public Category CreateCategory(LegacyCategory legacyCategory, int index)
        {
            // Categories built from the list are always of type Video.
            return this.CreateCategory(legacyCategory.Name, index, CategoryType.Video, legacyCategory.Icon, legacyCategory.TmdbRef, legacyCategory.TheTvdbRef);
        }

        /// <summary>
        /// Create a new category.
        /// </summary>
        /// <param name="name">Name of the category</param>
        /// <param name="position">The position of the category in the list</param>
        /// <param name="type">The type of the category</param>
        /// <param name="frontIconValue">Icon front of the category</param>
        /// <param name="tmdbRef">reference to match category to item in TheMovieDatabase</param>
        /// <param name="thetvdbRef">reference to match category to item in TheTvdbRef</param>
        /// <returns>Correctly created or edit</returns>
        public Category CreateCategory(string name, int position, CategoryType type, string frontIconValue, string tmdbRef, string thetvdbRef)
        {
            // LastChange is stored in UTC; new categories always start enabled.
            var category = new Category
            {
                Id = Guid.NewGuid(),
                Name = name,
                IconHash = string.Format("component/Themes/Categories/{0}", frontIconValue),
                BackIconHash = "component/Themes/Categories/Back",
                BackRollOverIconHash = "component/Themes/Categories/BackRollOver",
                Type = type,
                Position = position,
                LastChange = DateTime.UtcNow,
                IsDisabled = false,
                TmdbRef = tmdbRef,
                TheTvdbRef = thetvdbRef
            };
            Entities.Categories.Add(category);
            return category;
        }

        /// <summary>
        /// Change the position of a category.
        /// </summary>
        /// <param name="id">Id of the category</param>
        /// <param name="newposition">New positon of the category</param>
        /// <returns>Correctly moved</returns>
        public bool ChangeCategoryPosition(Guid id, int newposition)
        {
            lock (LockCategories)
            {
                var match = (from k in this.Entities.Categories where k.Id == id select k).SingleOrDefault();

                if (match == null)
                {
                    return false;
                }

                match.Position = newposition;
                return true;
            }
        }
        
        /// <summary>
        /// Set the category link.
        /// </summary>
        /// <param name="itemId">Id of the item</param>
        /// <param name="listCategory">Category link to the item </param>
        /// <returns>Category and link correctly set</returns>
        public bool SetCategoryLink(Guid itemId, Guid[] listCategory)
        {
            // Shares the static lock with the other category edits.
            lock (LockCategories)
            {
                if (itemId == Guid.Empty)
                {
                    return false;
                }

                //we get the possible category already in the db for the item
                var catIds = (from k in this.Entities.ItemsCategories where k.ItemId == itemId select k.CategoryId).ToArray();

                //we get the category  we need to delete and add
                IEnumerable<Guid> toRemove = catIds.Except(listCategory);
                // listCategory must not be null; Except throws on a null argument.
                IEnumerable<Guid> toAdd = listCategory.Except(catIds);

                // Removals run before additions; a false result returns at once and leaves earlier
                // changes in the context.
                foreach (Guid id in toRemove)
                {
                    if (!this.AddOrRemoveToCategory(itemId, id, false))
                    {
                        return false;
                    }
                }

                foreach (Guid id in toAdd)
                {
                    if (!this.AddOrRemoveToCategory(itemId, id, true))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        ///  Change the categories of the child of item
        /// </summary>
        /// <param name="item">Item </param>
        /// <returns>if it worked or not</returns>
        public bool SetCategoriesFromChilds(Item item)
        {
            // The item's links are made equal to the distinct categories of its children, so an
            // item with no linked children loses all its categories.
            if (item == null)
            {
                return false;
            }
            //we get the categories write in database for the item
            var catIds = (from k in this.Entities.ItemsCategories where k.ItemId == item.Id select k.CategoryId).ToArray();

            LinkType childToGet;
            // The link type followed to find children depends on the parent type; any other type
            // throws.
            switch (item.Type)
            {
                case ItemType.Channel:
                    childToGet = LinkType.ChannelChild;
                    break;
                case ItemType.TVShow:
                    childToGet = LinkType.TVShowToEpisode;
                    break;
                case ItemType.Movie:
                case ItemType.CustomGroup:
                    childToGet = LinkType.GroupToItem;
                    break;
                default:
                    throw new InvalidOperationException("Type non valide");
            }

            // join to get the 'categorieCatId'
            var linksCategories = from link in this.Entities.Links
                join itemCategory
                in this.Entities.ItemsCategories
                on link.ChildId equals itemCategory.ItemId
                where link.ParentId == item.Id && link.Type == childToGet
                select new { link, itemCategory };

            // Distinct keeps a category once even when several children share it.
            var categorieByChilds = linksCategories.Select(a => a.itemCategory.CategoryId).Distinct().ToArray();

            //we get the category  we need to delete and add
            IEnumerable<Guid> toRemove = catIds.Except(categorieByChilds);
            IEnumerable<Guid> toAdd = categorieByChilds.Except(catIds);

            // Removals run before additions; a false result returns at once and leaves earlier
            // changes in the context.
            foreach (Guid id in toRemove)
            {
                if (!this.AddOrRemoveToCategory(item.Id, id, false))
                {
                    return false;
                }
            }

            foreach (Guid id in toAdd)
            {
                if (!this.AddOrRemoveToCategory(item.Id, id, true))
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// value true adds a link, false removes one; an empty item id is always refused.
        /// </summary>
        private bool AddOrRemoveToCategory(Guid itemId, Guid categoryId, bool value)
        {
            if (itemId == Guid.Empty)
            {
                return false;
            }

            if (value)
            {
                // Adding does not check for an existing link, so callers pass only ids not yet
                // linked.
                var newLink = new ItemCategory { Id = Guid.NewGuid(), ItemId = itemId, CategoryId = categoryId };
                Entities.ItemsCategories.Add(newLink);
                return true;
            }

            // Removes only the first matching link; false when no link exists.
            var match = Entities.ItemsCategories.FirstOrDefault(k => k.CategoryId == categoryId && k.ItemId == itemId);

            if (match == null)
            {
                return false;
            }

            Entities.ItemsCategories.Remove(match);
            return true;
        }

        /// <summary>
        /// Get the associated category to the specified module
        /// </summary>
        /// <param name="module">Module</param>
        /// <returns>Category</returns>
        public Category GetAssociatedCategory(Module module) 
        {
            // Category and module share the same id; a disabled category yields null because
            // GetCategories skips it.
            return this.GetCategories().Where(category => category.Id == module.Id).SingleOrDefault();
        }

        /// <summary>
        /// Get the Associated TvShow Categories ids to the specified season id
        /// </summary>
        /// <param name="seasonId">season id to match to the TvShow</param>
        /// <returns>Guids of TvShow categories</returns>
        public Guid[] GetTvShowCategoriesBySeasonId(Guid seasonId)
        {
            return GetTvShowCategories(ItemRepository.GetTvShowIdFromSeasonId(seasonId));
        }

        /// <summary>
        /// Get the Associated TvShow Categories ids to the specified episode id
        /// </summary>
        /// <param name="id">episode id to match to the TvShow</param>
        /// <returns>Guids of TvShow categories</returns>
        public Guid[] GetTvShowCategoriesByEpisodeId(Guid id)
        {
            return GetTvShowCategories(ItemRepository.GetTvShowIdFromEpisodeId(id));
        }

        /// <summary>
        /// Gets the tv show categories.
        /// </summary>
        /// <param name="id">The id of the TvShow</param>
        /// <returns>
        /// An array of Guids.
        /// </returns>
        public Guid[] GetTvShowCategories(Guid id)
        {
            // Returns an empty array when the show has no linked categories.
            return Entities.ItemsCategories.Where(itemCategory => itemCategory.ItemId == id).Select(itemCategory => itemCategory.CategoryId).ToArray();
        }
    }
}
