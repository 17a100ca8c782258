/*
 * Adds six TV-show categories, each with a module. The first module position is one past
 * GetLastModulePosition(). For each category, CreateCategory takes a key, an index from 22 to 27,
 * CategoryType.TvShow, a name and a TMDB-prefixed id. CreateIfNotExistModule then builds a
 * ModuleFromCategory module for it. A single SaveChanges at the end writes everything.
 */
using System;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV70 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 70; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // Convert.ToInt16 produces the short that the ref parameter needs. It throws
            // OverflowException if the sum falls outside the short range.
            var lastModulePosition = Convert.ToInt16(Repository.ModuleRepository.GetLastModulePosition()+1);
            // The category variable is reused, so each module call uses the Id of the category
            // created just before it.
            var category = Repository.CategoryRepository.CreateCategory("Category.Kids", 22, CategoryType.TvShow, "Jeunesse", "TMDB_10762", null);
            // lastModulePosition is passed by ref, so whatever value this call leaves in it is
            // what the next call receives. For example, if the last position is 10, the first
            // module call is handed 11.
            Repository.ModuleRepository.CreateIfNotExistModule(category.Id, DateTime.MinValue, ref lastModulePosition, true, false, true, ModuleActionType.ModuleFromCategory);
            category = Repository.CategoryRepository.CreateCategory("Category.News", 23, CategoryType.TvShow, "News", "TMDB_10763", null);
            Repository.ModuleRepository.CreateIfNotExistModule(category.Id, DateTime.MinValue, ref lastModulePosition, true, false, true, ModuleActionType.ModuleFromCategory);
            category = Repository.CategoryRepository.CreateCategory("Category.Reality", 24, CategoryType.TvShow, "RealityShow", "TMDB_10764", null);
            Repository.ModuleRepository.CreateIfNotExistModule(category.Id, DateTime.MinValue, ref lastModulePosition, true, false, true, ModuleActionType.ModuleFromCategory);
            category = Repository.CategoryRepository.CreateCategory("Category.Soap", 25, CategoryType.TvShow, "Soap", "TMDB_10766", null);
            Repository.ModuleRepository.CreateIfNotExistModule(category.Id, DateTime.MinValue, ref lastModulePosition, true, false, true, ModuleActionType.ModuleFromCategory);
            category = Repository.CategoryRepository.CreateCategory("Category.Talk", 26, CategoryType.TvShow, "TalkShow2", "TMDB_10767", null);
            Repository.ModuleRepository.CreateIfNotExistModule(category.Id, DateTime.MinValue, ref lastModulePosition, true, false, true, ModuleActionType.ModuleFromCategory);
            category = Repository.CategoryRepository.CreateCategory("Category.Politics", 27, CategoryType.TvShow, "Politics2", "TMDB_10768", null);
            Repository.ModuleRepository.CreateIfNotExistModule(category.Id, DateTime.MinValue, ref lastModulePosition, true, false, true, ModuleActionType.ModuleFromCategory);

            Repository.SaveChanges();
        }
    }
}
