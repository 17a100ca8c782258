/*
 * Defines a scraper that returns picture results for an item of type T in a given culture, along
 * with its priority and the item types it supports.
 */
using System.Globalization;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.Common.Core;

namespace Renvetec.Common.Scrap.Scraper.Pictures
{
	public interface IScraperPictures<T> : IScraper
	{
		int ScraperPicturesPriority { get; }

		ItemType[] PicturesSupportedItems { get; }

		Task<IPictureResult[]> GetImagesResults(T groupe, CultureInfo language);
	}
}
