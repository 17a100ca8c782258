/*
 * Market item kinds; AnimatedBackground, with value 0, is the sole member.
 */
namespace Renvetec.Api.Common
{
	public enum MarketItemType
	{
		AnimatedBackground,
	}
}
