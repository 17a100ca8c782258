/*
 * Defines a picture found by a scraper: its kind, season and optional episode, full and preview
 * URIs, cultures, scraper priority and rating.
 */
namespace Renvetec.Common.Core
{
	public enum PictureType
	{
		Poster,
		Backdrop,
		Portait
	}

	public interface IPictureResult
	{
		PictureType PictureType { get; }

		int Season { get; }

		int? Episode { get; }

		string Uri { get; }

		string PreviewUri { get; }

		string[] CulturesName { get; }

        int ScraperPriority { get; }

		float Rating { get; }
	}
}
