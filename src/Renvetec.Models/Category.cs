/*
 * Maps the Categories table: a named, positioned category with a CategoryType, a last change time,
 * three image hashes, two external matching references and a disabled flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Common;

namespace Renvetec.Models
{
    [Table("Categories")]
    public class Category
    {
        [Key]
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int Position { get; set; }

        public DateTime LastChange { get; set; }

        public CategoryType Type { get; set; }
        
        #region Avatar

        public string IconHash { get; set; }

        public string BackIconHash { get; set; }

        public string BackRollOverIconHash { get; set; }

        #endregion

        #region Matching

        public string TmdbRef { get; set; }

        public string TheTvdbRef { get; set; }

        #endregion

        /// <summary>
        /// The attribute does not set the property; a new Category still starts with IsDisabled
        /// false.
        /// </summary>
        [DefaultValue(0)]
        public bool IsDisabled { get; set; }
    }
}
