/*
 * Records, removes, pages and counts media error rows in Entities.MediaScasError, keyed by a new
 * Guid and matched by path or by hash. Adding an error also removes any DeletedMedias row whose Id
 * is the SHA-1 of the path. An empty hash or the sixteen-zero hash is never used for matching, in
 * both adding and deleting. None of these methods calls SaveChanges; they only add, remove or read
 * on Entities.
 */
namespace Renvetec.DataAccessLayer.Repositories
{
    using System;
    using System.Linq;

    using Renvetec.Common.Database;
    using Renvetec.Framework;
    using Renvetec.Models;
    using Renvetec.Models.Common;

    public class MediaScasErrorRepository : RepositoryBase
    {
        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaScasErrorRepository" /> class.
        /// </summary>
        public MediaScasErrorRepository(Repository repository)
            : base(repository)
        {
        }

        #endregion

        /// <summary>
        /// The DeletedMedias row is removed even when the error itself turns out to be a duplicate
        /// and is not added.
        /// </summary>
        public void AddMediaScasError(string path, ItemType type, string hash)
        {
            var pathHash = Sha1Helper.ComputeSHA1FromUnicode(path);

            var element = Entities.DeletedMedias.Where(a => a.Id == pathHash).FirstOrDefault();

            if (element != null)
            {
                Entities.DeletedMedias.Remove(element);
            }

            var hasHash = !string.IsNullOrEmpty(hash) && hash != "0000000000000000";

            // An existing row with the same path, or with the same usable hash, blocks the insert,
            // so a re-added path or hash creates no second row.
            if (Entities.MediaScasError.Where(a => a.Path == path || (hasHash && a.Hash == hash)).FirstOrDefault() != null)
            {
                return;
            }

            MediaScasError validMedia = new MediaScasError
            {
                Id = Guid.NewGuid(),
                Path = path,
                Type = type,
                Hash = hash
            };
            Entities.MediaScasError.Add(validMedia);
        }

        public void DeleteAllMediaScasError()
        {
            // ToArray loads every row first, so removals don't alter the query while it is being
            // enumerated.
            foreach (var item in Entities.MediaScasError.Select(a => a).ToArray())
            {
                Entities.MediaScasError.Remove(item);
            }

            // Stores the clear time as UTC ticks under LastNoValidMediaClear, even when there were
            // no rows to remove.
            SettingRepository.SetDictValue(DatabaseParameters.LastNoValidMediaClear, DateTime.UtcNow.Ticks);
        }

        public void DeleteMediaScasErrorById(Guid id)
        {
            MediaScasError media = Entities.MediaScasError.Where(a => a.Id == id).FirstOrDefault();

            if (media != null)
            {
                Entities.MediaScasError.Remove(media);
            }
        }

        /// <summary>
        /// Returns true only if at least one row with exactly this path was removed.
        /// </summary>
        public bool DeleteMediaScasErrorByPath(string path)
        {
            var element = Entities.MediaScasError.Where(a => a.Path == path).ToArray();

            var found = false;
            foreach (var item in element)
            {
                Entities.MediaScasError.Remove(item);
                found = true;
            }
            return found;
        }

        public bool DeleteMediaScasErrorByHash(string hash)
        {
            // Rejects unusable hashes before querying, so they never match rows that were stored
            // without a real hash.
            if (string.IsNullOrEmpty(hash) || hash == "0000000000000000")
            {
                return false;
            }

            var element = Entities.MediaScasError.Where(a => a.Hash == hash).ToArray();

            var found = false;
            foreach (var item in element)
            {
                Entities.MediaScasError.Remove(item);
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Ordering by Id gives a fixed order for paging. When take is 0, skip is ignored and every
        /// row is returned. With take 10 and skip 20, rows 21 to 30 come back.
        /// </summary>
        public MediaScasError[] GetMediasScasError(int take = 0, int skip = 0)
        {
            var result = Entities.MediaScasError.OrderBy(a => a.Id).AsQueryable();

            if (take != 0)
            {
                result = result.Skip(skip).Take(take);
            }

            return result.ToArray();
        }

        public int GetNumberMediaScasError()
        {
            return Entities.MediaScasError.Select(a => a).Count();
        }
    }
}
