/*
 * Maps the Menus table: each menu has a background, filters, a code and a name, keyed by a Guid.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("Menus")]
    public class Menu
    {
        [Key] 
        public Guid Id { get; set; }

        public string Background { get; set; }
        public string Filters { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// The attribute holds the text NULL; a new instance in code has Name null, not that text.
        /// </summary>
        [DefaultValue("NULL")]
        public string Name { get; set; }
    }
}
