/*
 * Contract for animated backgrounds: it is initialised with user paths, maps scraper ids to
 * background ids, and returns their bytes and modification ticks.
 */
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.AnimatedBackgrounds
{
    public interface IAnimatedBackgroundManager
    {
        void Init(IUserPaths userpath);
        byte[] ReadAllBytes(string animatedBackgroundId);
        string GetAnimatedBackgroundId(string animatedBackgroundScraperId);
        long GetAnimatedBackgroundLastModificationTicks(string animatedBackgroundScraperId);
    }
}
