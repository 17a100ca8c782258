/*
 * IResult returning the ErrorCode with a TechnicalInfo object, null unless set.
 */
namespace Renvetec.Api.Common.Results
{
    public class SetTechnicalInfoResult : IResult
    {
        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public TechnicalInfo TechnicalInfo {
            get;
            set;
        }
    }
}
