/*
 * Category filter that keeps categories whose Type is in CategoryTypes, the list filled from the
 * constructor's arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class CategoryTypeFilter : WhereFilterCategory
	{
		[DataMember]
		public readonly List<CategoryType> CategoryTypes = new List<CategoryType>();

		public CategoryTypeFilter(params CategoryType[] categoryTypes)
		{
			// Null or empty arguments leave the list empty.
			if (categoryTypes != null && categoryTypes.Length > 0)
			{
				this.CategoryTypes.AddRange(categoryTypes);
			}
		}

		public override Expression<Func<Category, bool>> GetExpression(Entities entities, IQueryable<Category> source)
		{
			// With no types listed, the filter matches nothing rather than everything.
			if (CategoryTypes.Count == 0)
			{
				return g => false;
			}
			return g => CategoryTypes.Contains(g.Type);
		}
	}
}
