/*
 * Base for filters that build predicates over Item rows.
 */
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public abstract class WhereFilterItem: WhereFilter<Item>
	{
	}
}
