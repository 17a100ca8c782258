/*
 * IResult holding an ErrorCode and an Id, which is a string, not a Guid.
 */
using Renvetec.Api.Common.Results;

namespace Renvetec.Api.Common.Results
{
    public class BestIdFromHashResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        public string Id { get; set; }
    }
}
