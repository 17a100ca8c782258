/*
 * Two picture roles: Background (0) or Poster (1).
 */
namespace Renvetec.Api.Common
{
	public enum PictureEnum
	{
		Background,
		Poster
	}
}
