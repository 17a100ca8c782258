/*
 * Two enums: outcomes of opening a database, and the kinds a Role row records.
 */
namespace Renvetec.Models
{
    public enum OpenDatabase
    {
        Ok,
        NeedSynchro,
        BadVersion,
        Fail
    }

    public enum RoleType
    {
        Performer,
        Actor,
        Director
    }
}
