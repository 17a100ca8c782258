/*
 * Ranks scraped picture results to pick one for a context object of type T, and declares the
 * lookups subclasses provide for an already stored picture and for a picture file on disk. The
 * constructor keeps the context and builds a picture manager from the user paths, and subclasses
 * read both. SelectBest walks a fixed series of filters and returns the first result of the first
 * filter that yields any. Its last step takes every remaining picture, so it returns null only for
 * an empty list.
 */
using System;
using System.Globalization;
using System.Linq;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.Common.Core;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Scrap.Pictures
{
    public abstract class AbstractGetPictureContext<T>
    {
        /// <summary>
        /// Set once in the constructor and read by subclasses to reach the group's path and stored
        /// picture keys.
        /// </summary>
        protected readonly T Context;
        protected readonly IPictureManager PictureManager;

        protected AbstractGetPictureContext(T context, UserPaths userPaths)
        {
            Context = context;
            PictureManager = PictureManagerFactory.Create(userPaths);
        }

        /// <summary>
        /// Function that allow to chose picture among the ones downloaded.
        /// </summary>
        /// <param name="list">Pictures list to chose in.</param>
        /// <param name="language">The culture.</param>
        /// <param name="pictureType">The context type we are getting picture from.</param>
        /// <returns>Best picture selected.</returns>
        public virtual IPictureResult SelectBest(IPictureResult[] list, CultureInfo language,  PictureType pictureType)
        {
            // First choice is results from priority-zero scrapers whose culture list holds the
            // user's full culture name or its two-letter language, compared case-insensitively
            // with null entries skipped. For fr-FR, both "fr-FR" and "FR" match.
            var localeEqualToUsersLang = list.Where(k => k.ScraperPriority == 0 && (k.CulturesName.Any(c => c != null && c.Equals(language.Name, StringComparison.InvariantCultureIgnoreCase)) || k.CulturesName.Any(c => c != null && c.Equals(language.TwoLetterISOLanguageName, StringComparison.InvariantCultureIgnoreCase))));

            // Sorted ascending, so the lowest Rating value wins within this group; priority is not
            // a sort key here because every result in it has priority zero.
            var localeEqualToUserLangOrderbyRating = localeEqualToUsersLang.OrderBy(k => k.Rating).ToArray();

            if(localeEqualToUserLangOrderbyRating.Any())
                return localeEqualToUserLangOrderbyRating.FirstOrDefault();

            list = list.Except(localeEqualToUserLangOrderbyRating).ToArray();


            // For backdrops only, results carrying a null or empty culture entry come next, ahead
            // of localized results from other scrapers. This group and each later one is sorted by
            // ScraperPriority, then Rating, both ascending.
            if (pictureType == PictureType.Backdrop )
            {
                var localeFrenchOrderbyCoufidenceThenByRating = list.Where(k => k.CulturesName.Any(c => string.IsNullOrEmpty(c))).OrderBy(k => k.ScraperPriority).ThenBy(k => k.Rating).ToArray();

                if(localeFrenchOrderbyCoufidenceThenByRating.Any())
                    return localeFrenchOrderbyCoufidenceThenByRating.FirstOrDefault();
                list = list.Except(localeFrenchOrderbyCoufidenceThenByRating).ToArray();

            }

            // Same culture test as the first group but at any scraper priority, so a priority 2
            // result tagged "fr" is picked here.
            var localeNameOrderbyCoufidenceThenByRating = list.Where(k => k.CulturesName.Any(c => c != null && c.Equals(language.Name, StringComparison.InvariantCultureIgnoreCase)) || k.CulturesName.Any(c => c != null && c.Equals(language.TwoLetterISOLanguageName, StringComparison.InvariantCultureIgnoreCase))).OrderBy(k => k.ScraperPriority).ThenBy(k => k.Rating).ToArray();
            
            if (localeNameOrderbyCoufidenceThenByRating.Any())
                return localeNameOrderbyCoufidenceThenByRating.FirstOrDefault();
            list = list.Except(localeNameOrderbyCoufidenceThenByRating).ToArray();


            // English fallback, matching either "en-US" or "en".
            var enLanguage = new CultureInfo("en-US");
            
            var localeEnglishOrderbyCoufidenceThenByRating = list.Where(k => k.CulturesName.Any(c => c != null && c.Equals(enLanguage.Name, StringComparison.InvariantCultureIgnoreCase)) || k.CulturesName.Any(c => c != null && c.Equals(enLanguage.TwoLetterISOLanguageName, StringComparison.InvariantCultureIgnoreCase))).OrderBy(k => k.ScraperPriority).ThenBy(k => k.Rating).ToArray();

            if (localeEnglishOrderbyCoufidenceThenByRating.Any())
                return localeEnglishOrderbyCoufidenceThenByRating.FirstOrDefault();

            list = list.Except(localeEnglishOrderbyCoufidenceThenByRating).ToArray();


            // Any result with at least one non-empty culture entry, whatever its language.
            var forEveryOneElse = list.Where(k => k.CulturesName.Any(c => !string.IsNullOrEmpty(c))).OrderBy(k => k.ScraperPriority).ThenBy(k => k.Rating).ToArray();

            if(forEveryOneElse.Any())
                return forEveryOneElse.FirstOrDefault();
            
            list = list.Except(forEveryOneElse).ToArray();

            // What remains are results whose culture entries are all null or empty, or that have
            // none.
            return list.OrderBy(k => k.ScraperPriority).ThenBy(k => k.Rating).FirstOrDefault();
        }

        public abstract bool ExistFromPicturesFolders();
        
        public abstract string SearchLocalPicture();
    }
}
