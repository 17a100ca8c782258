/*
 * Builds a new link record with a fresh id between a parent and a child, with the given type and
 * position.
 */
using System;
using Renvetec.Api.Common;

namespace Renvetec.BusinessLayer.Fill
{
    public class FillLinkHelper
    {
        internal static PutLink FillLink(Guid parentGuid, Guid childId, string position, LinkType type)
        {
            int realPosition;
            // A null or unparseable position yields 0.
            int.TryParse(position, out realPosition);
            return new PutLink
            {
                Id = Guid.NewGuid(),
                ChildId = childId,
                ParentId = parentGuid,
                Position = realPosition,
                Type = type
            };
        }
    }
}
