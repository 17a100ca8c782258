namespace Renvetec.Api.Common.Results
{
    /// <summary>
    /// Obtained when we calls the "/isAlive" page
    /// </summary>
    public class IsAliveResult : IResult
    {
        /// <summary>
        /// Both versions here are strings, so any range check must parse them rather than compare
        /// the text.
        /// </summary>
        public string ServerVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Must be between IsAliveRequest.UnityVersion and VersionUnityDeprecated in Settings.cs (on the cloud)
        /// </summary>
        public string UnityVersionRequired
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
