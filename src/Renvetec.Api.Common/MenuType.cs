/*
 * Kinds of menu entry: Menu, Category, Item or Letter, valued 0 to 3.
 */
namespace Renvetec.Api.Common
{
    public enum MenuType
    {
        Menu,
        Category,
        Item,
        Letter
    }
}
