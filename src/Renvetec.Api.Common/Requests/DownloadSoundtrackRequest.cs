/*
 * IRequest naming a soundtrack by its SoundtrackId string, with an IsDefaultSoundtrack flag that
 * is false unless set, beside the ApiKey and AuthKey pair.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class DownloadSoundtrackRequest : IRequest
    {
        #region IRequest Members

        public Guid ApiKey
        {
            get;
            set;
        }

        public Guid AuthKey
        {
            get;
            set;
        }
        #endregion

        public string SoundtrackId
        {
            get;
            set;
        }

        public bool IsDefaultSoundtrack
        {
            get;
            set;
        }

    }
}
