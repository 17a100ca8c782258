/*
 * Hands out animated background managers already bound to a user's paths, resolving the
 * implementation from the service locator and calling Init on it before returning it.
 */
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.AnimatedBackgrounds
{
    using System;
    using Renvetec.BusinessLayer.Api;

    public static class AnimatedBackgroundManagerFactory
    {
        /// <summary>
        /// The helper passes the request's AuthKey as this Guid, together with the collection name,
        /// to build the user paths.
        /// </summary>
        public static IAnimatedBackgroundManager Create(Guid userId, string collection)
        {
            return Create(new UserPaths(userId, collection));
        }

        public static IAnimatedBackgroundManager Create(IUserPaths userPaths)
        {
            // The concrete manager depends on what is registered for IAnimatedBackgroundManager in
            // the service locator.
            var animatedBackgroundManager = ServiceLocator.Current.GetInstance<IAnimatedBackgroundManager>();
            animatedBackgroundManager.Init(userPaths);
            return animatedBackgroundManager;
        }
    }
}
