/*
 * Creates a new instance of the given scraper type through its parameterless constructor.
 */
namespace Renvetec.Common.Scrap.Scraper
{
	public static class FabricScraperLoader
	{
		public static IScraper GetOne<T>() where T : IScraper, new()
		{
			var type = new T();
			return type;
		}
	}
}
