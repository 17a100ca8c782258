/*
 * Kinds of element: Setting, Menu, Person, Item or Category, valued 0 to 4.
 */
namespace Renvetec.Api.Common
{
	public enum ElementType
	{
		Setting,
		Menu,
		Person,
		Item,
		Category
	}
}
