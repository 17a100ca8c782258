/*
 * Keeps items created after a cutoff some days before the current UTC time. The day count is read
 * from the key-value entries under the recent-duration key, and 30 is used when that entry is
 * missing or not an integer.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using Renvetec.Common;
using Renvetec.Common.Database;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public class IsRecentFilter : WhereFilterItem
	{
		#region Fields

		private int? _nbDays;

		#endregion

		#region Private methods

		private DateTime GetDateLimit(Entities entity)
		{
			// A parsed count is cached in the field, so the lookup runs once per instance. An
			// unparsable value leaves it null, so the lookup repeats on the next call.
			if (!_nbDays.HasValue)
			{
				var nb = entity.KeyValueEntries.Where(k => k.Id == DatabaseParameters.DurationRecentsDays.ToString()).Select(k => k.Value).FirstOrDefault();
				var d = 30;
				if (int.TryParse(nb, out d))
				{
					_nbDays = d;
				}
			}
			// Example: a stored value of 7 gives a limit of now minus 7 days.
			return DateTime.UtcNow.AddDays(-_nbDays.GetValueOrDefault(30));
		}

		#endregion

		#region Overrides of WhereFilter<Item>

		public override Expression<Func<Item, bool>> GetExpression(Entities entities, IQueryable<Item> source)
		{
			DateTime recentValue = GetDateLimit(entities);
			return g => g.Creation > recentValue;
		}

		#endregion
	}
}
