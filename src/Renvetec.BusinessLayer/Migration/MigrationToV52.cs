/*
 * Replaces a LastRssDate setting stored as the text "0" with the tick count of 1 January 1601,
 * then saves.
 */
using System;
using Renvetec.Common;
using Renvetec.Common.Const;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV52 : MigrationTask
    {
        public override int DbVersion => 52;

        public override bool SetVersion => true;

        protected override void DoWork()
        {

            // value may be 0 and we need valid ticks in DB

            if (Repository.SettingsRepository.GetDictValue(Common.Database.DatabaseParameters.LastRssDate) == "0")
            {
                // Only the exact text "0" is replaced; a missing value or any other text is left
                // as stored. The replacement is written as a long tick count, not as a DateTime.
                Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.LastRssDate, new DateTime(1601,1,1).Ticks);
            }


            Repository.SaveChanges();
        }

    }
}
