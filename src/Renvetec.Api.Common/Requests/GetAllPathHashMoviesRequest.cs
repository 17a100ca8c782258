namespace Renvetec.Api.Common.Requests
{
    /// <summary>
    /// Has the same three members as GetAllPathHashTvShowsEpisodeRequest, so a caller can fill both
    /// the same way.
    /// </summary>
    public class GetAllPathHashMoviesRequest : IRequest
    {
        #region IRequest Members

        /// <summary>
        /// Key given by the database. Its the alias of the user
        /// </summary>
        public System.Guid ApiKey
        {
            get;
            set;
        }

        /// <summary>
        /// Its the key of the login
        /// </summary>
        public System.Guid AuthKey
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Unused, just for compatibility
        /// </summary>
        public string Collection
        {
            get;
            set;
        }
    }
}
