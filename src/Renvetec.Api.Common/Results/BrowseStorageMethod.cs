/*
 * Two ways storage can be browsed: FromGtk (0) or FromUnity (1).
 */
namespace Renvetec.Api.Common.Results
{
    public enum BrowseStorageMethod
    {
        FromGtk,
        FromUnity
    }
}
