/*
 * Migration to database version 41 that rebuilds the module set. It removes the modules tied to
 * the Movies, TVShows, MusicVideos, Photos and Explorer menus, then deletes every remaining
 * module. It calls CreateOrResetModules and saves again, so the final modules are only the ones
 * that call produces.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;
using MenuName = Renvetec.Api.Common.MenuName;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV41 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 41; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // Each GetMenu result is used directly through its Id, so every one of these five
            // menus must exist when the migration runs.
            var menu = Repository.MenuRepository.GetMenu(MenuName.Movies);
            Repository.ModuleRepository.DeleteAssociatedModule(menu.Id);

            var menu2 = Repository.MenuRepository.GetMenu(MenuName.TVShows);
            Repository.ModuleRepository.DeleteAssociatedModule(menu2.Id);

            var menu3 = Repository.MenuRepository.GetMenu(MenuName.MusicVideos);
            Repository.ModuleRepository.DeleteAssociatedModule(menu3.Id);

            var menu4 = Repository.MenuRepository.GetMenu(MenuName.Photos);
            Repository.ModuleRepository.DeleteAssociatedModule(menu4.Id);

            var menu5 = Repository.MenuRepository.GetMenu(MenuName.Explorer);
            Repository.ModuleRepository.DeleteAssociatedModule(menu5.Id);


            // This save commits the per-menu deletions before the module table is read for the
            // full sweep below.
            Repository.SaveChanges();
            // ToArray takes a snapshot of the modules, so deleting each one inside the loop does
            // not change the sequence being enumerated.
            foreach (var module in Repository.Entities.Modules.ToArray())
            {
                Repository.ModuleRepository.DeleteModule(module.Id);
            }

            // Modules are recreated only after the table has been emptied, so none of the old rows
            // remain next to the new ones.
            Repository.ModuleRepository.CreateOrResetModules();
            Repository.SaveChanges();
        }
    }
}
