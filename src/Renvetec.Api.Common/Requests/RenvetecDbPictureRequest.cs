namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to get a picture from the current scraper.
    /// </summary>
    public class RenvetecDbPictureRequest : IRequest
    {
        /// <summary>
        /// The apikey of the user making the request.
        /// </summary>
        public System.Guid ApiKey { get; set; }

        /// <summary>
        /// The authkey of the user making the request.
        /// <remarks>
        /// The service will get informations from this key.
        /// </remarks>
        /// </summary>
        public Guid AuthKey { get; set; }

        /// <summary>
        /// The user identifier.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// The picture Id to get.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The scraper name
        /// </summary>
        public string ScraperName { get; set; }
    }
}
