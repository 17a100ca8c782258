using System.Collections.Generic;

namespace Renvetec.Api.Common.Results
{
    /// <summary>
    /// Shares is an array of ShareResult and stays null until assigned, independently of ErrorCode.
    /// </summary>
    public class SharesResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// List of all folders shared using the renvetec server
        /// </summary>
        public ShareResult[] Shares
        {
            get;
            set;
        }
    }
}
