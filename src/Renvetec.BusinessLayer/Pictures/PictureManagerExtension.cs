/*
 * Names the subfolder for a resized picture from width and height only; for example, 255 by 410
 * gives "255x410_100".
 */
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Pictures
{
	public static class PictureManagerExtension
	{
		public static string SizeFolder(this IPictureManager me, int width, int height)
		{
			return $"{width}x{height}_{100}";
		}
	}
}
