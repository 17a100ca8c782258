/*
 * Two query call styles: Classic (0) or ItemWithTvShowNameAndBackgroundAsPoster (1).
 */
namespace Renvetec.Api.Common
{
    public enum QueryableCallType
    {
        Classic,
        ItemWithTvShowNameAndBackgroundAsPoster
    }
}
