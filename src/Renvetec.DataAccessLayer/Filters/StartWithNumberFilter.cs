/*
 * Keeps items whose diacritic-free title starts with a digit, by OR-ing ten StartsWith tests and
 * AND-ing the result with a non-null Title check.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Framework;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class StartWithNumberFilter : WhereFilterItem
	{
		#region Methods

        public override Expression<Func<Item, bool>> GetExpression(Entities entities, System.Linq.IQueryable<Item> source)
        {
            Expression<Func<Item, bool>> start = (g => g.Title != null);
            Expression<Func<Item, bool>> condition = null;

            // Each iteration's lambda captures its own number, so the ten tests stay distinct;
            // with ten entries, condition is never null after the loop.
            foreach (string number in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" })
            {
                // The first digit seeds condition because there is nothing to Or it with yet.
                if (condition == null)
                    condition = (g => g.TitleWithoutDiacritics.StartsWith(number));
                else condition = condition.Or(g => g.TitleWithoutDiacritics.StartsWith(number));
            }

            return start.And(condition);
        }

		#endregion

	}
}
