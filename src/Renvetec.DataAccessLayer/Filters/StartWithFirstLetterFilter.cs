/*
 * Keeps items whose diacritic-free title starts with FirstLetter once every tilde is removed; a
 * blank FirstLetter keeps all items.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class StartWithFirstLetterFilter : WhereFilterItem
	{
		[DataMember]
		public String FirstLetter { get; set; }

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
        {
            if (string.IsNullOrWhiteSpace(FirstLetter))
                return g => true;

            // Example: the title "~Zed" becomes "Zed" and so matches a FirstLetter of "Z".
            return
                g =>
                    g.TitleWithoutDiacritics != null &&
                    g.TitleWithoutDiacritics.Replace("~", "").StartsWith(FirstLetter);
        }
	}
}
