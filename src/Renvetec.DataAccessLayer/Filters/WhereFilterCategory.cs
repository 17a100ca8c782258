/*
 * Base for filters that build predicates over Category rows.
 */
using System.Runtime.Serialization;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public abstract class WhereFilterCategory : WhereFilter<Category>
	{
	}
}
