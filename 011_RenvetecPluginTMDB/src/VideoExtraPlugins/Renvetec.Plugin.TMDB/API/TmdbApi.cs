using Microsoft.Practices.ServiceLocation;
using System.Collections.Concurrent;
using Renvetec.Api.Common;
using Renvetec.Common.Api;
using Renvetec.Common.Core;
using Renvetec.Common.Plugin;
using Renvetec.Common.Tools;
using Renvetec.Common.Tools.TaskQueue;
using Renvetec.Common.Video;
using Renvetec.Framework;
using Renvetec.MediaApi;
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
