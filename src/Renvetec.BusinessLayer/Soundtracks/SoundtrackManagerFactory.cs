/*
 * Builds an ISoundtrackManager for a user's collection. It resolves the registered implementation
 * from the service locator and calls Init with that user's paths before returning it.
 */
using System;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Soundtracks
{
    public static class SoundtrackManagerFactory
    {
        public static ISoundtrackManager Create(Guid userId, string collection)
        {
            UserPaths userPaths = new UserPaths(userId, collection);
            return Create(userPaths);
        }

        public static ISoundtrackManager Create(IUserPaths userPaths)
        {
            ISoundtrackManager result = ServiceLocator.Current.GetInstance<ISoundtrackManager>();
            // LocalSoundtrackManager derives every file path from the paths given here, so Init
            // must run before the manager is handed out.
            result.Init(userPaths);

            return result;
        }
    }
}
