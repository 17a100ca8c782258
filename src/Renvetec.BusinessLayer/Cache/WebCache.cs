/*
 * Caches downloaded bytes on disk, with each id mapped to a file in the cache folder named by the
 * SHA-1 of the id. The file's last write time serves as the cache date. Get returns the file's
 * content while it is younger than the given span. Otherwise it calls the supplied download
 * function and writes the result when not null. Delete and GetDate work on the same file.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Renvetec.Common.Cache;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Cache
{
    /// <summary>
    /// Downloads kept in the cache folder of the server (one file per url, named by the SHA-1 of the url)
    /// for the time the caller gives.
    /// </summary>
    public class WebCache : IWebCache
    {
        private class CacheItem : ICacheItem
        {
            public byte[] Data { get; set; }

            public string GetUTF8()
            {
                return Data == null ? null : Encoding.UTF8.GetString(Data);
            }
        }

        private static string GetPath(string id)
        {
            return Path.Combine(UserPaths.CachePath, Sha1Helper.ComputeSHA1FromUTF8(id));
        }

        public async Task<ICacheItem> Get(string id, TimeSpan timespan, Func<string, Task<byte[]>> func)
        {
            var path = GetPath(id);
            // The file is fresh while its write time plus the span is later than now. Written at
            // 10:00 UTC with a one hour span, it is reused until 11:00.
            if (File.Exists(path) && File.GetLastWriteTimeUtc(path).Add(timespan) > DateTime.UtcNow)
            {
                return new CacheItem { Data = File.ReadAllBytes(path) };
            }

            var data = await func(id);
            // A null download is still returned, wrapped with null Data, but nothing is written,
            // so any stale file stays in place.
            if (data != null)
            {
                File.WriteAllBytes(path, data);
            }
            return new CacheItem { Data = data };
        }

        public void Delete(string prefUrl)
        {
            var path = GetPath(prefUrl);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public DateTime? GetDate(string prefUrl)
        {
            var path = GetPath(prefUrl);
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : (DateTime?)null;
        }
    }
}
