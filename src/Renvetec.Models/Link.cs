/*
 * Maps the Links table: an ordered, typed link from a parent item to a child item. Both ends carry
 * TriggerOnDeleteCascade referencing the Items table and its Id key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Common;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("Links")]
    public class Link
    {
        [Key]
        public Guid Id { get; set; }

        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid ParentId { get; set; }

        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid ChildId { get; set; }

        public int Position { get; set; }

        public LinkType Type { get; set; }
    }
}
