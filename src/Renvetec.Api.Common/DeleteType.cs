/*
 * What a delete targets: a single Item (0) or a Category (1).
 */
namespace Renvetec.Api.Common
{
	public enum DeleteType
	{
		Item,
		Category
	}
}
