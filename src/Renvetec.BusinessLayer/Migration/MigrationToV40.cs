/*
 * Migration to database version 40 that stores the Legacy main menu variation as a setting, calls
 * CreateTable for Module, and commits both with SaveChanges.
 */
using System;
using Renvetec.Api.Common;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV40 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 40; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // The enum is stored by its name through ToString, so later code reading this setting
            // must parse the text "Legacy" back.
            Repository.SettingsRepository.SetDictValue<String>(DatabaseParameters.MainMenuVariation, MainMenuVariation.Legacy.ToString());

            CreateTable<Renvetec.Models.Module>();
            Repository.SaveChanges();
        }
    }
}
