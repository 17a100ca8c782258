namespace Renvetec.Api.Common.Requests
{
    using System;

    /// <summary>
    /// The request to send to set the image of the group
    /// </summary>
    public class SetGroupPictureRequest : IRequest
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
        /// The name of the collection where the item is.
        /// </summary>
        public string Collection { get; set; }

        /// <summary>
        /// The group identifier.
        /// </summary>
        public Guid GroupId { get; set; }

        /// <summary>
        /// The item identifier.
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// The list of active menus.
        /// </summary>
        public Guid[] CurrentActiveMenus { get; set; }
    }
}
