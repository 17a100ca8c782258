/*
 * Keeps a user's collections as folders in the user's data folder, each with an alias file.
 * GetCollections pairs each collection name with its alias. AddCollection creates the folder and
 * writes the alias, using the collection name when no alias is given. Remove deletes the whole
 * folder, and Rename rewrites only the alias file.
 */
using System;
using System.IO;
using System.Linq;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer.Collections
{
    /// <summary>
    /// The collections of a user: one folder each in the user's data folder, holding the database and the alias
    /// </summary>
    public class LocalCollectionManager : ICollectionManager
    {
        public CollectionInfo[] GetCollections(Guid authKey)
        {
            // A null list from UserPaths gives an empty array instead of an error.
            return (UserPaths.GetCollections(authKey) ?? new string[0])
                .Select(collection => new CollectionInfo
                {
                    Collection = collection,
                    Alias = new UserPaths(authKey, collection).CollectionAlias.ToString()
                })
                .ToArray();
        }

        public bool AddCollection(Guid authKey, string collection, string alias)
        {
            var userPaths = new UserPaths(authKey, collection);
            // CreateDirectory does nothing on an existing folder, so adding an existing collection
            // only rewrites its alias and returns true.
            Directory.CreateDirectory(userPaths.CollectionPath);
            File.WriteAllText(userPaths.AliasPath, alias ?? userPaths.Collection);
            return true;
        }

        public bool Remove(Guid authkey, string collection)
        {
            var userPaths = new UserPaths(authkey, collection);
            if (!Directory.Exists(userPaths.CollectionPath))
                return false;

            // Recursive delete: the database and every other file in the collection folder are
            // removed with it.
            Directory.Delete(userPaths.CollectionPath, true);
            return true;
        }

        public bool Rename(Guid authKey, string collection, string newAlias)
        {
            var userPaths = new UserPaths(authKey, collection);
            // A missing folder, or a null, empty or whitespace alias, returns false and leaves the
            // alias file untouched.
            if (!Directory.Exists(userPaths.CollectionPath) || string.IsNullOrWhiteSpace(newAlias))
                return false;

            File.WriteAllText(userPaths.AliasPath, newAlias);
            return true;
        }
    }
}
