/*
 * Calls CreateTable for Item and derives the ArticleFilter setting from the stored Language
 * setting. It then passes every item's current title back through SetItemTitle and saves.
 */
using System.Linq;
using System;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV35 : MigrationTask
    {
        public override int DbVersion => 35;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            // create new table 
            CreateTable<Item>();

            //recover value from default language config
            String articlesForSorting = Repository.SettingsRepository.GetDictValue(Common.Database.DatabaseParameters.Language);

            // update default values
            Repository.SettingsRepository.SetDictValue(Common.Database.DatabaseParameters.ArticleFilter, Common.Const.DefaultArticlesFilter.GetDefaultArticlesFiltersForLanguage(articlesForSorting));

            // ToList loads all items before the loop. The loop runs after ArticleFilter has been
            // written, so every SetItemTitle call comes after the new setting is in the
            // repository.
            var items = Repository.Entities.Items.ToList();
            foreach (var item in items)
            {
                Repository.ItemRepository.SetItemTitle(item, item.Title);
            }

            Repository.SaveChanges();
        }
    }
}
