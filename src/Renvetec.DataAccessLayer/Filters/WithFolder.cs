/*
 * Keeps only items whose PosterHash is set, so items with a null poster hash are filtered out.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class WithFolder : WhereFilterItem
	{
        public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
		{
			return g => g.PosterHash != null;
		}
	}
}
