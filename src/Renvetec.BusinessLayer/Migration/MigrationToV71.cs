/*
 * Sets both the movie and the TV-show info scraper settings to the name of LegacyScraperName.TMDB,
 * produced by ToString(), and saves.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Common.Scrap.Scraper;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV71 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 71; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // ToString() on an enum member yields the member's name, so renaming that member would
            // change the text stored here.
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.MovieInfoScraper, LegacyScraperName.TMDB.ToString());
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.TvShowInfoScraper, LegacyScraperName.TMDB.ToString());
            
            Repository.SaveChanges();
        }
    }
}
