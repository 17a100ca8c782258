/*
 * Maps the Changes table: each row holds one SQL command text and a timestamp.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("Changes")]
    public class Change
    {
        [Key]
        public Guid Id { get; set; }

        public string SqlCommand { get; set; }

        public DateTime DateTime { get; set; }
    }
}
