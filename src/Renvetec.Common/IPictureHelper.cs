/*
 * Defines image size reading, resizing to a size, and version and name reporting.
 */
namespace Renvetec.Common
{
	public interface IPictureHelper
	{
		Size GetImageSize(byte[] bytes);

		byte[] GetImage(byte[] bytes, Size newSize);

		string Version();

		string Name { get; }
	}
}
