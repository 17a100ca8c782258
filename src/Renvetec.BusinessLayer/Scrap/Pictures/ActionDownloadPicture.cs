/*
 * Stores picture bytes through a picture manager under a SHA-1 key and returns that key.
 * GetHashFromUrl accepts either a local file path or a URL, downloads a URL through a shared web
 * cache with retries, and keys the bytes by the hash of the URL text. GetHashFromPath accepts only
 * .png and .jpg files and keys them by the hash of their contents. Both return null for null
 * input.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.Common.Cache;
using Renvetec.Framework;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Scrap.Pictures
{
    /// <summary>
    /// Action that allow to add images or hash to the picture database.
    ///  </summary>
    public class ActionDownloadPicture
    {
        private readonly IPictureManager _pictureManager;
        /// <summary>
        /// How long a downloaded URL may be served from the web cache.
        /// </summary>
        private const int CacheDurationDays = 7;
        /// <summary>
        /// Compared against FileInfo.Extension, which includes the leading dot, ignoring case.
        /// </summary>
        private readonly string[] _extentionArray = { ".png", ".jpg" };
        public ActionDownloadPicture(IUserPaths userpath)
        {
            _pictureManager = PictureManagerFactory.Create(userpath);
        }

        /// <summary>
        /// Provide a new Hash in the PictureHashView database
        /// </summary>
        /// <param name="url">Url or path of the document to insert</param>
        /// <returns>The hash of the url or null if empty.</returns>
        public async Task<string> GetHashFromUrl(string url)
        {
            if (url == null)
                return null;

            var webHelper = ServiceLocator.Current.GetInstance<IWebRequestHelper>();
            var webCache = ServiceLocator.Current.GetInstance<IWebCache>();
            byte[] data = null;
            // A string that is not an existing file is treated as a URL. Attempts repeat while no
            // data has been obtained, up to three: if the cache returns null twice and data the
            // third time, the loop stops after the third try.
            if (File.Exists(url) == false)
            {
                var nbTry = 0;
                do
                {
                    // The lambda downloads through the web request helper and is handed to the
                    // cache as the way to obtain the item.
                    var cacheItem = await webCache.Get(url, TimeSpan.FromDays(CacheDurationDays), k => webHelper.GetDataAsync(url));
                    if(cacheItem != null)
                    {
                        data = cacheItem.Data;
                    }
                    nbTry++;
                } while (data == null && nbTry < 3);
            }
            else
            {
                using (var fileStream = File.OpenRead(url))
                {
                    data = webHelper.ReadFully(fileStream, fileStream.Length);
                }
            }
            // The key comes from the URL text rather than the bytes, so it is returned even when
            // nothing was downloaded and nothing was written.
            var hash = Sha1Helper.ComputeSHA1FromUTF8(url);
            if(data != null) _pictureManager.WriteAllBytes(hash, data);
            return hash;
        }

        /// <summary>
        /// Provide a new Hash in the PictureHashView database
        /// </summary>
        /// <param name="path">Path of the document to insert</param>
        /// <returns>The hash of the url or null if empty.</returns>
        public async Task<string> GetHashFromPath(string path)
        {
            if (path == null)
                return null;
            string hash = null;
            var extentionValid = false;
            try
            {
                var file = new FileInfo(path);
                // Any other extension leaves hash null and the file unread.
                if (_extentionArray.Any(strExtensionType => string.Equals(strExtensionType, file.Extension, StringComparison.OrdinalIgnoreCase)))
                {
                    extentionValid = true;
                }

                if (extentionValid)
                {
                    byte[] data;
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        using (var br = new BinaryReader(fs))
                        {
                            data = br.ReadBytes((Int32)fs.Length);
                        }
                    }

                    // The key is the hash of the bytes, so identical files at different paths
                    // share one stored entry.
                    _pictureManager.WriteAllBytes(Sha1Helper.ComputeSHA1(data), data);
                    hash = Sha1Helper.ComputeSHA1(data);
                }
            }
            catch (Exception)
            {
                // Any exception, such as an unreadable file, is logged and null is returned.
                ServiceLocator.Current.GetInstance<ILog>().Error("Unable to extract cover from " + path);
            }

            return hash;
        }
    }
}
