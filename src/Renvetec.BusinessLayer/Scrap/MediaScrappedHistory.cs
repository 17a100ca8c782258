/*
 * Collects what one scrape pass did to one media item: which scraper ran, whether the scan was
 * automatic, the items added and deleted, the data to mutualise and free-text logs. ToString gives
 * a one-line summary for logging.
 */
using Renvetec.BusinessLayer.Mutualisation;
using Renvetec.Models.Common;
using System.Collections.Generic;
using System;

namespace Renvetec.BusinessLayer.Scrap
{
    public class MediaScrappedHistory
    {
        public bool IsScanAuto { get; set; } = true;
        public ScraperName ScraperName { get; set; }
        public MediaToScrap MediaToScrap { get; set; }
        public List<MutualisationInformation> InformationToMutualize { get; set; }
        public List<Guid> ItemAdded { get; set; }
        public List<Guid> ItemDeleted { get; set; }
        public List<string> HistoryLogs { get; set; }
        /// <summary>
        /// All lists start empty rather than null, so callers can add to them straight away.
        /// </summary>
        public MediaScrappedHistory()
        {
            InformationToMutualize = new List<MutualisationInformation>();
            ItemAdded = new List<Guid>();
            ItemDeleted = new List<Guid>();
            HistoryLogs = new List<string>();
        }
        public void AddLog(string log)
        {
            // Null or empty messages are dropped, so HistoryLogs holds only real entries.
            if (String.IsNullOrEmpty(log))
            {
                return;
            }
            HistoryLogs.Add(log);
        }
        public override string ToString()
        {
            // A history can exist before its media is set, and this branch keeps ToString from
            // dereferencing a null MediaToScrap.
            if (MediaToScrap == null)
            {
                return $"ScraperName={ScraperName} ScanAuto={IsScanAuto} MediaToScrap=null";
            }
            return $"ScraperName={ScraperName} ScanAuto={IsScanAuto} MediaToScrap: DatabasePath={MediaToScrap.DatabasePath} ContextualPath={MediaToScrap.ContextualPath} Hash={MediaToScrap.Hash} Type={MediaToScrap.ItemType} Title={MediaToScrap.TitleForMutualisation}";
        }
    }
}
