/*
 * Calls CreateTable for Menu, then runs five module filter edits in a fixed order and saves them
 * all with one SaveChanges. The sagas edit finds the menu row whose Id matches the button with Uid
 * "Module" and Vid "Sagas". It replaces that menu's filters with enabled, CustomGroup type,
 * parental and group-title order filters.
 */
using System.Linq;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using ItemType = Renvetec.Models.Common.ItemType;

namespace Renvetec.BusinessLayer.Migration
{
    partial class MigrationToV48 : MigrationTask
    {
        public override int DbVersion => 48;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            CreateTable<Menu>();
            EditChildrenModuleFilter();
            EditSeenModuleFilter();
            EditSagasModuleFilter();
            EditOnGoingModuleFilter();
            EditUnSeenModuleFilter();
           

            Repository.SaveChanges();
        }

        private void EditSagasModuleFilter()
        {
            // The join pairs a button with the menu that shares its Id and selects the menu, so
            // button holds a Menu. With no such button, nothing is changed.
            var button = (from b in Repository.Entities.Buttons
                join m in Repository.Entities.Menus on b.Id equals m.Id
                where b.Uid == "Module" && b.Vid == "Sagas"
                select m).FirstOrDefault();

            if (button != null)
            {
                var serializedFilters = Filter.Serialize(new Filter<Item>[]
                {
                    new IsEnabledFilter(),
                    new ItemTypeFilter(ItemType.CustomGroup),
                    new ParentalFilter(),
                    new OrderByGroupeTitle()
                });
                // The new list replaces whatever filters the menu had. It is written only by the
                // SaveChanges in DoWork.
                button.Filters = serializedFilters;
            }
        }
        
    }
    
   
}
