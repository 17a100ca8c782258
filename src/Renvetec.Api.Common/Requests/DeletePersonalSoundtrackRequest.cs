/*
 * IRequest identifying a soundtrack by SoundtrackId within a Collection, together with a ButtonId
 * Guid and the CurrentActiveMenus array, beside the ApiKey and AuthKey pair.
 */
using System;
using Renvetec.Api.Common.Requests;

namespace Renvetec.Api.Common.Requests
{
    public class DeletePersonalSoundtrackRequest : IRequest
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

        public string Collection
        {
            get;
            set;
        }

        public string SoundtrackId
        {
            get;
            set;
        }

        public Guid ButtonId
        {
            get;
            set;
        }

        /// <summary>
        /// Array of menu Guids, left null unless the sender fills it.
        /// </summary>
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
