/*
 * Factory that hands out new, empty NFO model objects for TV shows, episodes and movies, and
 * actors with only the name filled in.
 */
using Renvetec.Common.Core;

namespace Renvetec.BusinessLayer.Models.Nfo
{
    public class NfoFactory : INfoFactory
    {
        #region Implementation of INfoFactory

        public ITVShow CreateTVShow()
        {
            return new TVShow();
        }

        public ITvEpisode CreateEpisode()
        {
            return new TVEpisode();
        }

        public IMovie CreateMovie()
        {
            return new Movie();
        }

        public IActor CreateActor(string name)
        {
            return new Actor { Name = name };
        }

        #endregion Implementation of INfoFactory
    }
}
