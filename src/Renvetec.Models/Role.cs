/*
 * Maps the Roles table: it links a person to an item with a RoleType of performer, actor or
 * director, and both ids carry TriggerOnDeleteCascade.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("Roles")]
    public class Role
    {
        [Key]
        public Guid Id { get; set; }
        
        public RoleType Type { get; set; }

        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid ItemId { get; set; }

        [TriggerOnDeleteCascade(typeof(Person))]
        public Guid PersonId { get; set; }
    }
}
