using System;

namespace Renvetec.Api.Common.Results
{
    public class FilesResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Files and FilesWithPath are separate arrays. Nothing here keeps them the same length or
        /// order.
        /// </summary>
        public string[] Files { get; set; }
        /// <summary>
        /// String of file with a | separate for path
        /// </summary>
        public string[] FilesWithPath { get; set; }
    }
}
