namespace Renvetec.Api.Common.Results
{
    public class StateResult : IResult
    {
        /// <summary>
        /// Movie, TvShow and TvShowEpisode are plain ints that read 0 when unset.
        /// </summary>
        public int Movie
        {
            get;
            set;
        }

        public int TvShow
        {
            get;
            set;
        }

        public int TvShowEpisode
        {
            get;
            set;
        }

        public Notification[] Notifications
        {
            get;
            set;
        }

        /// <summary>
        /// Date is a raw long, and this type fixes no unit or epoch for it.
        /// </summary>
        public long Date
        {
            get;
            set;
        }

        /// <summary>
        /// Time stamp of the time that added the errors that shows in the Monitoring Task
        /// </summary>
        public long LastMediasScasErrorUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// All tasks except tasks rescue
        /// </summary>

        public int TaskCount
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
