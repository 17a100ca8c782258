/*
 * Resolves a picture manager from the service locator and calls Init with the user's paths, so
 * every returned manager is ready to use.
 */
using System;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Pictures
{
	public class PictureManagerFactory
	{
		public static IPictureManager Create(Guid userId, string collection)
		{
			return Create(new UserPaths(userId, collection));
		}

		public static IPictureManager Create(IUserPaths userPaths)
		{
			var pictureManager = ServiceLocator.Current.GetInstance<IPictureManager>();
			pictureManager.Init(userPaths);
			return pictureManager;
		}
	}
}
