/*
 * Holds the data used to identify one media file and derives cleaned titles from it. The
 * constructor only stores raw values. Init must be called afterwards to supply a title fallback,
 * parse season and episode numbers, find the year, clean the title and build the two mutualisation
 * strings. Init stops early when no title can be found, and again when no TitleCleaner is set. In
 * either case Year is left as given, Title stays uncleaned and both mutualisation properties
 * remain null.
 */
using System;
using System.IO;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.Common;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Scrap
{
    public class MediaToScrap
    {
        /// <summary>
        /// Raw season/episode text. When it is set, Init parses it in place of the title.
        /// </summary>
        public string _saisonNumberAndEpisodeNumber; // utile si la piece est une série. Par exemple S02E03
        
        /// <summary>
        /// Retourne le fichier sans le chemin de la database mais avec le chemin de son playlist.
        /// Par exemple : /media/sdd1/FILMS/ALF.avi --> ALF.avi
        /// </summary>
        public string ContextualPath { get; set; }

        /// <summary>
        /// Retourne le fichier avec le chemin complet de la database.
        /// Par exemple : /media/sdd1/FILMS/ALF.avi --> /media/sdd1/FILMS/ALF.avi
        /// </summary>
        public string DatabasePath { get; set; }

        public ItemType ItemType { get; set; }

        public string Filename
        {
            get { return Path.GetFileName(ContextualPath); }
        }

        public string Title { get; private set; }

        public string TitleForMutualisation { get; private set; }
        public string FilenameForMutualisation { get; private set; }
        public long Size { get; set; }
        public string Hash { get; private set; }

        public string Id { get; set; }
        public string Year { get; private set; }
        public SeasonEpisodeNumber[] SeasonEpisodeNumbers { get; set; }
        public TechnicalInfo TechnicalInfo { get; set; }

        public TitleCleaner TitleCleaner { get; set; }

        /// <summary>
        /// False both when numbers were never parsed (non-episode items, or before Init) and when
        /// parsing found none.
        /// </summary>
        public bool HasAnySeasonEpisodeNumber
        {
            get { return SeasonEpisodeNumbers != null && SeasonEpisodeNumbers.Any(); }
        }

        public MediaToScrap(string id, string title, string year, string saisonNumberAndEpisodeNumber, string databasePath, string contextualPath, ItemType itemType, string hash = null, long size = 0, TitleCleaner titleCleaner = null, TechnicalInfo technicalInfo = null)
        {
            Id = id;
            Title = title;
            ItemType = itemType;
            _saisonNumberAndEpisodeNumber = saisonNumberAndEpisodeNumber;
            Size = size;
            TitleCleaner = titleCleaner;
            DatabasePath = databasePath;
            ContextualPath = contextualPath;
            Hash = hash;
            Year = year;
            // TechnicalInfo is never null after construction; a null argument is replaced by a new
            // empty instance.
            TechnicalInfo = technicalInfo ?? new TechnicalInfo();
        }

        public void Init()
        {
            // With no title given, the database file name without its extension is used, e.g.
            // /media/sdd1/FILMS/ALF.avi gives ALF.
            Title = Title ?? PathHelper.GetFileNameWithoutExtension(DatabasePath);
            if (Title == null) return;

            var isSerie = ItemType == ItemType.TVShowEpisode;

            // Season/episode numbers are parsed from the raw title before any cleaning changes it.
            if (isSerie)
                SeasonEpisodeNumbers = SeasonEpisodeNumber.ParseNumbers(_saisonNumberAndEpisodeNumber ?? Title);

            if (TitleCleaner == null) return;

            // A year passed to the constructor wins; otherwise it is read from the uncleaned
            // title.
            if (Year == null)
                Year = TitleCleaner.GetYear(Title);

            Title = GetCleanTitle(Title, TitleCleaner);

            // Both are built last because they read the cleaned Title, Year and
            // SeasonEpisodeNumbers set above.
            TitleForMutualisation = GetTitleForMutualisation();
            FilenameForMutualisation = GetFilenameForMutualisation();
        }

        private string GetCleanTitle(string title, TitleCleaner titleCleaner)
        {
            if ((ItemType == ItemType.TVShowEpisode))
            {
                title = CleanTitleEpisodeFilename(title);
            }

            if (titleCleaner != null)
            {
                title = titleCleaner.CleanMovieTitle(title);
            }
            return title;
        }

        /// <summary>
        /// Example: Year "1986" and Title "ALF" give "1986 - ALF"; a null or empty year gives just
        /// "ALF".
        /// </summary>
        private string GetTitleForMutualisation()
        {

            if (!String.IsNullOrEmpty(Year))
                return (Year) + " - " + (Title);

            return Title;
        }

        /// <summary>
        /// Each season/episode marker found cuts the title at that marker and keeps the trimmed
        /// text before it. Example: if "Show S02E03 Pilot" yields the marker "S02E03", the result
        /// is "Show". A marker at position 0 is left alone, because cutting there would leave an
        /// empty title.
        /// </summary>
        private string CleanTitleEpisodeFilename(string title)
        {
            foreach (SeasonEpisodeNumber seasonEpisodeNumber in SeasonEpisodeNumber.ParseNumbers(title))
            {
                int pos = title.IndexOf(seasonEpisodeNumber.DataFound, StringComparison.Ordinal);
                if (pos > 0 && pos < title.Length)
                {
                    title = title.Substring(0, pos).Trim();
                }
            }

            return title;
        }

        /// <summary>
        /// Works from the database file name rather than the cleaned Title, so the name keeps its
        /// original form. For episodes, only the season/episode markers found by Init are removed.
        /// </summary>
        private string GetFilenameForMutualisation()
        {
            if (ContextualPath == null)
                return null;

            var title = PathHelper.GetFileNameWithoutExtension(DatabasePath);
            if (title == null)
                return null;

            var isSerie = ItemType == ItemType.TVShowEpisode;

            if (isSerie)
            {
                foreach (var seasonEpisodeNumber in SeasonEpisodeNumbers)
                {
                    title = title.Replace(seasonEpisodeNumber.DataFound, string.Empty).Trim();
                }
            }

            return title;
        }
    }
}
