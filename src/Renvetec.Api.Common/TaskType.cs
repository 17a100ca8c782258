/*
 * Task kinds valued 0 to 7 in declared order, from MissingCategory through NullifyEmptyHashes.
 */
namespace Renvetec.Api.Common
{
    public enum TaskType
    {
        MissingCategory,
        DeleteDuplicate,
        DeleteEmptyItems,
        DeleteOrphan,
        ReactivateGroups,
        FormatTitleForFilter,
        RecreateNextView,
        NullifyEmptyHashes
    }
}
