namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to put a group
    /// </summary>
    public class PutGroupRequest : IRequest
    {
        /// <summary>
        /// The apikey of the user making the request.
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
        /// The collection of the group will be modified or added to the scraper.
        /// </summary>
        public string Collection { get; set; }

        /// <summary>
        /// The Group identifier.
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// The Group title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The items identifier to add.
        /// </summary>
        public Guid[] ItemsToAdd { get; set; }

        /// <summary>
        /// The items identifier to remove.
        /// </summary>
        public Guid[] ItemsToRemove { get; set; }

        /// <summary>
        /// The list of active menus.
        /// </summary>
        public Guid[] CurrentActiveMenusGuids { get; set; }
    }
}
