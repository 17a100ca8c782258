/*
 * IResult returning the ErrorCode and a ButtonsToRefresh array of ButtonRefresh.
 */
namespace Renvetec.Api.Common.Results
{
    public class SetSeenStateResult : IResult
    {
        public ErrorCode ErrorCode
        {
            get;
            set;
        }

        public ButtonRefresh[] ButtonsToRefresh
        {
            get;
            set;
        }
    }
}
