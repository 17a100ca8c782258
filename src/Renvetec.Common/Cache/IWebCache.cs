/*
 * Defines a cache that gets items by id, given a lifetime and a loader, and can delete or date
 * entries.
 */
using System;
using System.Threading.Tasks;

namespace Renvetec.Common.Cache
{
	public interface IWebCache
	{
		Task<ICacheItem> Get(string id, TimeSpan timespan, Func<string, Task<byte[]>> func);

		void Delete(string prefUrl);

		DateTime? GetDate(string prefUrl);
	}
}
