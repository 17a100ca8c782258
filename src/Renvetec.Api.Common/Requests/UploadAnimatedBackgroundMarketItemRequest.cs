/*
 * IRequest carrying a Code string and a Data string beside the ApiKey and AuthKey pair. Both are
 * plain strings, null until set.
 */
namespace Renvetec.Api.Common.Requests
{
    public class UploadAnimatedBackgroundMarketItemRequest : IRequest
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

        public string Code { get; set; }

        public string Data { get; set; }
    }
}
