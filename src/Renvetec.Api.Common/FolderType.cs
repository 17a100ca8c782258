/*
 * Flags enum of folder kinds: Movie is 0, TVShow is 1 and Custom is 2.
 */
using System;

namespace Renvetec.Api.Common
{
    [Flags]
    public enum FolderType
    {
        Movie = 0,
        TVShow = 1,
        Custom = 2
    }
}
