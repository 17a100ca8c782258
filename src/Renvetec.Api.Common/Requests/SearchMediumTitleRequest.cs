/*
 * IRequest combining the ApiKey and AuthKey pair with a ScraperId string, an ItemType called
 * MediumType and a Language string.
 */
using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Requests
{
    public class SearchMediumTitleRequest : IRequest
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

        public string ScraperId { get; set; }

        public ItemType MediumType { get; set; }

        public string Language { get; set; }
    }
}
