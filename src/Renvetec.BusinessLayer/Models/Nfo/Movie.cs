/*
 * Movie record carrying poster, cast, directors, plot, rating, runtime and release data; the
 * constructor creates the actor and director lists empty, so callers can add to them at once.
 */
using Renvetec.Common.Core;
using System;
using System.Collections.Generic;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Models.Nfo
{
    public class Movie : IMovie
    {
        #region Implementation of IMovie

        public string PosterPath { get; set; }
        public List<IActor> Actors { get; set; }
        public List<string> Directors { get; set; }
        public string Id { get; set; }
        public string Language { get; set; }
        public string Plot { get; set; }
        public decimal Rating10 { get; set; }
        public string Runtime { get; set; }
        public string Title { get; set; }
        public DateTime? ReleaseDate { get; set; }

        #endregion Implementation of IMovie

        public Movie()
        {
            Actors = new List<IActor>();
            Directors = new List<string>();
        }

        public void AddActor(IActor actor)
        {
            Actors.Add(actor as Actor);
        }

        /// <summary>
        /// Adds each actor in turn through AddActor, so every entry goes through the same cast; an
        /// empty sequence leaves the list unchanged.
        /// </summary>
        public void AddRangeActor(IEnumerable<IActor> actors)
        {
            foreach (var nfoActor in actors)
            {
                AddActor(nfoActor);    
            }
        }

        public ScraperName ScraperName
        {
            get; 
            set; }
    }
}
