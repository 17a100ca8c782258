/*
 * Sharing states, from NotShared (0) through InvitationSent to BothShared (4).
 */
namespace Renvetec.Api.Common
{
    public enum ShareState
    {
        NotShared,
        InvitationSent,
        SharedWith,
        SharedWithMe,
        BothShared
    }
}
