/*
 * Class outside IRequest carrying the ApiKey and AuthKey pair, a Collection string and a List of
 * MediaScas entries, which is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Renvetec.Api.Common.Requests
{
    public class RemoveListOfMediaScasErrorRequest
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

        public List<MediaScas> MediaScas { get; set; }
    }
}
