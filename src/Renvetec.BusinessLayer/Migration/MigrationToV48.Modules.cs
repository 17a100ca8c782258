/*
 * Rewrites the stored filter string of the Children, Seen, OnGoing and UnSeen module menus with
 * the filters ModuleRepository now returns for each Vid. The four small methods only pick the Vid.
 * EditModuleFilter finds the menu and assigns the serialized filters on the loaded entity. Nothing
 * is saved here.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Filters;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Migration
{
    partial class MigrationToV48
    {
        private void EditChildrenModuleFilter()
        {
            EditModuleFilter("Children");
        }

        private void EditSeenModuleFilter()
        {
            EditModuleFilter("Seen");
        }

        private void EditOnGoingModuleFilter()
        {
            EditModuleFilter("OnGoing");
        }

        private void EditUnSeenModuleFilter()
        {
            EditModuleFilter("UnSeen");
        }

        /// <summary>
        /// Writes the current filters into the menu of the module whose button has this Vid
        /// </summary>
        private void EditModuleFilter(string vid)
        {
            // The menu shares its Id with the module's button, so joining on Id reaches it.
            // FirstOrDefault keeps the first match if several buttons share the Vid.
            var menu = (from b in Repository.Entities.Buttons
                join m in Repository.Entities.Menus on b.Id equals m.Id
                where b.Uid == "Module" && b.Vid == vid
                select m).FirstOrDefault();

            // A database without that module button is left unchanged instead of failing.
            if (menu != null)
            {
                menu.Filters = Filter.Serialize(ModuleRepository.GetModuleFilters(vid));
            }
        }
    }
}
