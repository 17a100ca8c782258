/*
 * Lists two external database kinds; numbering starts at 1, so a default-initialised DbType
 * matches neither member.
 */
using Microsoft.Practices.ServiceLocation;
using System.Collections.Concurrent;
using Renvetec.Api.Common;
using Renvetec.Common.Core;
using Renvetec.Framework;
using Renvetec.Models.Common;
using Renvetec.Plugin.TMDB.TmdbJson;

namespace Renvetec.Plugin.TMDB
{
    public enum DbType
    {
        IMDB = 1,
        TheTVDB
    }
}
