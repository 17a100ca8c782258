/*
 * Defines a cached entry's raw bytes and their UTF-8 text form.
 */
namespace Renvetec.Common.Cache
{
	public interface ICacheItem
	{
		byte[] Data { get; set; }

		string GetUTF8();
	}
}
