/*
 * Keeps items whose lowercased title contains the search text, or whose linked video path matches
 * it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class SearchFilter : WhereFilterItem
	{
		[DataMember]
		private readonly string _search;

		public SearchFilter(string search)
		{
			_search = search;
		}

		public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
		{
			// The video branch asks whether any video sharing this item's Id has a Path equal to
			// the whole search text.
			return g => g.Title.ToLower().Contains(_search) || (entities.Videos.Where(video => video.Id == g.Id).Select(video => video.Path).Contains(_search));
		}
	}
}
