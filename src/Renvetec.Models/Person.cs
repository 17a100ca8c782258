/*
 * Maps the People table, not a Persons table: each row holds a name and a picture hash, keyed by a
 * Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("People")]
    public class Person
    {
        [Key]
        public Guid Id { get; set; }
        public string Name { get; set; }

        public string PictureHash { get; set; }
    }
}
