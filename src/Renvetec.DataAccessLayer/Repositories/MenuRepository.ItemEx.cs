/*
 * Builds ItemEx projections of items for menus. The public overload wraps a single filter so it
 * can use the multi-filter path, and the private helper turns any item query into ItemEx rows that
 * carry the matching video data and, for an episode, its TV show's title. Both return deferred
 * queries that run only when the caller enumerates them.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
	public partial class MenuRepository
	{
		/// <summary>
		/// Items of the source that pass the filter, as ItemEx
		/// </summary>
		public IQueryable<ItemEx> Queryable(Filter<Item> filter, IQueryable<Item> source)
		{
			// The one filter becomes a one-element array, and the call type is fixed to Classic.
			return Queryable(new[] { filter }, source, Renvetec.Api.Common.QueryableCallType.Classic);
		}

		/// <summary>
		/// Items as ItemEx, where an episode is titled with the name of its TV show
		/// and shown with its background (the still of the episode) as poster
		/// </summary>
		private IQueryable<ItemEx> GetItemExWithTvShowNameAndBackgroundAsPoster<T>(IQueryable<T> result) where T : AbstractItem, new()
		{
			// Both joins are left joins. An item with no Videos row gets v = null, and an item
			// with no TVShowToEpisode parent gets show = null. Take(1) keeps at most one show per
			// item, so an episode linked to two shows still gives exactly one ItemEx row.
			var query = from k in result
						from v in Entities.Videos.Where(vid => vid.Id == k.Id).DefaultIfEmpty()
						from show in (from link in Entities.Links
									  join tvShow in Entities.Items on link.ParentId equals tvShow.Id
									  where link.ChildId == k.Id && link.Type == LinkType.TVShowToEpisode
									  select tvShow).Take(1).DefaultIfEmpty()
						select new ItemEx
						{
							// As an example, an episode titled "Pilot" under a show titled "Lost"
							// becomes "Lost - Pilot" and uses its BackgroundHash as its
							// PosterHash. Other item types keep their own title and poster.
							Id = k.Id,
							Item = new ItemSelection
							{
								Id = k.Id,
								Type = k.Type,
								PosterHash = k.Type == ItemType.TVShowEpisode ? k.BackgroundHash : k.PosterHash,
								BackgroundHash = k.BackgroundHash,
								SeenState = k.SeenState,
								Title = show == null ? k.Title : show.Title + " - " + k.Title,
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

			// Nothing has run yet. The caller's enumeration sends the whole query to the database.
			return query;
		}
	}
}
