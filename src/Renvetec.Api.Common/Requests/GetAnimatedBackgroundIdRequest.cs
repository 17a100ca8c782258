/*
 * IRequest pairing the ApiKey and AuthKey with a ScraperId string, which stays null when the
 * sender leaves it out.
 */
using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Requests
{
    public class GetAnimatedBackgroundIdRequest : IRequest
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

        public string ScraperId
        {
            get;
            set;
        }
    }
}
