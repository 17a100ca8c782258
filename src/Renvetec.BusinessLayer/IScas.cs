/*
 * Exposes the culture, the adult-content flag and the MutualisationManager that IScrap.GetId
 * receives as scraping context.
 */
using System.Globalization;
using Renvetec.BusinessLayer.Mutualisation;

namespace Renvetec.BusinessLayer
{
    public interface IScas
    {
        CultureInfo Culture { get; }
        bool IncludeAdult { get; }
        MutualisationManager MutualisationManager { get; }
    }
}
