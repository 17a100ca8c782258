/*
 * Flags enum of link kinds, with implicit values 0 through 3 in declared order.
 */
using System;

namespace Renvetec.Api.Common
{
    [Flags]
    public enum LinkType
    {
        GroupToItem,
        SeasonToEpisode,
        TVShowToSeason,
        TVShowToEpisode,
    }
}
