/*
 * Deletes every folder whose Type is neither Movie nor TVShow, then saves once.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV25 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }
        public override int DbVersion
        {
            get { return 25; }
        }

        protected override void DoWork()
        {
            // Only the Ids are read, and ToArray materializes them before any entity is attached,
            // so the query is finished before the set is modified.
            foreach (var id in Repository.Entities.Folders.Where(folder => folder.Type != FolderType.Movie && folder.Type != FolderType.TVShow).Select(folder => folder.Id).ToArray())
            {
                // A stub holding just the Id is attached and then removed. This marks the row for
                // deletion without loading its other columns.
                var folder = new Folder() { Id = id };
                Repository.Entities.Folders.Attach(folder);
                Repository.Entities.Folders.Remove(folder);
            }
            Repository.SaveChanges();
        }
    }
}
