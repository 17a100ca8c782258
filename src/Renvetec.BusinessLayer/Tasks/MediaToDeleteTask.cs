/*
 * Disables media items by id, then lets each affected parent recompute its state. The disable is
 * saved before the parents are read. Each parent of a given id whose type is CustomGroup,
 * TVShowSeason or TVShow then goes through UpdateGroupState, and a second save stores those
 * changes. The ids DisableMedia reports are logged and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Tasks
{
    /// <summary>
    /// Disables the items of medias that are gone, then the groups, seasons and TV shows left without an enabled item
    /// </summary>
    public class MediaToDeleteTask
    {
        private readonly Repository _repository;

        public MediaToDeleteTask(Repository repository)
        {
            _repository = repository;
        }

        public Guid[] DisableMedia(UserPaths userPaths, Guid[] ids)
        {
            // Null or empty input returns an empty array without touching the database or the log.
            if (ids == null || ids.Length == 0)
                return new Guid[0];

            var disabled = _repository.MediaRepository.DisableMedia(ids);
            _repository.SaveChanges();

            var parentTypes = new[] { ItemType.CustomGroup, ItemType.TVShowSeason, ItemType.TVShow };
            // Parents come from the links of every given id, not only of those DisableMedia
            // reported.
            var parents = _repository.Entities.Links.Where(link => ids.Contains(link.ChildId)).Select(link => link.ParentId).Distinct().ToArray();
            // One itemIgnored list is passed by ref to every UpdateGroupState call, so what one
            // call records is seen by the next.
            var itemIgnored = new List<Guid>();
            foreach (var parent in _repository.Entities.Items.Where(item => parents.Contains(item.Id) && parentTypes.Contains(item.Type)).ToArray())
            {
                _repository.ItemRepository.UpdateGroupState(parent, ref itemIgnored);
            }
            _repository.SaveChanges();

            LogFormater.LogMessage(LogType.Info, userPaths.UserId.ToString(), userPaths.Collection, null,
                new List<string> { string.Format("Médias désactivés : {0}", string.Join(", ", disabled)) });
            return disabled;
        }
    }
}
