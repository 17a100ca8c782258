/*
 * Episode record whose actor and director lists are created once in the constructor and, having
 * private setters, can only be filled, never replaced.
 */
using System.Collections.Generic;
using Renvetec.Common.Core;

namespace Renvetec.BusinessLayer.Models.Nfo
{
    public class TVEpisode : ITvEpisode
    {
        public TVEpisode()
        {
            Actors = new List<Actor>();
            Directors = new List<string>();
        }

        #region Implementation of ITvEpisode

        public List<Actor> Actors { get; private set; }
        public List<string> Directors { get; private set; }

        public string Aired { get; set; }
        public string Credits { get; set; }
        public string Episode { get; set; }
        public string Id { get; set; }
        public string Picture { get; set; }
        public string Plot { get; set; }
        public decimal Rating10 { get; set; }
        public string Runtime { get; set; }
        public string Season { get; set; }
        public string TvShowId { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Null actors are skipped; others are stored through an as cast to the concrete Actor
        /// type, since the list holds Actor rather than IActor.
        /// </summary>
        public void AddActor(IActor actor)
        {
            if(actor != null)
            Actors.Add(actor as Actor);
        }

        public string Error { get; set; }

        #endregion Implementation of ITvEpisode
    }
}
