namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to start a youtube search.
    /// </summary>
    public class YoutubeStartSearchRequest : IRequest
    {
        /// <summary>
        /// The apiKey.
        /// </summary>
        public Guid ApiKey { get; set; }

        /// <summary>
        /// The authkey of the user making the request.
        /// <remarks>
        /// The service will get informations from this key.
        /// </remarks>
        /// </summary>
        public Guid AuthKey { get; set; }

        /// <summary>
        /// The item id.
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// The collection where the item can be found.
        /// </summary>
        public string Collection { get; set; }

        /// <summary>
        /// The language.
        /// </summary>
        public string Language { get; set; }
    }
}
