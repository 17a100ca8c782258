/*
 * Class that does not implement IRequest, though it declares ApiKey and AuthKey Guids. It also has
 * Language and ScraperId strings that are null until set.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetSavedYoutubeSearchRequest
    {
        #region IRequest Members

        public Guid ApiKey
        {
            get;
            set;
        }

        public Guid AuthKey
        {
            get;
            set;
        }
        #endregion

        public string Language
        {
            get;
            set;
        }

        public string ScraperId
        {
            get;
            set;
        }
    }
}
