/*
 * YouTube bonus video kinds, from MakingOf (0) to OST (5).
 */
namespace Renvetec.Api.Common
{
	public enum YoutubeBonusType
	{
		MakingOf,
		DeletedScenes,
		Extraits,
		Review,
		Blooper,
		OST
	}
}
