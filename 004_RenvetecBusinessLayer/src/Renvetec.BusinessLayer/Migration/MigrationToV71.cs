using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Plugin.IMDB;
using Renvetec.Plugin.TheTVDB;
using Renvetec.Plugin.TMDB;
using Renvetec.Plugin.RenvetecDb;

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
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.MovieScraper, LegacyScraperName.TMDB.ToString());
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.TvShowScraper, LegacyScraperName.TMDB.ToString());
            
            Repository.SaveChanges();
        }
    }
}
