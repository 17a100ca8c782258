/*
 * Defines collected picture results and whether a usage quota ran out.
 */
using Renvetec.Common.Core;

namespace Renvetec.Common.Scrap.Scraper.Pictures
{
	public interface IGetPicturesUriResult
	{
		IPictureResult[] UriCollected { get; }

		bool IsQuotaOver { get; }
	}
}
