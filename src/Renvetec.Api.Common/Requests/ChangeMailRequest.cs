/*
 * Plain class outside IRequest holding ApiKey, AuthKey and the NewMail string as settable
 * properties.
 */
using System;

namespace Renvetec.Api.Common.Requests
{
    public class ChangeMailRequest
    {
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

        public string NewMail { get; set; }
    }
}
