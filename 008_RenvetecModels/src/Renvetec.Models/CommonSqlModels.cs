namespace Renvetec.Models
{
    public enum OpenDatabase
    {
        OK,
        BadVersion,
        Error
    }

    public enum RoleType
    {
        Performer,
        Actor,
        Director
    }
}
