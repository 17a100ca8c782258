/*
 * Maps the MediaScasError table: each row holds a path, an ItemType and a hash, keyed by a Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Common;

namespace Renvetec.Models
{
    [Table("MediaScasError")]
    public class MediaScasError
    {
        [Key]
        public Guid Id { get; set; }
        public string Path { get; set; }
        public ItemType Type { get; set; }
        public string Hash { get; set; }
    }
}
