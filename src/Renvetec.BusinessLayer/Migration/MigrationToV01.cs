/*
 * Migration step for database version 1 that lays down the initial schema and seed data. DoWork
 * first creates every table and then writes into them: the media root menu through MenuFactory,
 * the legacy categories, and default settings for language, skin, scrapers and screensaver. A
 * single SaveChanges call at the end persists the seeded values together.
 */
using System.Globalization;
using System.Linq;
using Renvetec.BusinessLayer.Factories;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.Framework.Localization;

namespace Renvetec.BusinessLayer.Migration 
{
    public class MigrationToV01 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }
        public override int DbVersion { get { return 1; } }

        protected override void DoWork()
        {
            // Tables are created before any seeding because the menu, category and settings calls
            // below write rows into them.
            CreateTable<Change>();
            CreateTable<Button>();
            CreateTable<Category>();
            CreateTable<Item>();
            CreateTable<ItemCategory>();
            CreateTable<KeyValueEntry>();
            CreateTable<Link>();
            CreateTable<Menu>();
            CreateTable<Person>();
            CreateTable<PlayInfo>();
            CreateTable<Role>();
            CreateTable<Video>();

            CreateTable<Folder>();
            CreateTable<Scraper>();
            
            CreateTable<Account>();
            CreateTable<MediaScasError>();

            var appMenuFactory = new MenuFactory(Repository);
            appMenuFactory.CreateMediaMenu();

            Repository.CategoryRepository.CreateLegacyCategories();

            // The current culture is kept only if its exact name, such as "fr-FR", is among the
            // available languages; a neutral or unlisted culture falls back to "en-US".
            var cultureSaved = LanguageDictionary.GetLanguages().ToArray().FirstOrDefault(k => k.Name == CultureInfo.CurrentCulture.Name);
            if (cultureSaved == null)
                cultureSaved = new CultureInfo("en-US");
        
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.Language, cultureSaved.Name);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.RENVETEC_SKIN, "Default");

            // All four scraper settings are stored as the enum member's name text, not its numeric
            // value.
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.THETVDB_POSTERS_SCRAPER, LegacyScraperName.TheTvDb.ToString());
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.THETVDB_BACKDROPS_SCRAPER, LegacyScraperName.TheTvDb.ToString());
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.THETVDB_TVSHOW_SCRAPER, LegacyScraperName.TheTvDb.ToString());
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.THETVDB_EPISODE_SCRAPER, LegacyScraperName.TheTvDb.ToString());

            Repository.SettingsRepository.SetDictValue(DatabaseParameters.RENVETEC_MEDIACENTER_SYNC, false);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.THETVDB_SEASON_POSTERS, true);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SCREENSAVER_IS_INTERFACE_WHITE, true);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SERVER_STARTUP, true);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SCREENSAVER_TIMEOUT, 10);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SCREENSAVER_RANDOM, true);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SCREENSAVER_VIDEO_PATH_ENABLED, false);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SCREENSAVER_VIDEO_PATH, "");
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.ALLOW_ADULT_IN_SCREENSAVER, true);
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.SCREENSAVER_ENABLED, "");
            Repository.SaveChanges();
        }
    }
}
