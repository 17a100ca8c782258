/*
 * Plain data holder for an item's type, id, title and file name.
 */
namespace Renvetec.Common.Autorip
{
	public class AutoripInfo
	{
		public string Type { get; set; }

		public string Id { get; set; }

		public string Title { get; set; }

		public string Filename { get; set; }
	}
}
