namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to UserService to get a title by id with inner details.
    /// </summary>
    public class TitleByIdRequest : IRequest
    {
        /// <inheritdoc/>
        public System.Guid ApiKey { get; set; }

        /// <inheritdoc/>
        public System.Guid AuthKey { get; set; }

        /// <summary>
        /// The id of the title to get
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The item type of the title to get.
        /// </summary>
        public ItemType ItemType { get; set; }

        /// <summary>
        /// The culture name for the title traduction.
        /// </summary>
        public string CultureName { get; set; }
    }
}
