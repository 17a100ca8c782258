/*
 * IResult pairing the ErrorCode with a single Licence string.
 */
namespace Renvetec.Api.Common.Results
{
    public class LicenceResult : IResult
    {
        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public string Licence
        {
            get;
            set;
        }
    }
}
