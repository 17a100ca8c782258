/*
 * IRequest adding one string, ScrapperId, to the ApiKey and AuthKey pair. The medium is named by
 * that string alone, with no Collection.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class GetAllSoundtracksFromMediumRequest : IRequest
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

        public string ScrapperId
        {
            get;
            set;
        }
    }
}
