using System.Collections.Generic;

namespace Renvetec.Api.Common.Results
{
    /// <summary>
    /// The Movie, TvShow and Custom paths come as three separate arrays. Each stays null until
    /// assigned, so readers must handle null as well as empty.
    /// </summary>
    public class SynchroResult : IResult
    {
        #region IResult Members

        public ErrorCode ErrorCode
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// List of Movie paths to rescrape
        /// </summary>
        public string[] PathsMovie
        {
            get;
            set;
        }

        /// <summary>
        /// List of TvShow paths to rescrape
        /// </summary>
        public string[] PathsTvShow
        {
            get;
            set;
        }

        /// <summary>
        /// List of Custom paths to rescrape
        /// </summary>
        public string[] PathsCustom
        {
            get;
            set;
        }
    }
}
