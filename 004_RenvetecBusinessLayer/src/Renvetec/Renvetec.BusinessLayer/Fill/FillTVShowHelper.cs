using System;
using Api = Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Fill
{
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
