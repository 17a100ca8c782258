/*
 * Viewing states: Stateless is 0, followed by Seen, Ongoing and Unseen.
 */
namespace Renvetec.Api.Common
{
    public enum SeenState
    {
        Stateless,
        Seen,
        Ongoing,
        Unseen
    }
}
