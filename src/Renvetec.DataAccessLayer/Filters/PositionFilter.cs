/*
 * Matches items whose Position equals one of the strings in the serialized Positions list. An
 * empty list matches no item.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Common;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class PositionFilter : WhereFilter<Item>
	{
		[DataMember]
		public readonly List<string> Positions = new List<string>();

		public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
		{
			// The lambda reads the field through this instance. Entries added after this call but
			// before the query executes are therefore still used.
			return g => Positions.Contains(g.Position);
		}
	}
}
