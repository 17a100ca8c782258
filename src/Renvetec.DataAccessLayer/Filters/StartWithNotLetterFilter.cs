using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	/// <summary>
	/// Items whose title does not start with a letter (the "#" entry of the alphabet menus)
	/// </summary>
	[DataContract]
	public class StartWithNotLetterFilter : WhereFilterItem
	{
		public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
		{
			// Null titles never match. Only A to Z after upper-casing count as letters, so titles
			// starting with a digit, symbol or space match.
			return g => g.TitleWithoutDiacritics != null
				&& !(string.Compare(g.TitleWithoutDiacritics.Substring(0, 1).ToUpper(), "A") >= 0
					&& string.Compare(g.TitleWithoutDiacritics.Substring(0, 1).ToUpper(), "Z") <= 0);
		}
	}
}
