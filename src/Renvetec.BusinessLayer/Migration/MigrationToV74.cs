/*
 * Calls CreateTable<Item>() and saves. It then sets AdditionalItem to AdditionalItemType.Default
 * on every item whose AdditionalItem equals 0 and saves again.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    /// <summary>
    /// Updates tables with new version
    /// </summary>
    class MigrationToV74 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 74; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            CreateTable<Item>();                        
            Repository.SaveChanges();
            // The query is built only after the first save has run.
            var items = Repository.Entities.Items.Where(i => i.AdditionalItem == 0);
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                item.AdditionalItem = AdditionalItemType.Default;
            }
            // The second SaveChanges writes the updated AdditionalItem values; when no item
            // matched, there is nothing new to write.
            Repository.SaveChanges();
        }
    }
}
