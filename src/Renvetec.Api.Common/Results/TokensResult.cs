/*
 * IResult returning an array of Tokens objects with the ErrorCode.
 */
namespace Renvetec.Api.Common.Results
{
    public class TokensResult : IResult
    {
        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public Tokens[] Tokens
        {
            get;
            set;
        }
    }
}
