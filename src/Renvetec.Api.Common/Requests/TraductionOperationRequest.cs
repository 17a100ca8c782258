namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to put a new traduction operation.
    /// </summary>
    public class TraductionOperationRequest : IRequest
    {
        /// <inheritdoc />
        public Guid ApiKey { get; set; }

        /// <inheritdoc />
        public Guid AuthKey { get; set; }

        /// <summary>
        /// The operation name in French.
        /// </summary>
        public string FrenchTraduction { get; set; }

        /// <summary>
        /// The project
        /// </summary>
        public string Project { get; set; }
    }
}
