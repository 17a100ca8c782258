/*
 * Stores initial values for six settings and saves. DRXComic and DRXBox are on, RssComicImageSize
 * is "Medium" and RssComicFilterV2 is off. LastRssDate is 1 January 1601 and
 * BluRayMenuLaunchBehaviour is Always.
 */
using Renvetec.Api.Common;
using Renvetec.Common.Const;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV46 : MigrationTask
    {
        public override int DbVersion => 46;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            // Create Setting
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.DRXComic, true);
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.DRXBox, true);
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.RssComicImageSize, "Medium");
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.RssComicFilterV2, false);
            // LastRssDate is passed as a DateTime here, while version 52 writes the same date as a
            // tick count.
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.LastRssDate, new System.DateTime(1601, 1, 1));
            // The enum is stored by name through ToString, so readers must parse the text
            // "Always".
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.BluRayMenuLaunchBehaviour, BluRayLaunchMenuBehaviourEnum.Always.ToString());
           
            Repository.SaveChanges();
        }
    }
}
