/*
 * MenuRepository reads and edits menus, buttons and categories through the Entities sets and
 * builds filtered, ordered item lists. The private Query<T> method does the shared filtering for
 * Queryable, the category query and GetPosition. It joins every WhereFilter with And, applies
 * OrderByFilter instances in array order, then trims to the smallest LimitFilter.
 * IsParentalControlActive is copied into parental filters each time Query runs, so it must be set
 * before a query is built. The create and delete methods only add to or remove from the Entities
 * sets, and no method here saves the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Renvetec.Api.Common;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using System.Data.SQLite;
using Button = Renvetec.Models.Button;
using Category = Renvetec.Models.Category;
using Menu = Renvetec.Models.Menu;

namespace Renvetec.DataAccessLayer.Repositories
{
	/// <summary>
	/// This class manage all operations with menus and buttons
	/// </summary>
	public partial class MenuRepository : RepositoryBase
	{
		#region fields
		/// <summary>
		/// Is ParentalFilter applied to query
		/// </summary>
		public bool IsParentalControlActive;
		#endregion

		#region constructors
		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="repository"> Repository which contains data</param>
		public MenuRepository(Repository repository)
			: base(repository)
		{
		}
		#endregion

		#region private methods
		#region queries
		/// <summary>
		/// Get menu by its name
		/// </summary>
		/// <param name="menuName">name of menu</param>
		/// <returns></returns>
		public Menu GetMenu(MenuName menuName)
		{
			// The Name column is tried first and Code only when no Name matches, both against
			// menuName.ToString(), so a Name match wins over a Code match on another menu.
			var result = Entities.Menus.FirstOrDefault(k => k.Name == menuName.ToString());
			if (result != null)
				return result;
			return Entities.Menus.FirstOrDefault(k => k.Code == menuName.ToString());
		}

		/// <summary>
		/// Get menu by its id
		/// </summary>
		public Menu GetMenu(Guid id)
		{
			// SingleOrDefault returns null when no menu has this id and throws when more than one
			// does.
			var result = Entities.Menus.SingleOrDefault(k => k.Id == id);

			return result;
		}
		#endregion

		#region setters
		#region filters
		public void SetFilters(Guid menuId, string value)
		{
			// An unknown id changes nothing and gives no error; the new value only sits on the
			// tracked entity until the caller saves.
			var menu = Entities.Menus.Where(a => a.Id == menuId).FirstOrDefault();
			if (menu != null)
				menu.Filters = value;
		}

		public string GetFilters(Guid menuId)
		{
			// Gives null when no menu has the id; SingleOrDefault throws if the id appears more
			// than once.
			return Entities.Menus.Where(b => b.Id == menuId).Select(b => b.Filters).SingleOrDefault();
		}


		/// <summary>
		/// Query list of items
		/// </summary>
		/// <param name="filters">Filter to apply got result</param>
		/// <returns></returns>
		private IQueryable<T> Query<T>(IQueryable<T> result, Filter<T>[] filters) where T : new()
		{
			// Stays null while no WhereFilter is found, and then no Where clause is added at all.
			Expression<Func<T, bool>> query = null;

			if (filters != null)
			{
				#region filters
                // WhereFilter expressions are chained with And in the order they appear in the
                // array, so a row must pass every one of them.
                foreach (var filter in filters.OfType<WhereFilter<T>>())
                {
                    // Both parental filter kinds get the repository's current flag before
                    // GetExpression runs, so the expression reflects the flag at query time.
                    var parentalFilter = filter as ParentalFilter;
                    if (parentalFilter != null)
                    {
                        parentalFilter.IsParentalControlActive = IsParentalControlActive;
                    }
                    var parentalFilterForView = filter as ParentalFilterForNextView;
                    if (parentalFilterForView != null)
                    {
                        parentalFilterForView.IsParentalControlActive = IsParentalControlActive;
                    }
                    if (query != null)
                        query = query.And(filter.GetExpression(Entities, result));
                    else
                        query = filter.GetExpression(Entities, result);
                }
				//Filter on element list on fields
				if (query != null)
					result = result.Where(query);

				#endregion

				#region OrderByFilter
				//Order list of items
				foreach (var filter in filters.OfType<OrderByFilter<T>>())
				{
					// Each OrderByFilter receives the queryable returned by the previous one, so
					// the filters are applied in array order.
					result = filter.GetOrderedQueryable(result);
				}
				#endregion

				#region Limit
				// With several limits the smallest wins: LimitFilter values 50 and 20 give
				// Take(20), applied after filtering and ordering.
				var limitFilters = filters.OfType<LimitFilter<T>>();

				if (limitFilters.Any())
					result = result.Take(limitFilters.Min(k => k.Limit));
				#endregion

			}

			// When filters is null the source comes back unfiltered, unordered and unlimited.
			return result;
		}
		#endregion
		#endregion
		#endregion

		#region public methods
		#region queries

		/// <summary>
		/// Get  list of buttons for a menu
		/// </summary>
		/// <param name="menuId">id of the menu in which we serach buttons</param>
		public IQueryable<Button> GetMenuButtons(Guid menuId)
		{
			// The query is deferred: nothing is read until the caller enumerates it.
			return Entities.Buttons.Where(button => button.ParentMenuId == menuId);
		}


		/// <summary>
		/// Get all buttons in database
		/// </summary>
		/// <returns></returns>
		public IQueryable<Button> GetButtons()
		{
			return Entities.Buttons.Select(button => button);
		}


        public IQueryable<Category> Queryable(Filter<Category>[] filters)
        {
            // The cast to IQueryable lets the Categories set pass through the generic Query
            // pipeline.
            var result = Entities.Categories as IQueryable<Category>;
            result = Query(result, filters);
            return result;
        }


        /// <summary>
        /// Query list of video
        /// </summary>
        /// <param name="filters">Filter to apply got result</param>
        /// <returns></returns>
        public IQueryable<ItemEx> Queryable<T>(Filter<T>[] filters, IQueryable<T> result, QueryableCallType callType) where T : AbstractItem, new()
        {
            // Filtering, ordering and limits run on the raw item type first, and the ItemEx
            // projection is built on that result.
            result = Query<T>(result, filters);
            IQueryable<ItemEx> final = null;
            // callType picks the projection, and any value other than the two handled ones makes
            // the method return null instead of a query.
            switch (callType)
            {
                case QueryableCallType.Classic:
                    final = GetItemEx<T>(result);
                    break;
                case QueryableCallType.ItemWithTvShowNameAndBackgroundAsPoster:
                    final = GetItemExWithTvShowNameAndBackgroundAsPoster<T>(result);
                    break;
                default:
                    return null;
            }

            //Order ItemEx
            foreach (var filter in filters.OfType<OrderByFilterGroupe>())
            {
                final = filter.GetOrderedQueryable(final);
            }

            return final;
        }


        private IQueryable<ItemEx> GetItemEx<T>(IQueryable<T> result) where T : AbstractItem, new()
        {
            // The second from clause with DefaultIfEmpty is a left join on Videos by the same Id,
            // so items without a video row are kept with Video set to null.
            var query = from k in result
                        from v in Entities.Videos.Where(vid => vid.Id == k.Id).DefaultIfEmpty()
                        select new ItemEx
                        {
                            Id = k.Id,
                            Item = new ItemSelection
                            {
                                Id = k.Id,
                                Type = k.Type,
                                PosterHash = k.PosterHash,
                                BackgroundHash = k.BackgroundHash,
                                SeenState = k.SeenState,
                                Title = k.Title,
                                TitleWithoutDiacritics = k.TitleWithoutDiacritics,
                                TitleInInteger = k.TitleInInteger,
                                IsDisabled = k.IsDisabled,
                                Position = k.Position,
                                Creation = k.Creation,
                                Modification = k.Modification,
                                IsAllowedForChildren = k.IsAllowedForChildren,
                                DefaultSoundtrackId = k.DefaultSoundtrackId,
                                PersonalSoundtrackId = k.PersonalSoundtrackId,
                                LastTimeDefaultSoundtrackChecked = k.LastTimeDefaultSoundtrackChecked,
                                AdditionalItem = k.AdditionalItem,
                                AnimatedBackgroundId = k.AnimatedBackgroundId,
                                LastTimeAnimatedBackgroundChecked = k.LastTimeAnimatedBackgroundChecked,
                                IsAnimatedBackgroundEnabled = k.IsAnimatedBackgroundEnabled
                            },
                            Video = v == null ? null : new VideoSelection()
                            {
                                Aired = v.Aired,
                                Rating100 = (int?)v.Rating100,
                                Runtime = (int?)v.Runtime,
                                Path = v.Path,
                                Container = v.Container,
                                VideoDefinition = v.VideoDefinition,
                            }
                        };

            return query;

        }


        /// <summary>
        /// Get all menus
        /// </summary>
        public IQueryable<Menu> GetMenus()
        {
            // Returns the set itself, so callers can chain further query operators on it.
            return Entities.Menus;
        }

        public void CreateMenuToFactory(Guid id, string menuCode, string name, string menufilters)
        {
            // Every created menu starts with the same default background file.
            var menu = new Menu { Id = id, Background = "renvetec_background.png" };
            menu.Code = menuCode;
            menu.Name = name;
            // A null menufilters leaves Filters at whatever value the new Menu has by default.
            if (menufilters != null)
            {
                menu.Filters = menufilters;
            }
            Entities.Menus.Add(menu);
        }

        /// <summary>
        /// Create a button in the database and with an uidInformation
        /// </summary>
        /// <param name="uid">UID associated with the button</param>
        /// <returns></returns>
        public Button CreateButtonWithUid(Guid id, Guid parentMenuId, short position, string uid, string vid, string icon, string bckgrd, string bckgrdRollOver)
        {
            // Button.CreateButton gives the button its id, parent menu and position; the fields
            // set below are added on top of that.
            var button = Button.CreateButton(id, parentMenuId, position);

            button.Uid = uid;
            button.Vid = vid;

            // Each image hash is only overwritten when a value is passed, so null keeps the
            // button's default.
            if (icon != null)
            {
                button.IconHash = icon;
            }
            if (bckgrd != null)
            {
                button.BackHash = bckgrd;
            }
            if (bckgrdRollOver != null)
            {
                button.BackRollOverHash = bckgrdRollOver;
            }
            // The button is only added to the set; it is stored once the caller saves.
            Entities.Buttons.Add(button);

            return button;
        }

        public Button GetRootVideoButton()
        {
            // The root video button is the one at position 0 whose Uid is "MediaMenu" and Vid is
            // "Video"; null when there is none.
            var button = Entities.Buttons.FirstOrDefault(b => b.Position == 0 && b.Uid == "MediaMenu" && b.Vid == "Video");
            return button;
        }

        public Button GetButtonByUidAndVid(string uidSource, string vidSource)
        {
            // When several buttons share the pair, FirstOrDefault returns one of them without any
            // ordering.
            var button = Entities.Buttons.Where(b => b.Uid == uidSource && b.Vid == vidSource).FirstOrDefault();

            return button;
        }

        /// <summary>
        /// Create a button in the database and with an text information
        /// </summary>
        /// <param name="text">Text associate with the button</param>
        public Button CreateButtonWithText(Guid id, Guid parentMenuId, short position, string text, string bckgrd, string bckgrdRollOver)
		{
            var button = Button.CreateButton(id, parentMenuId, position);

			// Text buttons set no Uid, Vid or icon, only the text and the background hashes.
			button.Text = text;

			if (bckgrd != null)
			{
				button.BackHash = bckgrd;
			}
			if (bckgrdRollOver != null)
			{
				button.BackRollOverHash = bckgrdRollOver;
			}
			Entities.Buttons.Add(button);

			return button;
		}

		/// <summary>
		/// Delete the menu and the button having the given id
		/// </summary>
		/// <param name="id">Id of the menu and of the button</param>
		public void DeleteMenuAndAssociateButton(Guid id)
		{
			// A menu and a button can share one id; both sets are searched and either one may be
			// absent without error.
			var existMenu = Entities.Menus.FirstOrDefault(k => k.Id == id);
			if (existMenu != null)
			{
				Entities.Menus.Remove(existMenu);
			}

			var existButton = Entities.Buttons.FirstOrDefault(k => k.Id == id);
			if (existButton != null)
			{
				Entities.Buttons.Remove(existButton);
			}
		}



        public int GetPosition(Filter<Item>[] filters, IQueryable<Item> result, ItemSelection item)
        {
            // Copies the array so the filter changes below never alter the caller's array.
            var newFilters = new List<Filter<Item>>(filters);

            // When no OrderByGroupeTitle is present, the first OrderByFilterGroupe is replaced by
            // one; if there is none, Remove just finds nothing and the title ordering is only
            // added.
            if (!filters.Any(k => (k is OrderByGroupeTitle)))
            {
                var orderFilters = newFilters.FirstOrDefault(k => (k is OrderByFilterGroupe));
                newFilters.Remove(orderFilters);
                newFilters.Add(new OrderByGroupeTitle());
            }

            result = Query(result, newFilters.ToArray());
            // The whole filtered list is loaded into memory to find the item; the result is its
            // zero-based index, or -1 when the item is not in the filtered list.
            int i = result.ToList().FindIndex(k => k.Id == item.Id);

            return i;

        }


		#endregion
		#endregion
	}
}
