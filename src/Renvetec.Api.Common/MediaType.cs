/*
 * Kinds of playable media: Movie (0), TVShowEpisode (1) or Custom (2).
 */
namespace Renvetec.Api.Common
{
	public enum MediaType
	{
		Movie,
		TVShowEpisode,
		Custom
	}
}
