/*
 * Six relational operators a filter can use, serializable as a data contract.
 */
using System.Runtime.Serialization;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public enum Comparison
	{
		IsLess,
		IsLessOrEqual,
		IsEqual,
		IsNotEqual,
		IsGreaterOrEqual,
		IsGreater,
	}
}
