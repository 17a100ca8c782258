/*
 * Re-enables the items above every enabled game, two levels up. Each game's first parent link
 * gives an item that is loaded once and enabled. That item's own first parent link then gives a
 * second level, which is enabled too. Two dictionaries keyed by Id collect the items, so each one
 * is fetched and changed only once. One SaveChanges at the end writes every flag.
 */
using System;
using System.Linq;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV19 : DataAccessLayer.Migrations.MigrationTask
    {
        public override bool SetVersion => true;

        public override int DbVersion => 19;

        protected override void DoWork()
        {
            // Fix saga disabled

            // get all enabled games
            var contentGames = Repository.Entities.Items.Where(ep => ep.Type == Renvetec.Models.Common.ItemType.Game && ep.IsDisabled == false);

            // get all sagas linked to the game
            var sagas = new System.Collections.Generic.Dictionary<Guid, Renvetec.Models.Item>();
            foreach (var game in contentGames)
            {
                // get saga link
                var sagaL = Repository.Entities.Links.Where(l => l.ChildId == game.Id).FirstOrDefault();
                // Only the first link whose ChildId is the game is used. A missing link, an empty
                // ParentId or an already collected parent skips the GetItem call, so ten games
                // sharing one parent cost one lookup.
                if ((sagaL != null) && (sagaL.ParentId != Guid.Empty) && (!sagas.ContainsKey(sagaL.ParentId)))
                {
                    var saga = Repository.ItemRepository.GetItem(sagaL.ParentId);
                    if (saga != null)
                        sagas.Add(saga.Id, saga);
                }
            }

            // get all sagas parents of each
            var sagasParents = new System.Collections.Generic.Dictionary<Guid, Renvetec.Models.Item>();
            foreach (var saga in sagas.Values)
            {
                // Each saga is enabled while it is walked, before its own parent link is looked
                // up.
                saga.IsDisabled = false;
                // get saga link
                var sagaL = Repository.Entities.Links.Where(l => l.ChildId == saga.Id).FirstOrDefault();
                // Parents are deduplicated the same way as sagas, so a parent shared by several
                // sagas is loaded and enabled once.
                if ((sagaL != null) && (sagaL.ParentId != Guid.Empty) && (!sagasParents.ContainsKey(sagaL.ParentId)))
                {
                    var sagaParent = Repository.ItemRepository.GetItem(sagaL.ParentId);
                    if (sagaParent != null)
                        sagasParents.Add(sagaParent.Id, sagaParent);
                }
            }

            // enable all sagas parents
            foreach (var sagasParent in sagasParents.Values)
            {
                sagasParent.IsDisabled = false;
            }

            // save changes
            Repository.SaveChanges();
        }
    }
}
