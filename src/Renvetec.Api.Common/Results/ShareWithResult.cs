using System.Collections.Generic;

namespace Renvetec.Api.Common.Results
{
    /// <summary>
    /// List of the folder that are currently shared
    /// </summary>
    public class ShareWithResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion
    }
}
