/*
 * Builds the bare API item for a TV show, with a caller-chosen id, type and timestamps, no title
 * or pictures, and marked unseen.
 */
using System;

namespace Renvetec.BusinessLayer.Fill
{
    using Api = Renvetec.Api.Common;

    public class FillTVShowHelper
    {
        internal Api.PutItem FillItemTvShow(Guid uniqueId, long creation, Api.ItemType type, long modification)
        {
            return new Api.PutItem
                   {
                       Id = uniqueId,
                       Creation = creation,
                       Type = type,
                       Modification = modification,
                       SeenState = Api.SeenState.Unseen
                   };
        }
    }
}
