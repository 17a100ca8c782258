/*
 * Kinds of change to an element: Updated (0) or Deleted (1).
 */
namespace Renvetec.Api.Common
{
    public enum ChangeType
    {
        Updated,
        Deleted
    }
}
