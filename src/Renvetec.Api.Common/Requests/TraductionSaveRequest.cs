namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to add/update a traduction.
    /// </summary>
    public class TraductionSaveRequest : IRequest
    {
        /// <inheritdoc />
        public Guid ApiKey { get; set; }

        /// <inheritdoc />
        public Guid AuthKey { get; set; }

        /// <summary>
        /// The traductions.
        /// </summary>
        public string[] Traductions { get; set; }

        /// <summary>
        /// The languages.
        /// </summary>
        public string[] Languages { get; set; }

        /// <summary>
        /// The project.
        /// </summary>
        public string Project { get; set; }

        /// <summary>
        /// The alias to use.
        /// </summary>
        public string Alias { get; set; }
    }
}
