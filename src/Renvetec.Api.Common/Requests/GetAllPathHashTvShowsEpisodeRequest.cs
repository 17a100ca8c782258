/*
 * IRequest with the ApiKey and AuthKey pair and a Collection string, the same shape as
 * GetAllPathHashMoviesRequest.
 */
namespace Renvetec.Api.Common.Requests
{
    public class GetAllPathHashTvShowsEpisodeRequest : IRequest
    {
        #region IRequest Members

        public System.Guid ApiKey
        {
            get;
            set;
        }

        public System.Guid AuthKey
        {
            get;
            set;
        }
        #endregion

        public string Collection
        {
            get;
            set;
        }
    }
}
