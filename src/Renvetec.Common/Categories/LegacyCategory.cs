/*
 * Defines two fixed tables of categories. Each entry pairs a dotted name key, an icon name and two
 * external genre references, TmdbRef and TheTvdbRef. GetCategories returns the main table.
 * GetAdditionalLegacyCategories returns a second set whose entries all reuse the Lightning icon
 * and carry no TheTvdbRef. Each call builds new arrays and objects, so a caller changing a result
 * does not affect later calls.
 */
using System;

namespace Renvetec.Common.Categories
{
	public class LegacyCategory
	{
		public LegacyCategory(string name, string icon, string tmdbRef, string thetvdbRef)
		{
			Name = name;
			Icon = icon;
			TmdbRef = tmdbRef;
			TheTvdbRef = thetvdbRef;
		}

		public string Name { get; set; }

		public string Icon { get; set; }

		public string TmdbRef { get; set; }

		public string TheTvdbRef { get; set; }

		/// <summary>
		/// A null reference means the category has no counterpart on that side. Classic, _3D and
		/// _4K have neither, and History, Music and War have no TheTvdbRef. TheTvdbRef need not
		/// match the key's suffix, e.g. Category.Sci-Fi pairs with Science-Fiction and
		/// Category.TVShows with Talk Show.
		/// </summary>
		public static LegacyCategory[] GetCategories()
		{
			var result = new[]
				{
					new LegacyCategory("Category.Action", "Lightning", "TMDB_28", "Action"),
					new LegacyCategory("Category.Adventure", "Indiana", "TMDB_12", "Adventure"),
					new LegacyCategory("Category.Animation", "MickeyMouse", "TMDB_16", "Animation"),
					new LegacyCategory("Category.Comedy", "Smiley", "TMDB_35", "Comedy"),
					new LegacyCategory("Category.Crime", "Gun", "TMDB_80", "Crime"),
					new LegacyCategory("Category.Documentary", "Coconut", "TMDB_99", "Documentary"),
					new LegacyCategory("Category.Drama", "Masks", "TMDB_18", "Drama"),
					new LegacyCategory("Category.Family", "Family", "TMDB_10751", "Family"),
					new LegacyCategory("Category.Fantastique", "Unicorn", "TMDB_14", "Fantasy"),
					new LegacyCategory("Category.History", "Tower", "TMDB_36", null),
					new LegacyCategory("Category.Horror", "Murderer", "TMDB_27", "Horror"),
					new LegacyCategory("Category.Music", "Music", "TMDB_10402", null),
					new LegacyCategory("Category.Mystery", "Mystery", "TMDB_9648", "Mystery"),
					new LegacyCategory("Category.Romance", "BrokenHeart", "TMDB_10749", "Romance"),
					new LegacyCategory("Category.Sci-Fi", "SpaceShip", "TMDB_878", "Science-Fiction"),
					new LegacyCategory("Category.Thriller", "Scream", "TMDB_53", "Thriller"),
					new LegacyCategory("Category.War", "Tank", "TMDB_10752", null),
					new LegacyCategory("Category.Western", "Sherif", "TMDB_37", "Western"),
					new LegacyCategory("Category.Classic", "Chaplin", null, null),
					new LegacyCategory("Category.TVShows", "TVShows", "TMDB_10770", "Talk Show"),
					new LegacyCategory("Category._3D", "3D", null, null),
					new LegacyCategory("Category._4K", "4K", null, null),
				};
			return result;
		}

		/// <summary>
		/// These six entries are not part of GetCategories, so a caller wanting every category must
		/// join both arrays.
		/// </summary>
		public static LegacyCategory[] GetAdditionalLegacyCategories()
		{
			var newCategories = new[]
				{
					new LegacyCategory("Category.Kids", "Lightning", "TMDB_10762", null),
					new LegacyCategory("Category.News", "Lightning", "TMDB_10763", null),
					new LegacyCategory("Category.Reality", "Lightning", "TMDB_10764", null),
					new LegacyCategory("Category.Soap", "Lightning", "TMDB_10766", null),
					new LegacyCategory("Category.Talk", "Lightning", "TMDB_10767", null),
					new LegacyCategory("Category.Politics", "Lightning", "TMDB_10768", null)
				};
			return newCategories;
		}
	}
}
