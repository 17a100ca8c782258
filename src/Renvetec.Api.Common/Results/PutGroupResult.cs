/*
 * IResult returning a GroupId Guid and a ButtonsToRefresh array of ButtonRefresh, the array type
 * SetSeenStateResult also returns.
 */
using System;

namespace Renvetec.Api.Common.Results
{
    public class PutGroupResult :IResult
    {
        public ButtonRefresh[] ButtonsToRefresh
        {
            get;
            set;
        }

        public Guid GroupId
        {
            get;
            set;
        }

        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
