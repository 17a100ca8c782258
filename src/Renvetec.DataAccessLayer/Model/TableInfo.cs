using System;

namespace Renvetec.DataAccessLayer.Model
{
    /// <summary>
    /// Retour de la requete sqlite  pour recuperer l'etat des colonnes d'une table
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// Indice de la colonne
        /// </summary>
        public int CId { get; set; }

        /// <summary>
        /// Nom de la colonne
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type de la colonne
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// La colonne est elle non nulle ?
        /// </summary>
        public bool NotNull { get; set; }

        /// <summary>
        /// La colonne est elle la clef primaire ?
        /// </summary>
        public bool PK { get; set; }
    }
}
