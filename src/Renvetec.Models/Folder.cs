/*
 * Maps the Folders table: a folder path with its FolderType, the host, domain, user name and
 * password fields for reaching it, and a volume label and storage id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Common;

namespace Renvetec.Models
{
    [Table("Folders")]
    public class Folder
    {
        [Key]
        public Guid Id { get; set; }
        public string Path { get; set; }
        public FolderType Type { get; set; }

        public string Host { get; set; }
        public string Domain { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }

        public string VolumeLabel { get; set; }
        public Guid StorageId { get; set; }
    }
}
