namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to put a new traduction alias.
    /// </summary>
    public class TraductionNewAliasRequest : IRequest
    {
        /// <summary>
        /// The authkey of the user making the request.
        /// <remarks>
        /// The service will get informations from this key.
        /// </remarks>
        /// </summary>
        public Guid AuthKey { get; set; }

        /// <summary>
        /// The apikey of the user making the request.
        /// </summary>
        public Guid ApiKey { get; set; }

        /// <summary>
        /// The project concerned
        /// </summary>
        public string Project { get; set; }

        /// <summary>
        /// The new alias.
        /// </summary>
        public string Alias { get; set; }
    }
}
