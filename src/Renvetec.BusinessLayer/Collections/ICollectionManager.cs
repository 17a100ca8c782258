using System;
using Renvetec.Api.Common.Results;

namespace Renvetec.BusinessLayer.Collections
{
    /// <summary>
    /// Collections belong to a user, keyed by the auth key. A collection is addressed by its name
    /// and shown by its alias. Rename changes only the alias, so the name stays the key.
    /// </summary>
    public interface ICollectionManager
    {
        /// <summary>
        /// Alimente un tableau collection pour un utilisateur identifié
        /// </summary>
        /// <param name="authKey">identifiant utilisateur</param>
        /// <returns>CollectionInfo[]</returns>
        CollectionInfo[] GetCollections(Guid authKey);

        /// <summary>
        /// Ajoute un enregistrement dans collections.xml et headtracking.xml
        /// </summary>
        /// <param name="authKey">identifiant utilisateur</param>
        /// <param name="collection">noms de la collection</param>
        /// <param name="alias">alias de la collection</param>
        /// <returns>true si la collection a bien été crée</returns>
        bool AddCollection(Guid authKey, string collection, string alias);

        /// <summary>
        /// Supprimer l'enregistrement de la collection dans tout les fichiers xml
        /// </summary>
        /// <param name="authkey">identifiant utilisateur</param>
        /// <param name="collection">nom de la collection</param>
        /// <returns>true si la collection a bien été supprimée</returns>
        bool Remove(Guid authkey, string collection);

        /// <summary>
        /// Renomme l'alias d'une collections dans tout les fichiers xml
        /// </summary>
        /// <param name="authKey">identifiant utilisateur</param>
        /// <param name="collection">nom de la collection</param>
        /// <param name="newAlias">alias de la collection</param>
        /// <returns>true si la collection a bien été renommé</returns>
        bool Rename(Guid authKey, string collection, string newAlias);
    }
}
