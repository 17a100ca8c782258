namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to get current versions used by each channel.
    /// </summary>
    public class VersionChannelRequest : IRequest
    {
        /// <summary>
        /// The apikey of the user making the request.
        /// </summary>
        public Guid ApiKey { get; set; }

        /// <inheritdoc />
        public Guid AuthKey { get; set; }

        /// <summary>
        /// The application name
        /// </summary>
        public string Application { get; set; }
    }
}
