/*
 * Flags enum of video types: Movie is 0 and TVShowEpisode is 1.
 */
using System;

namespace Renvetec.Api.Common
{
    [Flags]
    public enum VideoType
    {
        Movie = 0,
        TVShowEpisode = 1
    }
}
