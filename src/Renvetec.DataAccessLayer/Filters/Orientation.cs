/*
 * Sort direction, ascending or descending, serializable as a data contract.
 */
using System.Runtime.Serialization;

namespace Renvetec.DataAccessLayer.Filters
{
	[DataContract]
	public enum Orientation
	{
		Ascending,
		Descending,
	}
}
