/*
 * Maps the DeletedMedias table: a string-keyed record of a removed media path and its time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("DeletedMedias")]
    public class DeletedMedia
    {
        [Key]
        public string Id { get; set; }

        public string Path { get; set; }

        public DateTime DateTime { get; set; }
    }
}
