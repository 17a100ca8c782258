/*
 * Soundtrack review filter: Any (0), Reviewed (1) or UnReviewed (2).
 */
namespace Renvetec.Api.Common
{
    public enum SoundtrackReviewStatus
    {
	    Any,
        Reviewed,
        UnReviewed
    }
}
