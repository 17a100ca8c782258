/*
 * YouTube readability: Unknow is 0, the default value, followed by Readable (1) and NotReadable
 * (2).
 */
namespace Renvetec.Api.Common
{
	public enum YoutubeVideoReadability
	{
		Unknow = 0,
		Readable = 1,
		NotReadable = 2
	}
}
