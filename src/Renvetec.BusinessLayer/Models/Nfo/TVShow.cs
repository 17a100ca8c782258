/*
 * TV show record with cast, genres, episode guide, studio and premiere data; actors and genres
 * start as empty lists from the constructor, and the rating is kept as text.
 */
using Renvetec.Common.Core;
using System.Collections.Generic;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Models.Nfo
{
    public class TVShow : ITVShow
    {
        public TVShow()
        {
            Actors = new List<Actor>();
            Genres = new List<string>();
        }

        #region Implementation of ITVShow

        public string ImdbId { get; set; }
        public string Language { get; set; }

        #endregion Implementation of ITVShow

        public List<Actor> Actors { get; set; }
        public List<string> Genres { get; set; }
        public string Episode { get; set; }
        public string EpisodeGuide { get; set; }
        public string Id { get; set; }
        public string Plot { get; set; }
        public string Premiered { get; set; }
        public string Rating { get; set; }
        public string Studio { get; set; }
        public string Title { get; set; }

        public ScraperName ScraperName { get; set; }

        /// <summary>
        /// Stores the actor through an as cast because the list is typed to the concrete Actor
        /// class rather than the interface.
        /// </summary>
        public void AddActor(IActor actor)
        {
            Actors.Add(actor as Actor);
        }
    }
}
