/*
 * Keeps items whose diacritic-free title begins with Start, and keeps all items when Start is
 * null, empty or whitespace.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class StartWithFilter : WhereFilterItem
	{
		[DataMember]
		public String Start { get; set; }

	    public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
        {
            if (string.IsNullOrWhiteSpace(Start))
                return g => true;

            // Items whose TitleWithoutDiacritics is null are dropped before StartsWith is tried on
            // them.
            return
                g =>
                    g.TitleWithoutDiacritics != null &&
                    g.TitleWithoutDiacritics.StartsWith(Start);
		}
	}
}
