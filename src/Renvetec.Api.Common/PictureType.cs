/*
 * Flags enum of item picture types: ItemPoster is 0 and ItemBackground is 1.
 */
using System;

namespace Renvetec.Api.Common
{
    [Flags]
    public enum PictureType
    {
        ItemPoster = 0,
        ItemBackground = 1,
    }
}
